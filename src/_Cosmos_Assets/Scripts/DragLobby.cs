/*
 * Turns horizontal pointer drags in the lobby into stage steps. Pointer down records the start
 * position, and each drag event measures the x distance from it. Once that distance reaches Gap
 * pixels, the script holds the lobby screen, tells the UI and stage grid to move one stage, and
 * restarts measuring. Drags are ignored while the lobby holds the screen or the stage grid is
 * moving.
 */
using UnityEngine;



using UnityEngine.EventSystems;
public class DragLobby : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{


    public float Gap { get; private set; }

    public bool NowDrag { get; private set; }
    public bool NowClick { get; private set; }

    private Vector2 slowStrPos;
    protected Vector2 slowMovePos;
    private float currGap;

    private void Awake()
    {
        // The screen-pixel distance a drag must cover for one stage step.
        Gap = 60f;
    }


    public void OnPointerDown(PointerEventData data)
    {
        // A press during a drag or a hold does not count as a click and leaves the start point
        // unchanged.
        if (NowDrag || LobbyManager.Instance.HoldScreen)
        {
            NowClick = false;
            return;
        }
        NowClick = true;

        StartSlowDrag(data);
    }

    public void OnPointerUp(PointerEventData data)
    {
        // While the stage grid is moving, the drag flags are kept as they are.
        if (LobbyManager.Instance.StageList.NowDrag)
        {
            return;
        }

        currGap = 0;
        NowDrag = false;
        NowClick = false;
    }

    public void OnDrag(PointerEventData data)
    {
        NowClick = false;
        NowDrag = true;
        if (LobbyManager.Instance.StageList.NowDrag)
        {
            return;
        }

        if (LobbyManager.Instance.HoldScreen)
        {
            return;
        }

        SlowDragCheck(data);
    }

    public void OnEndDrag(PointerEventData data)
    {
        ResetSlowDrag();
    }

    void StartSlowDrag(PointerEventData data)
    {
        currGap = 0;
        slowStrPos = data.position;
    }
    void SlowDragCheck(PointerEventData data)
    {
        slowMovePos = data.position;
        // A positive gap means the pointer moved left. Start x 500 and current x 430 give 70,
        // which is at least 60, so DragLeft runs.
        currGap = slowStrPos.x - slowMovePos.x;

        if (IsSlowRightDrag())
        {
            LobbyManager.Instance.SetHoldScreen(true);
            LobbyManager.Instance.UImanager.DragStart();
            LobbyManager.Instance.StageList.DragRight();
            // Moving the start point makes a long drag step once per further Gap covered, not once
            // per event.
            slowStrPos = slowMovePos;
            currGap = 0;
        }
        else
        if (IsSlowLeftDrag())
        {
            LobbyManager.Instance.SetHoldScreen(true);
            LobbyManager.Instance.UImanager.DragStart();
            LobbyManager.Instance.StageList.DragLeft();
            slowStrPos = slowMovePos;
            currGap = 0;
        }
        else
        {
            return;
        }
    }

    void ResetSlowDrag()
    {
        NowDrag = false;
        NowClick = false;
        currGap = 0;
        slowMovePos = Vector2.zero;
    }

    bool IsSlowRightDrag()
    {
        if (Mathf.Abs(currGap) >= Gap)
        {
            if (currGap < 0)
                return true;
        }
        return false;
    }
    bool IsSlowLeftDrag()
    {
        if (Mathf.Abs(currGap) >= Gap)
        {
            if (currGap > 0)
                return true;
        }
        return false;
    }
}
