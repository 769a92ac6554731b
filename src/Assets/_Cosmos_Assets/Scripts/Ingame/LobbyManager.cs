/*
 * Runs the lobby scene. Awake sets up the stage list, UI, sound, sky and ads, and Start may then
 * show the daily reward. Stage drags reach StageChanged, which saves the focused stage and
 * refreshes the items and UI. StartGame and ShowChapterList check the current stage against the
 * saved cleared-theme value, then either load scene 2 or show the pass-theme popup. HoldScreen is
 * shared with DragLobby and blocks new starts and drags until StageChanged clears it.
 */
using UnityEngine;

using System.Collections;

using UnityEngine.SceneManagement;



public class LobbyManager : MonoBehaviour
{
    static LobbyManager instance = null;
    public static LobbyManager Instance
    {
        get
        {
            // The instance is looked up by the object name "LobbyManager" on first use and then
            // cached. If no such object exists, the chained GetComponent call throws a null
            // reference.
            if (instance == null)
            {
                instance = GameObject.Find("LobbyManager").GetComponent<LobbyManager>();
            }
            return instance;
        }
    }



    public bool HoldScreen { get; private set; }
    public bool OpenAllStage { get; private set; }
    public int FocusStage { get; private set; }

    public CharacterGridItem curCharacterItem;

    public LobbyUIManager UImanager;
    public StageGrid StageList;
    public OptionControl Options;



    [Header("스테이지 드래그에 걸리는 시간")]
    public float StageDragTime = 1.0f;

    public Material SkyMaterial;

    [Header("데일리 보상 다이아 갯수")]
    public int DailyRewardDiamond = 10;

    [Header("대전 상대 슬롯 회전 속도")]
    [Range(0.1f, 1f)]
    public float SlotSpeed = 0.5f;

    public bool CanPassTapScreen { get; private set; }

    private void Awake()
    {
        CanPassTapScreen = true;
        OpenAllStage = true;
        InitializeLobby();

        Pritavel.ADxEvent.ADxEvent.Instance.LoadInterstitial();
        Pritavel.ADxEvent.ADxEvent.Instance.LoadRewarededVideo();
        Pritavel.ADxEvent.ADxEvent.Instance.LoadBanner();

        CanPassTapScreen = true;
    }

    void TapScreenPass()
    {
        CanPassTapScreen = true;
    }

    void Start()
    {
        ShowDailyGiftPopup();
    }

    void InitializeLobby()
    {
        HoldScreen = false;
        SoundManager.Instance.StopAllFxSound();
        SoundManager.Instance.StopBGM();

        // The stored focus index is written straight back, so DataManager and this class start
        // from the same value.
        FocusStage = DataManager.Instance.FocusedStageIndex;
        DataManager.Instance.SetFocusStageIndex(FocusStage);

        StageList.Initialize(DataManager.Instance.Stages, FocusStage);
        // Only the first grid item is refreshed here, and InitBGColor later reads that same item's
        // shader data.
        StageList.GridItem[0].UpdateStage(FocusStage);
        UImanager.Initialize(StageList.GetCurrStage());

        SoundManager.Instance.PlayIngameBGM(4);

        InitBGColor();

        UImanager.SearchObj.SetActive(false);
        DataManager.Instance.OffFirstStart();

        if (!DataManager.Instance.NoAdsActivate)
        {
            Pritavel.ADxEvent.ADxEvent.Instance.LoadBanner();
        }
        Pritavel.ADxEvent.ADxEvent.Instance.ShowBanner(!DataManager.Instance.NoAdsActivate);
    }


    public void StartGame(int _index)
    {


        StageGridItem curItem = StageList.GetCurrStage();
        // Each stage holds four themes, so lockKey is a flat theme number: stage 2 with index 1
        // gives 9. The theme is playable when lockKey does not exceed the saved cleared-theme
        // value, or when the stage allows entry now.
        int lockKey = (curItem.StageNumber * 4) + _index;
        int playableTheme = Util.LoadIntData(DataManager.Instance.KEY_CLEARTHEME);
        // A hold set by a drag or by an earlier start ends the call here, after the lookups above.
        if (HoldScreen)
        {
            return;
        }


        if (lockKey <= playableTheme || curItem.CanEnterNow())
        {
            DataManager.Instance.SelectedChapterIndex = _index;
            HoldScreen = true;
            UImanager.TurnObjWhileLoad(false);
            // The scene loads only when the UI is not already loading. Otherwise just the hold and
            // the UI state change.
            if (!UImanager.NowLoad)
            {
                UImanager.ChapterList.SetActive(false);
                SceneManager.LoadScene(2);
            }
        }
        else if (lockKey> playableTheme)
        {
            UImanager.ShowPassThemePopup(true,_index);
            return;
        }
    }

    public void ShowChapterList()
    {
        StageGridItem curItem = StageList.GetCurrStage();
        // Free-mode stages skip the chapter list and start theme 0 directly.
        if (curItem.FreeMode)
        {
            StartGame(0);
            return;
        }
        else
        {
            // Tests the stage's first theme, index 0. If that theme is not reached yet and the
            // stage refuses entry, the pass popup opens with index 0.
            if ((curItem.StageNumber * 4) > Util.LoadIntData(DataManager.Instance.KEY_CLEARTHEME) && !curItem.CanEnterNow())
            {
                UImanager.ShowPassThemePopup(true, 0);
                return;
            }
        }

        UImanager.OpenChapterList(curItem);
    }

    public void SetHoldScreen(bool on)
    {
        HoldScreen = on;
    }

    void ShowDailyGiftPopup()
    {

        Timer.Instance.GetCurrentTime();
        // No daily reward is shown until the game has been played at least once.
        if (!DataManager.Instance.PlayGameOnce)
        {
            return;
        }

        if (Timer.Instance.IsDayPassed())
        {
            UImanager.UpdateDiamond();
            UImanager.ShowDailyReward();
            Timer.Instance.SaveCurrentSeconds();
            DataManager.Instance.SaveDailyCount(1);

            Util.DebugLog("Get Daily Gift!");
        }
        else
        {
            Util.DebugLog("No Gift Today..");
        }

    }

    public void StageChanged()
    {
        // Clearing HoldScreen here releases the hold that DragLobby sets when a drag step starts.
        HoldScreen = false;
        FocusStage = StageList.GetFocusIndex();
        DataManager.Instance.SetFocusStageIndex(FocusStage);
        // Every grid item gets the new focus index, whereas InitializeLobby refreshes only the
        // first one.
        for (int i = 0; i < StageList.GridItem.Count; i++)
        {
            StageList.GridItem[i].UpdateStage(FocusStage);
        }
        UImanager.StageUIUpdate(StageList.GetCurrStage());
    }

    public void OpenLeaderBoard()
    {
    }

    void InitBGColor()
    {
        // The sky takes the first grid item's shader values at once, with no blend.
        // ChangeBackColor blends to later ones.
        BGShaderInfo info = StageList.GridItem[0].BGShader;

        Util.DebugLog("Stage First Item StageNumber: " + StageList.GridItem[0].StageNumber);

        SkyMaterial.SetColor("_Color1", info.One);
        SkyMaterial.SetColor("_Color2", info.Two);
        SkyMaterial.SetFloat("_Intensity", info.Intense);
        SkyMaterial.SetFloat("_Exponent", info.Exponent);
        SkyMaterial.SetFloat("_DirX", info.Pitch);
        SkyMaterial.SetFloat("_DirY", info.Yaw);

    }

    public void ChangeBackColor(BGShaderInfo info)
    {
        StartCoroutine(ColorLerp(info));
    }

    /// <summary>
    /// Blends each sky property from its current material value to info over StageDragTime seconds,
    /// one step per frame. For example, with StageDragTime 1 and 0.25 s elapsed, each value sits a
    /// quarter of the way. The sets after the loop land exactly on info. With StageDragTime at zero
    /// or below the loop is skipped and the values jump at once.
    /// </summary>
    IEnumerator ColorLerp(BGShaderInfo info)
    {
        float tick = 0;
        Color curr1 = SkyMaterial.GetColor("_Color1");
        Color curr2 = SkyMaterial.GetColor("_Color2");
        float currIntense = SkyMaterial.GetFloat("_Intensity");
        float currExp = SkyMaterial.GetFloat("_Exponent");
        float currPit = SkyMaterial.GetFloat("_DirX");
        float currYaw = SkyMaterial.GetFloat("_DirY");

        while (tick < StageDragTime)
        {
            SkyMaterial.SetColor("_Color1", Color.Lerp(curr1, info.One, tick / StageDragTime));
            SkyMaterial.SetColor("_Color2", Color.Lerp(curr2, info.Two, tick / StageDragTime));
            SkyMaterial.SetFloat("_Intensity", Mathf.Lerp(currIntense, info.Intense, tick / StageDragTime));
            SkyMaterial.SetFloat("_Exponent", Mathf.Lerp(currExp, info.Exponent, tick / StageDragTime));
            SkyMaterial.SetFloat("_DirX", Mathf.Lerp(currPit, info.Pitch, tick / StageDragTime));
            SkyMaterial.SetFloat("_DirY", Mathf.Lerp(currYaw, info.Yaw, tick / StageDragTime));
            tick += Time.deltaTime;
            yield return null;
        }
        SkyMaterial.SetColor("_Color1", info.One);
        SkyMaterial.SetColor("_Color2", info.Two);
        SkyMaterial.SetFloat("_Intensity", info.Intense);
        SkyMaterial.SetFloat("_Exponent", info.Exponent);
        SkyMaterial.SetFloat("_DirX", info.Pitch);
        SkyMaterial.SetFloat("_DirY", info.Yaw);
    }


    public void BuyPopupOpen(CharacterGridItem item)
    {
        curCharacterItem = item;

        UImanager.ShowBuyItemPopup(true);
    }


    /// <summary>
    /// Toggles OpenAllStage, which Awake sets to true, and refreshes every grid item with the
    /// current focus.
    /// </summary>
    public void OpenStage()
    {
        OpenAllStage = !OpenAllStage;
        for (int i = 0; i < StageList.GridItem.Count; i++)
        {
            StageList.GridItem[i].UpdateStage(FocusStage);
        }
    }
}
