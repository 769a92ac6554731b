/*
 * Static bridge to the Tapjoy SDK. Init subscribes the connection handlers once and stores
 * placement names. When the connection succeeds, an AppLaunch funnel event goes out through
 * TrackController, and a placement is created and requested for each stored name. Later calls show
 * ready placements, send events and purchases, and set cohort values; when Tapjoy is not
 * connected, each one only writes a log line. Funnel events and cohort values are remembered in
 * PlayerPrefs, so a funnel event is sent once per device and a cohort value only rises.
 */
using System.Collections.Generic;
using UnityEngine;
using TapjoyUnity;

/// <summary>
/// 탭조이를 관리하는 스크립트.
/// </summary>
public class TapjoyEvent : MonoBehaviour
{

    /// <summary>
    /// Filled only by CreatePlacements, and stays null until a connection succeeds with names
    /// given.
    /// </summary>
    static Dictionary<string, TJPlacement> placementDic; //<Name, Placement>
    static string[] placements;

    public static bool _isInitTapjoy = false;

    public static void Init(string[] place = null)
    {    
        Debug.Log("TapjoyEvent::Init()");

        // The flag keeps the handlers from being added twice on repeated calls. The name list is
        // still replaced on every call, including with null.
        if (!_isInitTapjoy)
        {
            Tapjoy.OnConnectSuccess += HandleConnectSuccess;
            Tapjoy.OnConnectFailure += HandleConnectFailure;
            _isInitTapjoy = true;
        }
        placements = place;
    }

    //Connect Success
    public static void HandleConnectSuccess()
    {
        Debug.Log("Tapjoy Connect Success");

        // Goes through TrackController as a funnel event, so with Tapjoy tracking on it comes back
        // to TrackingEvent and is sent once per device.
        TrackController.Instance.TrackEvent(TrackController.CATEGORY.FUNNEL
            , "AppLaunch", string.Empty, string.Empty
            , string.Empty, 0
            , string.Empty, 0
            , string.Empty, 0);

        // Placement names come from the last Init call made before the connection succeeded.
        CreatePlacements();
    }

    //Connect Fail
    public static void HandleConnectFailure()
    {
        Debug.Log("Tapjoy Connect Fail");
    }

    //Check Tapjoy Connect State
    public static bool IsConnected(string callFunctionName)
    {
        if (!Tapjoy.IsConnected)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("TapjoyEvent::{0} - Not connected to Tapjoy", callFunctionName);
            Debug.Log(sb.ToString());

            return false;
        }
        return true;
    }

    //Placement Create
    static void CreatePlacements()
    {
        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailed;

        if (placements == null || placements.Length <= 0)
            return;

        if (placementDic == null)
            placementDic = new Dictionary<string, TJPlacement>();

        for(int i = 0; i < placements.Length; ++i)
        {
            TJPlacement temp = TJPlacement.CreatePlacement(placements[i]);
            // Dictionary.Add throws if the name is already a key, so a repeated name stops the
            // loop at that point.
            placementDic.Add(placements[i], temp);

            Debug.Log("Placement Request");
            placementDic[placements[i]].RequestContent();
        }
    }

    static void HandlePlacementRequestSuccess(TJPlacement placement)
    {
        Debug.Log(placement.GetName() + " Placement Request Success");
    }

    static void HandlePlacementRequestFailed(TJPlacement placement, string error)
    {
        Debug.Log(placement.GetName() + " Placement Request Fail: " + error);
    }
    
    //Placement Call
    public static void Placement(string name, bool reload)
    {
        if (!IsConnected("Placement " + name))
            return;

        if(placementDic == null || !placementDic.ContainsKey(name))
        {
            Debug.Log("Placement Name is not Match");
            return;
        }

        // Nothing is shown unless content has loaded. With reload true, a new request follows the
        // show so a later call can find content ready.
        if (placementDic[name].IsContentReady())
        {
            placementDic[name].ShowContent();

            if(reload)
                placementDic[name].RequestContent();
        }
        else
        {
            Debug.Log("Placement is not Ready");
        }
    }

    //Track Event
    public static void TrackingEvent(string category, string eventName, string paramOne
        , string paramTwo = "" , string valueOneName = ""
        , long valueOne = 0, string valueTwoName = ""
        , long valueTwo = 0, string valueThreeName = ""
        , long valueThree = 0)
    {
        if (!IsConnected(eventName))
            return;

        // Funnel events pass only once. The key, such as TapjoyFUNNELAppLaunch, is marked Saved
        // before sending, so a later call finds it set and returns. An empty or "0" entry counts
        // as not sent.
        if (category.Equals(TrackController.CATEGORY.FUNNEL.ToString()))
        {
            string key = "Tapjoy"+ category + eventName;
            string data = PlayerPrefs.GetString(key);

            if (string.IsNullOrEmpty(data) || data.Equals("0"))
                PlayerPrefs.SetString(key, "Saved");
            else
                return;
        }
            
        Tapjoy.TrackEvent(category, eventName
            , paramOne, paramTwo
            , valueOneName, valueOne
            , valueTwoName, valueTwo
            , valueThreeName, valueThree);
    }

    public static void PurchaseSuccess(string pId, string currencyCode, double price)
    {
        if (!IsConnected("Purchase()"))
            return;

        // The purchase goes out with no extra data.
        Tapjoy.TrackPurchase(pId, currencyCode, price, null);
    }

    //코호트
    public static void TrackCohort(int index, int value)
    {
        if (!IsConnected("Cohort"))
            return;

        string key = "Tapjoy_Cohort_" + index.ToString();
        string data = PlayerPrefs.GetString(key);

        // Keeps the highest value per index. With 5 stored, a value of 3 is dropped, 7 is stored
        // and sent, and an equal value is sent again. A stored value that is not a whole number
        // makes Convert.ToInt32 throw.
        if (string.IsNullOrEmpty(data) || data.Equals("0"))
        {
            PlayerPrefs.SetString(key, value.ToString());
            Tapjoy.SetUserCohortVariable(index, value.ToString());
        }else
        {
            int v = System.Convert.ToInt32(data);
            if (value >= v)
            {
                PlayerPrefs.SetString(key, value.ToString());
                Tapjoy.SetUserCohortVariable(index, value.ToString());
            }
        }

        return;
    }
}
