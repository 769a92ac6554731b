/*
 * Runs a slot-machine style reel of character sprites. StartRotation builds one grid item per
 * store profile, shuffles their sprites, and starts a coroutine that scrolls the items downward
 * for the given time, moving the bottom item back to the top. Near the end it picks the item
 * nearest the centre at or above it and hands that sprite to DataManager.SetEnemySprite. After a
 * short pause it snaps that item and its two neighbours into place. StartRotation must come first,
 * since it creates the list the other methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotEffect : MonoBehaviour
{
    public GameObject EnemyObject;
    public Transform GridTrans;

    public float YSize = 120;

    private List<GameObject> enemyList;
    private float searchTime;
    private CharacterItemInfo temp;

    public void StartRotation(float time)
    {
        temp = transform.GetComponent<CharacterItemInfo>();
        enemyList = new List<GameObject>();
        searchTime = time;

        InstancingEnemyObj();
        StartCoroutine(Rotate());
    }

    void InstancingEnemyObj()
    {
        CharacterItemInfo[] characters = DataManager.Instance.StoreProfiles;
        GameObject enemy = null;
        for (int i = 0; i < characters.Length; i++)
        {
            enemy = GameObject.Instantiate(EnemyObject, GridTrans);
            enemy.GetComponent<Image>().sprite = characters[i].CharacterSpr;
            // Items start one YSize apart from -YSize upward: index 0 sits below the centre, index
            // 1 at the centre and index 2 above.
            enemy.transform.localPosition = new Vector3(0, (i - 1) * YSize, 0);
            enemy.name = i.ToString();
            enemyList.Add(enemy);

        }

        ShuffleEnemy();
    }

    /// <summary>
    /// Only sprites move between items; positions and names keep their creation order. Each of the
    /// 30 passes swaps item 0 with a random item from index 1 up, since the int Random.Range
    /// excludes its upper bound.
    /// </summary>
    void ShuffleEnemy()
    {
        for (int i = 0; i < 30; i++)
        {
            int randIdx = Random.Range(1, enemyList.Count);

            Sprite tempSpr = enemyList[0].GetComponent<Image>().sprite;
            enemyList[0].GetComponent<Image>().sprite = enemyList[randIdx].GetComponent<Image>().sprite;
            enemyList[randIdx].GetComponent<Image>().sprite = tempSpr;
        }
    }

    IEnumerator Rotate()
    {
        float tick = 0;
        float updateTime = 0.01f;
        float updateTick = 0;
        // moveVal is how far every item moves per step, and moveGap is the number of steps that
        // add up to about one slot height. For example, YSize 120 and SlotSpeed 0.25 give a
        // moveVal of 30 and a moveGap of 4.
        float moveVal = LobbyManager.Instance.SlotSpeed * YSize;
        float lastSlow = 0.2f;
        
        int moveGap = Util.RoundToInt(YSize / moveVal);
        int moveCount = 0;

        // The last lastSlow seconds are left out of the scrolling phase and spent waiting after
        // the pick.
        float normalRot = searchTime - lastSlow;

        // Normal Speed
        while (tick < normalRot)
        {
            // Y Position Update
            if(updateTick >= updateTime)
            {
                // At most one step happens per frame, because updateTick is reset to zero rather
                // than reduced by updateTime.
                for(int i = 0; i < enemyList.Count; i++)
                {
                    Vector3 nextPos = enemyList[i].transform.localPosition;
                    nextPos.y -= moveVal;
                    enemyList[i].transform.localPosition = nextPos;
                }

                updateTick = 0;
                ++moveCount;
            }

            // After one slot height of travel, the first sibling is the lowest item. It is moved
            // one YSize above the last sibling and made last, so sibling order stays bottom to top
            // and the reel wraps.
            if (moveCount >= moveGap)
            {
                Transform child = GridTrans.GetChild(0);
                Vector3 changePos = GridTrans.GetChild(GridTrans.childCount - 1).localPosition;
                changePos.y += YSize;
                child.localPosition = changePos;
                child.SetAsLastSibling();
                moveCount = 0;
            }

            updateTick += Time.deltaTime;
            tick += Time.deltaTime;

            yield return null;
        }


        tick = 0;

        int nearidx = GetNearChild();

        // The sprite is chosen here, before the pause, from the item nearest the centre.
        DataManager.Instance.SetEnemySprite(GridTrans.GetChild(nearidx).GetComponent<Image>().sprite);

        yield return new WaitForSeconds(lastSlow);

        // Indices wrap by childCount, so for the first or last sibling the neighbour comes from
        // the other end. Only these three items are repositioned.
        GridTrans.GetChild((nearidx + 1) % GridTrans.childCount).localPosition = new Vector3(0, YSize, 0);
        GridTrans.GetChild(nearidx).localPosition = Vector3.zero;
        GridTrans.GetChild((nearidx - 1 + GridTrans.childCount) % GridTrans.childCount).localPosition = new Vector3(0, -YSize, 0);
    }

    int GetNearChild()
    {
        // Only items within 10000 units of the origin and at or above it count. If none qualifies,
        // index 0 is returned.
        float size = 10000;
        int idx = 0;
        Transform child;

        for(int i = 0; i < GridTrans.childCount; i++)
        {
            child = GridTrans.GetChild(i);

            if(Vector3.Distance(Vector3.zero, child.localPosition) < size)
            {
                if(child.localPosition.y >= 0)
                {
                    idx = i;
                    size = Vector3.Distance(Vector3.zero, child.localPosition);
                }
            }
        }
        return idx;
    }
}
