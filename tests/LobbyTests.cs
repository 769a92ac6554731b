/*
 * Drives the lobby scene through text commands (touch, move, release, wait, call) as a player
 * would, then reads UI objects, PlayerPrefs and manager state to check the result. Each test
 * begins with StartLobby, which loads build index 1 and by default taps past the start screen, so
 * later steps can assume the main lobby buttons are showing. Drag turns a list of x positions into
 * one horizontal gesture and waits for the slide to settle before the world text is read. Most
 * tests end by requiring Host.Errors to be empty, so an error logged anywhere in the flow fails
 * them.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using BUTTON = LobbyUIManager.BUTTON;

// The lobby, run through the example's scenes as a player's commands would.
public class LobbyTests
{
    /// <summary>
    /// Re-read through LobbyManager.Instance on every access, so after the scene is reloaded it
    /// follows whatever manager is current at that moment.
    /// </summary>
    static LobbyUIManager UI => LobbyManager.Instance.UImanager;
    /// <summary>
    /// Indexes Btns by the enum's integer value, so the BUTTON order must match the order of the
    /// Btns array; activeInHierarchy makes a button under an inactive parent count as hidden.
    /// </summary>
    static bool Btn(BUTTON b) => UI.Btns[(int)b].activeInHierarchy;

    /// <summary>
    /// Passing tap false leaves the title and tap screen up, which only the first test needs.
    /// </summary>
    static void StartLobby(bool tap = true)
    {
        Scenes.Start(1);
        if (tap) Commands.Run("call LobbyUIManager LobbyUIManager.TapStartScreen");
    }

    /// <summary>
    /// Every gesture starts at (500, 500), so Drag(400) is a 100 px move to the left and Drag(600)
    /// a 100 px move to the right.
    /// </summary>
    static void Drag(params float[] xs)
    {
        Commands.Run("touch 500 500");
        foreach (float x in xs) Commands.Run("move " + x + " 500");
        Commands.Run("release");
        // The 1.5 s wait lets the stage slide finish, because the asserts read worldText right
        // after the call.
        Commands.Run("wait 1.5");
    }

    /// <summary>
    /// The method string may carry arguments after the name, as in "LobbyManager.StartGame 0"; obj
    /// picks the scene object to call on, such as "LobbyManager" or a chapter item's name.
    /// </summary>
    static void Call(string method, string obj = "LobbyUIManager") => Commands.Run($"call {obj} {method}");

    [Fact]
    public void Start_TapScreenThenWorldOne_SecondVisitSkipsIt()
    {
        // Leaves the start screen up so the state before the tap can be checked.
        StartLobby(tap: false);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(UI.TitleObj.activeInHierarchy && UI.TapScreenObj.activeInHierarchy && UI.MainCam.Blur.enabled);
        Assert.False(UI.PlayButtonObj.activeInHierarchy || Btn(BUTTON.STORE));

        Call("LobbyUIManager.TapStartScreen");
        Assert.False(UI.TitleObj.activeInHierarchy || UI.MainCam.Blur.enabled);
        Assert.Equal("WORLD 1", UI.worldText.text);
        Assert.Equal(0f, UI.moneyGauge.fillAmount);
        // Child 0 of the play button is the face for an open world; the browsing test checks that
        // child 1 shows for a locked one.
        Assert.True(UI.PlayButtonObj.activeInHierarchy && UI.PlayButtonObj.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Btn(BUTTON.STORE) && Btn(BUTTON.OPTION) && Btn(BUTTON.NOADS) && UI.UserInfoObj.activeInHierarchy);
        Assert.Equal("0", UI.DiamondText.text);

        // Loading index 1 again stands for coming back from a game; one frame is run so the
        // reloaded scene's objects are in place, and the title must not appear a second time.
        SceneManager.LoadScene(1); // back from a game
        Host.Frame();
        Assert.False(UI.TitleObj.activeInHierarchy);
        Assert.True(UI.PlayButtonObj.activeInHierarchy);
        Assert.Equal("WORLD 1", UI.worldText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BrowseWorlds_DragSlidesStagesSavesFocusShowsScoreAndLerpsSky()
    {
        StartLobby();
        // With fresh prefs world 2 is not cleared, so besides the text and saved focus, its
        // best-score panel is hidden and the locked face shows.
        Drag(400); // to the left: next world
        Assert.Equal("WORLD 2", UI.worldText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("FocusStage"));
        // The sky material's _Color1 takes the One colour of the focused stage's data, here index
        // 1.
        Assert.Equal(DataManager.Instance.Stages[1].One, LobbyManager.Instance.SkyMaterial.GetColor("_Color1"));
        Assert.False(UI.bestScoreText.transform.parent.gameObject.activeInHierarchy);
        Assert.True(UI.PlayButtonObj.transform.GetChild(1).gameObject.activeSelf); // locked face

        // ClearTheme 2 counts two of world 1's four chapters, so the gauge fills to 2 / 4 = 0.5;
        // WorldScore_0 is the best score read for world index 0.
        PlayerPrefs.SetInt("ClearTheme", 2);
        PlayerPrefs.SetInt("WorldScore_0", 1234);
        Drag(600); // to the right: back to world 1
        Assert.Equal("WORLD 1", UI.worldText.text);
        Assert.Equal("BEST 1234", UI.bestScoreText.text);
        Assert.Equal(0.5f, UI.moneyGauge.fillAmount);
        Assert.Equal(0, DataManager.Instance.FocusedStageIndex);

        // From world 1 a rightward drag wraps to the last entry, the free-mode world at focus
        // index 4, so the focus runs 0 to 4.
        Drag(600); // wraps round to the free-mode world
        Assert.Equal("FREE MODE", UI.worldText.text);
        Assert.Equal(4, PlayerPrefs.GetInt("FocusStage"));
        Assert.Empty(Host.Errors);

        // A grid moved to x 50 and initialised with focus 0 still puts child 0 at -Space in local
        // coordinates, so the layout is independent of where the grid sits in the world.
        StageGrid grid = new GameObject("MovedStages").AddComponent<StageGrid>(); // a grid away from the origin lays out the same
        grid.transform.position = new Vector3(50, 0, 0);
        grid.Initialize(DataManager.Instance.Stages, 0);
        Assert.Equal(new Vector3(-grid.Space, 0, 0), grid.transform.GetChild(0).localPosition);
    }

    [Fact]
    public void Drag_TooShortOrDuringASlide_DoesNotSwitchAgain()
    {
        StartLobby();
        // A 30 px move is under the switch distance, so the world stays and HoldScreen is released
        // again.
        Drag(470);
        Assert.Equal("WORLD 1", UI.worldText.text);
        Assert.False(LobbyManager.Instance.HoldScreen);

        // Three moves covering 300 px in all still advance one world, not three: focus goes from 0
        // to 1 only.
        Drag(400, 300, 200); // the slide started by the first 60 px ignores the rest of the drag
        Assert.Equal("WORLD 2", UI.worldText.text);
        Assert.Equal(1, LobbyManager.Instance.FocusStage);
    }

    [Fact]
    public void ChapterList_ShowsOpenChaptersAndStartsTheChosenOne()
    {
        StartLobby();
        // With one chapter cleared, chapters 1-1 and 1-2 are playable and the rest show PlayOff:
        // the open count is the cleared count plus one.
        PlayerPrefs.SetInt("ClearTheme", 1);
        Call("LobbyManager.ShowChapterList", "LobbyManager");
        Assert.True(UI.ChapterList.activeInHierarchy);
        Assert.Equal(new[] { "1-1", "1-2", "1-3", "1-4" }, UI.ChapterListItems.Select(c => c.TitleText.text));
        Assert.Equal(new[] { true, true, false, false }, UI.ChapterListItems.Select(c => c.PlayOn.activeSelf));
        Assert.Equal(new[] { false, false, true, true }, UI.ChapterListItems.Select(c => c.PlayOff.activeSelf));
        Assert.Empty(Host.Errors);

        // The ingame scene (index 2) reads stage 0 and ChapterNum 1 for the second list item, so
        // both numbers count from zero there.
        Call("ChapterListItem.StartButtonClick", "Chapter2");
        Commands.Run("wait 1");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, IngameManager.Instance.DataStage.StageNumber);
        Assert.Equal(1, IngameManager.Instance.ChapterNum);
    }

    [Fact]
    public void LockedChapterOrWorld_ShowsClearTextAndStaysInLobby()
    {
        StartLobby();
        Call("LobbyManager.ShowChapterList", "LobbyManager");
        // On fresh prefs chapter 3 is locked and its popup names the chapter just before it.
        Call("ChapterListItem.StartButtonClick", "Chapter3");
        Assert.Equal("CLEAR WORLD 1-2 TO UNLOCK WORLD 1-3", UI.passThemeText.text);
        Assert.True(UI.PassThemePopupObj.activeInHierarchy);

        // The whole of world 2 is locked on fresh prefs, so its chapter list gives a world-level
        // message, the scene stays at index 1 and HoldScreen is released.
        Drag(400);
        Call("LobbyManager.ShowChapterList", "LobbyManager");
        Assert.Equal("CLEAR WORLD 1 TO UNLOCK WORLD 2", UI.passThemeText.text);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.False(LobbyManager.Instance.HoldScreen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FreeModeWorld_UnlockTextUntilAllWorldsClearedThenStartsDirectly()
    {
        StartLobby();
        Drag(600);
        Call("LobbyManager.ShowChapterList", "LobbyManager");
        Assert.Equal("CLEAR ALL WORLD TO UNLOCK FREE MODE", UI.passThemeText.text);
        Assert.False(UI.ChapterList.activeInHierarchy);

        // ClearTheme 16 covers all four chapters of worlds 1 to 4 (4 × 4), which unlocks free
        // mode; for free mode ShowChapterList skips the list and starts the game.
        PlayerPrefs.SetInt("ClearTheme", 16);
        Call("LobbyManager.ShowChapterList", "LobbyManager");
        Commands.Run("wait 1");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.True(IngameManager.Instance.DataStage.FreeMode);
    }

    [Fact]
    public void Options_DragSensitivityAndSound_AreSavedAndUsedInTheNextGame()
    {
        StartLobby();
        // Opening the sensitivity panel hides the store button, and the first label is MODERATE.
        Call("LobbyUIManager.DragSensitivityClick");
        Assert.True(Btn(BUTTON.SENSITIVE));
        Assert.False(Btn(BUTTON.STORE));
        Assert.Equal("MODERATE", UI.DragSenseText.text);

        // Slider value 2 gives HIGH, saves 2 under DragSensitivity and sets DataManager's value to
        // 30; value 0 gives LOW, which a game later turns into a Gap of 70.
        Commands.Run("call DragSenseSlider Slider.set_value 2");
        Assert.Equal("HIGH", UI.DragSenseText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("DragSensitivity"));
        Assert.Equal(30f, DataManager.Instance.DragSensitivity);
        Commands.Run("call DragSenseSlider Slider.set_value 0");
        Assert.Equal("LOW", UI.DragSenseText.text);
        // A second click closes the panel and brings the store button back.
        Call("LobbyUIManager.DragSensitivityClick");
        Assert.False(Btn(BUTTON.SENSITIVE));
        Assert.True(Btn(BUTTON.STORE));

        // Turning sound off saves "off", zeroes both the manager volume and the AudioSource, and
        // shows icon child 1; turning it on again saves "on", sets the AudioSource to 0.5 and
        // shows child 0.
        Call("LobbyUIManager.SoundOptionClick");
        Assert.Equal("off", PlayerPrefs.GetString("Sound_Option"));
        Assert.Equal(0f, SoundManager.Instance.Volume);
        Assert.Equal(0f, SoundManager.Instance.GetComponent<AudioSource>().volume);
        Assert.True(UI.SoundOptionObj.transform.GetChild(1).gameObject.activeSelf);
        Call("LobbyUIManager.SoundOptionClick");
        Assert.Equal("on", PlayerPrefs.GetString("Sound_Option"));
        Assert.Equal(0.5f, SoundManager.Instance.GetComponent<AudioSource>().volume);
        Assert.True(UI.SoundOptionObj.transform.GetChild(0).gameObject.activeSelf);
        Assert.Empty(Host.Errors);

        // The LOW choice saved above has to reach the next game, where DragAndClick reads it as
        // Gap 70.
        Call("LobbyManager.StartGame 0", "LobbyManager");
        Commands.Run("wait 1");
        Assert.Equal(70f, Object.FindObjectOfType<DragAndClick>().Gap); // LOW
    }

    [Fact]
    public void QuitPopup_NoClosesIt_ExitEndsTheProgram()
    {
        StartLobby();
        Call("LobbyUIManager.ShowQuitPopup");
        Assert.True(UI.QuitPopupObj.activeInHierarchy);
        // Run returns true after the popup's No and false after Exit, which is also when
        // Host.QuitRequested becomes set.
        Assert.True(Commands.Run("call LobbyUIManager LobbyUIManager.QuitPopupClick false"));
        Assert.False(UI.QuitPopupObj.activeInHierarchy);
        Assert.False(Commands.Run("call LobbyUIManager LobbyUIManager.ExitClick"));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void DebugButtons_ChangeStarsAndOpenChapters()
    {
        StartLobby();
        // From 0 the add button gives 200 and the minus button then 50, so they change the count
        // by +200 and -150; reset also stores 0 under "Diamond".
        Call("LobbyUIManager.AddDiamond");
        Assert.Equal("200", UI.DiamondText.text);
        Call("LobbyUIManager.MinusDiamond");
        Assert.Equal("50", UI.DiamondText.text);
        Call("LobbyUIManager.ResetDiamond");
        Assert.Equal("0", UI.DiamondText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("Diamond"));

        // One OpenAllStage call leaves LobbyManager.OpenAllStage false, so the all-open chapter
        // list checked below comes from ClearAll.
        Call("LobbyUIManager.OpenAllStage");
        Assert.False(LobbyManager.Instance.OpenAllStage);
        Call("LobbyUIManager.ClearAll");
        Call("LobbyManager.ShowChapterList", "LobbyManager");
        Assert.All(UI.ChapterListItems, c => Assert.True(c.PlayOn.activeSelf));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SearchEffect_SpinsSlotPicksEnemyShowsStartAndLoadsGame()
    {
        StartLobby();
        // The search hides every button in Btns, shows exactly one tutorial object and fills the
        // slot grid with one child per store profile.
        Call("LobbyUIManager.SearchEffect");
        Assert.True(UI.NowLoad && UI.SearchObj.activeInHierarchy && UI.EnemySlotEffect.gameObject.activeInHierarchy);
        Assert.All(UI.Btns, b => Assert.False(b.activeSelf));
        Assert.Equal(1, UI.TutorialObjArr.Count(t => t.activeSelf));
        Transform grid = UI.EnemySlotEffect.GridTrans;
        Assert.Equal(DataManager.Instance.StoreProfiles.Length, grid.childCount);

        // At most 400 frames are stepped, so the test fails instead of hanging if "START !" never
        // appears.
        for (int i = 0; i < 400 && !UI.SearchText.gameObject.activeSelf; i++) Host.Frame();
        Assert.Equal("START !", UI.SearchText.text);
        // The picked enemy is the only slot child resting at the local origin, and its sprite must
        // belong to one of the store profiles; the game has not loaded yet.
        Transform picked = grid.Cast<Transform>().Single(t => t.localPosition == Vector3.zero);
        Assert.Contains(picked.GetComponent<UnityEngine.UI.Image>().sprite, DataManager.Instance.StoreProfiles.Select(p => p.CharacterSpr));
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(Host.Errors);

        // A further 1.7 s is enough for the game scene, index 2, to load.
        Commands.Run("wait 1.7");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }
}
