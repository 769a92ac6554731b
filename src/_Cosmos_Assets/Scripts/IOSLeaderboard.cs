/*
 * Wraps Unity's Social API for Game Center: authentication, score reporting, showing the
 * leaderboard and reading the local player's best score. Loggedin is set from the authentication
 * result, and the other three methods check it first, falling back when it is false. Completion
 * callbacks sit in static fields, so each login or report keeps only the most recently passed
 * callback.
 */
using UnityEngine;

using UnityEngine.SocialPlatforms;



public class IOSLeaderboard : MonoBehaviour

{
    private static System.Action loginCallback=null;
    private static System.Action reportCallBack = null;

    public static bool OpenNow =false;



    /// <summary>
    /// Leaderboard ID used both when reporting and when loading scores.
    /// </summary>
    const string k_score_key = "ZooTglvb12_Rcvl45_ID56Zglh34";

    public static bool Loggedin { get; private set;}



    public static void AuthenticateToGameCenter(System.Action callback)

    {

        loginCallback = callback;


        // AuthenticateCheck receives the result and calls the stored login callback after success
        // or failure.
        Social.localUser.Authenticate(AuthenticateCheck);


    }

    public static void ReportScore(long score, System.Action callback)
    {
        reportCallBack = callback;
        // Without a login the callback runs at once, so callers continue as they would after a
        // report.
        if (!Loggedin)
        {
            if (reportCallBack != null)
            {
                reportCallBack();
            }
            return;
        }
        Social.ReportScore(score, k_score_key, ReportCheck);
    }

    public static void ShowLeaderBoard()
    {
        if (!Loggedin)
        {
            OpenNow = false;
            return;

        }
        Social.ShowLeaderboardUI();
        // OpenNow is reset on both paths.
        OpenNow = false;
    }

    public static void GetBestScore(System.Action<int> scoreCallback, System.Action uiCallback)
    {
        if (!Loggedin)
        {
            if (scoreCallback != null)
            {
                // Falls back to the locally saved "DiaInfo" value when not logged in.
                scoreCallback(Util.LoadIntData("DiaInfo"));
            }
            if (uiCallback != null)
            {
                uiCallback();
            }
            return;
        }
        string score;
        bool checkFinished = false;
        Social.LoadScores(k_score_key, scores =>
        {
            if (scores.Length > 0)
            {
                //칼럼들이 전부 배열로 들어가기때문에 필요한 유저아이디만 잘라서 사용하면될듯
                foreach (IScore s in scores)
                {
                    if (s.userID == Social.localUser.id)
                    {
                        if (string.IsNullOrEmpty(s.formattedValue))
                        {
                            break;
                        }

                        checkFinished = true;
                        // Commas are stripped before conversion, e.g. "1,250" becomes 1250.
                        score = s.formattedValue.Replace(",",string.Empty);
                        if (scoreCallback != null)
                        {
                            scoreCallback(System.Convert.ToInt32(score));
                        }
                        if (uiCallback != null)
                        {
                            uiCallback();
                        }
                        break;
                    }
                }
            }
            // Reached when the local user has no entry or its formatted value is empty; the saved
            // value is used, and uiCallback still runs after scoreCallback.
            if (!checkFinished)
            {
                if (scoreCallback != null)
                {
                    scoreCallback(Util.LoadIntData("DiaInfo"));
                }
                if (uiCallback != null)
                {
                    uiCallback();
                }
            }
        });
    }

    static void AuthenticateCheck(bool success)
    {

        if (success)
        {
            Loggedin = true;
            Util.DebugLog("IOS Gamecenter Auth Success !");
            Util.DebugLog("User IOS ID: " + Social.localUser.id);
        }

        else
        {
            Loggedin = false;
            Util.DebugLog("IOS Gamecenter Auth Failed......");
        }
        if (loginCallback!=null)
        {
            loginCallback();
        }
    }

    static void ReportCheck(bool success)
    {
        if (success)
        {
            Util.DebugLog("IOS Report Score Success !");               
        }
        else
        {
            Util.DebugLog("IOS Report Score Failed.......");
        }

        // Runs after both a successful and a failed report.
        if (reportCallBack != null)
        {
            reportCallBack();
        }
    }
}
