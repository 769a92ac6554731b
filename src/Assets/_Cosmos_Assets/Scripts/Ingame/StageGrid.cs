/*
 * Lays stage items out as a horizontal carousel and scrolls it one slot per drag. CreateStage
 * clones the stage prefabs so the focused stage sits at x 0 with the rest to its right, wrapping
 * the last one around to the left. Each drag recolours the background from the neighbouring stage,
 * then a coroutine recycles the edge item to the opposite side, updates focusIndex and animates
 * all items in parallel. NowDrag rejects new drags until those animations finish. Sibling order is
 * kept matching left-to-right position, so the first child is the leftmost item and the last child
 * the rightmost.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class StageGrid : MonoBehaviour
{
    StageGridItem[] stages;
    int focusIndex;
    /// <summary>
    /// Horizontal distance between neighbouring stage items, in local units.
    /// </summary>
    public float Space = 9;
    GameObject leftObj;
    GameObject rightObj;
    List<Color> bgColor;
    public List<StageGridItem> GridItem { get; private set; }
    public bool NowDrag { get; private set; }

    public void Initialize(StageGridItem[] stgs, int fIdx)
    {
        NowDrag = false;
        stages = stgs;
        focusIndex = fIdx;

        if (GridItem == null)
        {
            GridItem = new List<StageGridItem>();
        }

        if (bgColor == null)
        {
            bgColor = new List<Color>();
        }
        CreateStage();
    }

    void CreateStage()
    {
        GameObject tempObj = null;
        for (int i = 0; i < stages.Length; i++)
        {
            // Rotates the source order so clone 0 is the focused stage; with 4 stages and
            // focusIndex 1 the clones are stages 1, 2, 3, 0.
            tempObj = Instantiate(stages[(i + focusIndex) % stages.Length].gameObject, transform);
            tempObj.transform.localScale = Vector3.one;
            tempObj.transform.localPosition = Vector3.zero;
            tempObj.transform.localEulerAngles = new Vector3(0, -15, 0);
            GridItem.Add(tempObj.GetComponent<StageGridItem>());
            GridItem[i].Initialize(LobbyManager.Instance.StageChanged, focusIndex);
        }

        // The last clone, the stage just before the focus, goes to the left slot; with Space 9 and
        // 4 items the positions become -9, 0, 9, 18.
        GridItem[GridItem.Count - 1].transform.localPosition = new Vector3(-Space, 0, 0);
        leftObj = GridItem[GridItem.Count - 1].gameObject;
        leftObj.transform.SetAsFirstSibling();

        for (int i = 0; i < GridItem.Count - 1; i++)
        {
            GridItem[i].transform.localPosition = new Vector3(Space * i, 0, 0);
        }

        // The second-to-last clone is rightmost once the last one has moved left.
        rightObj = GridItem[GridItem.Count - 2].gameObject;
        rightObj.transform.SetAsLastSibling();
    }

    public int GetFocusIndex()
    {
        return focusIndex;
    }

    public StageGridItem GetRandomStage(int _origin)
    {
        int randomIndex = _origin;
        do
        {
            randomIndex = Random.Range(0, GridItem.Count);
        } while (randomIndex == _origin);
        return GridItem[randomIndex];
    }

    public StageGridItem GetCurrStage()
    {
        for (int i = 0; i < GridItem.Count; i++)
        {
            // Returns null when no item's StageNumber equals focusIndex.
            if (GridItem[i].StageNumber == focusIndex)
            {
                return GridItem[i];
            }
        }
        return null;
    }

    public StageGridItem GetSideStage(bool isLeft)
    {
        // Dragging left reveals the next stage and dragging right the previous one, wrapping
        // around; with 4 items and focusIndex 0, left checks 1 and right checks 3.
        int checkIndex = isLeft ? (focusIndex + 1 + GridItem.Count) % GridItem.Count : (focusIndex - 1 + GridItem.Count) % GridItem.Count;
        for (int i = 0; i < GridItem.Count; i++)
        {
            if (GridItem[i].StageNumber == checkIndex)
            {
                return GridItem[i];
            }
        }
        return null;
    }

    public void DragLeft()
    {
        if (NowDrag)
        {
            return;
        }
        StageGridItem sideStage = GetSideStage(true);
        LobbyManager.Instance.ChangeBackColor(sideStage.BGShader);

        StartCoroutine(MoveLeft());
    }

    public void DragRight()
    {
        if (NowDrag)
        {
            return;
        }
        StageGridItem sideStage = GetSideStage(false);
        LobbyManager.Instance.ChangeBackColor(sideStage.BGShader);

        StartCoroutine(MoveRight());
    }

    IEnumerator MoveRight()
    {
        CoroutineHelper corHelper = new CoroutineHelper(this);

        NowDrag = true;

        // Before animating, the rightmost item jumps one slot left of the current leftmost item so
        // a stage is ready to slide in; the sibling moves keep leftObj and rightObj matched to the
        // two ends.
        Vector3 pos = leftObj.transform.localPosition;
        pos.x -= Space;
        rightObj.transform.localPosition = pos;
        rightObj.transform.SetAsFirstSibling();
        leftObj = rightObj;
        rightObj = transform.GetChild(transform.childCount - 1).gameObject;
        // Adding the count before the modulo keeps the index non-negative, e.g. 0 becomes 3 with 4
        // items.
        focusIndex = (focusIndex - 1 + GridItem.Count) % GridItem.Count;

        Util.DebugLog("Curr Stage: " + focusIndex);
        for (int i = 0; i < GridItem.Count; i++)
        {
            corHelper.StartSubTask(GridItem[i].MoveRight(Space));
        }
        // NowDrag stays true until every item's MoveRight subtask is done.
        yield return corHelper.WaitForAll();
        NowDrag = false;
    }

    IEnumerator MoveLeft()
    {
        CoroutineHelper corHelper = new CoroutineHelper(this);
        NowDrag = true;
        focusIndex = (focusIndex + 1 + GridItem.Count) % GridItem.Count;

        Util.DebugLog("Curr Stage: " + focusIndex);
        // Captured before the slide, because once every item shifts left this rightmost slot is
        // empty and the old leftmost item is moved into it afterwards.
        Vector3 pos = rightObj.transform.localPosition;
        for (int i = 0; i < GridItem.Count; i++)
        {
            corHelper.StartSubTask(GridItem[i].MoveLeft(Space));
        }
        yield return corHelper.WaitForAll();
        leftObj.transform.localPosition = pos;
        leftObj.transform.SetAsLastSibling();
        rightObj = leftObj;
        leftObj = transform.GetChild(0).gameObject;
        NowDrag = false;
    }
}
