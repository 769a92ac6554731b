/*
 * Drives the example from the lobby into world 1 chapter 1 with text commands and host frames.
 * Each game ends by topping out the field or by the debug clear. The helpers read the live
 * singletons, so each test restarts the scenes through Play before it checks the continue offer,
 * the result screen, star payouts, the interstitial rule or the daily reward popup. Console output
 * is captured to see what the ad and no-ads code prints, and the host's error list is checked to
 * be empty.
 */
using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using STATE = StateController.STATE;

// Game over and the daily reward, run through the example's scenes as a player's commands would.
public class GameOverTests
{
    /// <summary>
    /// Each accessor looks up the current singleton on every call, so it follows whichever instance
    /// the latest scene load made.
    /// </summary>
    static IngameManager Game => IngameManager.Instance;
    static UIManager UI => IngameManager.Instance.UImanager;
    static LobbyUIManager Lobby => LobbyManager.Instance.UImanager;
    static STATE State => Game.StateCtrl.CurrentState;
    /// <summary>
    /// Any of the three game-over states counts, so loops that test Over stop as soon as the
    /// continue offer starts, not only at the final screen.
    /// </summary>
    static bool Over => State is STATE.GAME_OVER_CONTINUE or STATE.GAME_OVER_EFFECT or STATE.GAME_OVER;

    /// <summary>
    /// Counts the occupied cells of the whole field. A cleared field gives 0.
    /// </summary>
    static int Landed()
    {
        int n = 0;
        foreach (BlockField f in Game.Field) if (!f.IsEmpty) n++;
        return n;
    }

    static void Run(params string[] lines) { foreach (string l in lines) Commands.Run(l); }

    // Lobby, world 1 chapter 1; the daily reward was last taken `savedAgo` seconds before now.
    static void Play(long savedAgo = 0, int seed = 3)
    {
        Scenes.Start(seed);
        // Saving now minus savedAgo as TodayInfo, counted in seconds since TimeBegin, makes the
        // last reward look savedAgo seconds old; for example, DAY_SECONDS makes it exactly a day
        // old.
        long now = (long)(DateTime.Now - DataManager.Instance.TimeBegin).TotalSeconds;
        PlayerPrefs.SetString("TodayInfo", (now - savedAgo).ToString());
        // Taps past the start screen, starts world 0 and waits 3 s, which must land in the ingame
        // scene at build index 2.
        Run("call LobbyUIManager LobbyUIManager.TapStartScreen", "call LobbyManager LobbyManager.StartGame 0", "wait 3");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    // Tap-drops every block into the same column until the pile passes LimitHeight.
    static void TopOut()
    {
        // At most 20 drops of 1.5 s each; it stops early once any game-over state is reached.
        for (int i = 0; i < 20 && !Over; i++)
            Run("touch 500 500", "release", "wait 1.5");
    }

    /// <summary>
    /// Steps one host frame at a time, 60 per requested second, so 15 s gives at most 900 frames.
    /// It then asserts the condition, so a timeout fails the test instead of looping on.
    /// </summary>
    static void Until(Func<bool> done, float seconds = 15f)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) Host.Frame();
        Assert.True(done());
    }

    /// <summary>
    /// Wins the game through the debug clear, then waits 10 s before the caller reads the result.
    /// </summary>
    static void EndByTheme() => Run("call IngameManager IngameManager.ForceClear", "wait 10");

    /// <summary>
    /// Swaps Console.Out for a StringWriter while act runs and returns what was written. The
    /// finally restores the old writer even when act throws, so later output is not swallowed.
    /// </summary>
    static string Printed(Action act)
    {
        var text = new StringWriter();
        TextWriter old = System.Console.Out;
        System.Console.SetOut(text);
        try { act(); } finally { System.Console.SetOut(old); }
        return text.ToString();
    }

    [Fact]
    public void GameOver_OfferRunsOut_FailedScreenCountsScoreIntoStarsAndBest_AdBonus_LobbyShowsStars()
    {
        Play();
        Run("call IngameManager IngameManager.ForceScoreUp"); // score 1000
        TopOut();
        Assert.Equal(STATE.GAME_OVER_CONTINUE, State);
        Assert.True(Game.IsLimitOverGameOver());
        Assert.True(UI.continueObj.activeInHierarchy);
        // The fill is read before and after 2 s. A 5 s countdown loses 2/5 = 0.4 of the bar, which
        // is checked within ±0.01.
        float fill = UI.continueTime.fillAmount;
        Run("wait 2");
        Assert.InRange(UI.continueTime.fillAmount, fill - 0.41f, fill - 0.39f); // 5 s countdown

        Run("wait 3.5"); // ran out
        Assert.False(UI.continueObj.activeInHierarchy);
        Until(() => UI.PlayerScoreText.gameObject.activeInHierarchy);
        Assert.Equal("FAILED..", UI.ResultText.text);
        Assert.Equal(100, DataManager.Instance.Diamond); // score / 10 as stars
        Assert.Equal(1000, PlayerPrefs.GetInt("HighScore_0"));
        Run("wait 0.1");
        Assert.InRange(int.Parse(UI.PlayerScoreText.text), 1, 999); // counting up
        Until(() => UI.BackToLobbyBtn.activeInHierarchy);
        Assert.Equal("1000", UI.PlayerScoreText.text);
        Until(() => UI.RewardAdBtn.activeInHierarchy);
        Assert.Equal("100", UI.PlayerDiaText.text);
        Assert.Equal("GET\n10% BONUS", UI.OnRewardAdText.text);

        Run("call UIManager UIManager.WatchRewardAdsButtonClick", "wait 2", "call UIManager UIManager.WatchRewardAdsButtonClick", "wait 2"); // paid once
        // 100 stars plus the 10% bonus of 10 gives 110; the second click added nothing.
        Assert.Equal(110, DataManager.Instance.Diamond);
        Assert.Equal("+10", UI.MyFeeText.text);
        Assert.Equal("110", UI.PlayerDiaText.text);

        string log = Printed(() => Run("call IngameManager IngameManager.BackToLobby", "wait 1"));
        Assert.DoesNotContain("interstitial shown", log); // first play
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("110", Lobby.DiamondText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ContinueOffer_CloseEndsTheGame_AdClearsFieldAndPlaysOnOnlyOnce()
    {
        Play();
        TopOut();
        Run("call UIManager UIManager.ContinueCloseClick");
        Assert.False(UI.continueObj.activeInHierarchy);
        Until(() => UI.ResultText.gameObject.activeInHierarchy, 4f); // no 5 s wait
        Assert.Equal(STATE.GAME_OVER, State);

        Play();
        TopOut();
        // The resurrection ad must clear the field within 0.5 s and restart the timer 1.5 s after
        // that.
        Run("call UIManager UIManager.WatchResurrectionAdsButtonClick");
        Assert.True(Game.adResurrection);
        Assert.False(UI.continueObj.activeInHierarchy);
        Run("wait 0.5");
        Assert.Equal(0, Landed()); // field cleared
        Run("wait 1.5");
        Assert.True(Game.StateCtrl.IsRunTimer());

        // Keeps dropping until the final game-over state and records whether a continue offer
        // showed on the way. The revival has already been spent, so none may appear.
        bool offered = false;
        for (int i = 0; i < 20 && State != STATE.GAME_OVER; i++)
        {
            Run("touch 500 500", "release", "wait 0.5");
            offered |= UI.continueObj.activeInHierarchy || State == STATE.GAME_OVER_CONTINUE;
        }
        Assert.False(offered); // second time past the limit: straight to game over
        Assert.Equal(STATE.GAME_OVER, State);
        Assert.Empty(Host.Errors);

        Play();
        TopOut();
        Pritavel.ADxEvent.ADxEvent.NoFill = true; // no ad ready: the game still ends
        Run("call UIManager UIManager.WatchResurrectionAdsButtonClick");
        Assert.False(Game.adResurrection);
        Until(() => UI.ResultText.gameObject.activeInHierarchy, 4f);
        Assert.Equal(STATE.GAME_OVER, State);
    }

    [Fact]
    public void WinScreen_InterstitialEveryThirdPlay_NotWithNoAds()
    {
        Play();
        PlayerPrefs.SetInt("PlayCount", 3); // as if this were the third play
        EndByTheme();
        Assert.Equal("WORLD CLEAR !", UI.ResultText.text);
        string log = Printed(() => Run("call IngameManager IngameManager.BackToLobby", "wait 1"));
        Assert.Contains("[ADxEvent] interstitial shown", log);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

        // Starting again from the lobby makes this the fourth play, which must show no
        // interstitial.
        Run("call LobbyManager LobbyManager.StartGame 0", "wait 3");
        EndByTheme(); // fourth play
        log = Printed(() => Run("call IngameManager IngameManager.BackToLobby", "wait 1"));
        Assert.DoesNotContain("interstitial shown", log);

        // A fresh start with no-ads on and the same third-play count must print the no-ads message
        // instead of showing the interstitial.
        Play();
        DataManager.Instance.SetNoAds(true);
        PlayerPrefs.SetInt("PlayCount", 3);
        EndByTheme();
        log = Printed(() => Run("call IngameManager IngameManager.BackToLobby", "wait 1"));
        Assert.Contains("Noads Activate", log);
        Assert.DoesNotContain("interstitial shown", log);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DailyReward_DayPassedSinceSavedTime_PopupShowsStars_CloseAddsThem()
    {
        // A reward taken exactly one day ago is old enough for the popup to open on the return to
        // the lobby.
        Play(savedAgo: Timer.DAY_SECONDS);
        TopOut();
        Until(() => UI.BackToLobbyBtn.activeInHierarchy);
        Run("call IngameManager IngameManager.BackToLobby", "wait 1");
        Assert.True(Lobby.DailyRewardObj.activeInHierarchy);
        Assert.Equal("10", Lobby.DailyRewardValueText.text);
        // The popup shows 10 stars, but nothing is paid while it stays open.
        Assert.Equal(0, DataManager.Instance.Diamond);

        Run("call LobbyUIManager LobbyUIManager.CloseDailyReward");
        Assert.False(Lobby.DailyRewardObj.activeInHierarchy);
        Assert.Equal(10, DataManager.Instance.Diamond);
        Assert.Equal("10", Lobby.DiamondText.text);
        Assert.True(Lobby.PlayButtonObj.activeInHierarchy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DailyReward_X3WithAdAddsThrice_ThenSameDayNothing()
    {
        Play(savedAgo: Timer.DAY_SECONDS + 60);
        EndByTheme();
        int stars = DataManager.Instance.Diamond; // the game's own stars
        Run("call IngameManager IngameManager.BackToLobby", "wait 1");
        // The ad button triples the daily 10 stars to 30 and closes the popup.
        Run("call LobbyUIManager LobbyUIManager.DailyRewardAds");
        Assert.False(Lobby.DailyRewardObj.activeInHierarchy);
        Assert.Equal(stars + 30, DataManager.Instance.Diamond);

        // A second game on the same day must neither reopen the popup nor pay again.
        Run("call LobbyManager LobbyManager.StartGame 0", "wait 3");
        EndByTheme();
        Run("call IngameManager IngameManager.BackToLobby", "wait 1");
        Assert.False(Lobby.DailyRewardObj.activeInHierarchy); // taken today
        Assert.Equal(stars + 30, DataManager.Instance.Diamond);
        Assert.True(Lobby.PlayButtonObj.activeInHierarchy);
        Assert.Empty(Host.Errors);
    }
}
