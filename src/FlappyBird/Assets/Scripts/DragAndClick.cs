/*
 * Turns the first touch into game input each frame. A quick, short tap rotates colors; a
 * horizontal swipe rotates the blocks one step left or right; a mostly vertical swipe, up or down,
 * drops the piece at once. Distances are measured from beginPos, which is reset after each
 * recognised step, so a long drag fires repeated steps. Thresholds come from the user's drag
 * sensitivity, and actions are skipped while the state controller disables input.
 */
using UnityEngine;

public class DragAndClick : MonoBehaviour
{
    public Camera TouchCamera;

    public float Gap { get; private set; }
    public static bool NowDrag { get; private set; }

    private Touch touch;
    private Vector2 beginPos;
    private Vector2 clickBeginPos;
    private Vector2 endPos;
    private Vector2 movePos;
    private float beginTime, endTime;
    private float hMoveVal, vMoveVal, moveLength, clickGap;
    private float rotateHMoveGap, rotateVMoveGap, dropHMoveGap, dropVMoveGap;
    private float timeGap;

    private void Start()
    {
        // set by user
        Gap = DataManager.Instance.DragSensitivity;

        // For example, with Gap at 50 px, any gesture first needs 50 px of total movement. A
        // rotate then needs at least 35 px sideways and under 50 px vertically. A drop needs at
        // least 80 px vertically and under 50 px sideways.
        rotateHMoveGap = Gap * 0.7f;
        rotateVMoveGap = Gap;
        dropHMoveGap = Gap;
        dropVMoveGap = Gap * 1.6f;
        clickGap = 10.0f;
        Util.DebugLog("CurrDrag sense: " + Gap);
    }

    public static void ResetDrag()
    {
        NowDrag = false;
    }

    private void Update()
    {
        // While input is disabled, the origin follows the touch stored from the previous frame, so
        // movement made during that time does not count once input returns.
        if (IngameManager.Instance.StateCtrl.InputDisable && Input.touchCount > 0)
        {
            beginPos = touch.position;
        }

        if (Input.touchCount <= 0)
        {
            NowDrag = false;
        }

        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Ended)
            {
                endTime = Time.time;
                timeGap = endTime - beginTime;
                endPos = touch.position;
                movePos = touch.position;
                beginPos = touch.position;

                // A tap must end within 10 px of where it began on both axes and within 0.35 s.
                if (!IngameManager.Instance.StateCtrl.InputDisable &&
                    !NowDrag &&
                    Mathf.Abs(clickBeginPos.x - endPos.x) < clickGap &&
                    Mathf.Abs(clickBeginPos.y - endPos.y) < clickGap &&
                    timeGap < 0.35f)
                {
                    IngameManager.Instance.ColorRotate();
                }

                NowDrag = false;
            }

            if (touch.phase == TouchPhase.Began)
            {
                beginTime = Time.time;
                clickBeginPos = touch.position;
                beginPos = touch.position;
                movePos = touch.position;
            }

            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                movePos = touch.position;
                moveLength = Vector2.Distance(movePos, beginPos);

                hMoveVal = Mathf.Abs(movePos.x - beginPos.x);
                vMoveVal = Mathf.Abs(movePos.y - beginPos.y);

                // At most one action runs per frame, because each one fires and then returns.
                if (moveLength >= Gap)
                {
                    if (movePos.x > beginPos.x && hMoveVal >= rotateHMoveGap && vMoveVal < rotateVMoveGap)
                    {
                        beginPos = movePos;

                        if (!IngameManager.Instance.StateCtrl.InputDisable)
                        {
                            IngameManager.Instance.RotateBlocks.RotateLength = 1;
                            IngameManager.Instance.RotateBlocks.RotateRight();
                            return;
                        }
                    }

                    if (movePos.x < beginPos.x && hMoveVal >= rotateHMoveGap && vMoveVal < rotateVMoveGap)
                    {
                        beginPos = movePos;

                        if (!IngameManager.Instance.StateCtrl.InputDisable)
                        {
                            IngameManager.Instance.RotateBlocks.RotateLength = 1;
                            IngameManager.Instance.RotateBlocks.RotateLeft();
                            return;
                        }
                    }

                    if (hMoveVal < dropHMoveGap && vMoveVal >= dropVMoveGap)
                    {
                        beginPos = movePos;

                        if (!IngameManager.Instance.StateCtrl.InputDisable)
                        {
                            IngameManager.Instance.DropBlocks.DropImmediate();
                            return;
                        }
                    }

                    // Movement past Gap that matches no gesture, such as a diagonal, still moves
                    // the origin.
                    beginPos = movePos;
                }
            }
        }
    }
}
