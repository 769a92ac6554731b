/*
 * Runs the in-game HUD and the game-over screen for one play session, reading most game state from
 * the IngameManager singleton. During play it shows score, wave, combo popups, missions, pause and
 * the player's health bar, where UpdateMyHealth starts the damage flash, shake, trailing back bar
 * and low-health pulse. The coroutines for these are kept in fields so they can be stopped or
 * restarted. GameOver hides the play widgets, turns blur on and runs DelayedShowGameOver, a timed
 * chain of coroutines that ends with the lobby and reward-ad buttons. Resurrection runs on a
 * countdown started by WaitResurrection; closing it, timing out or the ad callbacks move the
 * StateController to the next state.
 */
using Pritavel.ADxEvent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Prefab that ScoreAddEffect instantiates under ComboTrans for each score popup.
    /// </summary>
    public GameObject ComboScoreObj;
    public Transform ComboTrans;

    #region 게임오브젝트
    public GameObject DragArea;
    public GameObject ScoreObj;
    public GameObject GameOverBtn;
    public GameObject BackToLobbyBtn;
    public GameObject RewardAdBtn;
    public GameObject LeaderBoardBtn;
    public GameObject Tutorial;
    public GameObject AttackObj;
    public GameObject AttackedObj;
    public GameObject PlayerScoreObj;
    public GameObject PlayerDiaObj;
    public GameObject NextBlockScreenObj;
    public GameObject ColorChangeObj;
    public GameObject missionSuccessObj;
    public GameObject PauseMenu;

    [Space(10)]
    public GameObject continueObj;
    public Image continueTime;
    /// <summary>
    /// Holds the running ContinueTimer enumerator so ContinueCloseClick and
    /// WatchResurrectionAdsButtonClick can stop that exact coroutine.
    /// </summary>
    private IEnumerator continueTimerCor;
    #endregion

    #region Extra UI hierarchy Cams
    [Space(10)]
    public Camera UICam;
    #endregion

    #region 텍스트 변수들

    public Text ScoreText;
    public Text WaveText;
    public Text WaveNoticeText;
    public Text DragGapText;
    public Text ResultText;
    public Transform profileAnchor;

    public Text GameOverScoreText;
    public Text DiamondText;
    public Text OnRewardAdText;
    public Text OffRewardAdText;

    public Text AttackText;
    public Text ResurrectionWaitText;

    public Text PlayerScoreText;
    public Text PlayerDiaText;
    public Text MyFeeText;

    #endregion

    #region 나 UI

    [Space(10)]
    [Header("나의 정보")]
    [Space(5)]
    public GameObject MyInfoObj;
    public Image MyImage;
    public Text MyID;
    public GameObject MyHealthObj;
    public Image MyHealth;
    public Image MyHealthBack;
    public Image MyHealthWarning;
    public Text MyHealthText;
    public Image MyDamageBack;

    /// <summary>
    /// Rest position of MyInfoObj, captured in Awake; both shake coroutines offset around it and
    /// StopShake puts the object back on it.
    /// </summary>
    private Vector3 myInfoPos;
    /// <summary>
    /// StopHPWarning restores this colour, because stopping HealthLowWarning leaves MyHealthWarning
    /// partway through a blend.
    /// </summary>
    private Color healthWarningOriginColor;
    /// <summary>
    /// Each of these three fields holds a running coroutine so it can be stopped before a new one
    /// starts. Only myHPLowCor is reset to null, which MyHPLowWarning uses to tell whether a
    /// warning is already running.
    /// </summary>
    private IEnumerator myHPeffectCor;
    private IEnumerator myLowHPShakeCor;
    private IEnumerator myHPLowCor;

    #endregion

    [Space(10)]
    public Slider DragSenseSlider;

    [Space(10)]
    [Header("미션 UI")]
    public MissionList missionList;

    [Space(10)]
    [Header("일시정지 버튼")]
    public RectTransform PauseBtn;
    public RectTransform FreePauseBtn;

    [Header("웨이브 표시 문구가 떠 있는 시간")]
    public float WaveShowTime = 1f;
    /// <summary>
    /// Set once the game-over reward ad has paid out; while true, WatchRewardAdsButtonClick ignores
    /// further clicks until OnRestartClick clears it.
    /// </summary>
    public bool WatchRecoupAD { get; private set; }

    private void Awake()
    {
        WatchRecoupAD = false;
        // Cached here, before any shake or warning coroutine can change the position or colour.
        myInfoPos = MyInfoObj.transform.localPosition;
        healthWarningOriginColor = MyHealthWarning.color;
    }

    public void TurnoffScore()
    {
        ScoreText.gameObject.SetActive(false);
    }

    /// <summary>
    /// 재시작 버튼
    /// </summary>
    public void OnRestartClick()
    {
        WatchRecoupAD = false;
        SetEnemyScore(0);
        Tutorial.SetActive(false);
        DragArea.SetActive(true);
        ScoreObj.SetActive(true);

        LeaderBoardBtn.SetActive(false);
        BackToLobbyBtn.SetActive(false);
        RewardAdBtn.SetActive(false);

        // Undoes the blur that GameOver turns on.
        IngameManager.Instance.MainCam.Blur.enabled = false;
        GameOverBtn.SetActive(false);
        ShowDiamond(false);
        ShowGameOverScore(false);
    }

    /// <summary>
    /// 부활 대기 결정 타이머
    /// </summary>
    public void WaitResurrection()
    {
        IngameManager.Instance.SetActiveTutorial(false);
        continueObj.SetActive(true);
        continueTimerCor = ContinueTimer();
        StartCoroutine(continueTimerCor);
    }
    private IEnumerator ContinueTimer()
    {
        // t starts at 1 and falls by deltaTime / ResurrectionTime each frame, so the fill drains
        // to zero in ResurrectionTime seconds. For example, with ResurrectionTime 5 at 60 fps, t
        // drops about 0.0033 per frame, which is roughly 300 frames.
        for (float t = 1f; t > 0; t -= Time.deltaTime / IngameManager.Instance.ResurrectionTime)
        {
            continueTime.fillAmount = t;
            yield return null;
        }
        // Running out of time leads to the same GAME_OVER_EFFECT state as pressing close.
        continueObj.SetActive(false);
        IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.GAME_OVER_EFFECT);
    }

    /// <summary>
    /// 부활 시, 광고 X 시 연출로 이어짐
    /// </summary>
    public void ContinueCloseClick()
    {
        // Stops the countdown so it cannot also fire the GAME_OVER_EFFECT change after this one.
        StopCoroutine(continueTimerCor);
        continueObj.SetActive(false);
        IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.GAME_OVER_EFFECT);
    }

    /// <summary>
    /// 게임 오버
    /// </summary>
    public void GameOver(bool isWin)
    {
        PauseBtn.gameObject.SetActive(false);
        NextBlockScreenObj.SetActive(false);
        DragArea.SetActive(false);
        ScoreObj.SetActive(false);
        IngameManager.Instance.MainCam.Blur.enabled = true;

        // The game-over panel, profile move and counters appear through a delayed coroutine, so
        // this method returns right away.
        StartCoroutine(DelayedShowGameOver(isWin));
    }

    /// <summary>
    /// 보상형 광고로 다이아몬드 획득
    /// </summary>
    public void WatchRewardAdsButtonClick()
    {
        Util.DebugLog("Game Over Reward Ad click !");
        // Stops a second reward from being granted after a successful watch in the same game-over.
        if (WatchRecoupAD)
            return;

        //보상형 광고 호출
        if (!ADxEvent.Instance.ShowRewaredVideo(GetRewardDiamond))
        {
            Util.DebugLog("Game Over Reward Ad Failed..");
            ADxEvent.Instance.LoadRewarededVideo();
        }
    }
    void GetRewardDiamond(string result)
    {
        // A null or empty result counts as a successful watch; any other string counts as a
        // failure.
        if (string.IsNullOrEmpty(result))
        {
            Util.DebugLog("Game Over Reward Ad watched !!");
            WatchRecoupAD = true;

            #region 기물파손 : 보상형 2
            // Grants the diamonds; the tracking category is chosen by whether the game was won.
            DataManager.Instance.UpdateDiamondData(IngameManager.Instance.GetRewardADsDia(), 
                IngameManager.Instance.Win ? TrackController.INGAME_MONEY.GAMEOVER_WIN_ADS : TrackController.INGAME_MONEY.GAMEOVER_LOSE_ADS);
            #endregion

            // The count-up effect reads GetRewardADsDia again to get the amount it animates.
            StartCoroutine(ShowRecoupEffect(IngameManager.Instance.GetRewardADsDia()));
        }
        else
        {
            Util.DebugLog("Game Over Reward Ad failed..");
        }
    }

    /// <summary>
    /// 게임 오버의 "기적이 일어납니다" 광고
    /// </summary>
    public void WatchResurrectionAdsButtonClick()
    {
        // Halts the countdown first, so it cannot switch to GAME_OVER_EFFECT while the ad is
        // playing.
        StopCoroutine(continueTimerCor);
        continueObj.SetActive(false);

        #region 기물파손 : 상대편 게임오버 페이지 - 해골 캐릭터(RevivalAdClick)
        // The label is the 1-based stage and chapter, each padded to two digits. For example,
        // StageNumber 2 and ChapterNum 0 give "0301".
        TrackController.Instance.TrackEvent(TrackController.CATEGORY.GAMEPLAY, "OopsAdClick",
    string.Format("{0:00}{1:00}", IngameManager.Instance.DataStage.StageNumber + 1, IngameManager.Instance.ChapterNum + 1), IngameManager.Instance.CurStageCount.ToString());
        #endregion

        Util.DebugLog("Game Over Resurrection Ad click !");

        //보상형 광고 호출
        if (!ADxEvent.Instance.ShowRewaredVideo(GetRewardResurrection))
        {
            Util.DebugLog("Game Over Resurrection Ad Failed..");
            ADxEvent.Instance.LoadRewarededVideo();
            // If the ad cannot start, the game falls through to the normal game-over sequence.
            IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.GAME_OVER_EFFECT);
        }
    }
    void GetRewardResurrection(string result)
    {
        if (string.IsNullOrEmpty(result))
        {
            Util.DebugLog("Game Over Resurrection Ad watched !!");
            // Only a successful watch leads to AD_RESURRECTION; a failure goes to the game-over
            // effect.
            IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.AD_RESURRECTION);
        }
        else
        {
            Util.DebugLog("Game Over Resurrection Ad failed..");
            IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.GAME_OVER_EFFECT);
        }
    }

    /// <summary>
    /// 다이아몬드 얻었을 때 획득 연출
    /// </summary>
    private IEnumerator ShowRecoupEffect(int val)
    {
        float tick = 0f;
        float time = 1f;
        // Counting starts from ScoreCtrl.Score, the same total UpdateDiaEffect counts the diamond
        // text up to. For example, Score 40 and val 20 make the text climb from 40 to 60 over 1 s,
        // after a 0.5 s pause.
        int currentDia = IngameManager.Instance.ScoreCtrl.Score;
        int totalDia = currentDia + val;
        int diaCount = 0;

        PlayerDiaText.text = currentDia.ToString();
        yield return new WaitForSeconds(0.5f);

        while (tick < time)
        {
            diaCount = (int)Mathf.Lerp(currentDia, totalDia, tick / time);
            PlayerDiaText.text = diaCount.ToString();
            tick += Time.deltaTime;
            yield return null;
        }
        // The loop exits before tick / time reaches 1, so the exact total is written here.
        PlayerDiaText.text = (totalDia).ToString();

        // Shows the gained amount as "+val" after a short delay.
        StartCoroutine(FeeEffect(val));
    }

    /// <summary>
    /// 게임 오버 창을 보여줌
    /// </summary>
    private IEnumerator DelayedShowGameOver(bool isWin)
    {
        // Timeline: 0.5 s, panel on and saturation set, 1 s, 0.5 s profile move, 0.8 s, particles
        // and result text, 0.5 s, 1 s score count, 1 s, particles off, then the diamond effect.
        yield return new WaitForSeconds(0.5f);

        GameOverBtn.SetActive(true);

        if(isWin)
        {
            // Saturation is pushed to 1.2 on a win and nearly drained to 0.1 on a loss.
            IngameManager.Instance.MainCam.ColorEff.saturationAmount = 1.2f;
        }
        else
        {
            IngameManager.Instance.MainCam.ColorEff.saturationAmount = 0.1f;
        }

        yield return new WaitForSeconds(1f);
        // Yielding StartCoroutine makes this sequence wait until the nested coroutine has
        // finished.
        yield return StartCoroutine(GameOverProfileEffect(isWin));
        yield return new WaitForSeconds(0.8f);
        ShowParticle(isWin, true);

        ShowGameOverScore(true);
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(ShowScoreEffect(1f));
        yield return new WaitForSeconds(1f);
        ShowParticle(isWin, false);
        // This one is not awaited, so BackToLobbyBtn turns on at once while the diamond count
        // runs; UpdateDiaEffect sets it on again at its end.
        StartCoroutine(ShowDiaEffect(isWin));

        BackToLobbyBtn.SetActive(true);
    }

    private IEnumerator ShowScoreEffect(float _time)
    {
        PlayerScoreText.gameObject.SetActive(true);
        float score = 0f;
        // The displayed score is ScoreCtrl.Score times ten, the same scaling UpdateDiaEffect and
        // UpdateMyHealth use.
        float display = IngameManager.Instance.ScoreCtrl.Score * 10;
        for (float t = 0f; t <= 1f; t += Time.deltaTime / _time)
        {
            // Lerps from the current value each frame, not from zero, so the number jumps quickly
            // at first and then eases in. The "#" format prints nothing for a value that rounds to
            // zero.
            score = Mathf.Lerp(score, display, t);
            PlayerScoreText.text = score.ToString("#");
            yield return null;
        }
        PlayerScoreText.text = display.ToString();
    }

    private void ShowParticle(bool isWin, bool show)
    {
        if (isWin)
        {
            // Needs a child named "FX" under the profile image's parent.
            MyImage.transform.parent.Find("FX").gameObject.SetActive(show);
        }
    }

    private IEnumerator GameOverProfileEffect(bool isWin)
    {
        float tick = 0f;
        float time = 0.5f;
        // Moves the profile's parent in world space from where it is to profileAnchor, and scales
        // it from 1 to 2.5 over 0.5 s. The scale always starts from Vector3.one, whatever the
        // current scale is.
        GameObject target = MyImage.transform.parent.gameObject;
        Vector3 start = target.transform.position;
        Vector3 end = profileAnchor.position;
        Vector3 endScale = new Vector3(2.5f, 2.5f, 2.5f);
        while (tick < time)
        {
            target.transform.position = Vector3.Lerp(start, end, tick / time);
            target.transform.localScale = Vector3.Lerp(Vector3.one, endScale, tick / time);
            tick += Time.deltaTime;
            yield return null;
        }
        target.transform.position = end;
        target.transform.localScale = endScale;
    }

    private IEnumerator FeeEffect(int val)
    {
        yield return new WaitForSeconds(0.2f);
        MyFeeText.text = "+" + val.ToString();
        MyFeeText.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.8f);
    }

    private IEnumerator ShowDiaEffect(bool isWin)
    {
        yield return new WaitForSeconds(1f);

        PlayerDiaObj.SetActive(true);
        PlayerScoreObj.SetActive(true);

        if (isWin)
        {
            StartCoroutine(UpdateDiaEffect(PlayerDiaText, PlayerScoreText, true));
        }
        else
        {
            StartCoroutine(UpdateDiaEffect(PlayerDiaText, PlayerScoreText, false));
        }
    }

    private IEnumerator UpdateDiaEffect(Text text, Text scoreText, bool isIncrease)
    {

        float tick = 0f;
        float time = 1f;
        // Trades score for diamonds on screen: the diamond text climbs from 0 to Score while the
        // score text falls from Score times ten. For example, Score 30 goes 300 to 0 and 0 to 30.
        int maxDia = IngameManager.Instance.ScoreCtrl.Score;
        int diaCount = 0;

        int displayScore = maxDia * 10;

        scoreText.text = displayScore.ToString();
        text.text = "0";

        yield return new WaitForSeconds(1f);
        while (tick < time)
        {
            diaCount = (int)Mathf.Lerp(0f, maxDia, tick / time);
            // Lerps from its own value each frame, so the fall is front-loaded; the exact "0" is
            // written after the loop.
            displayScore = (int)Mathf.Lerp(displayScore, 0f, tick / time);
            text.text = diaCount.ToString();
            scoreText.text = displayScore.ToString();
            tick += Time.deltaTime;
            yield return null;
        }
        text.text = maxDia.ToString();
        scoreText.text = "0";

        ShowDiamond(false);

        BackToLobbyBtn.SetActive(true);
        // The reward-ad button appears only after the count-down has finished.
        RewardAdBtn.SetActive(true);
    }

    public void SetRewardAdText(bool win, int val)
    {
        if (win)
        {
            OnRewardAdText.text = "GET\n" + val + "% BONUS";
            OffRewardAdText.text = "GET\n" + val + "% BONUS";
        }
        else
        {
            OnRewardAdText.text = "GET\n" + val + "% BONUS";
            OffRewardAdText.text = "GET\n" + val + "% BONUS";
        }
    }

    /// <summary>
    /// just nothing
    /// </summary>
    public void SetEnemyScore(int val)
    {
    }

    #region 테스트 시 사용

    /// <summary>
    /// 튜토리얼 출력
    /// </summary>
    public void ShowTutorial()
    {
        Tutorial.SetActive(true);
        DragArea.SetActive(false);
        ScoreObj.SetActive(false);

        LeaderBoardBtn.SetActive(false);
        BackToLobbyBtn.SetActive(false);
        RewardAdBtn.SetActive(false);

        IngameManager.Instance.MainCam.Blur.enabled = false;
        GameOverBtn.SetActive(false);
        ShowDiamond(false);
        ShowGameOverScore(false);
    }

    /// <summary>
    /// 튜토리얼 끄기
    /// </summary>
    public void TurnOffTutorial()
    {
        Tutorial.SetActive(false);
    }

    /// <summary>
    /// 튜토리얼 화면의 Exit 버튼 기능
    /// </summary>
    public void TutorialExitClick()
    {
        // Resets the UI the same way a restart does, then sends the state machine to CREATE.
        OnRestartClick();
        IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.CREATE);
    }

    public IEnumerator ShowMissionSuccessText()
    {
        missionSuccessObj.SetActive(true);
        yield return new WaitForSeconds(1f);
        missionSuccessObj.SetActive(false);
    }

    public IEnumerator ShowColorChangeText()
    {
        ColorChangeObj.SetActive(true);
        yield return new WaitForSeconds(1f);
        ColorChangeObj.SetActive(false);
    }

    public IEnumerator ShowAttackText(AttackControl.DESTROY_TYPE atkType)
    {
        // An attack type other than the three lines checked gets no prefix and shows just "ATTACK
        // !".
        string temp = string.Empty;
        if (atkType == AttackControl.DESTROY_TYPE.LINE_ALL)
        {
            temp = "AWESOME\n";
        }
        else if (atkType == AttackControl.DESTROY_TYPE.LINE_TWO)
        {
            temp = "GREAT\n";
        }
        else if (atkType == AttackControl.DESTROY_TYPE.LINE_ONE)
        {
            temp = "COOL\n";
        }

        AttackText.text = temp + "ATTACK !";
        AttackObj.SetActive(true);
        yield return new WaitForSeconds(1f);
        AttackObj.SetActive(false);
    }

    public void ShowResurrection(bool show)
    {
    }

    public void SetResurrectionText(int val)
    {
        ResurrectionWaitText.text = val.ToString();
    }

    public void ShowAttackedOnlyBG()
    {
        // Child 0 is turned off here and turned on by ShowAttackedText, so it is treated as the
        // text part while the parent shows the background.
        AttackedObj.transform.GetChild(0).gameObject.SetActive(false);
        AttackedObj.SetActive(true);
    }

    public IEnumerator ShowAttackedText()
    {
        AttackedObj.transform.GetChild(0).gameObject.SetActive(true);
        AttackedObj.SetActive(true);
        yield return new WaitForSeconds(1.25f);
        // After 1.25 s, if the attack background should still show, only child 0 is hidden;
        // otherwise the whole object goes.
        if(IngameManager.Instance.AtkCtrl.NowShowAttackBG())
        {
            AttackedObj.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            AttackedObj.SetActive(false);
        }
    }

    private void ShowGameOverScore(bool nowShow)
    {
        // The text is chosen from Win whether the result is being shown or hidden.
        ResultText.text = IngameManager.Instance.Win ? "WORLD CLEAR !" : "FAILED..";
        ResultText.gameObject.SetActive(nowShow);
    }

    private void ShowDiamond(bool nowShow)
    {
        // The text is refreshed from DataManager even when the panel is being hidden.
        DiamondText.text = DataManager.Instance.Diamond.ToString();
        DiamondText.transform.parent.gameObject.SetActive(nowShow);
    }
    #endregion

    /// <summary>
    /// 스코어 출력
    /// </summary>
    public void ShowScore(int val)
    {
        ScoreText.text = val.ToString();
    }

    /// <summary>
    /// 스테이지 출력
    /// </summary>
    public void ShowWave(int val)
    {
        // "00" pads to two digits, so 7 becomes "07".
        WaveText.text = val.ToString("00");
    }

    /// <summary>
    /// 웨이브별 출력
    /// </summary>
    public void UpdateWave(bool show, int val)
    {
        if (!show)
        {
            WaveNoticeText.transform.parent.parent.gameObject.SetActive(false);
            return;
        }
    }

    private IEnumerator WaveNoticeEffect()
    {
        WaveNoticeText.transform.parent.parent.gameObject.SetActive(true);
        // Waits for the length of the first clip on the parent's Animator, so that Animator needs
        // at least one clip. After the wait the text is recentred and the notice hidden.
        AnimationClip[] clips = Util.GetAnimationClips(WaveNoticeText.transform.parent.GetComponent<Animator>());
        yield return new WaitForSeconds(clips[0].length);

        WaveNoticeText.transform.localPosition = Vector3.zero;
        WaveNoticeText.transform.parent.parent.gameObject.SetActive(false);
        yield break;
    }

    private IEnumerator MoveUpWaveNotice()
    {
        float delay = 0.2f;
        float tick = 0f;
        // With the default WaveShowTime of 1, the text rises for 0.8 s at 150 units per second,
        // ending about 120 units up. y is set from zero, not added to the starting y.
        float time = WaveShowTime - delay;
        Vector3 pos = WaveNoticeText.transform.localPosition;
        float speed = 150f;

        yield return new WaitForSeconds(delay);
        while (tick < time)
        {
            pos.y = speed * tick;
            WaveNoticeText.transform.localPosition = pos;
            tick += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator FadeOutWaveNotice()
    {
        float delay = 0.5f;
        float tick = 0f;
        float time = WaveShowTime - delay;
        Color startColor = WaveNoticeText.color;
        Color chgCol = startColor;
        float alphaVal = startColor.a;

        yield return new WaitForSeconds(delay);
        while (tick < time)
        {
            // Alpha falls by its starting value per second of tick. With WaveShowTime 1 the loop
            // runs 0.5 s, so a starting alpha of 1 ends near 0.5.
            chgCol.a = startColor.a - (tick * alphaVal);
            WaveNoticeText.color = chgCol;
            tick += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator FadeOutWaveOutline()
    {
        float delay = 0.5f;
        float time = WaveShowTime - delay;
        Outline outline = WaveNoticeText.GetComponent<Outline>();
        Color col = outline.effectColor;
        float startA = col.a;
        // The rate is chosen so alpha reaches about zero when tick reaches time. For example,
        // startA 1 and time 0.5 give 2 per second.
        float colVal = startA/ time;
        float tick = 0f;

        yield return new WaitForSeconds(delay);
        while (tick <= time)
        {
            float alphaVal = startA - colVal * tick;
            col.a = alphaVal;
            outline.effectColor = col;
            tick += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// 스코어 획득 이펙트 생성
    /// </summary>

    public void ScoreAddEffect(ScoreControl.TYPE type, int score, int combo, Color col)
    {
        // A score of zero or less shows no popup, except for the line, all-clear and colour-change
        // types, which always show one.
        if ((score <= 0) && 
            (type != ScoreControl.TYPE.LINE && type != ScoreControl.TYPE.LINE_DOUBLE && type != ScoreControl.TYPE.LINE_TRIPLE && type != ScoreControl.TYPE.ALL_CLEAR && type != ScoreControl.TYPE.COLOR_CHANGE))
            return;

        GameObject temp = Instantiate(ComboScoreObj, ComboTrans);
        // Spawned slightly below the anchor and made the last sibling so it draws above earlier
        // popups.
        temp.transform.localPosition = new Vector3(0f, -30f, 0f);
        temp.transform.SetAsLastSibling();
        temp.GetComponent<ComboScoreText>().Initialize(type, score, combo, col);

        // Only combos of two or more are reported to the mission check.
        if (combo > 1)
        {
            IngameManager.Instance.missionCtrl.ComboMissionCheck(combo);
        }
    }

    public void SetDragValueText(float val)
    {
        DragGapText.text = val.ToString("00");
    }

    public void TurnOffProfile()
    {
        MyHealth.transform.parent.gameObject.SetActive(false);

        MyHealthText.gameObject.SetActive(false);
        MyID.gameObject.SetActive(false);
    }

    public void InitMyInfo(string id, Sprite img)
    {
        MyImage.sprite = img;
        MyID.text = id;
        MyHealth.fillAmount = 1f;
    }

    public void UpdateMyHealth(float val, int point)
    {
        // The back bar takes the old fill before the front bar jumps to val, so the gap between
        // them shows the damage. HealthEffect then drains the back bar down to the new value.
        MyHealthBack.fillAmount = MyHealth.fillAmount;
        MyHealth.fillAmount = val;

        // Stops any earlier drain so two coroutines don't write the back bar's fill at once.
        if (null != myHPeffectCor) StopCoroutine(myHPeffectCor);
        myHPeffectCor = HealthEffect(MyHealthBack, MyHealthBack.fillAmount, MyHealth.fillAmount);
        StartCoroutine(myHPeffectCor);

        // Point is shown times ten, matching the score display scale.
        MyHealthText.text = (point * 10).ToString();
        MyHealthText.gameObject.SetActive(true);
        
        StartCoroutine(ShakeProfile(MyInfoObj, myInfoPos));
        StartCoroutine(DamageColor(MyDamageBack));
        MyHPLowWarning();
    }

    private void MyHPLowWarning()
    {
        // The pulse starts only when fill is at or below AlertHP, above zero, and not already
        // running; myHPLowCor is null again only after StopHPWarning.
        if(MyHealth.fillAmount <= IngameManager.Instance.AlertHP && (MyHealth.fillAmount > 0) && null == myHPLowCor)
        {
            myHPLowCor = HealthLowWarning(MyHealthWarning);
            StartCoroutine(myHPLowCor);
        }
    }

    private IEnumerator DamageColor(Image img)
    {
        //공격받으면 피격효과 바로 띄움
        Color originCol = img.color;
        // Forces full alpha for the flash. originCol keeps alpha 1, so the colour restored at the
        // end also has alpha 1 while the object is hidden.
        originCol.a = 1f; img.color = originCol;
        Color col = img.color;
        img.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        //피격 표시 오브젝트 색상을 서서히 원래대로 돌림
        float time = 0.2f;
        float tick = 0f;
        // Fade rate of 5 per second, so alpha goes from 1 to about 0 over the 0.2 s.
        float alpha = 1f / time;

        while (tick < time)
        {
            col.a = 1f - (tick * alpha);
            img.color = col;
            tick += Time.deltaTime;
            yield return null;
        }

        img.gameObject.SetActive(false);
        img.color = originCol;
    }

    public void StopHPWarning()
    {
        if(null != myHPLowCor)
        {
            StopCoroutine(myHPLowCor);
            myHPLowCor = null;
            MyHealthWarning.color = healthWarningOriginColor;
        }
    }

    public void StopShake()
    {
        if (null != myLowHPShakeCor) StopCoroutine(myLowHPShakeCor);
        // Puts the profile back on the rest position cached in Awake.
        MyInfoObj.transform.localPosition = myInfoPos;
    }

    private IEnumerator ShakeMildProfile(GameObject obj, Vector3 origin)
    {
        float checkerTick = 0f;
        // The mild shake uses 8% of Shake, and range is half of that, so each offset falls between
        // 0.5 and 1.5 times shakeVal. For example, Shake 10 gives offsets of 0.4 to 1.2. Sides
        // alternate every 0.04 s until the coroutine is stopped.
        float shakeVal = IngameManager.Instance.Shake * 0.08f;
        float range = shakeVal - (shakeVal * 0.5f);
        bool reverse = false;
        Vector3 shakePos = origin;

        while(true)
        {
            if (checkerTick >= 0.04f)
            {
                shakePos.y = reverse ?
                        origin.y + UnityEngine.Random.Range(shakeVal - range, shakeVal + range)
                        : origin.y - UnityEngine.Random.Range(shakeVal - range, shakeVal + range);
                obj.transform.localPosition = shakePos;
                reverse = !reverse;
                checkerTick = 0f;
            }

            checkerTick += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator ShakeProfile(GameObject obj, Vector3 origin)
    {
        // Stops the mild low-health shake so both coroutines don't write localPosition.
        if (null != myLowHPShakeCor) StopCoroutine(myLowHPShakeCor);
        Vector3 shakePos = origin;

        float time = 0.6f;
        float tick = 0f;

        float checkerTick = 0f;
        float shakeVal = IngameManager.Instance.Shake;
        float range = shakeVal - (shakeVal * 0.5f);
        bool reverse = false;

        while (tick < time)
        {
            if (checkerTick >= 0.04f)
            {
                shakePos.y = reverse ?
                        origin.y + UnityEngine.Random.Range(shakeVal - range, shakeVal + range)
                        : origin.y - UnityEngine.Random.Range(shakeVal - range, shakeVal + range);
                obj.transform.localPosition = shakePos;
                reverse = !reverse;
                checkerTick = 0f;
                // The amplitude shrinks by 0.8 each step. Over 0.6 s at 0.04 s per step there are
                // at most about 15 steps, ending near 0.035 of the starting amplitude.
                shakeVal *= 0.8f;
                range = shakeVal - (shakeVal * 0.5f);
            }

            checkerTick += Time.deltaTime;
            tick += Time.deltaTime;
            yield return null;
        }
        // Returns to rest, then starts the endless mild shake if health is still low but not zero.
        obj.transform.localPosition = origin;

        if (MyHealth.fillAmount <= IngameManager.Instance.AlertHP && (MyHealth.fillAmount > 0))
        {
            myLowHPShakeCor = ShakeMildProfile(MyInfoObj, myInfoPos);
            StartCoroutine(myLowHPShakeCor);
        }
    }

    private IEnumerator HealthLowWarning(Image img)
    {
        float tick = 0f;
        float time = 0.8f;
        bool reverse = false;

        Color origin = img.color; 
        // Ping-pongs between the original colour and this red every 0.8 s until StopHPWarning
        // stops it.
        Color red = new Color(253 / 255f, 0 / 255f, 7 / 255f, 166 / 255f);

        while (true)
        {
            if(!reverse) img.color = Color.Lerp(origin, red, tick / time);
            else img.color = Color.Lerp(red, origin, tick / time);

            // When tick reaches time the direction flips and tick restarts, so the blend factor
            // stays in 0 to 1.
            if(tick >= time) { reverse = !reverse; tick = 0f; }
            tick += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// 나의 체력감소 효과
    /// </summary>
    private IEnumerator HealthEffect(Image img, float curr, float next)
    {
        // Waits HPDecreaseDelay, then lowers fill by HPDecreaseSpeed per second. For example,
        // going from 0.8 to 0.5 at speed 0.5 takes 0.6 s.
        yield return new WaitForSeconds(IngameManager.Instance.HPDecreaseDelay);

        float speed = IngameManager.Instance.HPDecreaseSpeed;
        float tick = 0f;
        while(true)
        {
            img.fillAmount = curr - (speed * tick);
            if(img.fillAmount <= next) { break; }
            tick += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact target because the last step can go past it.
        img.fillAmount = next;
    }

    public void ShowTimeBar(bool show)
    {
        MyHealthObj.SetActive(show);
        MyHealth.fillAmount = 1f;
    }

    public void UpdateGameTime(float cur, float max)
    {
        // Reuses the health bar as a timer, with fill as the fraction of time left. For example,
        // cur 15 and max 60 give 0.75.
        MyHealth.fillAmount = 1f - (cur / max);
        MyHealthText.text = cur.ToString();
    }

    public void HideMission()
    {
        missionList.gameObject.SetActive(false);
        // With the missions hidden, the pause button moves to the position of FreePauseBtn.
        PauseBtn.anchoredPosition = FreePauseBtn.anchoredPosition;
    }

    public void SetMaxMissionCount(int count)
    {
        missionList.SetMaxMissionCount(count);
    }

    public void DisplayMission(List<Mission> list, int stage)
    {
        missionList.DisplayMission(list, stage);
    }

    public void MissionClear(int idx)
    {
        missionList.MissionClear(idx);
    }

    public void SetActivePause(bool _active)
    {
        PauseMenu.SetActive(_active);
        // A timeScale of 0 freezes every WaitForSeconds and deltaTime-driven coroutine here while
        // the menu is open.
        Time.timeScale = _active ? 0f : 1f;
        if(!_active)
        {
            // On resume, input is re-enabled on the next frame through CheckTouchable, not in the
            // same frame as the click.
            StartCoroutine(CheckTouchable());
        }
        else
        {
            IngameManager.Instance.StateCtrl.InputDisable = true;
        }
    }

    public void BacktoLobbyBtn()
    {
        // Loads build index 1 and resets timeScale, which a pause may have left at 0.
        SceneManager.LoadScene(1);
        Time.timeScale = 1f;
    }

    private IEnumerator CheckTouchable()
    {
        // yield return null resumes on the next frame regardless of timeScale.
        yield return null;
        IngameManager.Instance.StateCtrl.InputDisable = false;
    }
}
