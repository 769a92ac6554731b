/*
 * Helpers in Play enter the ingame scene of a chosen world and chapter and feed touch and command
 * lines through Commands. They also lay out the field cube by cube, so that a dropped block meets
 * a known pattern. A turn is measured by stepping host frames until a different block starts
 * falling, while every line the scene shows on the way is gathered. Tests then check the mission,
 * score, colour-change, stone, pause, restart and health texts and the saved PlayerPrefs. Put and
 * Clear write straight into IngameManager.Field, so tests arrange the floor after a block appears
 * and before it is tapped down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using STATE = StateController.STATE;

// The ingame scene as the example joins it, driven by the example's commands.
static class Play
{
    // Boot, lobby, then the ingame scene of a world/chapter (as LobbyManager.StartGame loads it).
    public static IngameManager Enter(int world, int chapter, int seed = 3)
    {
        // Skips the lobby UI: it writes the world and chapter into DataManager, asks for build
        // index 2 and runs one frame so the pending load completes. It then waits for the first
        // block to fall.
        Scenes.Start(seed);
        DataManager.Instance.SetFocusStageIndex(world);
        DataManager.Instance.SelectedChapterIndex = chapter;
        SceneManager.LoadScene(2);
        Host.Frame();
        return WaitFalling(IngameManager.Instance);
    }

    public static void Run(params string[] lines) { foreach (string line in lines) Commands.Run(line); }
    public static string Show() => Commands.Show();
    /// <summary>
    /// Only SLOW_DROP and DROP count; IMMEDIATE_DROP and the states between turns do not.
    /// </summary>
    public static bool Falling(IngameManager gm) => gm.StateCtrl.CurrentState == STATE.SLOW_DROP || gm.StateCtrl.CurrentState == STATE.DROP;

    public static IngameManager WaitFalling(IngameManager gm)
    {
        // Gives up after 1200 frames (20 s of 1/60 s frames) or when the game ends, and returns
        // the manager either way.
        for (int i = 0; i < 1200 && !Falling(gm) && !gm.GameOver; i++) Host.Frame();
        return gm;
    }

    // Frames until a new block falls (or the game ends); every "object: text" line seen on the way.
    public static HashSet<string> NextTurn(IngameManager gm)
    {
        var seen = new HashSet<string>();
        Block current = gm.CurrentBlock;
        // The loop ends when a block other than the starting one is falling, when the game is
        // over, or after 1200 frames. Every shown line is trimmed and kept, so the set also holds
        // texts that only flashed up during the turn.
        for (int i = 0; i < 1200 && !gm.GameOver && (!Falling(gm) || gm.CurrentBlock == current); i++)
        {
            Host.Frame();
            foreach (string line in Show().Split('\n')) seen.Add(line.Trim());
        }
        return seen;
    }

    public static void Tap() => Run("touch 500 500", "release");
    public static void ColourTap() => Run("touch 500 500", "move 503 500", "release"); // a tap that does not stay still: DragAndClick's
    /// <summary>
    /// A 70-pixel drag left here and a 55-pixel move right below; both wait 0.3 s after release.
    /// </summary>
    public static void DragLeft() => Run("touch 500 500", "move 430 500", "release", "wait 0.3");
    public static void SwipeRight() => Run("touch 500 500", "move 555 500", "release", "wait 0.3");

    // A landed cube, placed the way a block lands.
    public static void Put(int x, int y, Block.COLOR col)
    {
        IngameManager gm = IngameManager.Instance;
        // Wraps the column: with a field 12 wide, x = -1 becomes 11 and x = 13 becomes 1.
        // ChainTurn relies on this for cubes left of column 0.
        x = (x + gm.Width) % gm.Width;
        // The prefab for the colour is parented under BlockTrans and raised to row y. CopyBlock
        // then gives the field cell that colour and that cube.
        GameObject cube = UnityEngine.Object.Instantiate(gm.ObjectStage.Cube.BlockObj[(int)col], gm.BlockTrans);
        cube.transform.localPosition = new Vector3(0f, y, 0f);
        gm.Field[x, y].CopyBlock(new BlockField(x, y, col), cube);
    }

    public static void Clear(IngameManager gm)
    {
        for (int x = 0; x < gm.Width; x++) for (int y = 0; y < gm.Height; y++) gm.Field[x, y].SetEmpty();
    }

    /// <summary>
    /// Colour of the falling block's i-th cell; cell 0 is the bottom one, which meets the floor.
    /// </summary>
    public static Block.COLOR Cell(int i) => IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].BlockColor;

    // One turn on a cleared floor: the falling block's bottom colour (turned to `want` if it has it) meets two of its
    // colour on the right; the next cell's colour waits on the left, so what falls after the first match matches again.
    public static HashSet<string> ChainTurn(IngameManager gm, Block.COLOR? want = null)
    {
        WaitFalling(gm);
        // At most four colour taps try to bring the wanted colour to the bottom. If none brings
        // it, the turn goes on with whatever colour is there.
        for (int i = 0; want != null && i < 4 && Cell(0) != want; i++) ColourTap();
        Clear(gm);
        int x = gm.DropBlocks.DropPointX;
        // With the block landing at x, the cubes at x+1 and x+2 complete a run of three; for x = 6
        // they sit at 7 and 8.
        Put(x + 1, 0, Cell(0)); Put(x + 2, 0, Cell(0));
        // The left pair is only needed when the second colour differs. After the first run clears,
        // that cell comes down beside them for the second match.
        if (Cell(1) != Cell(0)) { Put(x - 1, 0, Cell(1)); Put(x - 2, 0, Cell(1)); }
        Tap();
        return NextTurn(gm);
    }

    public static string Row(int y) =>
        Scenes.ShowField().Split('\n').First(l => l.StartsWith(y.ToString("00"))).Substring(3).TrimEnd();

    public static bool NoneFloating(IngameManager gm)
    {
        // A cell is floating when the cell directly below it is empty. Row 0 rests on the floor,
        // so the scan starts at y = 1.
        for (int x = 0; x < gm.Width; x++)
            for (int y = 1; y < gm.Height; y++)
                if (!gm.Field[x, y].IsEmpty && gm.Field[x, y - 1].IsEmpty) return false;
        return true;
    }
}

public class IngameTests
{
    [Fact]
    public void ChapterOneOneStartedFromTheLobbyLandsBlocksAndShowsTheWaveMissions()
    {
        Scenes.Start(3);
        // Goes through the lobby UI as a player would: start screen, chapter list, then the first
        // chapter's start button.
        Play.Run("call LobbyUIManager LobbyUIManager.TapStartScreen", "call LobbyManager LobbyManager.ShowChapterList",
            "call Chapter1 ChapterListItem.StartButtonClick", "wait 5");
        string shown = Play.Show();

        Assert.Contains("MissionWaveText: WAVE 1/3", shown);
        Assert.Contains("missions (wave 1/3): [score 0/60]", shown);
        Assert.Contains("TutorialHintText:", shown);
        // Row 0 holds exactly one coloured cell with empty cells on both sides, so the first block
        // landed on its own.
        Assert.Matches("^\\.+[RYBGK]\\.+$", Play.Row(0));
        Assert.Contains("next: ", shown);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PlayingChapterOneOneTurnsDropsMatchesAndClearsTheTheme()
    {
        IngameManager gm = Play.Enter(0, 0);
        // The first block falls slowly, and 1.2 s later the state has switched to DROP.
        Assert.Equal(STATE.SLOW_DROP, gm.StateCtrl.CurrentState);
        Play.Run("wait 1.2");
        Assert.Equal(STATE.DROP, gm.StateCtrl.CurrentState);

        Play.DragLeft();                       // DragScreen: one column
        Assert.Equal(7, gm.DropBlocks.DropPointX);
        Play.SwipeRight();                     // DragAndClick: back again
        Assert.Equal(6, gm.DropBlocks.DropPointX);
        Block.COLOR second = Play.Cell(1);
        Play.ColourTap();                      // the colours move down one cell
        Assert.Equal(second, Play.Cell(0));
        Play.Run("touch 500 500", "move 500 410", "release"); // a swipe down drops at once
        Assert.Equal(STATE.IMMEDIATE_DROP, gm.StateCtrl.CurrentState);
        Play.NextTurn(gm);
        // Six empty cells, the landed cube, then five more: the block landed in column 6 of a
        // 12-wide row, where the swipe left DropPointX.
        Assert.Matches("^\\.{6}[RYBGK]\\.{5}$", Play.Row(0));

        // The drop speed is read before the chain so that its rise when wave 2 starts can be
        // checked.
        float speed = gm.DropSpeed;
        HashSet<string> seen = Play.ChainTurn(gm);   // two matches in a row: 30 + 30, wave 1 cleared
        Assert.Contains("Basic: + 30", seen);
        Assert.Contains("Bonus: 1 COMBO", seen);
        Assert.Contains("missionSuccessObjLabel: MISSION CLEAR !", seen);
        Assert.True(Play.NoneFloating(gm));
        Assert.Contains("MissionWaveText: WAVE 2/3", Play.Show());
        Assert.True(gm.DropSpeed > speed);
        Assert.DoesNotContain("TutorialHintText:", Play.Show());

        // At most 12 turns. Each turn aims at the first uncleared colour mission, and a null
        // colour leaves the block's colours as they are.
        for (int turn = 0; turn < 12 && !gm.Win; turn++)
        {
            Mission colour = gm.missionCtrl.GetMissionList().FirstOrDefault(m => m.type == Mission.MISSION_TYPE.COLOR_DEST && !m.clear);
            Play.ChainTurn(gm, colour?.color);
        }
        // Six seconds let the win result appear before it is read.
        Play.Run("wait 6");

        Assert.True(gm.Win);
        Assert.Contains("ResultText: WORLD CLEAR !", Play.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("ClearTheme"));
        // The stored score is saved times ten, both as the world score and as the high score.
        Assert.Equal(gm.ScoreCtrl.Score * 10, PlayerPrefs.GetInt("WorldScore_0"));
        Assert.Equal(gm.ScoreCtrl.Score * 10, PlayerPrefs.GetInt("HighScore_0"));
        Play.Run("call IngameManager IngameManager.BackToLobby", "call LobbyManager LobbyManager.StartGame 1", "wait 0.5");
        Assert.Contains("missions (wave 1/3): [score 0/60] [destroy", Play.Show()); // 1-2 is open
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RunsOfFourFiveAndSixTurnOtherBlocksToTheirColourThenClearWithLineTexts()
    {
        IngameManager gm = Play.Enter(0, 1);
        var texts = new Dictionary<int, string> { [4] = "Basic: COOL !", [5] = "Basic: GREAT !!", [6] = "Basic: AWESOME !" };
        foreach (int run in new[] { 4, 5, 6 })
        {
            Play.WaitFalling(gm);
            Play.Clear(gm);
            // own is 2 when the block's two lowest cells share colour c and 1 otherwise, and run −
            // own cubes of c go right of x. For example, run 4 with own 1 puts cubes at x+1, x+2
            // and x+3.
            int x = gm.DropBlocks.DropPointX, own = Play.Cell(1) == Play.Cell(0) ? 2 : 1;
            Block.COLOR c = Play.Cell(0), other = c == Block.COLOR.RED ? Block.COLOR.BLUE : Block.COLOR.RED;
            for (int i = 1; i <= run - own; i++) Play.Put(x + i, 0, c);
            // Cubes of two other colours sit at x − 3 and x − 5 as blocks that the colour change
            // can turn.
            Play.Put(x - 3, 0, other);
            Play.Put(x - 5, 0, other == Block.COLOR.RED ? Block.COLOR.GREEN : Block.COLOR.YELLOW);
            int score = gm.ScoreCtrl.Score;
            Play.Tap();
            HashSet<string> seen = Play.NextTurn(gm);

            Assert.Contains("ColorChangeObjLabel: COLOR CHANGE !", seen);
            Assert.Contains(texts[run], seen);
            Assert.True(gm.ScoreCtrl.Score - score >= run, run + " run scored " + (gm.ScoreCtrl.Score - score));
            // With the field 12 wide, x + 9 and x + 7 wrap to x − 3 and x − 5, where the other
            // colours were put.
            Assert.True(gm.Field[(x + 9) % gm.Width, 0].BlockColor == c || gm.Field[(x + 7) % gm.Width, 0].BlockColor == c); // one other block took the run's colour
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StoneRowsDropAfterAWarningAndFreeModeSpeedsUpThenDropsAndPushesUpStones()
    {
        IngameManager gm = Play.Enter(0, 1);   // 1-2: a stone row every 10 turns
        var warned = new List<int>();
        int stoneTurn = -1;
        for (int turn = 0; turn < 11; turn++)
        {
            Play.WaitFalling(gm);
            if (Play.Show().Contains("AttackedWarning: WARNING: STONES COMING !")) warned.Add(turn);
            if (gm.CurrentBlock.BlockType == Block.TYPE.ATTACK_BLOCK_ONE) stoneTurn = turn;
            Play.Clear(gm);
            Play.Tap();
            Play.NextTurn(gm);
        }
        // The warning shows only on turn 9, the turn before the stone block, which falls on turn
        // 10.
        Assert.Equal(new[] { 9 }, warned);
        Assert.Equal(10, stoneTurn);
        // Row 0 holds at least one stone cell S after the stone landed.
        Assert.Matches("^[S.]*S[S.]*$", Play.Row(0));

        gm = Play.Enter(4, 0);                 // free mode: no missions, speed-ups, stones past the score thresholds
        Assert.DoesNotContain("missions", Play.Show());
        float speed = gm.DropSpeed;
        var attacks = new HashSet<AttackAction.TYPE>();
        bool pushedUp = false;
        for (int turn = 0; turn < 30; turn++)
        {
            // The first six turns chain matches to build score. Later turns drop single blocks on
            // a cleared floor.
            if (turn < 6) Play.ChainTurn(gm);
            else { Play.WaitFalling(gm); Play.Clear(gm); Play.Tap(); Play.NextTurn(gm); }
            // Types are collected every turn, so an attack seen on any turn counts even after it
            // leaves the list.
            foreach (AttackAction a in gm.AtkCtrl.AttackInfoList) attacks.Add(a.Type);
            // A bottom row of twelve stones is taken as the push-up.
            pushedUp |= Play.Row(0) == "SSSSSSSSSSSS";
        }
        // Score times ten, the value saved as the world score, must reach 300.
        Assert.True(gm.ScoreCtrl.Score * 10 >= 300);
        // Speed-ups must raise DropSpeed by at least 3 over its starting value.
        Assert.True(gm.DropSpeed >= speed + 3);
        Assert.Contains(AttackAction.TYPE.ATTACK_BLOCK_ONE, attacks);
        Assert.Contains(AttackAction.TYPE.PUSH_UP_ONE, attacks);
        Assert.True(pushedUp);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PauseStopsTimeAndInputTutorialShowsOnFirstWaveRestartStartsOverAndPauseLeadsBackToLobby()
    {
        IngameManager gm = Play.Enter(0, 0);
        Assert.Contains("TutorialHintText:", Play.Show());
        Play.Run("call UIManager UIManager.SetActivePause true");
        // While paused, the block keeps its height through 2 s and a tap, and the state stays
        // SLOW_DROP.
        float y = gm.CurrentBlock.transform.localPosition.y;
        Play.Run("wait 2");
        Play.Tap();
        Assert.Equal(y, gm.CurrentBlock.transform.localPosition.y);
        Assert.Equal(STATE.SLOW_DROP, gm.StateCtrl.CurrentState);
        Assert.Contains("PauseMenuLabel: PAUSE", Play.Show());
        Play.Run("call UIManager UIManager.SetActivePause false", "wait 0.5");
        // After unpausing, 0.5 s of falling must lower the block.
        Assert.True(gm.CurrentBlock.transform.localPosition.y < y);

        Play.Run("call UIManager UIManager.ShowTutorial");
        Assert.Contains("TutorialLabel:", Play.Show());
        // The score text is hidden while the tutorial shows and comes back, still 0, after exiting
        // it.
        Assert.DoesNotContain("ScoreText:", Play.Show());
        Play.Run("call UIManager UIManager.TutorialExitClick", "wait 0.5");
        Assert.DoesNotContain("TutorialLabel:", Play.Show());
        Assert.Contains("ScoreText: 0", Play.Show());

        // A thousand debug points clear wave 1. After the restart, the wave, the score and the
        // first-wave hint must all be back.
        Play.Run("call IngameManager IngameManager.ForceScoreUp", "wait 6");
        Assert.Contains("MissionWaveText: WAVE 2/3", Play.Show());
        Assert.DoesNotContain("TutorialHintText:", Play.Show());
        Play.Run("call IngameManager IngameManager.RestartGame", "wait 0.5");
        Assert.Contains("MissionWaveText: WAVE 1/3", Play.Show());
        Assert.Contains("ScoreText: 0", Play.Show());
        Assert.Contains("TutorialHintText:", Play.Show());
        y = gm.CurrentBlock.transform.localPosition.y;
        Play.Run("wait 1");
        Assert.InRange(y - gm.CurrentBlock.transform.localPosition.y, 0f, gm.DropSpeed); // one drop moves the block: the old one was stopped
        for (int turn = 0; turn < 8; turn++) { Play.Clear(gm); Play.Tap(); Play.NextTurn(gm); } // blocks after a restart use the five colours only
        Assert.True(Play.Falling(gm));

        Play.Run("call UIManager UIManager.SetActivePause true", "call UIManager UIManager.BacktoLobbyBtn", "wait 0.5");
        // Leaving through the pause menu must leave Time.timeScale at 1, and the lobby must show
        // world 1.
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("WorldText: WORLD 1", Play.Show());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DebugButtonsAddScoreAndClearTheThemeThroughTheStateMachine()
    {
        // Chapter index 2 of world 0. ForceClear moves the state to GAME_OVER within 1.5 s, and 6
        // s more bring the win screen with the 1000 points.
        IngameManager gm = Play.Enter(0, 2);
        Play.Run("call IngameManager IngameManager.ForceScoreUp");
        Assert.Contains("ScoreText: 1000", Play.Show());
        Play.Run("call IngameManager IngameManager.ForceClear", "wait 1.5");
        Assert.Equal(STATE.GAME_OVER, gm.StateCtrl.CurrentState);
        Play.Run("wait 6");
        Assert.True(gm.Win);
        Assert.Contains("ResultText: WORLD CLEAR !", Play.Show());
        Assert.Contains("PlayerScoreText: 1000", Play.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("ClearTheme"));
        Assert.Equal(1000, PlayerPrefs.GetInt("WorldScore_0"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HealthBarFallsWithItsTextShakesAndWarnsWhenLowAndTheTimeBarFollowsTheClock()
    {
        IngameManager gm = Play.Enter(0, 0);
        UIManager ui = gm.UImanager;
        Vector3 home = ui.MyInfoObj.transform.localPosition;
        Color calm = ui.MyHealthWarning.color;
        Play.Run("call Health Health.AddHealth -600");
        // Taking 600 leaves 400 and a fill of 0.4, so the bar's full value is 1000; the text shows
        // the change times ten, -6000.
        Assert.Equal(400, gm.MyHealth.CurrHealth);
        Assert.Equal(0.4f, ui.MyHealth.fillAmount, 3);
        Assert.Contains("MyHealthText: -6000", Play.Show());
        Assert.True(ui.MyDamageBack.gameObject.activeSelf);
        Play.Run("wait 0.1");
        // 0.1 s in, the info panel must be shaking away from its resting position.
        Assert.NotEqual(home, ui.MyInfoObj.transform.localPosition);
        Play.Run("wait 3");
        // After 3 s the trailing bar has caught up to 0.4, the damage flash is off and the warning
        // colour has left its calm value.
        Assert.Equal(0.4f, ui.MyHealthBack.fillAmount, 3);
        Assert.False(ui.MyDamageBack.gameObject.activeSelf);
        Assert.NotEqual(calm, ui.MyHealthWarning.color);

        // ShowTimeBar switches the health object off and on. UpdateGameTime(12, 60) then drives
        // the same bar to 1 − 12/60 = 0.8, and its text shows 12.
        ui.ShowTimeBar(false);
        Assert.False(ui.MyHealthObj.activeSelf);
        ui.ShowTimeBar(true);
        ui.UpdateGameTime(12f, 60f);
        Assert.Equal(0.8f, ui.MyHealth.fillAmount, 3);
        Assert.Contains("MyHealthText: 12", Play.Show());
        Assert.Empty(Host.Errors);
    }
}
