/*
 * Keeps time for the game in three ways. A per-frame counter adds up whole seconds of play between
 * StartTimer and StopTimer. CurrentSeconds is read either from the local clock relative to
 * DataManager.TimeBegin or from a time server. Marks kept through Util's string storage tell
 * whether a day or an hour has passed. The day checks compare the TodayInfo mark with
 * CurrentSeconds, so CurrentSeconds must be refreshed before they run.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 현재 시간 가져오는 것과 타이머 시간 관리하는 스크립트.
/// </summary>
public class Timer : MonoBehaviour {
    private static Timer instance = null;
    public static Timer Instance
    {
        get
        {
            // Made on first access rather than placed in a scene, and kept across scene loads.
            if (instance == null)
            {
                GameObject go = new GameObject();
                go.AddComponent<Timer>();
                go.name = "Timer";

                instance = go.GetComponent<Timer>();
                DontDestroyOnLoad(go);
            }

            return instance;
        }
    }

    private float playTime;
    /// <summary>
    /// These are static, so they are shared by every Timer component, not only the singleton.
    /// </summary>
    private static float timeChecker;
    private static DateTime startTimeDate;
    private static bool nowCheck = false;

    /// <summary>
    /// Set either by GetCurrentTime from DataManager.TimeBegin or by the time server coroutine. The
    /// day checks compare it with the TodayInfo mark.
    /// </summary>
    public long CurrentSeconds;

    /// <summary>
    /// Set by StopTimer and cleared by IsDayPassed, so the day check can answer true at most once
    /// per stop.
    /// </summary>
    private bool playAfterCheck = false;

    private string timeURL = "https://time.example/getTime";

    public const long DAY_SECONDS = 86400;
    public const int HOUR_SECONDS = 60 * 60;
    public const int MINUTE_SECOND = 60;

    public void StartTimer()
    {
        Util.DebugLog("Timer Start");
        playAfterCheck = false;
        playTime = 0;
        timeChecker = 0;
        startTimeDate = System.DateTime.Now;
        nowCheck = true;
    }

    public void StopTimer()
    {
        Util.DebugLog("Timer Stop");
        nowCheck = false;
        playAfterCheck = true;
    }

    //경과 시간 체크
    public bool IsDayPassed()
    {
        if (!playAfterCheck)
            return false;

        playAfterCheck = false;

        string serverTime = Util.LoadStringData("TodayInfo");

        // With no mark yet, the current time is saved as the mark and the check reports a passed
        // day.
        if (string.IsNullOrEmpty(serverTime) || serverTime == "0")
        {
            SaveCurrentSeconds();
            return true;
        }
        
        long lastTime = System.Convert.ToInt64(serverTime);

        // For example, a mark of 1000 and a CurrentSeconds of 87400 differ by 86400, which counts
        // as a day. The mark is not updated here.
        if (CurrentSeconds - lastTime >= DAY_SECONDS)
            return true;
        else
            return false;
    }

    public void SaveCurrentSeconds()
    {
        Util.SaveStringData("TodayInfo", CurrentSeconds.ToString());
        return;
    }


    public void GetCurrentTime()
    {
        TimeSpan timeSpan = DateTime.Now - DataManager.Instance.TimeBegin;
        CurrentSeconds = (long)timeSpan.TotalSeconds;
    }

    public int GetCurrentSeconds()
    {
        TimeSpan timeSpan = DateTime.Now - DataManager.Instance.TimeBegin;
        // The cast truncates, so 2.9 seconds gives 2.
        return (int)(timeSpan.TotalMilliseconds / 1000);
    }


    /// <summary>
    /// For example, 3725 gives "1 H 2 MINS". 90 gives "1 MIN" because 1 is not above 1, and any
    /// remainder under two minutes, including 0, also gives "1 MIN".
    /// </summary>
    public string GetLeftTimeString(int sec)
    {
        string time = string.Empty;

        //1시간 이상
        if (sec / HOUR_SECONDS > 0)
            time = (sec / HOUR_SECONDS).ToString() + " H ";

        //남은 초수 
        sec = sec % HOUR_SECONDS;

        //남은 분수 
        if(sec / MINUTE_SECOND > 1)
            time += sec / MINUTE_SECOND + " MINS";
        else
            time += "1 MIN";

        return time;
    }
    
    IEnumerator GetTimeCoroutine(Action callback)
    {
        WWW www = new WWW(timeURL);

        yield return www;

        // On error, CurrentSeconds becomes 0 and the callback is not called.
        if(!string.IsNullOrEmpty(www.error))
        {
            CurrentSeconds = 0;
            yield break;
        }
        
        // The response is read as milliseconds and divided down to whole seconds. Text that is not
        // a number makes Convert.ToInt64 throw.
        string time = www.text;
        
        //20170511:코루틴 내에서 호출된 extension은 여러 문제가 생겨서 그냥 System.Convert 사용
        CurrentSeconds = System.Convert.ToInt64(time) / 1000;

        Util.DebugLog(CurrentSeconds.ToString());

        if (callback != null)
            callback();
    }

    public int UpdateLeftTime()
    {
        string savedTime = Util.LoadStringData("TodayInfo");

        //충전이 기록되지 않음
        if (string.IsNullOrEmpty(savedTime) || savedTime == "0")
            return -1;

        // Seconds until a day after the mark: a mark of 1000 and a CurrentSeconds of 50000 leave
        // 37400. Once this reaches zero or below, a full day is returned and the mark moves to
        // now.
        long chargeTime = DAY_SECONDS + System.Convert.ToInt64(savedTime);
        long currentTime = CurrentSeconds;
        int leftTime = (int)(chargeTime - currentTime);

        Util.DebugLog(leftTime + " seconds left...");
        if (leftTime <= 0)
        {
            leftTime = System.Convert.ToInt32(DAY_SECONDS);
            SaveCurrentSeconds();
        }

        return leftTime;
    }

    public void StartHourCount(string playerPrefsID)
    {
        string time = Util.LoadStringData(playerPrefsID);

        if(string.IsNullOrEmpty(time) || time == "0" || time == " ")
        {
            TimeSpan timeSpan = DateTime.Now - DataManager.Instance.TimeBegin;
            // A new mark is set one hour in the past, so IsHourPassed on the same key reports true
            // at once. An existing mark is left alone.
            long timer = (long)timeSpan.TotalSeconds - HOUR_SECONDS;

            Util.SaveStringData(playerPrefsID, timer.ToString());
        }
    }

    public void ReStartHourTimer(string playerPrefsID)
    {
        TimeSpan timeSpan = DateTime.Now - DataManager.Instance.TimeBegin;
        long timer = (long)timeSpan.TotalSeconds;

        Util.SaveStringData(playerPrefsID, timer.ToString());
    }

    public bool IsHourPassed(string playerPrefsID)
    {
        string time = Util.LoadStringData(playerPrefsID);

        // Without a mark nothing has started, so no hour has passed.
        if (string.IsNullOrEmpty(time) || time == "0" || time == " ")
            return false;

        TimeSpan timeSpan = DateTime.Now - DataManager.Instance.TimeBegin;
        long timer = (long)timeSpan.TotalSeconds;
        
        if (timer - System.Convert.ToInt64(time) >= HOUR_SECONDS)
            return true;
        else
            return false;
    }

    void OnApplicationFocus(bool focused)
    {
        if (focused)
        {
            if (SceneManager.GetActiveScene().name == "Ingame" && 
                IngameManager.Instance.StateCtrl.CurrentState != StateController.STATE.GAME_OVER && 
                IngameManager.Instance.StateCtrl.CurrentState != StateController.STATE.GAME_OVER_EFFECT)
            {
                float temp = (float)(DateTime.Now - startTimeDate).TotalSeconds - playTime;
            }
        }
    }

    public void Update()
    {
        if (nowCheck)
            timeChecker += Time.deltaTime;
        else
            return;

        // Resetting to zero drops the overshoot, so playTime can fall behind. Frames of 0.7
        // seconds reach 1.4, add one second and lose 0.4.
        if (timeChecker >= 1)
        {
            playTime += 1;
            timeChecker = 0;
        }
    }
}
