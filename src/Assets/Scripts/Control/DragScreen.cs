/*
 * Turns pointer input on a screen area into block controls. A tap with no drag drops the blocks at
 * once, and each horizontal move of Gap pixels rotates them one step left or right. NowClick and
 * NowDrag tell a tap from a drag, and Gap doubles as the sensitivity exposed through a UI slider.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragScreen : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{
    private Vector2 slowStrPos;
    protected Vector2 slowMovePos;
    [Header("회전하게 되는 드래그 양")]
    public float Gap = 60;
    public float FastDragGap = 100f;
    private float currGap;
    private float fastCurrGap;
    private float fastTimeGap;
    private float fastStrTime;
    private float fastEndTime;
    private Vector2 fastStrPos;
    private Vector2 fastEndPos;
    public bool NowDrag { get; private set; }
    public bool NowClick { get; private set; }

    // Use this for initialization
    void Awake()
    {
        Gap = 60f;
        // Gap is forced to 60 and the slider set to 2.1 - 0.6 = 1.5, which is the value
        // DragSensibilityChange maps back to a Gap of 60.
        IngameManager.Instance.UImanager.DragSenseSlider.value = 2.1f - Gap * 0.01f;
        IngameManager.Instance.UImanager.SetDragValueText(Gap);
    }

    /// <summary>
    /// 세부적인 드래그 처리(기존 가로 드래그 유지)
    /// </summary>
    void StartSlowDrag(PointerEventData data)
    {
        currGap = 0;
        slowStrPos = data.position;
    }

    void SlowDragCheck(PointerEventData data)
    {
        //시작지점만 보면서

        //방향만 측정
        slowMovePos = data.position;
        // currGap is positive when the pointer has moved left of the start. Moving from x 500 to
        // 430 gives 70, which is at least the Gap of 60, so the blocks rotate left once. The start
        // then moves to 430, so another 60 pixels are needed for the next step. One event rotates
        // at most one step.
        currGap = slowStrPos.x - slowMovePos.x;
        if (IsSlowRightDrag())
        {
            IngameManager.Instance.RotateBlocks.RotateLength = 1;
            IngameManager.Instance.RotateBlocks.RotateRight();
            slowStrPos = slowMovePos;
            currGap = 0;
        }
        else if (IsSlowLeftDrag())
        {
            IngameManager.Instance.RotateBlocks.RotateLength = 1;
            IngameManager.Instance.RotateBlocks.RotateLeft();
            slowStrPos = slowMovePos;
            currGap = 0;
        }
    }

    void ResetSlowDrag()
    {
        IngameManager.Instance.RotateBlocks.RotateLength = 1;
        NowDrag = false;
        NowClick = false;
        currGap = 0;
        slowMovePos = Vector2.zero;
    }

    bool IsSlowRightDrag()
    {
        if (Mathf.Abs(currGap) >= Gap && currGap < 0)
            return true;
        else return false;
    }
    bool IsSlowLeftDrag()
    {
        if (Mathf.Abs(currGap) >= Gap && currGap > 0)
            return true;
        else return false;
    }

    public void DragSensibilityChange(float val)
    {
        if (!NowDrag)
        {
            Gap = (2.1f - val) * 100;
            IngameManager.Instance.UImanager.SetDragValueText(Gap);
        }
    }
    #region IPointerHandlers
    public void OnPointerDown(PointerEventData data)
    {
        if (NowDrag || IngameManager.Instance.StateCtrl.InputDisable)
        {
            NowClick = false;
            return;
        }

        NowClick = true;
        StartSlowDrag(data);
    }
    public void OnPointerUp(PointerEventData data)
    {
        if (IngameManager.Instance.StateCtrl.InputDisable)
            return;
        // OnDrag clears NowClick, so only a press released without any drag event drops the
        // blocks.
        if (NowClick && !NowDrag)
            IngameManager.Instance.DropBlocks.DropImmediate();
        currGap = 0;
        NowDrag = false;
        NowClick = false;
    }
    public void OnDrag(PointerEventData data)
    {
        NowClick = false;
        NowDrag = true;
        if (IngameManager.Instance.StateCtrl.InputDisable)
            return;
        SlowDragCheck(data);
    }
    public void OnEndDrag(PointerEventData data)
    {
        ResetSlowDrag();
    }
    #endregion
}
