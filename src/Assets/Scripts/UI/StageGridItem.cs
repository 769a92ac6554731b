/*
 * Represents one stage in the lobby's stage carousel. Initialize builds rotated copies of the
 * block, snapshots the background shader values and computes the lock state. UpdateStage
 * recomputes that state when the focused stage index changes and spins only the focused item.
 * State is set only for the stage whose StageNumber equals the focus index. CanEnterNow checks
 * entry against a saved unlock index or the player's diamond count from DataManager. MoveRight and
 * MoveLeft slide the item over LobbyManager's StageDragTime and then invoke the callback stored by
 * Initialize, so Initialize must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Bundles the background colours and shader parameters so they can be handed around as one value.
/// </summary>
public struct BGShaderInfo
{
    public Color One;
    public Color Two;
    public float Intense;
    public float Exponent;
    public float Pitch;
    public float Yaw;

    public BGShaderInfo(Color one, Color two, float i, float e, float p, float y)
    {
        One = one;
        Two = two;
        Intense = i;
        Exponent = e;
        Pitch = p;
        Yaw = y;
    }
}

public class StageGridItem : MonoBehaviour
{
    public Block Cube;

    [Header("스테이지 이름")]
    public string StageName;
    [Header("스테이지 숫자 - 0부터 시작, 로비에서 몇번째로 보여줄지 나타내는 숫자.")]
    public int StageNumber;

    [Space(10)]
    [Header("스테이지 오픈 조건- 항상열림, 다이아, 플레이타임, 페이스북 등..")]
    public OPEN_CONDITION Condition;

    [Header("테마를 여는데 필요한 금액")]
    public int openPrice;

    [Header("배경 색상")]
    public Color One;
    public Color Two;
    public float Intense;
    public float Exponent;
    public float Pitch;
    public float Yaw;

    [Header("블럭 색상이 증가하는 웨이브 단계(2개 입력: 0~ 첫번째값, 첫번째 값~ 두번째 값)")]
    public int[] StageBlockColorWaves;

    public bool IsOpen { get; private set; }
    public bool ShowConditionSlider { get; private set; }
    public int CurrentConditionNum { get; private set; }
    public BGShaderInfo BGShader { get; private set; }

    /// <summary>
    /// Only the DIAMOND condition reads this: CanEnterNow allows entry when the diamond count is at
    /// least this value.
    /// </summary>
    public int MinimumDia = 100;              // 맨 아래 자리에서 최소 얼마만큼의 재화가 있어야 들어갈 수 있는지.
    public int MaximumDia = 200;              // 맨 아래 자리에서 얼마만큼의 재화가 필요해지는 지.

    public int BettingDia = 150;             // 한번 입장료의 다이아 개수.
    [Header("게임 종료후 보상금 비율 (%). 이겼을때- 상금 *(%) 졌을때 - 입장료 *(%)")]
    public float RecoupPercent = 0.1f;
    public bool FreeMode;

    private Animator cubeAnim;
    private StageChangeCallback stgCallback;

    public enum OPEN_CONDITION : int
    {
        DIAMOND = 0,

        LOCK_ALWAYS, // 무조건 잠겨야 하는 상태. (데이터가 셋팅되지 않았거나 기타 예기치 못한 경우에 뜸)
        NONE,
        UNLOCK, //개발자를 위한 테마 해금 조건.
    }

    /// <summary>
    /// The Animator has to be fetched before InstancingBlock, because every spawned block copies
    /// its controller. BGShader is a snapshot of the inspector values at this moment, so later
    /// edits to One, Two and the others do not reach it. The name prefix is added on each call, so
    /// calling this twice prefixes twice.
    /// </summary>
    public void Initialize(StageChangeCallback callback, int focus)
    {
        stgCallback = callback;

        cubeAnim = GetComponent<Animator>();
        InstancingBlock();

        BGShader = new BGShaderInfo(One, Two, Intense, Exponent, Pitch, Yaw);

        SetStageState(focus);

        if (!FreeMode)
        {
            StageName = string.Format("WORLD {0}", StageName);
        }
    }

    /// <summary>
    /// Instantiates every BlockObj entry except the last under the child named "Cube", each turned
    /// 30 degrees more than the one before it. For example, entries 0, 1 and 2 get Y angles -30, 0
    /// and 30.
    /// </summary>
    private void InstancingBlock()
    {
        GameObject targetObj = null;
        float offset = -30;
        for (int i = 0; i < Cube.BlockObj.Length - 1; ++i)
        {
            targetObj = Instantiate(Cube.BlockObj[i], transform.Find("Cube"));
            targetObj.transform.localPosition = Vector3.zero;
            targetObj.transform.localEulerAngles = new Vector3(0, offset + (30 * i), 0);
            targetObj.transform.localScale = Vector3.one;
            targetObj.GetComponent<Animator>().runtimeAnimatorController = cubeAnim.runtimeAnimatorController;
            targetObj.GetComponent<Animator>().enabled = true;
            targetObj = null;
        }
    }

    /// <summary>
    /// Every item is reset to Y -30, but only the focused one resumes spinning. The coroutine is
    /// started by name so that StopCoroutine("RotateSelf") can stop it; a string stop does not
    /// reach coroutines started from an IEnumerator.
    /// </summary>
    public void UpdateStage(int focus)
    {
        SetStageState(focus);

        StopCoroutine("RotateSelf");
        transform.localEulerAngles = new Vector3(0, -30, 0);

        if (StageNumber == focus)
        {
            CanEnterNow();
            StartCoroutine("RotateSelf");
        }
    }

    #region [ Market ]

    public bool CanBuy()
    {
        return DataManager.Instance.Diamond >= openPrice;
    }

    #endregion

    /// <summary>
    /// UNLOCK opens when the saved theme index is at least StageNumber; for example, a saved value
    /// of 2 opens stages 0 to 2. DIAMOND also records the current diamond count for display. Any
    /// other condition, including NONE, returns false here.
    /// </summary>
    public bool CanEnterNow()
    {
        switch (Condition)
        {
            case OPEN_CONDITION.UNLOCK:
                if(Util.LoadIntData(DataManager.Instance.KEY_OPENTHEME) >= StageNumber)
                {
                    return true;
                }
                return false;
            case OPEN_CONDITION.DIAMOND:
                CurrentConditionNum = DataManager.Instance.Diamond;
				if (DataManager.Instance.Diamond >= MinimumDia)
				{
					return true;
				}
				return false;
        }

        return false;
    }

    /// <summary>
    /// Stages other than the focused one return early and keep their previous IsOpen and
    /// CurrentConditionNum. Every condition except LOCK_ALWAYS marks the stage open. The condition
    /// number holds diamonds only for DIAMOND and is 0 otherwise.
    /// </summary>
    private void SetStageState(int focus)
    {
        if (StageNumber != focus)
            return;

        if (Condition != OPEN_CONDITION.LOCK_ALWAYS)
            IsOpen = true;

        ShowConditionSlider = false;
        switch (Condition)
        {
            case OPEN_CONDITION.DIAMOND:
                CurrentConditionNum = DataManager.Instance.Diamond;
                break;
			case OPEN_CONDITION.LOCK_ALWAYS:
                IsOpen = false;
                CurrentConditionNum = 0;
                break;
			default:
                CurrentConditionNum = 0;
                break;
        }
    }

    /// <summary>
    /// Spins the item at 10 degrees per second around Y, frame-rate independent, until UpdateStage
    /// stops it.
    /// </summary>
    private IEnumerator RotateSelf()
    {
        float speed = 10;
        Vector3 rot = transform.localEulerAngles;

        while (true)
        {
            rot.y += speed * Time.deltaTime;
            transform.localEulerAngles = rot;
            yield return null;
        }
    }

    #region [ Position Change ]

    /// <summary>
    /// Moves linearly at moveVal units per second. For example, space 100 with a drag time of 0.5
    /// gives 200 per second. The last frame can stop short of the target, so the position is
    /// snapped to target before the callback fires. A drag time of 0 skips the loop and jumps
    /// straight to the target.
    /// </summary>
    public IEnumerator MoveRight(float space)
    {
        float tick = 0;
        Vector3 start = transform.localPosition;
        Vector3 move = start;
        Vector3 target = start;
        target.x += space;

        float moveVal = (target.x - start.x) / LobbyManager.Instance.StageDragTime;

        while (tick < LobbyManager.Instance.StageDragTime)
        {
            move.x = start.x + (moveVal * tick);
            transform.localPosition = move;
            tick += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = target;
        stgCallback();
        yield break;
    }

    /// <summary>
    /// Mirrors MoveRight with a negative offset. Here moveVal is negative, for example -200 per
    /// second for space 100 over 0.5 seconds.
    /// </summary>
    public IEnumerator MoveLeft(float space)
    {
        float tick = 0;
        Vector3 start = transform.localPosition;
        Vector3 move = start;
        Vector3 target = start;
        target.x -= space;

        float moveVal = (target.x - start.x) / LobbyManager.Instance.StageDragTime;

        while (tick < LobbyManager.Instance.StageDragTime)
        {
            move.x = start.x + (moveVal * tick);
            transform.localPosition = move;
            tick += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = target;
        stgCallback();
        yield break;
    }
    #endregion
}
