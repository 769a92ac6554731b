/*
 * Offers a diamond reward for watching a rewarded video, with a cooldown kept as a timestamp in
 * saved int data keyed by the GameObject's name. Initialize compares that timestamp with Timer's
 * current seconds, toggles the On/Off visuals and the button, and starts UpdateTime to count down
 * while the time is still ahead. A rewarded video pushes the timestamp TimeGap seconds forward and
 * grants DiaReward.
 */
using UnityEngine;

using System.Collections;
using UnityEngine.UI;

using Pritavel.ADxEvent;



public class DiaAdsRewardItem : MonoBehaviour
{
    public int DiaReward;
    public int TimeGap;

    public GameObject On;
    public GameObject Off;

    public Text DiaValue;
    public Text GapSeconds;

    private int currTime;

    private bool canSeeAds;

    public void Initialize()
    {
        // Stops a countdown from an earlier call so only one UpdateTime runs; the string form
        // matches the string StartCoroutine.
        StopCoroutine("UpdateTime");
        DiaValue.text = DiaReward + " STARS";
        int stamp = Util.LoadIntData(transform.name);
        canSeeAds = false;
        // A stored 0 means no timestamp was saved yet, so the ad is available and a time already
        // in the past is written for the key.
        if (stamp == 0)
        {
            canSeeAds = true;
            GapSeconds.text = string.Empty;
            Util.SaveIntData(transform.name, Timer.Instance.GetCurrentSeconds() - TimeGap);
        }
        else
        {
            currTime = Timer.Instance.GetCurrentSeconds();
            if ((currTime - stamp) >= 0)
            {
                //NOW CAN SHOW ADS
                canSeeAds = true;
                GapSeconds.text = string.Empty;
            }
            else
            {
                GapSeconds.text = Timer.Instance.GetLeftTimeString(stamp - currTime);
                StartCoroutine("UpdateTime");
            }
        }

        ActivePage(canSeeAds);

    }

    public void OnEnable()
    {
        Initialize();
    }
    public void OnDisable()
    {
        StopCoroutine("UpdateTime");
    }

    private void ActivePage(bool act)
    {
        On.SetActive(act);
        Off.SetActive(!act);
        GetComponent<Button>().interactable = act;
    }

    IEnumerator UpdateTime()
    {

        float tick = 0;
        int currCheck = 0;
        // The saved time is checked only every 30 seconds of frame time, so the label and
        // availability can lag by up to that long.
        float updateTick = 30f;
        while (true)
        {
            if (tick >= updateTick)
            {
                int stamp = Util.LoadIntData(transform.name);
                currCheck = Timer.Instance.GetCurrentSeconds();
                if ((currCheck - stamp) >= 0)
                {
                    //NOW CAN SHOW ADS
                    canSeeAds = true;
                    GapSeconds.text = string.Empty;
                    break;
                }
                GapSeconds.text = Timer.Instance.GetLeftTimeString(stamp - currCheck);
                tick = 0;
            }
            tick += Time.deltaTime;
            yield return null;
        }
        // Re-running Initialize turns the button back on once the wait is over.
        Initialize();
    }
    public void UpdateTimer()
    {
        Initialize();
    }



    public void OnClick()
    {
        if (!canSeeAds)
            return;

        bool isShowAds; 
        isShowAds = ADxEvent.Instance.ShowRewaredVideo(RewardCallback);

        if (!isShowAds)
            return;
    }

    void RewardCallback(string result)
    {
        // Only a null or empty result counts as a reward; e.g. with TimeGap 600 at time 1000, 1600
        // is saved and Initialize then shows a 600-second countdown.
        if (string.IsNullOrEmpty(result))
        {
            Util.SaveIntData(transform.name, Timer.Instance.GetCurrentSeconds() + TimeGap);
            UpdateTimer();
            DataManager.Instance.UpdateDiamondData(DiaReward, TrackController.INGAME_MONEY.STORE_ADS);
            LobbyManager.Instance.UImanager.UpdateDiamond();
        }
        else
        {
            return;
        }
    }
}
