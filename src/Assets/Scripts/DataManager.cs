/*
 * Keeps a single boot-scene data holder that survives scene loads. Awake reads saved currency,
 * sound, stage focus and character choice from PlayerPrefs and derives the per-stage key arrays,
 * and Start applies the sound setting, starts tracking and loads scene 1. Other code reads state
 * through Instance and changes it through setters that write to PlayerPrefs at once. Stages and
 * StoreProfiles must be assigned before Awake, because the keys and the default character come
 * from them.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 부트 씬의 데이터 매니저. 씬에서 설정한 스테이지/상점 목록과 PlayerPrefs에 저장되는 유저 데이터를 관리.
/// </summary>
public class DataManager : MonoBehaviour
{
    private static DataManager instance = null;
    public static DataManager Instance
    {
        get
        {
            return instance;
        }
    }

    const string VERSION = "1.0.0";

    //드래그 감도(LOW, MODERATE, HIGH)별 드래그 인식 간격(픽셀)
    static readonly float[] DRAG_GAPS = { 70f, 50f, 30f };
    const int DEFAULT_DRAG_INDEX = 1;

    [Header("로비에 보여줄 스테이지 (StageNumber 순서)")]
    public StageGridItem[] Stages;
    [Header("상점 프로필 / 별 / 광고 보상")]
    public CharacterItemInfo[] StoreProfiles;
    public DiaGridItem[] StoreDiamonds;
    public DiaAdsRewardItem[] DiaAdsRewards;

    [Header("게임 오버 전면 광고 빈도 (플레이 횟수)")]
    public int GameOverAdsPrequency = 3;
    [Header("대전 상대 검색 최소 시간")]
    public float MatchTime = 2.0f;

    //Timer가 현재 초를 세는 기준 시각
    public DateTime TimeBegin = new DateTime(2018, 1, 1);

    public string KEY_CLEARTHEME { get { return "ClearTheme"; } }
    public string KEY_OPENTHEME { get { return "OpenTheme"; } }
    public string[] KEY_WORLD_SCORE { get; private set; }
    public string[] KEY_HIGHSCORE { get; private set; }

    const string KEY_DIAMOND = "Diamond";
    const string KEY_PLAYCOUNT = "PlayCount";
    const string KEY_NOADS = "NoAds";
    const string KEY_USERID = "UserID";
    const string KEY_CHARACTER = "CurrentCharacter";
    const string KEY_OPEN_CHARACTER = "OpenCharacter_";
    const string KEY_DAILYCOUNT = "DailyCount";
    const string KEY_DRAGSENSE = "DragSensitivity";
    const string KEY_SOUND = "Sound_Option";
    const string KEY_FOCUS_STAGE = "FocusStage";

    public int Diamond { get; private set; }
    public bool NoAdsActivate { get; private set; }
    public string UserID { get; private set; }
    public Sprite UserSpr { get; private set; }
    public string CurrentCharacter { get; private set; }
    public bool SoundOn { get; set; }
    public bool IsFirstStart { get; private set; }
    public bool PlayGameOnce { get; set; }
    public int FocusedStageIndex { get; private set; }
    public int SelectedChapterIndex { get; set; }

    public float DragSensitivity { get { return DRAG_GAPS[GetDragSenseIndex()]; } }

    private Sprite enemySpr;

    void Awake()
    {
        // A later copy destroys its own object and returns before loading anything, so the first
        // instance keeps its state.
        if (instance == null)
            instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }

        // Each stage index gets one key of each kind; for example, three stages give WorldScore_0
        // to WorldScore_2 and HighScore_0 to HighScore_2.
        KEY_WORLD_SCORE = new string[Stages.Length];
        KEY_HIGHSCORE = new string[Stages.Length];
        for (int i = 0; i < Stages.Length; i++)
        {
            KEY_WORLD_SCORE[i] = "WorldScore_" + i;
            KEY_HIGHSCORE[i] = "HighScore_" + i;
        }

        Diamond = Util.LoadIntData(KEY_DIAMOND);
        NoAdsActivate = Util.LoadIntData(KEY_NOADS) == 1;
        // Sound is on unless the saved string is exactly "off"; a missing key loads as an empty
        // string, which counts as on.
        SoundOn = Util.LoadStringData(KEY_SOUND) != "off";
        FocusedStageIndex = Util.LoadIntData(KEY_FOCUS_STAGE);

        CurrentCharacter = Util.LoadStringData(KEY_CHARACTER);
        // An empty saved character falls back to the first profile's name. With no profiles it
        // stays empty, and the sprite lookup below returns null.
        if (string.IsNullOrEmpty(CurrentCharacter) && StoreProfiles.Length > 0)
            CurrentCharacter = StoreProfiles[0].CharacterName;

        LoadUserID();
        UserSpr = GetCurrentCharacterSpr();

        IsFirstStart = true;
        PlayGameOnce = false;

        DontDestroyOnLoad(this);
    }

    void Start()
    {
        SoundManager.Instance.TurnVolume(SoundOn);
        TrackController.Instance.Init(new string[] { "World1Clear" });

        // This object is kept through the load by the DontDestroyOnLoad call in Awake.
        SceneManager.LoadScene(1);
    }

    public static string GetVersion()
    {
        return "ver " + VERSION;
    }

    #region 재화
    public void UpdateDiamondData(int value, TrackController.INGAME_MONEY type)
    {
        // A negative value spends, and the total is floored at 0; for example, 50 plus -80 saves
        // 0, while tracking still reports -80.
        Diamond = Mathf.Max(0, Diamond + value);
        Util.SaveIntData(KEY_DIAMOND, Diamond);

        TrackController.Instance.TrackIngameMoney(value, type);
    }

    public void ResetDiamond()
    {
        Diamond = 0;
        Util.SaveIntData(KEY_DIAMOND, Diamond);
    }

    public void SetNoAds(bool on)
    {
        NoAdsActivate = on;
        Util.SaveIntData(KEY_NOADS, on ? 1 : 0);
    }
    #endregion

    #region 플레이 기록
    public void AddPlayCount()
    {
        // The count is read back from PlayerPrefs and saved one higher; nothing is kept in memory.
        Util.SaveIntData(KEY_PLAYCOUNT, GetPlayCount() + 1);
    }

    public int GetPlayCount()
    {
        return Util.LoadIntData(KEY_PLAYCOUNT);
    }

    public int LoadDailyCount()
    {
        return Util.LoadIntData(KEY_DAILYCOUNT);
    }

    //받은 데일리 보상 횟수에 더함
    public void SaveDailyCount(int count)
    {
        // The count is added to the stored total; for example, 2 stored plus 3 saves 5.
        Util.SaveIntData(KEY_DAILYCOUNT, LoadDailyCount() + count);
    }

    public void OffFirstStart()
    {
        IsFirstStart = false;
    }
    #endregion

    #region 스테이지
    public void SetFocusStageIndex(int index)
    {
        FocusedStageIndex = index;
        Util.SaveIntData(KEY_FOCUS_STAGE, index);
    }

    public StageGridItem GetSelectedStage()
    {
        // The match is on StageNumber, not on array position. If no stage matches, the first stage
        // is returned.
        for (int i = 0; i < Stages.Length; i++)
        {
            if (Stages[i].StageNumber == FocusedStageIndex)
                return Stages[i];
        }
        return Stages[0];
    }

    public int GetSelectedChapter()
    {
        return SelectedChapterIndex;
    }

    //프리모드에서 바닥과 블럭으로 쓸 월드
    public StageGridItem GetRandomStage()
    {
        // Only stages that are not in free mode are counted and then picked at random. For
        // example, with [free, A, B], count is 2; a pick of 1 passes A (pick drops to 0) and
        // returns B. With count 0 the loop finds nothing, and the focused stage is returned.
        int count = 0;
        for (int i = 0; i < Stages.Length; i++)
        {
            if (!Stages[i].FreeMode)
                count++;
        }

        int pick = UnityEngine.Random.Range(0, count);
        for (int i = 0; i < Stages.Length; i++)
        {
            if (Stages[i].FreeMode)
                continue;
            if (pick-- == 0)
                return Stages[i];
        }
        return GetSelectedStage();
    }

    public string GetLeaderBoardId(int world)
    {
        // The world index starts at 0 and the id uses world + 1, so world 0 gives
        // "YOUR_WORLD1_LEADERBOARD_ID".
        return string.Format("YOUR_WORLD{0}_LEADERBOARD_ID", world + 1);
    }

    public string GetAchieveId(int world)
    {
        return string.Format("YOUR_WORLD{0}_CLEAR_ACHIEVEMENT_ID", world + 1);
    }
    #endregion

    #region 옵션
    public int GetDragSenseIndex()
    {
        // The default index 1 gives a gap of 50, and stored values are clamped, so a saved 5 reads
        // as index 2, a gap of 30.
        return Mathf.Clamp(Util.LoadIntData(KEY_DRAGSENSE, DEFAULT_DRAG_INDEX), 0, DRAG_GAPS.Length - 1);
    }

    public void SetDragSensitivity(int index)
    {
        Util.SaveIntData(KEY_DRAGSENSE, Mathf.Clamp(index, 0, DRAG_GAPS.Length - 1));
    }
    #endregion

    #region 유저 정보
    public void LoadUserID()
    {
        UserID = Util.LoadStringData(KEY_USERID);
        // A missing or empty saved id becomes GUEST for this session only; GUEST is not saved.
        if (string.IsNullOrEmpty(UserID))
            UserID = "GUEST";
    }

    //게스트 아이디만 저장하고 페이스북 아이디는 저장하지 않음
    public void SetUserID(string id, bool save)
    {
        UserID = id;
        // With save false the id lives only in memory and is lost on restart.
        if (save)
            Util.SaveStringData(KEY_USERID, id);
    }

    public void SetUserImg(Sprite spr)
    {
        UserSpr = spr;
    }

    public void SetEnemySprite(Sprite spr)
    {
        enemySpr = spr;
    }

    public void SetCurrentCharacter(string name)
    {
        CurrentCharacter = name;
        Util.SaveStringData(KEY_CHARACTER, name);
    }

    public Sprite GetCurrentCharacterSpr()
    {
        for (int i = 0; i < StoreProfiles.Length; i++)
        {
            if (StoreProfiles[i].CharacterName == CurrentCharacter)
                return StoreProfiles[i].CharacterSpr;
        }
        return null;
    }

    public bool HasOpenCharacterData(string name)
    {
        // Each character has its own flag key, "OpenCharacter_" plus its name, and only a stored 1
        // counts as open.
        return Util.LoadIntData(KEY_OPEN_CHARACTER + name) == 1;
    }

    public void SaveOpenCharacter(string name)
    {
        Util.SaveIntData(KEY_OPEN_CHARACTER + name, 1);
    }
    #endregion
}
