/*
 * Builds and tracks the goals for each wave of a stage. Every wave gets the score goal, plus
 * random color-clear, one-shot group, combo and timed goals taken from the current theme's
 * per-wave type lists. Initialize chooses the theme from missionData at index stage*4+chapter,
 * copies its tables, builds a five-slot pool of reusable missions and, outside free mode, fills
 * wave 0. Match and score code report progress through the *Check methods, and IsAllMissionClear
 * decides when a wave is complete, stopping any running timer. The theme also provides the sky
 * gradient colors that BGChangeAnimation blends to at listed stages, and the turn or score rules
 * that trigger stone attacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionControl : MonoBehaviour
{
    /// <summary>
    /// The score and combo goals are single instances that are reset and reused every wave.
    /// </summary>
    private Mission scoreMission;
    private Mission comboMission;

    private int curStage;
    private int stageNumber;
    private int chapterNumber;

    /// <summary>
    /// Counts turns modulo AttackTurnCount for AttackTurnCheck.
    /// </summary>
    private int turnCount = 0;
    private int mixTurnCount = 0; //사용하려면 조건 필요함 (현재 없음)

    private IEnumerator timeAttackCor;

    /// <summary>
    /// A ring of five recycled Mission objects, with missionPoolCount as the next slot. A wave gets
    /// distinct objects only while it draws at most five from the pool.
    /// </summary>
    private Mission[] missionPool;
    private int missionPoolCount;
    /// <summary>
    /// Records colors already taken by block goals while ColorSort runs, and is emptied when it
    /// finishes.
    /// </summary>
    private Dictionary<Block.COLOR, int> colorSaver;

    /// <summary>
    /// Target score for each wave, indexed by wave number.
    /// </summary>
    private int[] targetScore;

    /// <summary>
    /// Holds two gradient colors per entry of bgChangeList, in consecutive pairs.
    /// </summary>
    private Color[] bgColorList;
    private int[] bgChangeList;
    
    /// <summary>
    /// -1 disables AttackTurnCheck until StageSet loads the theme's delay.
    /// </summary>
    private int AttackTurnCount = -1;

    private MissionItem timerItem;
    
    public ThemeMissionData[] missionData;
    public FreeMissionData freeMissionData;

    [HideInInspector]
    public ThemeMissionData curTheme;

    private int missionPoolSize = 5;
    private List<Mission> curMissionList = new List<Mission>();
    /// <summary>
    /// For each wave, the goal types it should contain, copied by reference from the theme.
    /// </summary>
    private Mission.MISSION_TYPE[][] mission_list;

    [HideInInspector]
    public bool onStoneMission; //돌 변환 미션 on / off

    [Space(20)]
    public Material skyMaterial;
    [Header("배경 색 변화에 걸리는 시간")]
    public float bgChangeTime;
    [Header("시간 제한 미션 아이콘 스프라이트")]
    public Sprite timeAttackIcon;

    private bool freeMode;

    // 프리모드
    bool onStoneDrop;          // 석블록 추가 하강
    int stoneDropCnt;
    bool onStoneUp;              // 석블록 추가 생성
    int stoneUpCnt;


    /// <summary>
    /// curTheme must be set before InitMissionList and StageSet, which both read it. The pool and
    /// the two fixed missions must exist before UpdateMissionList uses them. Example: stage 1,
    /// chapter 2 selects missionData[6].
    /// </summary>
    public void Initialize(int stageNum, int chapterNum)
    {
        freeMode = IngameManager.Instance.FreeMode;

        colorSaver = new Dictionary<Block.COLOR, int>();

        stageNumber = stageNum;
        chapterNumber = chapterNum;

        curTheme = missionData[stageNum * 4 + chapterNum];

        InitMissionList();

        turnCount = 0;

        StageSet(stageNum);

        MakeMissionPool();

        // These starting values are replaced before use: UpdateScoreMission sets the score target
        // and SetComboMission sets the combo goal.
        comboMission = new Mission(Block.COLOR.NONE, 10, 0, Mission.MISSION_TYPE.SCORE, null);
        scoreMission = new Mission(Block.COLOR.NONE, 10, 0, Mission.MISSION_TYPE.SCORE, null);

        if (!freeMode)
        {
            UpdateMissionList(0);
        }
    }

    void MakeMissionPool()
    {
        missionPool = new Mission[missionPoolSize];
        missionPoolCount = 0;

        for (int i = 0; i < missionPoolSize; ++i)
        {
            missionPool[i] = new Mission();
        }
    }

    void SetComboMission()
    {
        // The roll is 1 to 100. Example: with comboPercent4 = 10 and comboPercent3 = 30, rolls 1
        // to 10 give 4, rolls 11 to 40 give 3, and the rest give 2.
        int targetPer = Random.Range(1, 100 + 1);
        int targetCombo = 2;

        if (targetPer <= curTheme.comboPercent4)
        {
            targetCombo = 4;
        }
        else if (targetPer <= curTheme.comboPercent3 + curTheme.comboPercent4)
        {
            targetCombo = 3;
        }
        else
        {
            targetCombo = 2;
        }

        comboMission.SetMission(Block.COLOR.NONE, targetCombo, 1, Mission.MISSION_TYPE.COMBO, null);
    }

    Mission GetRandomDestMission()
    {
        Mission result = missionPool[missionPoolCount];
        missionPoolCount = (missionPoolCount + 1) % missionPoolSize;

        // The integer overload of Random.Range excludes its upper bound, so this picks colors 0 to
        // 4, while the +1 on the count makes destMissionMax reachable.
        int randColor = Random.Range(0, 5);
        Block.COLOR color = (Block.COLOR)randColor;
        int randomCount = Random.Range(curTheme.destMissionMin, curTheme.destMissionMax + 1);
        result.SetMission(color, randomCount, 0, Mission.MISSION_TYPE.COLOR_DEST, curTheme.blockIcon[randColor]);
        return result;
    }

    /// <summary>
    /// For one-shot goals, count is the group size required and time is how many such groups are
    /// needed.
    /// </summary>
    Mission GetRandomDestOneShot3Mission()
    {
        Mission result = missionPool[missionPoolCount];
        missionPoolCount = (missionPoolCount + 1) % missionPoolSize;

        int randColor = Random.Range(0, 5);
        Block.COLOR color = (Block.COLOR)randColor;
        int randomCount = Random.Range(curTheme.dest3MissionMin, curTheme.dest3MissionMax + 1);
        result.SetMission(color, 3, randomCount, Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_3, curTheme.blockIcon[randColor]);
        return result;
    }

    Mission GetRandomDestOneShot4Mission()
    {
        Mission result = missionPool[missionPoolCount];
        missionPoolCount = (missionPoolCount + 1) % missionPoolSize;

        int randColor = Random.Range(0, 5);
        Block.COLOR color = (Block.COLOR)randColor;
        int randomCount = Random.Range(curTheme.dest4MissionMin, curTheme.dest4MissionMax + 1);
        result.SetMission(color, 4, randomCount, Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_4, curTheme.blockIcon[randColor]);
        return result;
    }

    Mission GetRandomDestOneShot5Mission()
    {
        Mission result = missionPool[missionPoolCount];
        missionPoolCount = (missionPoolCount + 1) % missionPoolSize;

        int randColor = Random.Range(0, 5);
        Block.COLOR color = (Block.COLOR)randColor;
        int randomCount = Random.Range(curTheme.dest5MissionMin, curTheme.dest5MissionMax + 1);
        result.SetMission(color, 5, randomCount, Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_5, curTheme.blockIcon[randColor]);
        return result;
    }

    Mission GetRandomDestOneShot6Mission()
    {
        Mission result = missionPool[missionPoolCount];
        missionPoolCount = (missionPoolCount + 1) % missionPoolSize;

        int randColor = Random.Range(0, 5);
        Block.COLOR color = (Block.COLOR)randColor;
        int randomCount = Random.Range(curTheme.dest6MissionMin, curTheme.dest6MissionMax + 1);
        result.SetMission(color, 6, randomCount, Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_6, curTheme.blockIcon[randColor]);
        return result;
    }

    Mission GetRandomTimeMission(int count)
    {
        Mission result = missionPool[missionPoolCount];
        missionPoolCount = (missionPoolCount + 1) % missionPoolSize;

        // The float overload of Random.Range is used here, and the result is truncated. Example:
        // 10 × 3 × 0.5 gives 15.
        int randomCount = (int)(Random.Range(curTheme.timeMissionMin, curTheme.timeMissionMax) * count * curTheme.timeMissionRatio);

        result.SetMission(Block.COLOR.NONE, 0, randomCount, Mission.MISSION_TYPE.TIME_ATTACK, timeAttackIcon);

        return result;
    }

    /// <summary>
    /// MatchLogic calls this for each stored or reserved group. A group counts if it is at least
    /// the required size and matches the goal's color. Example: a goal of three 4-groups also
    /// counts a 5-group, and progress stops at time.
    /// </summary>
    public void DestOneShotMissionCheck(List<MatchBlock> list)
    {
        for (int i = 0; i < curMissionList.Count; i++)
        {
            if (!isOneShotMission(curMissionList[i].type) || curMissionList[i].clear)
                continue;

            Mission target = curMissionList[i];

            if (list.Count >= target.count && target.color == list[0].Color)
            {
                if (++target.checker >= target.time)
                {
                    target.checker = target.time;
                    target.clear = true;

                    target.UI.SetClear();
                }

                target.UIUpdate();
            }
        }
    }

    /// <summary>
    /// Adds cleared cells to matching color goals, capped at the target, and marks the goal clear
    /// once the cap is reached.
    /// </summary>
    public void DestMissionCheck(Block.COLOR col, int count)
    {
        for (int i = 0; i < curMissionList.Count; ++i)
        {
            if (curMissionList[i].type != Mission.MISSION_TYPE.COLOR_DEST || curMissionList[i].clear)
                continue;

            Mission target = curMissionList[i];

            if (target.color == col)
            {
                target.checker = Mathf.Min(target.count, target.checker + count);

                target.UIUpdate();

                if( target.checker >= target.count )
                {
                    target.clear = true;

                    target.UI.SetClear();
                }                
            }
        }
    }

    /// <summary>
    /// In free mode, the running total times ten feeds the stone thresholds instead of the score
    /// goal. Otherwise each increment adds to checker until it reaches count.
    /// </summary>
    public void ScoreMissionCheck(int score)
    {
        if (scoreMission.clear)
            return;

        if (freeMode)
        {
            FreeScoreCheck(IngameManager.Instance.ScoreCtrl.Score * 10);
            return;
        }

        scoreMission.checker += score;
        scoreMission.UI.SetProgress(scoreMission.checker, scoreMission.count, scoreMission.title);

        if (scoreMission.count <= scoreMission.checker)
        {
            scoreMission.clear = true;
            scoreMission.UI.SetClear();
        }
    }

    /// <summary>
    /// Clears on the first combo that reaches the target. Smaller combos do not add progress.
    /// </summary>
    public void ComboMissionCheck(int combo)
    {
        if (comboMission.clear)
            return;

        if (comboMission.count <= combo)
        {
            comboMission.checker = comboMission.time;
            comboMission.clear = true;
            comboMission.UI.SetClear();
            comboMission.UIUpdate();
        }
    }

    /// <summary>
    /// Has a side effect: when every goal is clear, any running timer is marked clear and stopped.
    /// </summary>
    public bool IsAllMissionClear()
    {
        for (int i = 0; i < curMissionList.Count; ++i)
        {
            if (!curMissionList[i].clear)
            {
                return false;
            }
        }

        if (timeAttackCor != null)
        {
            timerItem.SetClear();
            StopCoroutine(timeAttackCor);
            timeAttackCor = null;
            timerItem = null;
        }

        return true;
    }

    /// <summary>
    /// The score goal is always added first, followed by the goals listed for this wave. The
    /// analytics label packs stage and chapter as two digits each. Example: stage 0, chapter 1
    /// gives "0102", with wave "1".
    /// </summary>
    public void UpdateMissionList(int wave)
    {
        curStage = wave;

        onStoneMission = false;

        curMissionList.Clear();

        UpdateScoreMission( targetScore[wave] );
        curMissionList.Add( scoreMission );

        MissionStageCheck( wave );

        TrackController.Instance.TrackEvent(
            TrackController.CATEGORY.GAMEPLAY,
            "PlayWaveStart",
            string.Format( "{0:00}{1:00}", stageNumber + 1, chapterNumber + 1 ),
            ( wave + 1 ).ToString(),
            string.Empty, 0, string.Empty, 0, string.Empty, 0
        );
    }

    public List<Mission> GetMissionList()
    {
        return curMissionList;
    }

    void UpdateScoreMission( int score )
    {
        scoreMission.checker = 0;
        scoreMission.count = score;
        scoreMission.clear = false;
        // The title shows ten times the internal target. Example: a target of 150 is shown as
        // "+1500".
        scoreMission.title = "+" + ( score * 10 ).ToString();
    }

    void MissionStageCheck(int wave)
    {
        if (mission_list[wave] == null)
            return;

        int colorMissionCount = 0;
        bool getCombo = false;

        for (int i = 0; i < mission_list[wave].Length; ++i)
        {
            switch (mission_list[wave][i])
            {
                case Mission.MISSION_TYPE.TIME_ATTACK:
                    // The count passed in is the wave's number of goal types plus one, which
                    // scales the timer length.
                    curMissionList.Add(GetRandomTimeMission(mission_list[wave].Length + 1));
                    break;
                case Mission.MISSION_TYPE.COMBO:
                    // Only one combo goal per wave, because comboMission is a single shared
                    // instance.
                    if (getCombo)
                        break;
                    getCombo = true;
                    
                    SetComboMission();
                    curMissionList.Add(comboMission);
                    break;
                case Mission.MISSION_TYPE.STONE_BLOCK:
                    onStoneMission = true;
                    mixTurnCount = 0;                    
                    break;
                case Mission.MISSION_TYPE.COLOR_DEST:
                    curMissionList.Add(GetRandomDestMission());
                    colorMissionCount++;
                    break;
                case Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_3:
                    curMissionList.Add(GetRandomDestOneShot3Mission());
                    colorMissionCount++;
                    break;
                case Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_4:
                    curMissionList.Add(GetRandomDestOneShot4Mission());
                    colorMissionCount++;
                    break;
                case Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_5:
                    curMissionList.Add(GetRandomDestOneShot5Mission());
                    colorMissionCount++;
                    break;
                case Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_6:
                    curMissionList.Add(GetRandomDestOneShot6Mission());
                    colorMissionCount++;
                    break;
            }
        }
        
        if (colorMissionCount > 1)
            ColorSort();
    }

    /// <summary>
    /// Re-rolls the color of each block goal until no earlier block goal in this wave uses it. If
    /// all five colors are taken, the saver is emptied so the loop can still finish.
    /// </summary>
    void ColorSort()
    {
        for (int i = 0; i < curMissionList.Count; ++i)
        {
            if (IsBlockMission(curMissionList[i].type))
            {
                while (colorSaver.ContainsKey(curMissionList[i].color))
                {
                    int rand = Random.Range(0, 5);
                    Block.COLOR color = (Block.COLOR)rand;

                    curMissionList[i].SetMission(color, curMissionList[i].count, curMissionList[i].time, curMissionList[i].type, curTheme.blockIcon[rand]);

                    if (colorSaver.Count >= 5)
                    {
                        colorSaver.Clear();
                    }
                }

                colorSaver.Add(curMissionList[i].color, 1);
            }
        }

        colorSaver.Clear();
    }

    /// <summary>
    /// Restarting replaces any running countdown, so only one timer drives timerItem at a time.
    /// </summary>
    public void StartTimer(int time, MissionItem item)
    {
        if(timeAttackCor != null)
        {
            StopCoroutine(timeAttackCor);
        }

        timerItem = item;

        timeAttackCor = TimeAttackTimer(time);
        StartCoroutine(timeAttackCor);
    }

    /// <summary>
    /// Updates the fill every frame. When time runs out, it moves to GAME_OVER_CONTINUE unless
    /// adResurrection is set, in which case it moves to GAME_OVER_EFFECT.
    /// </summary>
    IEnumerator TimeAttackTimer(int time)
    {
        float timer = 0.0f;

        while (timer < time)
        {
            timer += Time.deltaTime;
            timerItem.SetTimerFill(timer, time);

            yield return null;
        }

        if(IngameManager.Instance.adResurrection == false)
        {
            IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.GAME_OVER_CONTINUE);
        }
        else
        {
            IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.GAME_OVER_EFFECT);
        }
    }

    public bool BGChangeCheck(int stage)
    {
        for (int i = 0; i < bgChangeList.Length; ++i)
        {
            if (bgChangeList[i] == stage)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Blends both sky colors from their current values to the stage's pair over bgChangeTime
    /// seconds, then sets the exact end colors because t can step past 1.
    /// </summary>
    public IEnumerator BGChangeAnimation(int stage)
    {
        Color oldcolor1 = skyMaterial.GetColor("_Color1");
        Color oldcolor2 = skyMaterial.GetColor("_Color2");

        int idx = FindColorIndex(stage);
        Color newcolor1 = bgColorList[idx];
        Color newcolor2 = bgColorList[idx + 1];

        float t = 0.0f;

        while (t < 1.0f)
        {
            skyMaterial.SetColor("_Color1", Color.Lerp(oldcolor1, newcolor1, t));
            skyMaterial.SetColor("_Color2", Color.Lerp(oldcolor2, newcolor2, t));
            yield return null;
            t += (Time.deltaTime / bgChangeTime);
        }

        skyMaterial.SetColor("_Color1", newcolor1);
        skyMaterial.SetColor("_Color2", newcolor2);
    }

    /// <summary>
    /// Entry i of bgChangeList maps to colors 2i and 2i+1. Example: a stage at index 1 uses colors
    /// 2 and 3. A stage not in the list falls back to 0.
    /// </summary>
    int FindColorIndex(int stage)
    {
        for (int i = 0; i < bgChangeList.Length; ++i)
        {
            if (bgChangeList[i] == stage)
            {
                return i * 2;
            }
        }

        return 0;
    }

    void InitMissionList()
    {
        mission_list = new Mission.MISSION_TYPE[curTheme.mission_types.Length][];

        for (int i = 0; i < curTheme.mission_types.Length; ++i)
        {
            mission_list[i] = curTheme.mission_types[i].mission;
        }
    }

    /// <summary>
    /// Returns true on every AttackTurnCount-th call. Example: with a delay of 3, calls 1 and 2
    /// return false and call 3 returns true.
    /// </summary>
    public bool AttackTurnCheck()
    {
        if (AttackTurnCount == -1)
            return false;

        turnCount = ( turnCount + 1 ) % AttackTurnCount;
        
        if (turnCount == 0)
            return true;

        return false;
    }

    /// <summary>
    /// Copies the theme's arrays by reference rather than duplicating them.
    /// </summary>
    void StageSet(int stage)
    {
        AttackTurnCount = curTheme.stageAttackDelay;
        targetScore = curTheme.targetScore;
        bgColorList = curTheme.bgColorList;
        bgChangeList = curTheme.bgChangeList;
    }

    public bool isStoneMixTurn()
    {
        if (mixTurnCount <= 0)
            return false;

        bool result = (0 == mixTurnCount);
        mixTurnCount = (mixTurnCount + 1) % curTheme.mixStoneDelay;

        return result;
    }

    /// <summary>
    /// The number of waves equals the number of per-wave type lists in the theme.
    /// </summary>
    public int GetMaxStage()
    {
        return curTheme.mission_types.Length;
    }

    public float GetBaseSpeed()
    {
        if (!freeMode)
            return curTheme.baseDropSpeed;

        return freeMissionData.baseDropSpeed;
    }

    bool IsBlockMission(Mission.MISSION_TYPE type)
    {
        if (type == Mission.MISSION_TYPE.COLOR_DEST ||
            type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_3 ||
            type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_4 ||
            type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_5 ||
            type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_6)
            return true;
        return false;
    }

    /// <summary>
    /// Covers the four one-shot types. Plain COLOR_DEST is a block goal but not a one-shot.
    /// </summary>
    bool isOneShotMission(Mission.MISSION_TYPE type)
    {
        if (type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_3 ||
            type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_4 ||
            type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_5 ||
            type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_6)
            return true;
        return false;
    }

    /// <summary>
    /// Each threshold switches its attack on once and restarts its counter. Later calls above the
    /// threshold do not reset it.
    /// </summary>
    void FreeScoreCheck(int _score)
    {
        if(_score >= freeMissionData.StoneDropStartScore && !onStoneDrop)
        {
            onStoneDrop = true;
            stoneDropCnt = 0;
        }

        if (_score >= freeMissionData.StoneUpStartScore && !onStoneUp)
        {
            onStoneUp = true;
            stoneUpCnt = 0;
        }

    }

    /// <summary>
    /// Example: with StoneDropInterval 4, every fourth call after activation creates the drop
    /// attack and resets the counter.
    /// </summary>
    public void FreeModeAttackCheck()
    {
        if (onStoneDrop)
        {
            if (++stoneDropCnt >= freeMissionData.StoneDropInterval)
            {
                stoneDropCnt = 0;
                IngameManager.Instance.AtkCtrl.CreateAttack(2, AttackAction.TYPE.ATTACK_BLOCK_ONE);
            }
        }

        if (onStoneUp)
        {
            if (++stoneUpCnt >= freeMissionData.StoneUpInterval)
            {
                stoneUpCnt = 0;
                IngameManager.Instance.AtkCtrl.CreateAttack(2, AttackAction.TYPE.PUSH_UP_ONE);
            }
        }
    }
}
