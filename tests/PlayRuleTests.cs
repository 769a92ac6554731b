/*
 * Checks the ingame rules by calling the managers directly on a scene entered with
 * Play.Enter(world, chapter), with blocks placed by Play.Put(x, y, colour). Frames run only where
 * a test waits or calls Host, so each result comes straight from the method called: matching,
 * dropping, mission counting, attack timing, score-text layout and turning the tower. Play.Enter
 * returns the IngameManager, whose match, drop, mission, score and attack parts all work on the
 * same Field and mission list, so a block put for one test step is seen by every later call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using COLOR = Block.COLOR;
using STATE = StateController.STATE;

// The play rules, on the ingame scene's own parts (no frames run unless said).
public class PlayRuleTests
{
    [Fact]
    public void SameColoursMatchAcrossTheTowersSeamButPairsAndStonesDoNot()
    {
        IngameManager gm = Play.Enter(0, 0);
        // Columns 10, 11 and 0 form one run of three, so the field wraps from column 11 back to
        // column 0.
        Play.Put(10, 0, COLOR.RED); Play.Put(11, 0, COLOR.RED); Play.Put(0, 0, COLOR.RED);
        // Two blues in one column are only a pair, short of the three a match needs.
        Play.Put(1, 0, COLOR.BLUE); Play.Put(1, 1, COLOR.BLUE);
        // Three stones side by side never match.
        Play.Put(4, 0, COLOR.STONE); Play.Put(5, 0, COLOR.STONE); Play.Put(6, 0, COLOR.STONE);

        Dictionary<COLOR, List<MatchBlock>> matches = gm.Matchlogics.CheckMatchBlock();

        // The red list comes sorted by column, so the wrapped run reads 0, 10, 11 rather than in
        // chain order.
        Assert.Equal(new[] { 0, 10, 11 }, matches[COLOR.RED].Select(m => m.X)); // sorted by column
        Assert.Empty(matches[COLOR.BLUE]);
        Assert.Empty(matches[COLOR.STONE]);
        // Only the three reds count toward the destroy total.
        Assert.Equal(3, gm.Matchlogics.GetTotalDestroyCount());
    }

    [Fact]
    public void FloatingBlocksFallOntoWhatIsBelowThem()
    {
        IngameManager gm = Play.Enter(0, 0);
        // Column 3 has a gap at row 1 under blue and green, and the yellow at (4, 2) has nothing
        // beneath it.
        Play.Put(3, 0, COLOR.RED); Play.Put(3, 2, COLOR.BLUE); Play.Put(3, 3, COLOR.GREEN); Play.Put(4, 2, COLOR.YELLOW);

        // The returned list holds the moved blocks (blue, green and yellow); red already rests on
        // row 0 and is not in it.
        List<BlockField> fallen = gm.AfterDrops.DropAllBlock();

        Assert.Equal(3, fallen.Count);
        // Reads column 3 from the bottom as first letters of the colours, skipping empties; "RBG"
        // means the gap closed and the order was kept.
        Assert.Equal("RBG", string.Concat(Enumerable.Range(0, 4).Select(y => gm.Field[3, y].IsEmpty ? "" : gm.Field[3, y].BlockColor.ToString().Substring(0, 1))));
        Assert.Equal(COLOR.YELLOW, gm.Field[4, 0].BlockColor);
        Assert.True(Play.NoneFloating(gm));
    }

    [Fact]
    public void ColourMissionsCountUpToTheirTargetAndOneShotsNeedThatManyAtOnce()
    {
        IngameManager gm = Play.Enter(0, 3);   // 1-4: wave 1 two colour missions, wave 2 time attack + 3 at once, wave 3 combo
        List<Mission> wave = gm.missionCtrl.GetMissionList();
        // Indexes 1 and 2 of the first wave are the two colour missions.
        Mission first = wave[1], second = wave[2];
        Assert.NotEqual(first.color, second.color);
        // A colour neither mission asks for must not move either counter.
        gm.missionCtrl.DestMissionCheck(new[] { COLOR.RED, COLOR.YELLOW, COLOR.BLUE }.First(c => c != first.color && c != second.color), 3);
        gm.missionCtrl.DestMissionCheck(first.color, 2);
        Assert.Equal(2, first.checker);
        Assert.Equal(0, second.checker);
        Assert.Equal(string.Format("2/{0}", first.count), first.UI.title.text);
        // Adding 9 to 2 stops the counter at the mission's target and shows its clear mark, yet
        // the wave is not clear while the second mission is still at 0.
        gm.missionCtrl.DestMissionCheck(first.color, 9);
        Assert.Equal(first.count, first.checker);
        Assert.True(first.clear && first.UI.clearMark.gameObject.activeSelf);
        Assert.False(gm.missionCtrl.IsAllMissionClear());

        // Moves to the next wave, and DisplayMission builds its UI so the new missions have labels
        // to update.
        gm.missionCtrl.UpdateMissionList(1);
        gm.UImanager.DisplayMission(gm.missionCtrl.GetMissionList(), 2);
        Mission oneShot = gm.missionCtrl.GetMissionList().Single(m => m.type == Mission.MISSION_TYPE.COLOR_DEST_ONE_SHOT_3);
        // Two blocks of the colour make no match, so the one-shot stays at 0; the third completes
        // a match of three at once and counts 1.
        Play.Put(0, 0, oneShot.color); Play.Put(1, 0, oneShot.color);
        gm.Matchlogics.CheckMatchBlock();
        Assert.Equal(0, oneShot.checker);
        Play.Put(2, 0, oneShot.color);
        gm.Matchlogics.CheckMatchBlock();
        Assert.Equal(1, oneShot.checker);

        gm.missionCtrl.UpdateMissionList(2);
        gm.UImanager.DisplayMission(gm.missionCtrl.GetMissionList(), 3);
        Mission combo = gm.missionCtrl.GetMissionList().Single(m => m.type == Mission.MISSION_TYPE.COMBO);
        // A combo of 1 leaves the mission open and a combo of 2 clears it.
        gm.missionCtrl.ComboMissionCheck(1);
        Assert.False(combo.clear);
        gm.missionCtrl.ComboMissionCheck(2);
        Assert.True(combo.clear);
    }

    [Fact]
    public void ATimeAttackCountsDownStopsWhenTheWaveClearsAndEndsTheGameWhenTimeRunsOut()
    {
        IngameManager gm = Play.Enter(1, 0);   // 2-1 wave 1: score + time attack
        Mission time = gm.missionCtrl.GetMissionList().Single(m => m.type == Mission.MISSION_TYPE.TIME_ATTACK);
        // A time-attack mission starts clear and shows its time icon.
        Assert.True(time.clear);
        Assert.True(time.UI.timeIcon.activeSelf);

        // After 1 s of a 3 s timer the label reads "2".
        gm.missionCtrl.StartTimer(3, time.UI);
        Play.Run("wait 1");
        Assert.Equal("2", time.UI.title.text);
        // Once every mission is clear the countdown halts: 3 s later the label still reads "2" and
        // no game over comes.
        foreach (Mission m in gm.missionCtrl.GetMissionList()) m.clear = true;
        Assert.True(gm.missionCtrl.IsAllMissionClear());
        Play.Run("wait 3");
        Assert.Equal("2", time.UI.title.text);
        Assert.NotEqual(STATE.GAME_OVER_CONTINUE, gm.StateCtrl.CurrentState);

        // A fresh 2 s timer runs out within 2.2 s, moves the state to GAME_OVER_CONTINUE and shows
        // the continue label.
        gm.missionCtrl.StartTimer(2, time.UI);
        Play.Run("wait 2.2");
        Assert.Equal(STATE.GAME_OVER_CONTINUE, gm.StateCtrl.CurrentState);
        Assert.Contains("continueObjLabel: CONTINUE ?", Play.Show());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StoneRowsComeEveryAttackDelayTurnsAndFreeModeStonesWaitForTheTotalScore()
    {
        IngameManager gm = Play.Enter(0, 1);   // 1-2: stageAttackDelay 10 (one turn already counted)
        // With a delay of 10 and one turn counted on entry, the ninth check makes turn 10, then
        // every tenth call after, so turns 9 and 19 come back true.
        List<int> turns = Enumerable.Range(1, 25).Where(t => gm.missionCtrl.AttackTurnCheck()).ToList();
        Assert.Equal(new[] { 9, 19 }, turns);
        gm = Play.Enter(0, 0);                 // 1-1: -1, never
        Assert.DoesNotContain(true, Enumerable.Range(0, 30).Select(t => gm.missionCtrl.AttackTurnCheck()));

        gm = Play.Enter(4, 0);                 // free mode: stones from 150, push-ups from 300 (shown score)
        // At 10 points repeated checks queue nothing; reaching 15 queues one ATTACK_BLOCK_ONE, and
        // reaching 30 adds a PUSH_UP_ONE.
        gm.ScoreCtrl.AddScore(ScoreControl.TYPE.NONE, 10);
        for (int i = 0; i < 6; i++) gm.missionCtrl.FreeModeAttackCheck();
        Assert.Empty(gm.AtkCtrl.AttackInfoList);
        gm.ScoreCtrl.AddScore(ScoreControl.TYPE.NONE, 5);
        for (int i = 0; i < 4; i++) gm.missionCtrl.FreeModeAttackCheck();
        Assert.Equal(new[] { AttackAction.TYPE.ATTACK_BLOCK_ONE }, gm.AtkCtrl.AttackInfoList.Select(a => a.Type));
        gm.ScoreCtrl.AddScore(ScoreControl.TYPE.NONE, 15);
        for (int i = 0; i < 6; i++) gm.missionCtrl.FreeModeAttackCheck();
        Assert.Contains(AttackAction.TYPE.PUSH_UP_ONE, gm.AtkCtrl.AttackInfoList.Select(a => a.Type));

        // ActivateLineBlow(3) puts both LineBlow effects at local y 3.
        gm.BlowFx.ActivateLineBlow(3); // a pushed-up line's effects stand at its row
        Transform fx = gm.BlowFx.transform;
        Assert.Equal(new[] { 3f, 3f }, Enumerable.Range(0, fx.childCount).Select(fx.GetChild).Where(c => c.name.StartsWith("LineBlow")).Select(c => c.localPosition.y));
    }

    [Fact]
    public void EachNewScoreTextPushesEveryOlderOneAStepHigher()
    {
        UIManager ui = Play.Enter(0, 0).UImanager;
        // Three texts, six frames apart; child 0 is the oldest, so each child must sit at least
        // PushUpvalue above the one after it.
        for (int i = 0; i < 3; i++) { ui.ScoreAddEffect(ScoreControl.TYPE.NO_COMBO, 3, 0, Color.white); Host.RunFrames(6); }
        List<float> ys = Enumerable.Range(0, ui.ComboTrans.childCount).Select(ui.ComboTrans.GetChild).Select(c => c.localPosition.y).ToList();
        float step = ui.ComboScoreObj.GetComponent<ComboScoreText>().PushUpvalue;
        Assert.Equal(3, ys.Count);
        Assert.True(ys[0] - ys[1] >= step && ys[1] - ys[2] >= step, string.Join(", ", ys));
    }

    [Fact]
    public void TurningTheTowerIntoAnOccupiedColumnDoesNothing()
    {
        IngameManager gm = Play.Enter(0, 0);
        // Stones fill rows 4 to 17 of column 7.
        for (int y = 4; y < 18; y++) Play.Put(7, y, COLOR.STONE);
        Play.DragLeft();
        Assert.Equal(6, gm.DropBlocks.DropPointX);
        Assert.True(Play.Falling(gm));
        Play.SwipeRight();
        Assert.Equal(5, gm.DropBlocks.DropPointX);
        Assert.Empty(Host.Errors);
    }
}
