/*
 * Checks the service wrappers (tracking, the play timer, the iOS leaderboard, character control
 * and the lobby's guest id, login and ranking buttons) by calling them after Scenes.Start(1) and
 * reading console output, PlayerPrefs and object state. Printed swaps Console.Out for a
 * StringWriter around an action, so the asserts can match exact printed lines, and Count counts
 * how often a literal part appears. Signed-in, signed-out and private states are reached through
 * reflection or by swapping Social.Active, so each test sets the state it needs before acting.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

// Tracking, timers, the iOS leaderboard and the ingame characters through the components as their callers use them
// after the boot scene has started; the guest id, Facebook and leaderboards from the lobby's buttons.
public class ServiceTests
{
    // What the stand-ins (and Debug) printed while the action ran.
    static string Printed(Action action)
    {
        // The old writer goes back in finally, so an action that throws does not leave later
        // output captured; the exception still reaches the test.
        TextWriter old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }

    /// <summary>
    /// Escaping is needed because the parts contain '[' and ']', which a pattern would read as a
    /// character class.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    // ---- TrackController ----
    [Fact]
    public void TrackingReachesTapjoyAndFacebookWithMoneyKindsPurchaseCohortAndPlacement()
    {
        Scenes.Start(1);
        TrackController track = TrackController.Instance;
        string printed = Printed(() =>
        {
            track.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "PlayWorldStart", "0101");
            // Spending 30 through UpdateDiamondData is reported to both services as a StarSpend
            // EntryFee event with a positive Amount=30.
            DataManager.Instance.UpdateDiamondData(-30, TrackController.INGAME_MONEY.ENTRY_FEE);
            track.TrackPurchase("stars_100", "USD", 0.99);
            track.TrackCohort(1, 2);
            // Placements go only to Tapjoy, so this line is checked once after the loop.
            track.PlacementCall("World1Clear", true);
        });
        foreach (string service in new[] { "[Tapjoy]", "[Facebook]" })
        {
            Assert.Contains(service + " event GAMEPLAY/PlayWorldStart 0101", printed);
            Assert.Contains(service + " event GAMEPLAY/StarSpend EntryFee Amount=30", printed);
            Assert.Contains(service + " purchase stars_100 0.99 USD", printed);
            Assert.Contains(service + " cohort 1 = 2", printed);
        }
        Assert.Contains("[Tapjoy] placement World1Clear shown", printed);
    }

    [Fact]
    public void TapjoyGetsAFunnelEventOnceAndOnlyRaisedCohortsWhileUnknownMoneyKindsGoNowhere()
    {
        Scenes.Start(1);
        TrackController track = TrackController.Instance;
        string printed = Printed(() =>
        {
            // Sending the same FUNNEL event twice reaches Tapjoy once.
            track.TrackEvent(TrackController.CATEGORY.FUNNEL, "Wrd01St01Wv01Start");
            track.TrackEvent(TrackController.CATEGORY.FUNNEL, "Wrd01St01Wv01Start");
            // A cohort of 3 followed by 2 prints only the 3, since the lower value does not raise
            // it.
            track.TrackCohort(1, 3);
            track.TrackCohort(1, 2);
            // A NONE money kind prints no event, so no Amount=5 appears.
            track.TrackIngameMoney(5, TrackController.INGAME_MONEY.NONE);
        });
        Assert.Equal(1, Count(printed, "[Tapjoy] event FUNNEL/Wrd01St01Wv01Start"));
        Assert.Equal(0, Count(printed, "[Tapjoy] cohort 1 = 2"));
        Assert.Equal(1, Count(printed, "[Tapjoy] cohort 1 = 3"));
        Assert.DoesNotContain("Amount=5", printed);
    }

    // ---- Timer ----
    [Fact]
    public void TimerTellsADayPassedAfterPlayAndCountsHoursAndTimeLeft()
    {
        Scenes.Start(1);
        Timer timer = Timer.Instance;
        timer.GetCurrentTime();
        // TodayInfo is set one day and 5 s before now, so a day has passed, but IsDayPassed gives
        // false while the timer runs.
        Util.SaveStringData("TodayInfo", (timer.CurrentSeconds - Timer.DAY_SECONDS - 5).ToString());
        timer.StartTimer();
        Assert.False(timer.IsDayPassed()); // not checked while a game runs
        Host.RunSeconds(3.1f); // a counted second takes 61 frames of 1/60 s (float sums)
        // playTime is private, so it is read by reflection; 3.1 s of frames counts 3 whole
        // seconds.
        Assert.Equal(3f, (float)typeof(Timer).GetField("playTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(timer));
        timer.StopTimer();
        // After StopTimer the passed day is reported once and then false until another game ends.
        Assert.True(timer.IsDayPassed());
        Assert.False(timer.IsDayPassed()); // once per finished game

        // Saved 100 s ago, the time left is 86400 - 100 = 86300 s, that is 23 h 58 min 20 s, shown
        // as "23 H 58 MINS"; 59 s still shows "1 MIN" rather than 0.
        Util.SaveStringData("TodayInfo", (timer.CurrentSeconds - 100).ToString());
        Assert.Equal(86300, timer.UpdateLeftTime());
        Assert.Equal("23 H 58 MINS", timer.GetLeftTimeString(86300));
        Assert.Equal("1 MIN", timer.GetLeftTimeString(59));

        // Right after StartHourCount the key reports passed, and ReStartHourTimer turns it back to
        // false.
        timer.StartHourCount("FreeGift");
        Assert.True(timer.IsHourPassed("FreeGift"));
        timer.ReStartHourTimer("FreeGift");
        Assert.False(timer.IsHourPassed("FreeGift"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TimerDayNotPassedOrNeverSavedAndTimeLeftUnsavedOrRunOut()
    {
        Scenes.Start(1);
        Timer timer = Timer.Instance;
        timer.GetCurrentTime();
        // With nothing saved, UpdateLeftTime returns -1 and an unstarted hour key is not passed.
        Assert.Equal(-1, timer.UpdateLeftTime());
        Assert.False(timer.IsHourPassed("FreeGift"));

        timer.StopTimer();
        // With no TodayInfo, the first stop counts as a passed day and saves the current seconds,
        // so a second stop gives false.
        Assert.True(timer.IsDayPassed()); // nothing saved yet: a first gift, and now is saved
        Assert.Equal(timer.CurrentSeconds.ToString(), Util.LoadStringData("TodayInfo"));
        timer.StopTimer();
        Assert.False(timer.IsDayPassed());

        // Saved one day and 1 s ago, the time has run out: the full DAY_SECONDS comes back and now
        // is saved as the new start.
        Util.SaveStringData("TodayInfo", (timer.CurrentSeconds - Timer.DAY_SECONDS - 1).ToString());
        Assert.Equal(Timer.DAY_SECONDS, timer.UpdateLeftTime()); // run out: a new day starts now
        Assert.Equal(timer.CurrentSeconds.ToString(), Util.LoadStringData("TodayInfo"));
    }

    // ---- IOSLeaderboard ----
    static void SignedOut() => typeof(IOSLeaderboard).GetProperty("Loggedin").SetValue(null, false);

    [Fact]
    public void IOSLeaderboardAuthenticatesReportsShowsAndReadsTheBestScore()
    {
        Scenes.Start(1);
        // Loggedin is reset through reflection, so the test starts signed out whatever ran before
        // it.
        SignedOut();
        bool signedIn = false, reported = false, shown = false;
        int best = 0;
        string printed = Printed(() =>
        {
            // Signing in comes first so the report, board and best-score calls act on the
            // signed-in platform.
            IOSLeaderboard.AuthenticateToGameCenter(() => signedIn = true);
            IOSLeaderboard.ReportScore(1234, () => reported = true);
            IOSLeaderboard.ShowLeaderBoard();
            IOSLeaderboard.GetBestScore(score => best = score, () => shown = true);
        });
        Assert.True(signedIn && IOSLeaderboard.Loggedin && reported && shown);
        Assert.Contains("score 1234 reported to 'ZooTglvb12_Rcvl45_ID56Zglh34'", printed);
        Assert.Contains("1. g-player-0001 1,234", printed);
        Assert.Equal(1234, best);

        // Swapping Social.Active for LateScores holds the score load back, so GetBestScore must
        // wait for Deliver and call back exactly once.
        var late = new LateScores(); // the server's scores come later: the callbacks wait for them and run once
        Social.Active = late;
        int calls = 0;
        IOSLeaderboard.GetBestScore(score => { best = score; calls++; }, null);
        Assert.Equal(0, calls);
        late.Deliver();
        Assert.Equal(1, calls);
        Assert.Equal(1234, best);
    }

    // The signed-in platform, except that loaded scores arrive only when Deliver runs, as a server's would.
    class LateScores : ISocialPlatform
    {
        /// <summary>
        /// Captured from Social.Active when constructed, before the test assigns this object there,
        /// so it wraps the signed-in platform.
        /// </summary>
        readonly ISocialPlatform inner = Social.Active;
        public Action Deliver;
        public ILocalUser localUser => inner.localUser;
        public void ReportScore(long score, string board, Action<bool> callback) => inner.ReportScore(score, board, callback);
        /// <summary>
        /// Stores the load instead of running it; Deliver stays null until a load is requested.
        /// </summary>
        public void LoadScores(string board, Action<IScore[]> callback) => Deliver = () => inner.LoadScores(board, callback);
        public void LoadAchievements(Action<IAchievement[]> callback) => inner.LoadAchievements(callback);
        public void ShowLeaderboardUI() => inner.ShowLeaderboardUI();
        public void ShowAchievementsUI() => inner.ShowAchievementsUI();
    }

    [Fact]
    public void IOSLeaderboardBestScoreIsTheSavedValueWhenNotSignedInOrNoScoreYet()
    {
        Scenes.Start(1);
        SignedOut();
        // Signed out, GetBestScore gives the value saved under DiaInfo; the report callback still
        // runs and nothing is printed.
        PlayerPrefs.SetInt("DiaInfo", 77);
        int best = 0, shown = 0;
        bool reported = false;
        string printed = Printed(() =>
        {
            IOSLeaderboard.GetBestScore(score => best = score, () => shown++);
            IOSLeaderboard.ReportScore(500, () => reported = true);
            IOSLeaderboard.ShowLeaderBoard();
        });
        Assert.Equal(77, best);
        Assert.True(reported);
        Assert.Equal("", printed);

        best = 0;
        // After signing in with no score on the board, the best is still the saved 77, and the
        // second callback has run for both calls.
        IOSLeaderboard.AuthenticateToGameCenter(null);
        IOSLeaderboard.GetBestScore(score => best = score, () => shown++);
        Assert.Equal(77, best);
        Assert.Equal(2, shown);
    }

    // ---- CharacterControl ----
    [Fact]
    public void CharactersArePlacedOnTheUILayerAndPlayTheirAnimations()
    {
        Scenes.Start(1);
        var control = Kit.Add<CharacterControl>(null, "CharacterControl");
        control.PlayerTrans = Kit.Obj("Player", control.transform).transform;
        control.EnemyTrans = Kit.Obj("Enemy", control.transform).transform;
        // The same Animator model with a Body child serves as both player and enemy.
        GameObject model = Kit.Obj("Bird", Scenes.PrefabHolder, true, typeof(Animator));
        Kit.Obj("Body", model.transform);

        control.Initialize(model, model);
        Transform player = control.PlayerTrans.GetChild(0), enemy = control.EnemyTrans.GetChild(0);
        foreach (Transform t in new[] { player, enemy })
        {
            // Layer 5 is Unity's built-in UI layer, set on each instance and on its child.
            Assert.Equal(5, t.gameObject.layer);
            Assert.Equal(5, t.GetChild(0).gameObject.layer);
            Assert.Equal(new Vector3(80f, 80f, 80f), t.localScale);
            Assert.NotNull(t.GetComponent<Character>());
        }
        // The enemy is turned 180 degrees to face the player, who stays at 0.
        Assert.Equal(180f, enemy.localEulerAngles.y, 3);
        Assert.Equal(0f, player.localEulerAngles.y, 3);

        Animator p = player.GetComponent<Animator>(), e = enemy.GetComponent<Animator>();
        // AttackEnemy(true) gives the enemy DAMAGE, while PlayerDamaged(false) gives the player
        // DAMAGE_BIG; Dead(true) sets DIE on the enemy only.
        control.AttackEnemy(true);
        Assert.True(p.GetBool("ATTACK") && e.GetBool("DAMAGE") && !e.GetBool("DAMAGE_BIG"));
        control.PlayerDamaged(false);
        Assert.True(e.GetBool("ATTACK")); Assert.True(p.GetBool("DAMAGE_BIG")); Assert.False(p.GetBool("DAMAGE"));
        control.Dead(true);
        Assert.True(e.GetBool("DIE") && !p.GetBool("DIE"));
        Assert.Empty(Host.Errors);
    }

    // ---- guest id, Facebook and leaderboards from the lobby's buttons ----
    static void Lobby()
    {
        // Waits 1 s before tapping past the start screen.
        Scenes.Start(1);
        Host.RunSeconds(1);
        Commands.Run("call LobbyUIManager LobbyUIManager.TapStartScreen");
    }

    static string Shown(string name) => Kit.Find(name).GetComponent<UnityEngine.UI.Text>().text;
    static bool Active(string name) => Kit.Find(name).activeInHierarchy;
    /// <summary>
    /// Looks up the login button's "In" or "Out" child by name to tell which label is showing.
    /// </summary>
    static bool FacebookButtonShows(string child) => Kit.Find("FACEBOOK_LOGIN_Btn").transform.Find(child).gameObject.activeSelf;

    [Fact]
    public void AGuestIdIsShownAndSavedAndADeclinedFacebookLoginKeepsTheGuest()
    {
        Lobby();
        // A valid id is shown at once and saved under UserID.
        Commands.Run("call IdField InputField.set_text Bob12");
        Commands.Run("call LobbyUIManager LobbyUIManager.GuestIdInputUpdate");
        Assert.Equal("Bob12", Shown("UseridText"));
        Assert.Equal("Bob12", PlayerPrefs.GetString("UserID"));

        // A declined login keeps the guest id, the temporary image and the "In" label.
        string printed = Printed(() => Commands.Run("call LobbyUIManager LobbyUIManager.FacebookLoginClick"));
        Assert.Contains("[Facebook] login declined", printed);
        Assert.Equal("Bob12", Shown("UseridText"));
        Assert.True(Active("TempProfileImg") && !Active("UserProfileImg") && FacebookButtonShows("In") && !FacebookButtonShows("Out"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnInvalidGuestIdChangesNothingAndLogoutRestoresTheLocalCharacter()
    {
        Lobby();
        // "no!" is rejected, so the text stays GUEST and UserID stays empty.
        Commands.Run("call IdField InputField.set_text no!");
        Commands.Run("call LobbyUIManager LobbyUIManager.GuestIdInputUpdate");
        Assert.Equal("GUEST", Shown("UseridText"));
        Assert.Equal("", PlayerPrefs.GetString("UserID"));

        // signed in with Facebook (the stand-in never is): its picture is the profile
        typeof(FacebookController).GetProperty("IsLoggedIn").SetValue(null, true);
        // A sprite named "facebook" stands as the profile until logout replaces it with the local
        // "FOX" sprite.
        DataManager.Instance.SetUserImg(new Sprite { name = "facebook" });
        string printed = Printed(() => Commands.Run("call LobbyUIManager LobbyUIManager.FacebookLoginClick"));
        Assert.Contains("[Facebook] logged out", printed);
        Assert.Equal("FOX", DataManager.Instance.UserSpr.name);
        Assert.Equal("FOX", Kit.Find("TempProfileImg").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(Active("TempProfileImg") && !Active("UserProfileImg") && FacebookButtonShows("In"));
        Assert.Equal("GUEST", Shown("UseridText"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RankAndAchievementButtonsShowTheWorldBoardAllBoardsInFreeModeAndAchievements()
    {
        Lobby();
        string printed = Printed(() =>
        {
            // From world 1 the rank button shows that world's board; the drag moves 200 px right
            // from x 300, wrapping to free mode, where it lists all boards.
            Commands.Run("call LobbyUIManager LobbyUIManager.RankClick");
            foreach (string line in new[] { "touch 300 500", "move 500 500", "release", "wait 2" }) Commands.Run(line); // to the free-mode world
            Commands.Run("call LobbyUIManager LobbyUIManager.RankClick");
            Commands.Run("call LobbyUIManager LobbyUIManager.AchievementClick");
        });
        Assert.Contains("[Play Games] leaderboard 'YOUR_WORLD1_LEADERBOARD_ID': no scores", printed);
        Assert.Equal("FREE MODE", Shown("WorldText"));
        Assert.Contains("[Play Games] leaderboards: none", printed);
        Assert.Contains("[Play Games] achievements: none", printed);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AClearedFourthChapterReportsScoreAndAchievementAndASignedOutRankClickSignsInFirst()
    {
        Lobby();
        // Three cleared chapters make Chapter4 playable, one past the cleared count.
        PlayerPrefs.SetInt("ClearTheme", 3); // world 1 chapters 1-3 cleared
        Commands.Run("call LobbyManager LobbyManager.ShowChapterList");
        Commands.Run("call Chapter4 ChapterListItem.StartButtonClick");
        string printed = Printed(() =>
        {
            // Clearing chapter 1-4 after a forced score reports 1000 to world 1's board and
            // unlocks world 1's clear achievement.
            foreach (string line in new[] { "wait 2", "call IngameManager IngameManager.ForceScoreUp", "call IngameManager IngameManager.ForceClear", "wait 5" })
                Commands.Run(line);
        });
        Assert.Contains("[Play Games] score 1000 reported to 'YOUR_WORLD1_LEADERBOARD_ID'", printed);
        Assert.Contains("[Play Games] achievement 'YOUR_WORLD1_CLEAR_ACHIEVEMENT_ID' progress 100% (unlocked)", printed);
        Assert.Contains("[Tapjoy] placement World1Clear shown", printed); // the placement, from the scene

        // After returning to the lobby and signing out, a rank click signs in first and then lists
        // the 1,000 reported above.
        Commands.Run("call IngameManager IngameManager.BackToLobby");
        Commands.Run("wait 2");
        Commands.Run("call MultiPlatformSocial MultiPlatformSocial.SignOut");
        printed = Printed(() => Commands.Run("call LobbyUIManager LobbyUIManager.RankClick"));
        Assert.Contains("[Play Games] signed in as Player", printed);
        Assert.Contains("[Play Games]   1. g-player-0001 1,000", printed);
        Assert.Empty(Host.Errors);
    }
}
