/*
 * Sends tracking through Tapjoy, Facebook or both, as chosen by two inspector flags. Each call
 * forwards the same arguments to TapjoyEvent and FacebookController. TrackIngameMoney first turns
 * an earn or spend type into an event name and parameter. The instance is found in the scene on
 * first access, never created, and kept across scene loads. Init should run before the other calls
 * so that the backends are set up.
 */
using UnityEngine;

/// <summary>
/// 소득과 지출 관련 트랙킹을 효과적으로 하기 위한 스크립트.
/// (중복이벤트 허용하지 않는 이벤트명은 이쪽으로 전달, 아니면 각 각 트랙킹 사용)
/// </summary>
public class TrackController : MonoBehaviour {

    private static TrackController instance = null;
    public static TrackController Instance
    {
        get
        {
            if (instance == null)
            {
                // Returns null when no TrackController is in the loaded scenes, and the next
                // access searches again.
                instance = FindObjectOfType<TrackController>();

                if(instance != null)
                    DontDestroyOnLoad(instance);
            }

            return instance;
        }
    }

    [Header("페이스북 트래킹과 탭조이 트래킹을 한번에 관리하는 스크립트.")]
    public bool UseFacebookTracking;
    public bool UseTapjoyTracking;

    //Funnel은 한번만 실행되는 이벤트. 매 게임마다 실행되는 것은 Gameplay
    public enum CATEGORY { FUNNEL, GAMEPLAY }

    /// <summary>
    /// Earning types use values below 100 and spending types start at 100, so PURCHASE_PROFILE is
    /// 101, PURCHASE_THEME 102 and NONE 103.
    /// </summary>
    public enum INGAME_MONEY
    {
        //로컬        
        GAME_PLAY = 0,  //게임 승리로 획득
        DAILY = 2, //아침 광고보고 보너스
        GAMEOVER_WIN_ADS = 3,   //승리후 + 되는 있던 개수의2배
        GAMEOVER_LOSE_ADS = 4,  //실패후 +별 SAW_REWIND_AD
        DAILY_ADS = 5,  //보석 2배로

        //네트워크
        STORE_ADS = 6,  //상점에서 광고보고 얻음
        PURCHASE = 1,   //구매

        ENTRY_FEE = 100,     //게임마다 별 소비
        PURCHASE_PROFILE,   //슬롯에 들어간 유저의 레벨별 캐릭터 구입('500/1000/2000/4000/8000')
        PURCHASE_THEME,      //상점에서 테마 구매

        NONE
    }

    public void Init(string[] placements = null)
    {
        // Placement names reach only Tapjoy, which creates the placements once it connects.
        if(UseTapjoyTracking)
            TapjoyEvent.Init(placements);

        if(UseFacebookTracking)
            FacebookController.Init();
    }



    public void TrackEvent(CATEGORY ca, string eventName, string paramOne = ""
        , string paramTwo = "", string valueOneName = ""
        , long valueOne = 0, string valueTwoName = ""
        , long valueTwo = 0, string valueThreeName = ""
        , long valueThree = 0)
    {
        // The category is passed as its enum name. FUNNEL events therefore match TapjoyEvent's
        // once-per-device check, while GAMEPLAY events are sent every time.
        if (UseTapjoyTracking)
            TapjoyEvent.TrackingEvent(ca.ToString(), eventName
                , paramOne, paramTwo
                , valueOneName, valueOne
                , valueTwoName, valueTwo
                , valueThreeName, valueThree);

        if (UseFacebookTracking)
            FacebookController.TrackingEvents(ca.ToString(), eventName
                , paramOne, paramTwo
                , valueOneName, valueOne
                , valueTwoName, valueTwo
                , valueThreeName, valueThree);
    }

    #region INGAME TYPE TRACKING
    public void TrackIngameMoney(int value, INGAME_MONEY type)
    {
        // Spending is reported as a positive Amount, and the event name tells earning from
        // spending: -50 of ENTRY_FEE goes out as StarSpend with 50.
        if (value < 0)
            value = -(value);
        
        string eventName = string.Empty;
        string param = string.Empty;

        // Types without a case, such as NONE, return without tracking anything.
        switch (type)
        {
            case INGAME_MONEY.DAILY:
                eventName = "PlayBonusNormalGet";
                param = "Daily";
                break;
            case INGAME_MONEY.DAILY_ADS:
                eventName = "PlayBonusAdGet";
                param = "DailyAds";
                break;
            case INGAME_MONEY.GAME_PLAY:
                eventName = "StarGet";
                param = "WinGame";
                break;
            case INGAME_MONEY.GAMEOVER_WIN_ADS:
                eventName = "StarGet";
                param = "GameOverWinAds";
                break;
            case INGAME_MONEY.GAMEOVER_LOSE_ADS:
                eventName = "StarGet";
                param = "GameOverLoseAds";
                break;
            case INGAME_MONEY.PURCHASE:
                eventName = "StarGet";
                param = "PurchaseStar";
                break;
            case INGAME_MONEY.STORE_ADS:
                eventName = "ShopAdGet";
                param = "StoreAds";
                break;
            case INGAME_MONEY.ENTRY_FEE:
                eventName = "StarSpend";
                param = "EntryFee";
                break;
            case INGAME_MONEY.PURCHASE_THEME:
                eventName = "StarSpend";
                param = "PurchaseTheme";
                break;
            case INGAME_MONEY.PURCHASE_PROFILE:
                eventName = "StarSpend";
                param = "PurchaseProfile";
                break;
            default:
                return;
        }

        // Sent under GAMEPLAY, so repeated amounts are never filtered out, with null as the second
        // parameter.
        if (UseTapjoyTracking)
            TapjoyEvent.TrackingEvent(CATEGORY.GAMEPLAY.ToString(), eventName, param,null, "Amount", value, string.Empty, 0, string.Empty, 0);

        if (UseFacebookTracking)
            FacebookController.TrackingEvents(CATEGORY.GAMEPLAY.ToString()
            , eventName, param, null
            , "Amount", value, string.Empty, 0, string.Empty, 0);
    }
    #endregion

    /// <summary>
    /// Forwards the product id, currency code and price unchanged to each enabled backend.
    /// </summary>
    public void TrackPurchase(string id, string currencyCode, double price)
    {
        if (UseTapjoyTracking)
            TapjoyEvent.PurchaseSuccess(id, currencyCode, price);

        if (UseFacebookTracking)
            FacebookController.TrackingPurchase(id, currencyCode, price);
    }

    /// <summary>
    /// 탭조이 코호트 추적
    /// 레벨 1-10
    /// 테마 11-20
    /// 승리 21-30
    /// 골드 31-40
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="value">Value.</param>
    public void TrackCohort(int index, int value)
    {
        // On the Tapjoy side, TapjoyEvent keeps the highest value per index, so a lower value is
        // not sent there.
        if (UseTapjoyTracking)
            TapjoyEvent.TrackCohort(index, value);

        if (UseFacebookTracking)
            FacebookController.TrackingCohort(index, value);
    }

    public void PlacementCall(string name, bool reload)
    {
        // Placements exist only on Tapjoy, so nothing happens when Tapjoy tracking is off.
        if (UseTapjoyTracking)
            TapjoyEvent.Placement(name, reload);
    }
}
