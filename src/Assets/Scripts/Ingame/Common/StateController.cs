/*
 * Runs one game session as a chain of coroutine states. StateStart begins at CAMERA_EFFECT. When
 * each state coroutine is done, it sets CurrentState and calls StateChange, which stops the
 * running state coroutine and starts the one for the new state. A normal turn goes camera effect,
 * mission update (skipped in free mode), create, slow drop, drop and stop, then loops through
 * check, destroy or color change, and after-drop until no match is left; score then starts the
 * next turn, an attack display or the game-over path. The block's fall runs as a separate
 * coroutine held in dropDownCor, and a forced floor rotation sets nowRotateForce, which each state
 * that calls WaitForceRotate waits out before going on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateController : MonoBehaviour {

    /// <summary>
    /// Names the states StateChange dispatches on; NONE is the value held until StateStart runs,
    /// and only states with a case in StateChange have a coroutine.
    /// </summary>
    public enum STATE {
        MISSION_UPDATE,
        CREATE,
        SLOW_DROP,
        DROP,
        ROTATE,
        SLOW_ROTATE,
        STOP,
        CHECK,
        DESTROY,
        DESTROY_EFFECT,
        COLOR_CHANGE,
        DESTROY_COLOR_CHANGE_AFTER,
        AFTER_DROP,
        CAMERA_EFFECT,
        SCORE,
        GAME_OVER,
        IMMEDIATE_DROP,
        WAIT_FORCE_ROTATE,
        WARNING_ATTACKED,
        ATTACK,
        PUSH_UP,
        WAIT_RESURRECTION,
        AD_RESURRECTION,
        GAME_OVER_EFFECT,
        GAME_OVER_CONTINUE,
        NONE
    }

    bool dropSoundPlay = false;
    /// <summary>
    /// Gates RotateBlockForce: while true, forced rotations are ignored. States clear it when the
    /// player may act and set it during placement, checks and rotations; it starts true so no input
    /// is taken before the first state runs.
    /// </summary>
    public bool InputDisable = true;
    /// <summary>
    /// Color groups found by the last match check; CheckBlock or DestroyColorChangeAfter fills it,
    /// and DestroyBlock and DestroyColorChangeAfter walk it to remove blocks.
    /// </summary>
    Dictionary<Block.COLOR, List<MatchBlock>> matchBlockDic;
    /// <summary>
    /// dropDownCor is the fall animation of the current block, and each path stops it before
    /// assigning a new one so a single animation moves the block; stateCor is the running state
    /// coroutine that StateChange replaces.
    /// </summary>
    IEnumerator dropDownCor, stateCor;

    /// <summary>
    /// True while RotateForceAction animates the floor; WaitForceRotate holds state coroutines and
    /// RotateBlockForce rejects new requests until it is false again.
    /// </summary>
    bool nowRotateForce = false;
    /// <summary>
    /// Time spent in the slow-drop phase of the current turn, summed across DropDownSlowLerp runs.
    /// It is reset in CreateBlock, SlowDropBlock and DropBlock but not on SLOW_ROTATE, so a
    /// rotation does not extend the slow phase beyond DropDelay.
    /// </summary>
    float slowDropTicker = 0f;

    public STATE CurrentState = STATE.NONE;
    bool tutorialShow;

    /// <summary>
    /// Strongest line clear earned by color changes in this turn; reset to NONE in CreateBlock,
    /// raised only by ColorChange, and read for the bonus score and the attack text.
    /// </summary>
    AttackControl.DESTROY_TYPE currentDestType = AttackControl.DESTROY_TYPE.NONE;

    bool doAttack;
    int beforeScore;
    int afterScore;
    /// <summary>
    /// Set once the color-change starting blocks are darkened, so a repeated CHECK in the same
    /// chain does not darken them again; cleared when a turn is created and after the color change
    /// resolves.
    /// </summary>
    bool nowBlockdark;

    /// <summary>
    /// Marks a turn that began with a push-up or attack-block drop. MissionUpdate and the free-mode
    /// branch of CheckBlock read and clear it, skipping their attack check (and, in free mode, the
    /// speed-up) for that turn.
    /// </summary>
    bool afterAttack = false;

    public bool timerStop = false;

    /// <summary>
    /// World and chapter indices cached at StateStart for the tracking events sent on continue, on
    /// the continue prompt and on wave clear.
    /// </summary>
    int worldNumber;
    int chapterNumber;

    /// <summary>
    /// Input stays locked from creation until a state coroutine clears it.
    /// </summary>
    void Awake() {
        InputDisable = true;
    }

    /// <summary>
    /// Entry point for a session. Tracking labels use 1-based two-digit numbers, so world 0 and
    /// chapter 2 give "0103". Any leftover fall animation is stopped and match data cleared before
    /// the timer starts and the chain begins at CAMERA_EFFECT.
    /// </summary>
    public void StateStart(int worldNum) {
        worldNumber = worldNum;
        chapterNumber = IngameManager.Instance.ChapterNum;
        TrackController.Instance.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "PlayWorldStart", string.Format("{0:00}{1:00}", worldNum + 1, chapterNumber + 1));
        TrackController.Instance.TrackEvent(TrackController.CATEGORY.FUNNEL, string.Format("Wrd{0:00}St{1:00}Wv{2:00}Start", worldNum + 1, chapterNumber + 1, IngameManager.Instance.CurStageCount));
        TrackController.Instance.TrackCohort(1, worldNum + 1);
        DataManager.Instance.AddPlayCount();

        if (dropDownCor != null)
            StopCoroutine(dropDownCor);
        dropDownCor = null;
        IngameManager.Instance.Matchlogics.ClearMatchInfos();
        Timer.Instance.StartTimer();
        CurrentState = STATE.CAMERA_EFFECT;
        StateChange();
    }

    void StateChange() {

        // Most state coroutines call StateChange as their last step, so the coroutine stopped here
        // is usually the caller itself, with nothing left to run. When outside code calls it, for
        // instance to enter ROTATE, this cancels the running state part way, and the new state
        // carries on from there.
        if (stateCor != null)
            StopCoroutine(stateCor);
        switch (CurrentState) {
            case STATE.CAMERA_EFFECT:
                stateCor = CameraEffect();
                break;
            case STATE.MISSION_UPDATE:
                stateCor = MissionUpdate();
                break;
            case STATE.CREATE:
                stateCor = CreateBlock();
                break;
            case STATE.SLOW_DROP:
                stateCor = SlowDropBlock();
                break;
            case STATE.DROP:
                stateCor = DropBlock();
                break;
            case STATE.ROTATE:
                stateCor = RotateBlock();
                break;
            case STATE.SLOW_ROTATE:
                stateCor = SlowRotateBlock();
                break;
            case STATE.STOP:
                stateCor = StopBlock();
                break;
            case STATE.CHECK:
                stateCor = CheckBlock();
                break;
            case STATE.DESTROY:
                stateCor = DestroyBlock();
                break;
            case STATE.AFTER_DROP:
                stateCor = AfterDrop();
                break;
            case STATE.COLOR_CHANGE:
                stateCor = ColorChange();
                break;
            case STATE.DESTROY_COLOR_CHANGE_AFTER:
                stateCor = DestroyColorChangeAfter();
                break;
            case STATE.SCORE:
                stateCor = ScoreUpdate();
                break;
            case STATE.GAME_OVER_CONTINUE:
                stateCor = GameOverContinue();
                break;
            case STATE.GAME_OVER:
                stateCor = GameOver();
                break;
            case STATE.IMMEDIATE_DROP:
                stateCor = ImmediateDrop();
                break;
            case STATE.WARNING_ATTACKED:
                stateCor = WarningAttacked();
                break;
            case STATE.ATTACK:
                stateCor = AttackEnemy();
                break;
            case STATE.PUSH_UP:
                stateCor = PushUpBlocks();
                break;
            case STATE.WAIT_RESURRECTION:
                stateCor = WaitResurrection();
                break;
            case STATE.AD_RESURRECTION:
                stateCor = Resurrection();
                break;
            case STATE.GAME_OVER_EFFECT:
                stateCor = GameOverEffect();
                break;
        }

        StartCoroutine(stateCor);
    }

    /// <summary>
    /// Lets other code enter a state directly; ROTATE, SLOW_ROTATE, IMMEDIATE_DROP,
    /// WARNING_ATTACKED, WAIT_RESURRECTION and AD_RESURRECTION are reached only this way, as no
    /// state here moves to them.
    /// </summary>
    public void StateChange(STATE state) {
        CurrentState = state;
        StateChange();
    }

    /// <summary>
    /// Starts a turn: resets per-turn flags, updates attacks and the wave display, spawns the next
    /// block, then routes the turn. A pending push-up attack goes to PUSH_UP, and an attack-block
    /// drop skips the slow phase and goes straight to DROP; both mark afterAttack. Otherwise the
    /// slow-drop timer is zeroed and SLOW_DROP begins.
    /// </summary>
    IEnumerator CreateBlock() {

        // Each state waits here for any forced floor rotation to finish, so its board updates do
        // not start while the floor is turning.
        yield return WaitForceRotate();

        InputDisable = true;
        dropSoundPlay = false;
        nowBlockdark = false;
        beforeScore = IngameManager.Instance.ScoreCtrl.Score;

        IngameManager.Instance.AtkCtrl.UpdateAttack();
        IngameManager.Instance.ScoreCtrl.BlockWaveCheck();
        IngameManager.Instance.ScoreCtrl.ShowWave();

        IngameManager.Instance.CreateBlock();

        IngameManager.Instance.ResetColorChangePercent();

        doAttack = false;
        currentDestType = AttackControl.DESTROY_TYPE.NONE;
        IngameManager.Instance.AtkCtrl.UpdateWarningEffect();

        if (IngameManager.Instance.AtkCtrl.NowPushUpAttack()) {
            afterAttack = true;
            CurrentState = STATE.PUSH_UP;
            StateChange();
            yield break;
        } 

        if (IngameManager.Instance.AtkCtrl.NowAttackBlockDrop()) {
            afterAttack = true;
            CurrentState = STATE.DROP;
            StateChange();
            yield break;
        } 

        slowDropTicker = 0f;
        CurrentState = STATE.SLOW_DROP;
        StateChange();
    }

    /// <summary>
    /// Enables input and shows the attacked text for about one second of frame time, then lets the
    /// block fall at normal speed through DROP.
    /// </summary>
    IEnumerator WarningAttacked() {

        yield return WaitForceRotate();

        InputDisable = false;
        float tick = 0f;

        StartCoroutine(IngameManager.Instance.UImanager.ShowAttackedText());

        while (tick < 1f) {
            tick += Time.deltaTime;
            yield return null;
        }

        CurrentState = STATE.DROP;
        StateChange();
    }

    /// <summary>
    /// After a 0.2 s pause, shows the attack text for the line clear stored in currentDestType,
    /// waits about one more second, and returns to CAMERA_EFFECT for the next turn; the text
    /// coroutine runs on its own and is not awaited.
    /// </summary>
    IEnumerator AttackEnemy() {

        yield return WaitForceRotate();

        InputDisable = false;

        yield return new WaitForSeconds(0.2f);

        StartCoroutine(IngameManager.Instance.UImanager.ShowAttackText(currentDestType));
        float tick = 0f;

        while (tick < 1f) {
            tick += Time.deltaTime;
            yield return null;
        }

        CurrentState = STATE.CAMERA_EFFECT;
        StateChange();
    }

    /// <summary>
    /// Locks input, hides the landing marker and commits the falling block to the field. In
    /// drop-all mode each block that DropAllBlock reports falls in parallel through
    /// AfterDropEffect, and the state waits for all of them before CHECK.
    /// </summary>
    IEnumerator StopBlock() {

        yield return WaitForceRotate();

        InputDisable = true;

        CoroutineHelper corHelper = new CoroutineHelper(this);

        IngameManager.Instance.HideDropSpot();
        IngameManager.Instance.DropBlocks.PutCurrentBlockToField();

        if (IngameManager.Instance.DropAllBlockMode) {
            var dropAll = IngameManager.Instance.AfterDrops.DropAllBlock();
            for (int d = 0;d < dropAll.Count;d++)
                corHelper.StartSubTask(AfterDropEffect(dropAll[d]));
            yield return corHelper.WaitForAll();
        }

        CurrentState = STATE.CHECK;
        StateChange();
    }

    /// <summary>
    /// Raises the field one row per push-up step; the bottom row is read before each push and
    /// passed to AddBottomLine. Each step plays the line effect and waits 0.25 s, so a value of 3
    /// takes about 0.75 s and a value of 0 goes straight to SLOW_DROP.
    /// </summary>
    IEnumerator PushUpBlocks() {

        yield return WaitForceRotate();

        InputDisable = true;

        int pushUpVal = IngameManager.Instance.AtkCtrl.GetPushUpValue();

        List<MatchBlock> bottomBlockList = null;

        for (int i=0;i<pushUpVal;i++) {
            bottomBlockList = IngameManager.Instance.GetBottomBlocks();
            IngameManager.Instance.PushBlocks.PushUpField(1);
            IngameManager.Instance.PushBlocks.AddBottomLine(bottomBlockList);

            IngameManager.Instance.BlowFx.ActivateLineBlow(0);
            SoundManager.Instance.PlayFXSound(3);
            yield return new WaitForSeconds(0.25f);
        }
        CurrentState = STATE.SLOW_DROP;
        StateChange();
    }

    /// <summary>
    /// First fall phase: the block falls at SlowDropSpeed until DropDownSlowLerp ends, either
    /// because slowDropTicker reaches DropDelay or because the block cannot go lower, and then DROP
    /// takes over at normal speed.
    /// </summary>
    IEnumerator SlowDropBlock() {

        yield return WaitForceRotate();

        InputDisable = false;

        if (dropDownCor != null)
            StopCoroutine(dropDownCor);

        dropDownCor = DropDownSlowLerp();

        IngameManager.Instance.ShowDropSpot();

        yield return StartCoroutine(dropDownCor);

        slowDropTicker = 0f;
        CurrentState = STATE.DROP;
        StateChange();
    }

    /// <summary>
    /// Normal fall: restarts the fall animation at base speed and, once the block can no longer go
    /// down, moves to STOP to place it.
    /// </summary>
    IEnumerator DropBlock() {

        yield return WaitForceRotate();

        InputDisable = false;

        if (dropDownCor != null)
            StopCoroutine(dropDownCor);

        dropDownCor = DropDownLerp(true);

        slowDropTicker = 0f;
        IngameManager.Instance.ShowDropSpot();

        yield return StartCoroutine(dropDownCor);

        CurrentState = STATE.STOP;
        StateChange();
    }

    /// <summary>
    /// Decides what follows a placement or a cascade. Pending color-change starting blocks win and
    /// lead to COLOR_CHANGE; otherwise any color group of three or more leads to DESTROY. With
    /// neither, the chain is over and SCORE runs; in free mode the attack check and speed-up run
    /// first unless this turn came from an attack.
    /// </summary>
    IEnumerator CheckBlock() {

        yield return WaitForceRotate();

        InputDisable = true;

        matchBlockDic = IngameManager.Instance.Matchlogics.CheckMatchBlock();

        if (IngameManager.Instance.Matchlogics.GetColorChangeStartBlock().Count > 0) {
            if (!nowBlockdark) {
                IngameManager.Instance.SetBlockDark(IngameManager.Instance.Matchlogics.GetColorChangeStartBlock());
                nowBlockdark = true;
            }
            CurrentState = STATE.COLOR_CHANGE;
            StateChange();
        } 
        else {
            // One qualifying group is enough to leave for DESTROY, which then handles every group
            // in the dictionary, so the iteration order does not matter.
            foreach (KeyValuePair<Block.COLOR, List<MatchBlock>> kvp in matchBlockDic) {
                if (kvp.Value.Count >= 3) {
                    CurrentState = STATE.DESTROY;
                    StateChange();
                    yield break;
                }
            }

            if (IngameManager.Instance.FreeMode) {
                if (!afterAttack) {
                    IngameManager.Instance.missionCtrl.FreeModeAttackCheck();
                    IngameManager.Instance.FreeIncreaseDropSpeed();
                }
                afterAttack = false;
            }

            CurrentState = STATE.SCORE;
            StateChange();
        }
    }

    /// <summary>
    /// Removes each block in matchBlockDic, including groups smaller than three, each through its
    /// own DestroyEffect run in parallel. Mission progress counts only groups of three or more, the
    /// combo score uses the match logic's total destroy count, and the combo count rises once if
    /// any group is non-empty. After all effects finish, match data is cleared and AFTER_DROP lets
    /// blocks fall into the gaps.
    /// </summary>
    IEnumerator DestroyBlock() {

        yield return WaitForceRotate();

        InputDisable = false;

        var coHelper = new CoroutineHelper(this);
        bool comboAdd = false;
        dropSoundPlay = false;
        foreach (KeyValuePair<Block.COLOR, List<MatchBlock>> kvp in matchBlockDic) {
            if (kvp.Value.Count > 0) {
                comboAdd = true;
            }
            for (int i = 0; i < kvp.Value.Count; i++)
                coHelper.StartSubTask(DestroyEffect(kvp.Value[i].X, kvp.Value[i].Y));
            if (kvp.Value.Count > 2) {
                IngameManager.Instance.missionCtrl.DestMissionCheck(kvp.Key, kvp.Value.Count);
            }
        }

        IngameManager.Instance.ScoreCtrl.AddScore(ScoreControl.TYPE.COMBO, IngameManager.Instance.Matchlogics.GetTotalDestroyCount());

        if (comboAdd) {
            IngameManager.Instance.ScoreCtrl.AddComboCount();
            SoundManager.Instance.PlayFXSound(1);
        }

        yield return coHelper.WaitForAll();

        IngameManager.Instance.Matchlogics.ResetBlowColorBlocks();
        IngameManager.Instance.Matchlogics.ClearMatchInfos();
        CurrentState = STATE.AFTER_DROP;
        StateChange();
    }

    /// <summary>
    /// Plays the effect at cell (x, y), waits DestroySpeed seconds, then removes the block; with
    /// DestroySpeed 0.3 each cell disappears 0.3 s after its effect starts.
    /// </summary>
    IEnumerator DestroyEffect(int x, int y) {
        IngameManager.Instance.DestBlocks.ActiveDestroyEffect(x, y);
        yield return new WaitForSeconds(IngameManager.Instance.DestroySpeed);
        IngameManager.Instance.DestBlocks.DestroyBlockAction(x, y);
    }

    /// <summary>
    /// Shows the color change text, waits ColorChangeDelayOne, then recolors blocks to the first
    /// starting block's color. CheckBlock enters this state only after the same call returned a
    /// non-empty list, so index 0 exists.
    /// </summary>
    IEnumerator ColorChange() {

        yield return WaitForceRotate();

        InputDisable = false;

        var colorChangeStarter = IngameManager.Instance.Matchlogics.GetColorChangeStartBlock();
        List<MatchBlock> matchedBlocks = null;

        StartCoroutine(IngameManager.Instance.UImanager.ShowColorChangeText());

        yield return new WaitForSeconds(IngameManager.Instance.ColorChangeDelayOne);

        Block.COLOR resultColor = colorChangeStarter[0].Color;
        // The number of starting blocks picks how many blocks change and the line clear rank: 6 or
        // more is LINE_ALL, 5 is LINE_TWO and 4 is LINE_ONE. A rank reached earlier in the turn is
        // not lowered, so a 4 after a 6 keeps LINE_ALL; fewer than 4 changes nothing but still
        // moves on.
        if (colorChangeStarter.Count >= 6) {
            matchedBlocks = IngameManager.Instance.Matchlogics.GetChangedColorBlocks(6);
            currentDestType = AttackControl.DESTROY_TYPE.LINE_ALL;
        }
        else if (colorChangeStarter.Count == 5) {
            matchedBlocks = IngameManager.Instance.Matchlogics.GetChangedColorBlocks(5);
            if (currentDestType != AttackControl.DESTROY_TYPE.LINE_ALL)
                currentDestType = AttackControl.DESTROY_TYPE.LINE_TWO;
        }
        else if (colorChangeStarter.Count == 4) {
            matchedBlocks = IngameManager.Instance.Matchlogics.GetChangedColorBlocks(4);
            if (currentDestType != AttackControl.DESTROY_TYPE.LINE_ALL && currentDestType != AttackControl.DESTROY_TYPE.LINE_TWO)
                currentDestType = AttackControl.DESTROY_TYPE.LINE_ONE;
        }

        SoundManager.Instance.PlayFXSound(2);

        if (matchedBlocks != null && matchedBlocks.Count > 0) {
            for (int i = 0; i < matchedBlocks.Count; i++)
                IngameManager.Instance.ChangeBlockColors(matchedBlocks[i].X, matchedBlocks[i].Y, resultColor);

            // Lowered only when at least one block changed color; CreateBlock resets it each turn.
            IngameManager.Instance.DecreaseColorChangePercent();
        }

        yield return WaitForceRotate();

        CurrentState = STATE.DESTROY_COLOR_CHANGE_AFTER;
        StateChange();
    }

    /// <summary>
    /// After ColorChangeDelayTwo, checks matches again with the true flag and destroys every block
    /// found, in parallel. The line clear rank earns its bonus here, alongside a combo score for
    /// the total block count found, and mission progress counts groups above two. Blocks are then
    /// set white, the combo count grows and match data is cleared; after ColorChangeDelayThree the
    /// flow goes to AFTER_DROP.
    /// </summary>
    IEnumerator DestroyColorChangeAfter() {

        yield return WaitForceRotate();

        InputDisable = false;

        var coHelper = new CoroutineHelper(this);

        yield return new WaitForSeconds(IngameManager.Instance.ColorChangeDelayTwo);
        // Clearing this lets the next CHECK in the chain darken a new set of starting blocks.
        nowBlockdark = false;
        matchBlockDic = IngameManager.Instance.Matchlogics.CheckMatchBlock(true);
        int blockCount = 0;

        foreach (KeyValuePair<Block.COLOR,List<MatchBlock>> kvp in matchBlockDic) {
            blockCount += kvp.Value.Count;
            if (kvp.Value.Count > 2) {
                IngameManager.Instance.missionCtrl.DestMissionCheck(kvp.Key, kvp.Value.Count);
            }
        }

        if (currentDestType == AttackControl.DESTROY_TYPE.LINE_ALL)
            IngameManager.Instance.ScoreCtrl.AddScore(ScoreControl.TYPE.ALL_CLEAR);
        else if (currentDestType == AttackControl.DESTROY_TYPE.LINE_TWO)
            IngameManager.Instance.ScoreCtrl.AddScore(ScoreControl.TYPE.LINE_DOUBLE);
        else if (currentDestType == AttackControl.DESTROY_TYPE.LINE_ONE)
            IngameManager.Instance.ScoreCtrl.AddScore(ScoreControl.TYPE.LINE);
        IngameManager.Instance.ScoreCtrl.AddScore(ScoreControl.TYPE.COMBO, blockCount);
        SoundManager.Instance.PlayFXSound(1);

        foreach (KeyValuePair<Block.COLOR, List<MatchBlock>> kvp in matchBlockDic)
            for (int i = 0; i < kvp.Value.Count; i++)
                coHelper.StartSubTask(DestroyEffect(kvp.Value[i].X, kvp.Value[i].Y));

        yield return coHelper.WaitForAll();

        IngameManager.Instance.SetBlockWhite();
        IngameManager.Instance.ScoreCtrl.AddComboCount();
        IngameManager.Instance.Matchlogics.ResetBlowColorBlocks();
        IngameManager.Instance.Matchlogics.ClearMatchInfos();
        yield return new WaitForSeconds(IngameManager.Instance.ColorChangeDelayThree);

        yield return WaitForceRotate();

        CurrentState = STATE.AFTER_DROP;
        StateChange();
    }

    /// <summary>
    /// In drop-all mode, lets blocks fall into the gaps left by destruction and waits for all of
    /// them, then returns to CHECK. CHECK, DESTROY or the color change path, and AFTER_DROP thus
    /// repeat until a check finds neither a color change nor a group of three.
    /// </summary>
    IEnumerator AfterDrop() {
        yield return WaitForceRotate();

        InputDisable = false;

        var corHelper = new CoroutineHelper(this);

        if (IngameManager.Instance.DropAllBlockMode) {
            var dropAll = IngameManager.Instance.AfterDrops.DropAllBlock();
            for (int d = 0; d < dropAll.Count; d++)
                corHelper.StartSubTask(AfterDropEffect(dropAll[d]));
            yield return corHelper.WaitForAll();
        }

        CurrentState = STATE.CHECK;
        StateChange();
    }

    /// <summary>
    /// Ends the turn by resetting the combo count and cleaning up the attack list. If the field is
    /// over its limit, a continue is offered through GAME_OVER_CONTINUE while adResurrection is
    /// false; once Resurrection has set it, the game ends through GAME_OVER_EFFECT. Otherwise
    /// CAMERA_EFFECT begins the next turn unless doAttack is set.
    /// </summary>
    IEnumerator ScoreUpdate() {

        dropSoundPlay = false;

        yield return WaitForceRotate();

        InputDisable = false;

        IngameManager.Instance.ScoreCtrl.ResetComboCount();
        IngameManager.Instance.AtkCtrl.CleanUpAttackList();
        
        if (IngameManager.Instance.IsLimitOverGameOver()) {
            if (!IngameManager.Instance.adResurrection)
                CurrentState = STATE.GAME_OVER_CONTINUE;
            else 
                CurrentState = STATE.GAME_OVER_EFFECT;
            StateChange();
            yield break;
        }

        afterScore = IngameManager.Instance.ScoreCtrl.Score;
        beforeScore = afterScore;

        if (doAttack) {
            doAttack = false;
            IngameManager.Instance.AtkCtrl.DoAttack(currentDestType);
            CurrentState = STATE.ATTACK;
        }
        else CurrentState = STATE.CAMERA_EFFECT;

        StateChange();
    }

    /// <summary>
    /// Continues the game after the ad: it sets adResurrection so a later overflow goes straight to
    /// the game-over effect, resets all blocks, runs the tutorial check, records the continue, and
    /// starts a new turn at CREATE, skipping the camera effect and mission update.
    /// </summary>
    IEnumerator Resurrection() {

        yield return WaitForceRotate();

        InputDisable = true;

        IngameManager.Instance.adResurrection = true;

        IngameManager.Instance.ResetAllBlocks();
        IngameManager.Instance.ShowTutorialCheck();

        TrackController.Instance.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "Continue", string.Format("{0:00}{1:00}", worldNumber + 1, chapterNumber + 1), IngameManager.Instance.CurStageCount.ToString());

        CurrentState = STATE.CREATE;
        StateChange();
    }

    /// <summary>
    /// Counts down the continue offer. The camera is desaturated, pending attacks are removed, and
    /// the text starts at the whole seconds of ResurrectionTime and drops by one about each second,
    /// so 5.0 shows 5, 4, 3, 2, 1. If GameOver becomes true meanwhile, the offer closes and
    /// GAME_OVER_EFFECT follows; when the time runs out, saturation is restored, all blocks are
    /// reset and a new turn starts at CREATE.
    /// </summary>
    IEnumerator WaitResurrection() {

        yield return WaitForceRotate();

        InputDisable = true;

        IngameManager.Instance.MainCam.ColorEff.saturationAmount = 0.1f;

        float tick = 0f, sec = 0f;
        float waitTime = IngameManager.Instance.ResurrectionTime;
        int count = (int)waitTime;

        IngameManager.Instance.UImanager.SetResurrectionText(count);
        IngameManager.Instance.UImanager.ShowResurrection(true);
        IngameManager.Instance.AtkCtrl.RemoveAllAttack();

        while (tick < waitTime) {

            if (IngameManager.Instance.GameOver) {
                IngameManager.Instance.UImanager.ShowResurrection(false);
                CurrentState = STATE.GAME_OVER_EFFECT;
                StateChange();
                yield break;
            }

            if (sec >= 1f) {
                sec = 0f;
                count -= 1;
                IngameManager.Instance.UImanager.SetResurrectionText(count);
            }

            sec += Time.deltaTime;
            tick += Time.deltaTime;
            yield return null;
        }

        IngameManager.Instance.MainCam.ColorEff.saturationAmount = 1.2f;

        IngameManager.Instance.UImanager.ShowResurrection(false);
        IngameManager.Instance.ResetAllBlocks();
        CurrentState = STATE.CREATE;
        StateChange();
    }

    /// <summary>
    /// Shows the continue prompt and logs the event. It picks no next state, so the flow stays in
    /// GAME_OVER_CONTINUE until other code calls StateChange(STATE).
    /// </summary>
    IEnumerator GameOverContinue() {

        InputDisable = true;

        yield return WaitForceRotate();
        IngameManager.Instance.UImanager.WaitResurrection();

        TrackController.Instance.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "Oops", string.Format("{0:00}{1:00}", worldNumber + 1, chapterNumber + 1), IngameManager.Instance.CurStageCount.ToString());
    }

    /// <summary>
    /// Closes out a session: awards diamonds based on Win, stops the timer, sets the reward text
    /// with RecoupPercent as a truncated whole percent (0.25 gives 25), hides in-game UI, blurs the
    /// camera, and moves to GAME_OVER.
    /// </summary>
    IEnumerator GameOverEffect() {
        InputDisable = true;

        IngameManager.Instance.ScoreCtrl.AddScoreDiamond(IngameManager.Instance.Win);

        IngameManager.Instance.UImanager.ShowResurrection(false);

        Timer.Instance.StopTimer();

        IngameManager.Instance.UImanager.SetRewardAdText(IngameManager.Instance.Win, (int)(IngameManager.Instance.DataStage.RecoupPercent * 100f));

        IngameManager.Instance.UImanager.NextBlockScreenObj.SetActive(false);
        IngameManager.Instance.UImanager.ScoreObj.SetActive(false);
        IngameManager.Instance.UImanager.StopShake();
        IngameManager.Instance.UImanager.TurnOffProfile();
        IngameManager.Instance.UImanager.StopHPWarning();
        IngameManager.Instance.UImanager.HideMission();
        yield return WaitForceRotate();
        IngameManager.Instance.UImanager.AttackedObj.SetActive(false);
        IngameManager.Instance.MainCam.Blur.enabled = true;

        IngameManager.Instance.UImanager.StopShake();
        IngameManager.Instance.UImanager.StopHPWarning();
        CurrentState = STATE.GAME_OVER;
        StateChange();
    }

    /// <summary>
    /// Shows the game-over screen, then keeps the attacked indicator hidden every frame; the loop
    /// has no exit and ends only when this coroutine is stopped, for example by another
    /// StateChange.
    /// </summary>
    IEnumerator GameOver() {

        InputDisable = true;

        IngameManager.Instance.ShowGameOver();

        while (true) {
            if (IngameManager.Instance.UImanager.AttackedObj.activeSelf)
                IngameManager.Instance.UImanager.AttackedObj.SetActive(false);
            yield return null;
        }
    }

    /// <summary>
    /// Animates the current block down one cell at a time until it cannot go lower, then plays the
    /// landing sound, with a camera shake for an attack-block drop, and re-enables input. Input
    /// stays off for the whole of an attack-block drop.
    /// </summary>
    IEnumerator DropDownLerp(bool baseSpeed) {

        if (IngameManager.Instance.AtkCtrl.NowAttackBlockDrop()) {
            InputDisable = true;
        }

        IngameManager.Instance.DropBlocks.FixCurrentBlockPosition();
        float tick = 0f;
        float dropRange = 1f;
        // Base calls use DropSpeed and immediate drops use ImmediateDropSpeed. An attack-block
        // drop switches to AttackDropSpeed, and if DropSpeed is at least ImmediateDropSpeed it
        // overrides both, so DropSpeed 12 with ImmediateDropSpeed 10 makes every drop run at 12.
        float speed = baseSpeed ? IngameManager.Instance.DropSpeed : IngameManager.Instance.ImmediateDropSpeed;

        if (IngameManager.Instance.AtkCtrl.NowAttackBlockDrop()) {
            speed = IngameManager.Instance.AttackDropSpeed;
        }

        if (IngameManager.Instance.DropSpeed >= IngameManager.Instance.ImmediateDropSpeed)
            speed = IngameManager.Instance.DropSpeed;

        float dropVal = dropRange / speed;

        Vector3 position = IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition;
        Vector3 showPos = position;
        // fix speed error
        float lerp = position.y - Mathf.Floor(position.y);
        // If the block sits part way between cells, such as y = 7.4 after an earlier fall
        // animation was stopped mid-step, it is first lowered by the 0.4 fraction and snapped to
        // 7.0, so the cell-by-cell loop starts on a whole number. Mathf.Floor keeps the fraction
        // in [0, 1) for negative y too.
        if (lerp > 0) {
            dropRange = lerp;
            while (true) {
                dropVal = speed * tick;
                showPos.y = position.y - dropVal;
                IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;
                if (lerp <= dropVal) {
                    position.y -= dropRange;
                    showPos = position;

                    IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;
                    break;
                }
                tick += Time.deltaTime;
                yield return null;
            }
        }
        // fix speed error

        if (IngameManager.Instance.DropBlocks.CanGoDown()) {
            position = IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition;
            showPos = position;
            tick = 0f;
            dropRange = 1f;
            // Dropblock moves the block down one cell in the field before the matching visual
            // step, and is called again each time a step completes while CanGoDown allows, so
            // during a step the field is one cell ahead of the drawn position.
            IngameManager.Instance.DropBlocks.Dropblock();

            while (true) {
                dropVal = speed * tick;
                showPos.y = position.y - dropVal;
                IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;

                // A step ends once speed * tick reaches 1; the last frame may overshoot, which the
                // snap to position.y corrects, and tick restarts at 0. At speed 5 each cell takes
                // about 0.2 s.
                if (dropRange <= dropVal) {
                    tick = 0f;
                    position.y -= dropRange;
                    showPos = position;

                    IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;

                    if (!IngameManager.Instance.DropBlocks.CanGoDown())
                        break;
                    else
                        IngameManager.Instance.DropBlocks.Dropblock();
                }
                tick += Time.deltaTime;
                yield return null;
            }
        }

        if (IngameManager.Instance.AtkCtrl.NowAttackBlockDrop()) {
            SoundManager.Instance.PlayFXSound(3);
            IngameManager.Instance.MainCam.ShakeCam();
        }
        else {
            SoundManager.Instance.PlayFXSound(0);
        }
        InputDisable = false;
    }

    /// <summary>
    /// Same cell-by-cell fall as DropDownLerp at SlowDropSpeed, but it also adds frame time to
    /// slowDropTicker and stops as soon as that reaches DropDelay, even mid-cell, leaving a
    /// fraction for the next fall to finish. It plays no sound and does not touch input; with
    /// DropDelay 1.5 the slow phase lasts at most about 1.5 s across all its runs in the turn.
    /// </summary>
    IEnumerator DropDownSlowLerp() {

        IngameManager.Instance.DropBlocks.FixCurrentBlockPosition();
        float timer = IngameManager.Instance.DropDelay;
        float tick = 0f;
        float dropRange = 1f;
        float speed = IngameManager.Instance.SlowDropSpeed;

        float dropVal = dropRange / speed;

        Vector3 position = IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition;
        Vector3 showPos = position;
        // fix speed error
        float lerp = position.y - Mathf.Floor(position.y);
        if (lerp > 0) {
            dropRange = lerp;
            while (true) {
                dropVal = speed * tick;
                showPos.y = position.y - dropVal;
                IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;
                if (lerp <= dropVal) {
                    position.y -= dropRange;
                    showPos = position;
                    IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;
                    break;
                }
                tick += Time.deltaTime;
                slowDropTicker += Time.deltaTime;
                if (slowDropTicker >= timer)
                    yield break;
                yield return null;
            }
        }
        // fix speed error

        if (IngameManager.Instance.DropBlocks.CanGoDown()) {
            position = IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition;
            showPos = position;
            tick = 0f;
            dropRange = 1f;
            IngameManager.Instance.DropBlocks.Dropblock();

            while (true) {
                dropVal = speed * tick;
                showPos.y = position.y - dropVal;
                IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;

                if (dropRange <= dropVal) {
                    tick = 0f;
                    position.y -= dropRange;
                    showPos = position;

                    IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = showPos;

                    if (!IngameManager.Instance.DropBlocks.CanGoDown())
                        break;
                    else
                        IngameManager.Instance.DropBlocks.Dropblock();
                }
                tick += Time.deltaTime;
                slowDropTicker += Time.deltaTime;
                if (slowDropTicker >= timer)
                    yield break;

                yield return null;
            }
        }
    }

    /// <summary>
    /// Rotation during the slow phase: stops the fall, hides the landing marker and runs
    /// RotateBlockByValue, which restarts a slow fall alongside the turn; afterward SLOW_DROP
    /// resumes with slowDropTicker unchanged.
    /// </summary>
    IEnumerator SlowRotateBlock() {

        if (dropDownCor != null)
            StopCoroutine(dropDownCor);

        IngameManager.Instance.HideDropSpot();
        InputDisable = true;
        yield return StartCoroutine(RotateBlockByValue(IngameManager.Instance.RotateBlocks.RotateLength, true));
        InputDisable = false;
        CurrentState = STATE.SLOW_DROP;
        StateChange();
    }

    /// <summary>
    /// Same as SlowRotateBlock for the normal phase: the fall restarted during the turn is at base
    /// speed, and DROP resumes afterward.
    /// </summary>
    IEnumerator RotateBlock() {

        if (dropDownCor != null)
            StopCoroutine(dropDownCor);

        IngameManager.Instance.HideDropSpot();
        InputDisable = true;
        yield return StartCoroutine(RotateBlockByValue(IngameManager.Instance.RotateBlocks.RotateLength, false));
        InputDisable = false;
        CurrentState = STATE.DROP;
        StateChange();
    }

    /// <summary>
    /// Yields frame by frame while a forced rotation runs and returns at once otherwise.
    /// </summary>
    IEnumerator WaitForceRotate() {
        while (nowRotateForce)
            yield return null;
    }

    /// <summary>
    /// Floor rotation that runs beside the state machine instead of as a state. It is ignored while
    /// input is disabled or another forced rotation is running; rotDropBlock chooses whether the
    /// falling block turns with the floor or only the drop column shifts.
    /// </summary>
    public void RotateBlockForce(bool rotDropBlock = false) {
        if (InputDisable || nowRotateForce)
            return;

        StartCoroutine(RotateForceAction(IngameManager.Instance.RotateBlocks.RotateLength, rotDropBlock));
    }

    IEnumerator RotateForceAction(int length, bool needRotateDropBlock) {

        nowRotateForce = true;
        InputDisable = true;
        float tick = 0f;
        float rotVal = IngameManager.Instance.RotateBlocks.RotateValue;

        Vector3 startAngle = IngameManager.Instance.FloorTrans.eulerAngles;
        Vector3 animAngle = IngameManager.Instance.FloorTrans.eulerAngles;

        // rotWay is the signed number of steps: +length for a left turn and -length otherwise.
        int rotWay = (IngameManager.Instance.RotateBlocks.LeftRotate ? 1 : -1) * length;

        float speed = IngameManager.Instance.RotateBlocks.GetRotateSpeed();

        if (needRotateDropBlock) {
            IngameManager.Instance.HideDropSpot();
            IngameManager.Instance.RotateBlocks.RotateDropBlock(length);
        }
        else
            IngameManager.Instance.DropBlocks.DropPointX = (IngameManager.Instance.DropBlocks.DropPointX + rotWay + IngameManager.Instance.Width) % IngameManager.Instance.Width;

        // The angle grows by rotWay * speed * tick until speed * tick reaches RotateValue, then
        // the floor snaps to the exact end angle, start + RotateValue * rotWay. RotateValue 45
        // with rotWay 2 ends 90 degrees away after 45 / speed seconds.
        while (true) {
            float checker = speed * tick;
            if (checker >= rotVal)
                break;
            animAngle.y = startAngle.y + rotWay * checker;
            IngameManager.Instance.FloorTrans.eulerAngles = animAngle;
            tick += Time.deltaTime;
            yield return null;
        }

        rotVal *= rotWay;
        startAngle.y += rotVal;

        IngameManager.Instance.FloorTrans.eulerAngles = startAngle;

        if (needRotateDropBlock) {
            IngameManager.Instance.ShowDropSpot();
        }
        // Input and the waiting states are released only after the floor reaches its final angle.
        InputDisable = false;
        nowRotateForce = false;
    }

    /// <summary>
    /// Rotation used by the ROTATE and SLOW_ROTATE states. Unlike RotateForceAction, it turns the
    /// falling block with RotateDropBlock and restarts the fall animation, slow or normal, so the
    /// block keeps falling while the floor turns. It works on localEulerAngles with the same timing
    /// and final snap.
    /// </summary>
    IEnumerator RotateBlockByValue(int length, bool isSlow) {

        float tick = 0f;
        float rotVal = IngameManager.Instance.RotateBlocks.RotateValue;

        Vector3 startAngle = IngameManager.Instance.FloorTrans.localEulerAngles;
        Vector3 animAngle = IngameManager.Instance.FloorTrans.localEulerAngles;

        int rotWay = (IngameManager.Instance.RotateBlocks.LeftRotate ? 1 : -1) * length;
        if (dropDownCor != null)
            StopCoroutine(dropDownCor);
        if (!isSlow)
            dropDownCor = DropDownLerp(true);
        else
            dropDownCor = DropDownSlowLerp();

        IngameManager.Instance.RotateBlocks.RotateDropBlock(length);

        float speed = IngameManager.Instance.RotateBlocks.GetRotateSpeed();

        StartCoroutine(dropDownCor);

        while (true) {
            float checker = speed * tick;
            if (checker >= rotVal)
                break;
            animAngle.y = startAngle.y + rotWay * checker;
            IngameManager.Instance.FloorTrans.localEulerAngles = animAngle;
            tick += Time.deltaTime;
            yield return null;
        }

        rotVal *= rotWay;
        startAngle.y += rotVal;

        IngameManager.Instance.FloorTrans.localEulerAngles = startAngle;
    }

    /// <summary>
    /// Drops the block at immediate speed (unless DropSpeed is higher) until it lands, then goes to
    /// STOP.
    /// </summary>
    IEnumerator ImmediateDrop() {

        if (dropDownCor != null)
            StopCoroutine(dropDownCor);

        IngameManager.Instance.HideDropSpot();
        dropDownCor = DropDownLerp(false);
        yield return StartCoroutine(dropDownCor);
        CurrentState = STATE.STOP;
        StateChange();
    }

    /// <summary>
    /// Slides one block down after a clear. It lowers the local y by speed * tick until that
    /// reaches the height difference between the block's world y and field.Y, then snaps to the
    /// target; a gap of 4 at speed 8 takes about 0.5 s. Attack-block drops use AttackDropSpeed.
    /// </summary>
    IEnumerator AfterDropEffect(BlockField field) {
        float tick = 0f;
        float length = field.SingleBlock.transform.position.y - field.Y;
        float speed = IngameManager.Instance.AfterDropSpeed;
        if (IngameManager.Instance.AtkCtrl.NowAttackBlockDrop()) {
            speed = IngameManager.Instance.AttackDropSpeed;
        }

        Vector3 pos = field.SingleBlock.transform.localPosition;
        Vector3 dst = field.SingleBlock.transform.InverseTransformVector(new Vector3(0f, field.Y, 0f));
        Vector3 move = pos;

        while (true) {
            float val = speed * tick;
            if (val >= length)
                break;
            move.y = pos.y - val;
            field.SingleBlock.transform.localPosition = move;

            tick += Time.deltaTime;
            yield return null;
        }

        field.SingleBlock.transform.localPosition = dst;
    }

    /// <summary>
    /// Plays the camera action and waits for it; free mode skips missions and goes to CREATE, and
    /// other modes go to MISSION_UPDATE.
    /// </summary>
    IEnumerator CameraEffect() {
        yield return WaitForceRotate();
        yield return StartCoroutine(IngameManager.Instance.MainCam.CameraAction());
        if (IngameManager.Instance.FreeMode)
            CurrentState = STATE.CREATE;
        else
            CurrentState = STATE.MISSION_UPDATE;

        tutorialShow = true;
        StateChange();
    }

    /// <summary>
    /// Between turns, unless the previous turn came from an attack, a passed attack turn check
    /// queues an attack through CreateAttack(2, ATTACK_BLOCK_ONE); afterAttack is cleared either
    /// way.
    /// </summary>
    IEnumerator MissionUpdate() {

        yield return WaitForceRotate();

        if (!afterAttack && IngameManager.Instance.missionCtrl.AttackTurnCheck()) {
            IngameManager.Instance.AtkCtrl.CreateAttack(2, AttackAction.TYPE.ATTACK_BLOCK_ONE);
        }
        afterAttack = false;

        // When all missions are clear, the wave ends: events are logged, drop speed rises, the
        // success text shows, and the loop waits nextWaveDelay seconds, since t gains deltaTime /
        // nextWaveDelay per frame (a delay of 2 takes about 2 s). StageClear's result is the stage
        // number; a cleared theme ends the session through GAME_OVER_EFFECT, and otherwise the
        // missions for index stage - 1 are loaded and displayed.
        if (IngameManager.Instance.missionCtrl.IsAllMissionClear()) {

            TrackController.Instance.TrackEvent(TrackController.CATEGORY.FUNNEL, string.Format("Wrd{0:00}St{1:00}Wv{2:00}Clear", worldNumber + 1, chapterNumber + 1, IngameManager.Instance.CurStageCount));
            TrackController.Instance.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "PlayWaveClear", string.Format("{0:00}{1:00}", worldNumber + 1, chapterNumber + 1), IngameManager.Instance.CurStageCount.ToString());

            IngameManager.Instance.IncreaseDropSpeed();

            StartCoroutine(IngameManager.Instance.UImanager.ShowMissionSuccessText());

            float t = 0f;
            while (t < 1f) {
                yield return null;
                t += Time.deltaTime / IngameManager.Instance.nextWaveDelay;
            }

            int stage = IngameManager.Instance.StageClear();
            IngameManager.Instance.TutorialCheck();

            if (IngameManager.Instance.IsThemeClear()) {
                CurrentState = STATE.GAME_OVER_EFFECT;
                StateChange();
                yield break;
            }

            IngameManager.Instance.missionCtrl.UpdateMissionList(stage - 1);

            IngameManager.Instance.UImanager.DisplayMission(IngameManager.Instance.missionCtrl.GetMissionList(), stage);
        }

        CurrentState = STATE.CREATE;
        StateChange();
    }

	/// <summary>
	/// True only in the states where the block is falling or being turned by ROTATE; SLOW_ROTATE,
	/// checks, effects and game over return false.
	/// </summary>
	public bool IsRunTimer() {
		return (CurrentState == STATE.DROP ||
		CurrentState == STATE.IMMEDIATE_DROP ||
		CurrentState == STATE.SLOW_DROP ||
		CurrentState == STATE.ROTATE);
	}
}
