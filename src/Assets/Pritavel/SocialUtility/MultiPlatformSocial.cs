using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

namespace Pritavel.SocialUtility
{
    /// <summary>
    /// A MultiPlatformSocial implmenet of UnityEngine.Social class.
    /// You can use this class in place of UnityEngine.Social class.
    /// Support GooglePlayGames.
    /// </summary>
    public class MultiPlatformSocial : MonoBehaviour
    {
        private static MultiPlatformSocial instance = null;

        [SerializeField]
        private bool isEnableSave;

        [SerializeField]
        private bool isAutoSignIn = true;

        public static MultiPlatformSocial Instance { get; private set; }

        public bool IsAuthenticated { get { return Social.localUser.authenticated; } }

        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
#if UNITY_ANDROID
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config;
            if (!isEnableSave)
                config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
            else
                config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();

            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            GooglePlayGames.PlayGamesPlatform.Activate();
#endif

            if (isAutoSignIn)
                SignIn();
        }

        public void SignIn(Action<bool> callback = null)
        {
            Debug.Log("MultiPlatformSocial::SignIn()");
            Social.localUser.Authenticate((bool success) => {
                Debug.Log("MultiPlatformSocial::SignIn() success: " + success);
                if (callback != null)
                    callback(success);
            });
        }

        public void SignOut()
        {
#if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
#endif
        }

        public void LoadAchievements(Action<string, IAchievement[]> callback)
        {
            if (!IsAuthenticated)
            {
                SignIn((bool success) =>
                {
                    if (success)
                    {
                        Social.LoadAchievements((IAchievement[] achievements) =>
                        {
                            callback(string.Empty, achievements);
                        });
                    }
                    else
                        callback("Authenticate fail", null);
                });
            }
            else
            {
                Social.LoadAchievements((IAchievement[] achievements) =>
                {
                    callback(string.Empty, achievements);
                });
            }
        }

        public void ReportAchievementProgress(string achievementID, float progressPercent, Action<bool> callback = null)
        {
#if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievementID, progressPercent, callback);
#elif UNITY_IOS
            Social.ReportProgress(achievementID, progressPercent, (success) =>
            {
                if (callback != null)
                    callback(success);
            });
#endif
        }

        public void ShowAchievementUI(Action<string> callback = null)
        {
            if (!IsAuthenticated)
            {
                SignIn((bool success) =>
                {
                    if (success)
                    {
                        Social.ShowAchievementsUI();
                        if (callback != null)
                            callback(string.Empty);
                    }
                    else
                    {
                        if (callback != null)
                            callback("Authenticate fail");
                    }
                });
            }
            else
            {
                Social.ShowAchievementsUI();
                if (callback != null)
                    callback(string.Empty);
            }
        }

        public void ReportLeaderboardScore(string leaderboardID, int score, Action<bool> callback = null)
        {
#if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, leaderboardID, (success) =>
            {
                if (callback != null)
                    callback(success);
            });
#elif UNITY_IOS
		Social.ReportScore(score, leaderboardID, (success) =>
            {
                if (callback != null)
                    callback(success);
            });
#endif
        }

        public void ShowLeaderboardUI(Action<string> callback = null)
        {
            if (!IsAuthenticated)
            {
                SignIn((bool success) =>
                {
                    if (success)
                    {
                        Social.ShowLeaderboardUI();
                        if (callback != null)
                            callback(string.Empty);
                    }
                    else
                    {
                        if (callback != null)
                            callback("Authenticate fail");
                    }
                });
            }
            else
            {
                Social.ShowLeaderboardUI();
                if (callback != null)
                    callback(string.Empty);
            }
        }

        public void ShowLeaderboardUI(string leaderboardID, Action<string> callback = null)
        {
            if (!IsAuthenticated)
            {
                SignIn((bool success) =>
                {
                    if (success)
                    {
                        ShowLeaderboardUIEachPlatform(leaderboardID);
                        if (callback != null)
                            callback(string.Empty);
                    }
                    else
                    {
                        if (callback != null)
                            callback("Authenticate fail");
                    }
                });
            }
            else
            {
                ShowLeaderboardUIEachPlatform(leaderboardID);
                if (callback != null)
                    callback(string.Empty);
            }
        }

        private void ShowLeaderboardUIEachPlatform(string leaderboardID)
        {
#if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
#elif UNITY_IOS
            UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowLeaderboardUI(leaderboardID, TimeScope.AllTime);
#endif
        }
    }
}
