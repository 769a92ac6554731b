/*
 * Drives the lobby screen: the tap-to-start title, the current stage's panel, popups for daily
 * rewards and purchases, option toggles, the match-search countdown and Facebook or guest profile
 * display. Most changes to game state go through DataManager, LobbyManager and TrackController,
 * and each is followed by refreshing the visible UI, such as UpdateDiamond after a currency change
 * or StageUIUpdate after a stage or unlock change. Several flows hide the main buttons and later
 * restore them, using the shared Btns array indexed by the BUTTON enum. NowLoad and the
 * FaceBookLoadEffect coroutine mark a profile load or scene load in progress, and EndFacebookLoad
 * or SetUserProfile clear them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pritavel.ADxEvent;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Pritavel.SocialUtility;

public class LobbyUIManager : MonoBehaviour
{

    public Text DiamondText;
    /// <summary>
    /// Indexed by casting BUTTON values to int, so the array order set in the inspector must match
    /// the enum order. OPTION must be at index 0, RESTORE at index 9, and so on.
    /// </summary>
    public GameObject[] Btns;
    public GameObject[] StoreTurnOffObjects;

    public enum BUTTON {OPTION, RANK, AD, NOADS, OPTION_NOAD, SENSITIVE, INPUT_NAME, FACEBOOK_LOGIN,
    STORE,RESTORE,NONE}

    /// <summary>
    /// Shared toggle state for DragSensitivityClick: true while the sensitivity panel is shown in
    /// place of the store, no-ads, restore and login buttons.
    /// </summary>
    bool sensitiveOpen = false;

    [Space(10)]
    public GameObject conditionObj;
    public Image moneyGauge;
    public Text worldText;

    public Text bestScoreText;
    public Text priceText;
    public Text ComingText;

    [Space(10)]
    public Slider DragSenseSlider;
    public Text DragSenseText;
    public GameObject SoundOptionObj;

    public GameObject[] BlockIcons;
    public MainCameraCtrl MainCam;
    public Camera StoreCam;
    public StoreControl StoreCtrl;
    public GameObject TitleObj;
    public GameObject TapScreenObj;
    public GameObject CopyRightObj;
    public GameObject TapScreenButtonObj;
    public GameObject DailyRewardObj;
    public Text DailyRewardValueText;
    public GameObject SensitiveArrow;
    public GameObject NoStarItemPopupObj;
    public GameObject NoStarPopupObj;
    public GameObject BuyThemePopupObj;
    public Text buyThemeText;
    public GameObject PassThemePopupObj;
    public Text passThemeText;
    public GameObject buyItemPopupObj;
    public Text buyItemText;
    public GameObject NoAdsPopupObj;
    public GameObject QuitPopupObj;
    public GameObject SettingBtnObj;
    public GameObject PlayButtonObj;
    public GameObject SearchObj;
    public Text SearchText;
    public GameObject TutorialObj;
    public SlotEffect EnemySlotEffect;
    public Image PlayerSlotImage;
    public GameObject[] TutorialObjArr;
    //Below is related to facebook login
    public GameObject UserInfoObj;
    public InputField IdField;
    public Image UserProfileImg;
    public Image TempProfileImg;
    public Text UseridText;
    string copyText = "Copyright 2018. DRARELIO Co., Ltd. all rights reserved.";

    public GameObject ChapterList;
    public Text ChapterTitleText;
    public ChapterListItem[] ChapterListItems;

    /// <summary>
    /// Set while a Facebook profile load or the match-search countdown is running; other code can
    /// read it to block input during those phases.
    /// </summary>
    public bool NowLoad { get; private set; }

    /// <summary>
    /// Resets the lobby to a known state before deciding what to show. It hides every block icon,
    /// every button in Btns and the daily reward panel, then lets ShowTapScreen re-enable the
    /// buttons that fit. SetUserProfile runs before that and may itself set NowLoad and start the
    /// loading coroutine.
    /// </summary>
    public void Initialize(StageGridItem item)
    {
        NowLoad = false;
        SoundOptionImgSet();
        CopyRightObj.GetComponent<Text>().text = copyText + "\n" + 
            DataManager.GetVersion();

        for (int i = 0; i < BlockIcons.Length; i++)
        { BlockIcons[i].SetActive(false); }

        for (int i = 0; i < Btns.Length; i++)
        { Btns[i].SetActive(false); }

        DailyRewardObj.SetActive(false);

        SetUserProfile();
        UpdateDiamond();

        ShowTapScreen();
    }

    public void ShowTapScreen()
    {
        // On a first start the lobby stays behind the blurred title screen, and the stage panel,
        // play button and name input are hidden until TapStartScreen runs. Otherwise the title is
        // skipped and the current stage panel is drawn right away.
        bool isFirstStart = DataManager.Instance.IsFirstStart; 

        if (isFirstStart)
        {
            TrackController.Instance.TrackEvent(TrackController.CATEGORY.FUNNEL,
                "TapToStart", string.Empty,
                string.Empty, string.Empty);
            for (int i = 0; i < BlockIcons.Length; i++)
            { BlockIcons[i].SetActive(false); }

            conditionObj.SetActive(false);
            Btns[(int)BUTTON.INPUT_NAME].SetActive(false);
            PlayButtonObj.SetActive(false);
        }
        else
        {
            TrackController.Instance.TrackEvent(TrackController.CATEGORY.FUNNEL,
                "EnterLobby", string.Empty,
                string.Empty, string.Empty);
            StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
            UpdateDiamond();
        }

        // Each line below uses the same flag, so title-screen objects and lobby buttons are always
        // shown in opposite states.
        MainCam.Blur.enabled = isFirstStart;
        TitleObj.SetActive(isFirstStart);
        TapScreenObj.SetActive(isFirstStart);
        CopyRightObj.SetActive(isFirstStart);
        TapScreenButtonObj.SetActive(isFirstStart);
        UserInfoObj.SetActive(!isFirstStart);
        Btns[(int)BUTTON.RESTORE].SetActive(!isFirstStart);
        Btns[(int)BUTTON.STORE].SetActive(!isFirstStart);
        Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(!isFirstStart);

        Btns[(int)BUTTON.OPTION].SetActive(!isFirstStart);
        Btns[(int)BUTTON.NOADS].SetActive(!isFirstStart);
    }


    public void ShowDailyReward()
    {
        // Reuses DragStart to hide the stage condition, play button and block icons before
        // covering the lobby with the reward panel.
        DragStart();
        DailyRewardValueText.text = LobbyManager.Instance.DailyRewardDiamond.ToString();
        DailyRewardObj.SetActive(true);
        UserInfoObj.SetActive(false);
        PlayButtonObj.SetActive(false);
        ComingText.gameObject.SetActive(false);
        Btns[(int)BUTTON.STORE].SetActive(false);
        Btns[(int)BUTTON.RESTORE].SetActive(false);
        Btns[(int)BUTTON.OPTION].SetActive(false);
        Btns[(int)BUTTON.NOADS].SetActive(false);
        Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(false);
        MainCam.Blur.enabled = true;
    }

    public void CloseDailyReward()
    {
        // Grants the base daily reward without an ad, then undoes what ShowDailyReward hid. Blur
        // is switched off last, so the lobby is visible again.
        DataManager.Instance.UpdateDiamondData(LobbyManager.Instance.DailyRewardDiamond, TrackController.INGAME_MONEY.DAILY);
        UpdateDiamond();
        DailyRewardObj.SetActive(false);
        StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());

        Btns[(int)BUTTON.STORE].SetActive(true);
        Btns[(int)BUTTON.OPTION].SetActive(true);
        Btns[(int)BUTTON.NOADS].SetActive(true);
        Btns[(int)BUTTON.RESTORE].SetActive(true);
        Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(true);
        UserInfoObj.SetActive(true);
        MainCam.Blur.enabled = false;
    }

    /// <summary>
    /// If ShowRewaredVideo returns false, only a reload of the video is requested; no reward is
    /// granted here and the reward panel stays open.
    /// </summary>
    public void DailyRewardAds()
    {
        if (!ADxEvent.Instance.ShowRewaredVideo(CloseDailyRewardWithAds))
        {
            ADxEvent.Instance.LoadRewarededVideo();
        }
    }

    /// <summary>
    /// Ad callback: a null or empty result counts as a watched ad and grants triple the daily
    /// reward. For example, a daily reward of 10 gives 30. Any other result grants the plain
    /// reward. The rest of the method matches CloseDailyReward.
    /// </summary>
    void CloseDailyRewardWithAds(string result)
    {
        Util.DebugLog("Rewards Ad callback: " + result);
        if (string.IsNullOrEmpty(result))
        {
            DataManager.Instance.UpdateDiamondData(LobbyManager.Instance.DailyRewardDiamond * 3, TrackController.INGAME_MONEY.DAILY_ADS);
        }
        else
        {
            DataManager.Instance.UpdateDiamondData(LobbyManager.Instance.DailyRewardDiamond, TrackController.INGAME_MONEY.DAILY);
        }
        

        UpdateDiamond();
        DailyRewardObj.SetActive(false);
        StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());

        Btns[(int)BUTTON.STORE].SetActive(true);
        Btns[(int)BUTTON.OPTION].SetActive(true);
        Btns[(int)BUTTON.NOADS].SetActive(true);
        Btns[(int)BUTTON.RESTORE].SetActive(true);
        Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(true);
        UserInfoObj.SetActive(true);
        MainCam.Blur.enabled = false;
    }

    public void ShowQuitPopup()
    {
        QuitPopupObj.SetActive(true);
    }

    /// <summary>
    /// true quits the application; false only closes the popup.
    /// </summary>
    public void QuitPopupClick(bool quit)
    {
        if (quit)
        { Application.Quit(); }
        else
        {
            QuitPopupObj.SetActive(false);
        }
    }

    public void TapStartScreen()
    {
        // LobbyManager gates this, so taps before it allows them do nothing.
        if (!LobbyManager.Instance.CanPassTapScreen)
        { return; }

        TrackController.Instance.TrackEvent(TrackController.CATEGORY.FUNNEL,
            "EnterLobby", string.Empty,
            string.Empty, string.Empty);
        MainCam.Blur.enabled = false;
        TitleObj.SetActive(false);
        TapScreenObj.SetActive(false);
        CopyRightObj.SetActive(false);
        TapScreenButtonObj.SetActive(false);
        StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
        UpdateDiamond();

        Btns[(int)BUTTON.STORE].SetActive(true);
        Btns[(int)BUTTON.OPTION].SetActive(true);
        Btns[(int)BUTTON.RESTORE].SetActive(true);
        Btns[(int)BUTTON.NOADS].SetActive(true);
        Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(true);
        UserInfoObj.SetActive(true);
        UpdateDiamond();
    }

    /// <summary>
    /// Hides the stage's play controls while the stage list is being dragged or covered;
    /// StageUIUpdate brings them back.
    /// </summary>
    public void DragStart()
    {
        conditionObj.SetActive(false);
        PlayButtonObj.SetActive(false);
        for (int i = 0; i < BlockIcons.Length; i++)
        {
            BlockIcons[i].SetActive(false);
        }
    }

    /// <summary>
    /// LOCK_ALWAYS stages show only the coming-soon text with no play button; every other condition
    /// shows the play button and the condition panel filled in by StageConditionSet.
    /// </summary>
    public void StageUIUpdate(StageGridItem stageItem)
    {
        if (stageItem.Condition == StageGridItem.OPEN_CONDITION.LOCK_ALWAYS)
        {
            PlayButtonObj.SetActive(false);
            conditionObj.SetActive(false);
            ComingText.gameObject.SetActive(true);
        }
        else
        {
            PlayButtonObj.SetActive(true);
            conditionObj.SetActive(true);
            ComingText.gameObject.SetActive(false);
            StageConditionSet(stageItem);
        }
    }

    /// <summary>
    /// Returns how many of the world's four themes are cleared, in quarter steps. The world's first
    /// theme index is world*4, and the loop looks for the highest offset i that clearTheme exceeds.
    /// Example: world 1, clearTheme 6 → first theme 4; i=3 (6&gt;7) and i=2 (6&gt;6) fail, i=1
    /// (6&gt;5) passes → 1 - 2*0.25 = 0.5. clearTheme 8 gives 1.0; clearTheme 4 or less gives 0.
    /// </summary>
    float GetWorldProgress(int _world)
    {
        int clearTheme = Util.LoadIntData(DataManager.Instance.KEY_CLEARTHEME);
        int currFirstTheme = _world * 4;

        for (int i = 3; i >= 0; i--)
        {
            if (clearTheme > currFirstTheme + i)
            { return 1f - (3 - i) * 0.25f; }
        }

        return 0f;
    }

    private void StageConditionSet(StageGridItem stageItem)
    {
            int clearTheme = Util.LoadIntData(DataManager.Instance.KEY_CLEARTHEME);
            // Counts the stage as fully open once the saved clear count reaches StageNumber*4, or
            // when the stage reports it can be entered now. Example: stage 2 needs clearTheme ≥ 8.
            bool allClear = stageItem.StageNumber * 4 <= clearTheme || stageItem.CanEnterNow();

            if (stageItem.FreeMode)
            {
                worldText.text = stageItem.StageName;
                // Free-mode stages show only full or empty, with no per-theme progress.
                moneyGauge.fillAmount = allClear?1f:0f;
            }
            else
            {
                // StageNumber is zero-based, so stage 0 is shown as WORLD 1.
                worldText.text = string.Format("WORLD {0}", stageItem.StageNumber + 1);
                moneyGauge.fillAmount = GetWorldProgress( stageItem.StageNumber);
            }

            // The price badge is always hidden here, and the best score is shown only for open
            // stages.
            priceText.transform.parent.gameObject.SetActive(false);
            bestScoreText.transform.parent.gameObject.SetActive(allClear);

            if (allClear)
            {
                // KEY_WORLD_SCORE is indexed by StageNumber, so it needs an entry for each stage
                // that can reach this branch.
                int worldScore = Util.LoadIntData(DataManager.Instance.KEY_WORLD_SCORE[stageItem.StageNumber]);
                bestScoreText.text = (worldScore > 0) ?
                    string.Format("BEST {0}", worldScore) : "BEST -";
            }

            // Child 0 and child 1 of the play button are the open and locked looks; exactly one is
            // active.
            PlayButtonObj.transform.GetChild(0).gameObject.SetActive(allClear);
            PlayButtonObj.transform.GetChild(1).gameObject.SetActive(!allClear);
    }

    /// <summary>
    /// false hides the lobby controls during a load. true restores them, with StageUIUpdate
    /// deciding again whether the play button belongs on screen for the current stage.
    /// </summary>
    public void TurnObjWhileLoad(bool on)
    {
        if (!on)
        {
            DragStart();
            UserInfoObj.SetActive(on);
            PlayButtonObj.SetActive(on);

            Btns[(int)BUTTON.STORE].SetActive(on);
            Btns[(int)BUTTON.OPTION].SetActive(on);
            Btns[(int)BUTTON.NOADS].SetActive(on);
            Btns[(int)BUTTON.RESTORE].SetActive(on);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(on);
        }
        else
        {
            StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
            Btns[(int)BUTTON.STORE].SetActive(true);
            Btns[(int)BUTTON.OPTION].SetActive(true);
            Btns[(int)BUTTON.RESTORE].SetActive(true);
            Btns[(int)BUTTON.NOADS].SetActive(true);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(true);
            UserInfoObj.SetActive(true);
        }
    }

    public void UpdateDiamond()
    {
        DiamondText.text = DataManager.Instance.Diamond.ToString();
    }

    public void ShowBuyItemPopup(bool show)
    {
        CharacterGridItem char_item = LobbyManager.Instance.curCharacterItem;
        // The price text is filled in even when the popup is being hidden.
        buyItemText.text = string.Format("BUY WITH {0} STARS?", char_item.ConditionValue);
        buyItemPopupObj.SetActive(show);
    }

    public void ShowPassThemePopup(bool show, int chapter)
    {
        StageGridItem stageItem = LobbyManager.Instance.StageList.GetCurrStage();
        if (stageItem.FreeMode)
        {
            passThemeText.text = string.Format("CLEAR ALL WORLD TO UNLOCK {0}", stageItem.StageName);
        }
        else
        {
            // chapter 0 words the message as a whole-world requirement; other chapters name the
            // chapter pair within the one-based world number.
            if (chapter == 0)
            {
                passThemeText.text =
                       string.Format("CLEAR WORLD {0} TO UNLOCK WORLD {1}",
                           stageItem.StageNumber, stageItem.StageNumber + 1);
            }
            else
            {
                passThemeText.text =
                       string.Format("CLEAR WORLD {0}-{1} TO UNLOCK WORLD {0}-{2}",
                           stageItem.StageNumber + 1, chapter, chapter + 1);
            }
        }

        PassThemePopupObj.SetActive(show);
    }

    public void ShowNoStarItemPopup(bool show)
    {
        NoStarItemPopupObj.SetActive(show);
    }

    public void ShowNoStarPopup(bool show)
    {
        NoStarPopupObj.SetActive(show);
    }

    public void ShowBuyThemePopup(bool show)
    {
        StageGridItem stageItem = LobbyManager.Instance.StageList.GetCurrStage();
        // StageNumber+1 turns the zero-based index into the displayed world number.
        buyThemeText.text = string.Format("OPEN WORLD {0}\nwith {1} STARS ? ",stageItem.StageNumber+1, stageItem.openPrice);
        BuyThemePopupObj.SetActive(show);
    }

    public void ShowNoadsPopup(bool show)
    {
        NoAdsPopupObj.SetActive(show);
    }

    /// <summary>
    /// Both the Button and the AnimatedButton must be made non-interactable, and the active circle
    /// image is swapped for the off one. Transform.Find returns null for a missing child name, so a
    /// renamed child makes these lines throw.
    /// </summary>
    public void NoadsPopupButtonDeactivate()
    {
        Transform btnFind = NoAdsPopupObj.transform.Find("OK_Btn");
        Button modButton = btnFind.GetComponent<Button>();
        modButton.interactable = false;

        btnFind.GetComponent<Ricimi.AnimatedButton>().interactable = false;

        btnFind.Find("Circle_Off").gameObject.SetActive(true);
        btnFind.Find("Circle").gameObject.SetActive(false);
    }

    public void PopupStoreClick()
    {
        NoStarPopupObj.SetActive(false);
        StoreClick();
    }

    public void PopupBuyTheme()
    {
        BuyThemePopupObj.SetActive(false);
        BuyTheme();
    }

    public void PopupBuyOkClick()
    {
        buyItemPopupObj.SetActive(false);
        LobbyManager.Instance.curCharacterItem.BuyPopupOkClick();
    }

    void BuyTheme()
    {
        StageGridItem stageItem = LobbyManager.Instance.StageList.GetCurrStage();
        // Without enough currency the no-star popup opens and nothing is deducted or saved.
        if (!stageItem.CanBuy())
        {
            ShowNoStarPopup(true);
            return;
        }
        // Deducts by passing the negative price, stores this stage as the opened theme, then
        // refreshes the counter and stage panel so the unlocked state shows at once.
        DataManager.Instance.UpdateDiamondData(-stageItem.openPrice, TrackController.INGAME_MONEY.PURCHASE_THEME);
        Util.SaveIntData(DataManager.Instance.KEY_OPENTHEME, stageItem.StageNumber);
        UpdateDiamond();
        StageUIUpdate(stageItem);
    }

    /// <summary>
    /// Toggles between the normal options view and the sensitivity slider view using sensitiveOpen.
    /// In both directions the slider is then resynced from the saved index, so it always opens
    /// showing the stored value.
    /// </summary>
    public void DragSensitivityClick()
    {
        if (!sensitiveOpen)
        {
            SettingBtnObj.transform.GetChild(0).gameObject.SetActive(false);
            SettingBtnObj.transform.GetChild(1).gameObject.SetActive(true);
            Btns[(int)BUTTON.SENSITIVE].SetActive(true);
            Btns[(int)BUTTON.NOADS].SetActive(false);
            Btns[(int)BUTTON.STORE].SetActive(false);
            Btns[(int)BUTTON.RESTORE].SetActive(false);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(false);
            UserInfoObj.SetActive(true);
            sensitiveOpen = true;
        }
        else
        {
            SettingBtnObj.transform.GetChild(0).gameObject.SetActive(true);
            SettingBtnObj.transform.GetChild(1).gameObject.SetActive(false);
            Btns[(int)BUTTON.SENSITIVE].SetActive(false);
            Btns[(int)BUTTON.NOADS].SetActive(true);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].SetActive(true);
            Btns[(int)BUTTON.RESTORE].SetActive(true);
            Btns[(int)BUTTON.STORE].SetActive(true);
            UserInfoObj.SetActive(true);
            sensitiveOpen = false;
        }
        SetDragSlider();
    }

    public void DragSenseChanged(float val)
    {
        // The slider value is truncated to an int index of 0, 1 or 2 for both the label and the
        // saved setting.
        int intKey = (int)val;
        SetDragSliderText(intKey);
        Vector3 tmpPos = SensitiveArrow.transform.localPosition;
        // Moves the arrow linearly with the raw value: 0 → x -120, 1 → x 0, 2 → x 120.
        tmpPos.x = -120 + 120 * val;
        SensitiveArrow.transform.localPosition = tmpPos;

        DataManager.Instance.SetDragSensitivity(intKey);
    }

    void SetDragSliderText(int val)
    {
        // Values outside 0–2 leave the label unchanged.
        switch (val)
        {
            case 0:
                DragSenseText.text = "LOW";
                break;
            case 1:
                DragSenseText.text = "MODERATE";
                break;
            case 2:
                DragSenseText.text = "HIGH";
                break;
        }
    }

    void SetDragSlider()
    {
        int keyIndex = DataManager.Instance.GetDragSenseIndex();

        DragSenseSlider.value = keyIndex;
        SetDragSliderText(keyIndex);
    }
    
    /// <summary>
    /// Child 0 is the sound-on icon and child 1 the sound-off icon; SoundOptionClick keeps the same
    /// convention.
    /// </summary>
    void SoundOptionImgSet()
    {
        if (DataManager.Instance.SoundOn)
        {
            SoundOptionObj.transform.GetChild(0).gameObject.SetActive(true);
            SoundOptionObj.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            SoundOptionObj.transform.GetChild(0).gameObject.SetActive(false);
            SoundOptionObj.transform.GetChild(1).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// false shows the store camera, hides the main camera and turns off every object in
    /// StoreTurnOffObjects; true reverses all three.
    /// </summary>
    public void StoreMainCamSwap(bool mainShow)
    {
        MainCam.gameObject.SetActive(mainShow);
        StoreCam.gameObject.SetActive(!mainShow);

        for (int i = 0; i < StoreTurnOffObjects.Length; i++)
        { StoreTurnOffObjects[i].SetActive(mainShow); }
    }

    public void SoundOptionClick()
    {
        // Reads the current SoundOn flag to decide the new state, then turns volume the opposite
        // way and swaps the icons.
        if (DataManager.Instance.SoundOn)
        {
            SoundManager.Instance.TurnVolume(false);
            SoundOptionObj.transform.GetChild(0).gameObject.SetActive(false);
            SoundOptionObj.transform.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            SoundManager.Instance.TurnVolume(true);
            SoundOptionObj.transform.GetChild(0).gameObject.SetActive(true);
            SoundOptionObj.transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Match-search countdown before loading the game scene. It waits a random time between
    /// MatchTime and MatchTime + 3 seconds, shows "START !" with its animator for 1.6 seconds, then
    /// loads scene index 2. NowLoad is set here and not cleared, since the scene change ends the
    /// lobby.
    /// </summary>
    public IEnumerator SearchEffect()
    {
        NowLoad = true;
        for (int i = 0; i < Btns.Length; i++)
        { Btns[i].SetActive(false); }
        float time = Random.Range(DataManager.Instance.MatchTime, DataManager.Instance.MatchTime + 3.0f);
        SearchObj.SetActive(true);
        TutorialObj.SetActive(true);
        EnemySlotEffect.gameObject.SetActive(true);
        // The enemy slot animation is given 0.8 seconds less than the wait, so it settles before
        // the start text appears.
        EnemySlotEffect.StartRotation(time - 0.8f);
        PlayerSlotImage.sprite = DataManager.Instance.UserSpr;
        PlayerSlotImage.transform.parent.gameObject.SetActive(true);
        SearchText.gameObject.SetActive(false);

        // Shows exactly one randomly chosen tutorial hint; Random.Range with ints excludes the
        // upper bound, so rand is a valid index.
        int rand = Random.Range(0, TutorialObjArr.Length);
        for (int i = 0; i < TutorialObjArr.Length; i++)
        {
            TutorialObjArr[i].SetActive(i == rand);
        }
        MainCam.Blur.enabled = true;
        yield return new WaitForSeconds(time);
        SearchText.text = "START !";
        SearchText.gameObject.SetActive(true);
        SearchText.transform.parent.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(1.6f);
        SearchText.transform.parent.GetComponent<Animator>().enabled = false;
        SceneManager.LoadScene(2);
    }


    /// <summary>
    /// Hides the search UI and keeps the lobby blurred for as long as it runs. The loop never exits
    /// on its own: it is started by name so that StopCoroutine with the same name, in
    /// EndFacebookLoad or SetUserProfile, can end it.
    /// </summary>
    IEnumerator FaceBookLoadEffect()
    {
        SearchObj.SetActive(false);
        TutorialObj.SetActive(false);
        EnemySlotEffect.gameObject.SetActive(false);
        PlayerSlotImage.transform.parent.gameObject.SetActive(false);
        MainCam.Blur.enabled = true;
        while (true)
        { yield return null; }
    }

    void SetUserProfile()
    {
        // Logged in with a picture already loaded: the profile is applied at once. On a first
        // start the picture loads in the background behind the title screen. Otherwise the lobby
        // is blurred and NowLoad is set until EndFacebookLoad runs.
        if (FacebookController.IsLoggedIn)
        {
            if (FacebookController.ProfileImage != null)
            {
                DataManager.Instance.SetUserID(FacebookController.UserID, false);
                DataManager.Instance.SetUserImg(FacebookController.ProfileImage);
                UseridText.text = DataManager.Instance.UserID;
                UserProfileImg.sprite = DataManager.Instance.UserSpr;
                NowLoad = false;
            }
            else if (DataManager.Instance.IsFirstStart)
            { FacebookController.SetNameAndPicture(FaceBookBackgroundLoad); }
            else
            { 
                NowLoad = true;
                StartCoroutine("FaceBookLoadEffect");
                FacebookController.SetNameAndPicture(EndFacebookLoad);
            }
            UserProfileImg.gameObject.SetActive(true);
            TempProfileImg.gameObject.SetActive(false);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("In").gameObject.SetActive(false);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("Out").gameObject.SetActive(true);
        }
        else
        {
            // Not logged in: shows the locally stored ID and sprite in the temporary image and
            // stops any profile-loading effect.
            UseridText.text = DataManager.Instance.UserID;
            TempProfileImg.sprite = DataManager.Instance.UserSpr;
            TempProfileImg.gameObject.SetActive(true);
            UserProfileImg.gameObject.SetActive(false);
            StopCoroutine("FaceBookLoadEffect");
            NowLoad = false;
            Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("In").gameObject.SetActive(true);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("Out").gameObject.SetActive(false);
        }
    }

    public void GuestIdInputUpdate()
    {
        // IDs that fail Util.IsValidID are ignored with no feedback.
        if(!Util.IsValidID(IdField.text))
        {return; }

        UserProfileImg.gameObject.SetActive(false);
        TempProfileImg.gameObject.SetActive(true);
        // The ID is saved with the flag true, unlike the Facebook paths, which pass false, and the
        // temporary image's current sprite becomes the user's image.
        DataManager.Instance.SetUserID(IdField.text, true);
        DataManager.Instance.SetUserImg(TempProfileImg.sprite);
        UseridText.text = DataManager.Instance.UserID;
    }

    /// <summary>
    /// Login success callback: holds the screen, hides the lobby controls and runs the loading
    /// effect until the name and picture request calls EndFacebookLoad.
    /// </summary>
    public void UserLoginFaceBook()
    {
        NowLoad = true;
        LobbyManager.Instance.SetHoldScreen(true);

        TurnObjWhileLoad(false);
        StartCoroutine("FaceBookLoadEffect");
            FacebookController.SetNameAndPicture(EndFacebookLoad);
        MultiPlatformSocial.Instance.ReportAchievementProgress(
            "YOUR_LOGIN_ACHIEVEMENT_ID", 100.0f,null);
    }

    void FaceBookBackgroundLoad()
    {
        // Used for first-start loads, so it only fills in the profile and leaves the title-screen
        // UI untouched.
        if (FacebookController.ProfileImage != null)
        {
            DataManager.Instance.SetUserID(FacebookController.UserID, false);
            DataManager.Instance.SetUserImg(FacebookController.ProfileImage);
            UseridText.text = DataManager.Instance.UserID;
            UserProfileImg.sprite = DataManager.Instance.UserSpr;
        }
    }

    /// <summary>
    /// Undoes everything UserLoginFaceBook and SetUserProfile's loading branch set up: it restores
    /// buttons, releases the screen hold, removes blur and stops the loading coroutine. The login
    /// button is switched to its logged-in look even when no picture arrived.
    /// </summary>
    void EndFacebookLoad()
    {
        SearchObj.SetActive(false);
        TurnObjWhileLoad(true);
        LobbyManager.Instance.SetHoldScreen(false);
        MainCam.Blur.enabled = false;

        if (FacebookController.ProfileImage != null)
        {
            DataManager.Instance.SetUserID(FacebookController.UserID, false);
            DataManager.Instance.SetUserImg(FacebookController.ProfileImage);
            UseridText.text = DataManager.Instance.UserID;
            UserProfileImg.sprite = DataManager.Instance.UserSpr;
            UserProfileImg.gameObject.SetActive(true);
            IdField.gameObject.SetActive(false);
            TempProfileImg.gameObject.SetActive(false);

            // Passing null refreshes the store's preview after the profile image changes.
            StoreCtrl.SetPreviewCharacter(null);
        }
        Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("In").gameObject.SetActive(false);
        Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("Out").gameObject.SetActive(true);
        StopCoroutine("FaceBookLoadEffect");
        NowLoad = false;
    }

    public void FacebookLoginClick()
    {
        // The logout branch clears NowLoad at once. The login branch leaves it set until
        // UserLoginFaceBook or SetUserProfile, the callbacks passed to LoginFaceBook, take over.
        NowLoad = true;
        if (FacebookController.IsLoggedIn)
        {
            FacebookController.LogOut(null);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("In").gameObject.SetActive(true);
            Btns[(int)BUTTON.FACEBOOK_LOGIN].transform.Find("Out").gameObject.SetActive(false);
            // After logout the stored local ID is reloaded and the current character's sprite
            // becomes the profile image again.
            DataManager.Instance.LoadUserID();
            DataManager.Instance.SetUserImg(DataManager.Instance.GetCurrentCharacterSpr());
            UserProfileImg.gameObject.SetActive(false);
            UseridText.text = DataManager.Instance.UserID;
            TempProfileImg.sprite = DataManager.Instance.GetCurrentCharacterSpr();
            TempProfileImg.gameObject.SetActive(true);
            NowLoad = false;
            StoreCtrl.SetLocalProfile();
        }
        else
            FacebookController.LoginFaceBook(UserLoginFaceBook, SetUserProfile);
    }

    
    public void StoreClick()
    {
        StoreMainCamSwap(false);
        StoreCtrl.OpenStore(StoreControl.PAGE.PROFILE);
    }

    public void RankClick()
    {
        // Free-mode stages open the general leaderboard; the cast picks the overload that takes
        // only a callback. Numbered stages open the board returned by GetLeaderBoardId for their
        // stage number.
        if (LobbyManager.Instance.StageList.GetCurrStage().FreeMode)
        { MultiPlatformSocial.Instance.ShowLeaderboardUI((System.Action<string>)null); }
        else
        {
            string keyName =
                DataManager.Instance.GetLeaderBoardId(
                    LobbyManager.Instance.StageList.GetCurrStage().StageNumber);
            MultiPlatformSocial.Instance.ShowLeaderboardUI(keyName, null); 
        }
    }

    public void AchievementClick()
    {
        MultiPlatformSocial.Instance.ShowAchievementUI(null);
    }

    public void ExitClick()
    {
        Application.Quit();
    }

    /// <summary>
    /// Changes currency, then refreshes every stage grid item against the focused stage and redraws
    /// the current stage panel, so prices and lock states match the new balance. MinusDiamond,
    /// ResetDiamond and OpenAllStage follow the same refresh order.
    /// </summary>
    public void AddDiamond()
    {
        DataManager.Instance.UpdateDiamondData(200, TrackController.INGAME_MONEY.NONE);
        UpdateDiamond();

        for (int i = 0; i < LobbyManager.Instance.StageList.GridItem.Count; i++)
        {
            LobbyManager.Instance.StageList.GridItem[i].UpdateStage(LobbyManager.Instance.FocusStage);
        }
        StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
    }

    public void MinusDiamond()
    {
        DataManager.Instance.UpdateDiamondData(-150, TrackController.INGAME_MONEY.NONE);
        UpdateDiamond();

        for (int i = 0; i < LobbyManager.Instance.StageList.GridItem.Count; i++)
        {
            LobbyManager.Instance.StageList.GridItem[i].UpdateStage(LobbyManager.Instance.FocusStage);
        }
        StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
    }

    public void ResetDiamond()
    {
        DataManager.Instance.ResetDiamond();
        UpdateDiamond();

        for (int i = 0; i < LobbyManager.Instance.StageList.GridItem.Count; i++)
        {
            LobbyManager.Instance.StageList.GridItem[i].UpdateStage(LobbyManager.Instance.FocusStage);
        }
        StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
    }

    public void OpenAllStage()
    {
        LobbyManager.Instance.OpenStage();

        for (int i = 0; i < LobbyManager.Instance.StageList.GridItem.Count; i++)
        {
            LobbyManager.Instance.StageList.GridItem[i].UpdateStage(LobbyManager.Instance.FocusStage);
        }
        StageUIUpdate(LobbyManager.Instance.StageList.GetCurrStage());
    }

    public void ClearAll()
    {
        // Writes a clear count of 15. With StageConditionSet's rule StageNumber*4 ≤ clearTheme,
        // stages 0 through 3 count as open, since 3*4 = 12 ≤ 15 and 4*4 = 16 > 15. No UI is
        // refreshed here.
        Util.SaveIntData(DataManager.Instance.KEY_CLEARTHEME, 15);
    }

    public void OpenChapterList(StageGridItem _stage )
    {
        ChapterTitleText.text = string.Format("WORLD {0}", _stage.StageNumber+1);
        int clearTheme = Util.LoadIntData(DataManager.Instance.KEY_CLEARTHEME);
        // Each chapter i of a world is unlocked when its theme index StageNumber*4 + i is at most
        // the clear count, or when the stage can be entered now. Example: world index 1 with
        // clearTheme 5 unlocks chapters 0 and 1 (4 and 5) but not 2 or 3.
        for (int i = 0; i < ChapterListItems.Length; i++)
        {
            ChapterListItems[i].Init(i, _stage.StageNumber,
             (_stage.StageNumber*4 + i <= clearTheme) || _stage.CanEnterNow());
        }

        ChapterList.SetActive(true);
    }
}
