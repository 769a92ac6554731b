// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): the platform, once activated,
// is Social.Active; it signs the player in and keeps and prints scores and achievement progress like the local one.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool SavedGamesEnabled { get; private set; }

        public class Builder
        {
            bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { SavedGamesEnabled = savedGames };
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());

        public PlayGamesClientConfiguration Configuration { get; }
        /// <summary>
        /// Id and name are fixed here, not read from a Google account.
        /// </summary>
        PlayGamesPlatform(PlayGamesClientConfiguration config) : base("Play Games", "g-player-0001", "Player") { Configuration = config; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
            if (DebugLogEnabled) instance.Log("initialized, saved games " + (configuration.SavedGamesEnabled ? "on" : "off"));
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            if (DebugLogEnabled) Instance.Log("activated as Social.Active");
            return Instance;
        }

        public void SignOut() => SignOutUser();

        /// <summary>
        /// Google Play Games opens its own leaderboard screen; this stub only prints the scores
        /// kept for that id.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId) => PrintBoard(leaderboardId);

        internal static void Reset() { instance = null; DebugLogEnabled = false; }
    }
}
