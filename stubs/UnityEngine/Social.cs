// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local platform where the
// user signs in, reported scores (best per user) and achievement progress are kept and printed, and the
// leaderboard / achievement UIs print what is kept. Another platform (Google Play Games) can be made active.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Social also offers ReportProgress. Here progress is reported through
    /// Local.ReportProgress, which is not part of ISocialPlatform.
    /// </summary>
    public static class Social
    {
        static ISocialPlatform active;
        public static ISocialPlatform Active { get => active ??= new Local(); set => active = value; }
        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadScores(string board, Action<IScore[]> callback) => Active.LoadScores(board, callback);
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>
    /// Unity's IScore also carries value, date, rank and leaderboardID. Only userID and
    /// formattedValue are declared here.
    /// </summary>
    public interface IScore
    {
        string userID { get; }
        string formattedValue { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string board, Action<IScore[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }

    public class LocalUser : ILocalUser
    {
        public string id { get; }
        public string userName { get; }
        public bool authenticated { get; internal set; }
        readonly string platform;

        public LocalUser(string platform, string id, string userName) { this.platform = platform; this.id = id; this.userName = userName; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Console.WriteLine($"[{platform}] signed in as {userName} ({id})");
            callback?.Invoke(true);
        }
    }

    public class Score : IScore
    {
        public string leaderboardID { get; internal set; }
        public string userID { get; internal set; }
        public long value { get; internal set; }
        public string formattedValue => value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    public class Achievement : IAchievement
    {
        public string id { get; internal set; }
        public double percentCompleted { get; internal set; }
        public bool completed => percentCompleted >= 100.0;
    }

    // The platform of this machine: keeps every board's best score per user and each achievement's progress.
    public class Local : ISocialPlatform
    {
        protected readonly string platformName;
        readonly LocalUser user;
        readonly Dictionary<string, List<Score>> boards = new Dictionary<string, List<Score>>();
        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public Local() : this("Social", "local-player", "Player") { }
        protected Local(string platformName, string userId, string userName)
        {
            this.platformName = platformName;
            user = new LocalUser(platformName, userId, userName);
        }

        public ILocalUser localUser => user;
        protected void Log(string message) => Console.WriteLine($"[{platformName}] {message}");
        protected void SignOutUser() { user.authenticated = false; Log("signed out"); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { Log($"score {score} to '{board}' not reported: not signed in"); callback?.Invoke(false); return; }
            if (!boards.TryGetValue(board, out List<Score> list)) boards[board] = list = new List<Score>();
            Score mine = list.FirstOrDefault(s => s.userID == user.id);
            if (mine == null) list.Add(mine = new Score { leaderboardID = board, userID = user.id, value = score });
            else if (score > mine.value) mine.value = score;
            Log($"score {score} reported to '{board}' (best {mine.formattedValue})");
            callback?.Invoke(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated) { Log($"achievement '{achievementID}' not reported: not signed in"); callback?.Invoke(false); return; }
            if (!achievements.TryGetValue(achievementID, out Achievement a)) achievements[achievementID] = a = new Achievement { id = achievementID };
            a.percentCompleted = Math.Max(a.percentCompleted, Math.Min(100.0, progress));
            Log($"achievement '{achievementID}' progress {a.percentCompleted}%" + (a.completed ? " (unlocked)" : ""));
            callback?.Invoke(true);
        }

        public void LoadScores(string board, Action<IScore[]> callback) =>
            callback?.Invoke(boards.TryGetValue(board, out List<Score> list) ? Ranked(list) : new IScore[0]);

        public void LoadAchievements(Action<IAchievement[]> callback) =>
            callback?.Invoke(achievements.Values.Cast<IAchievement>().ToArray());

        public void ShowLeaderboardUI()
        {
            Log("leaderboards:" + (boards.Count == 0 ? " none" : ""));
            foreach (string board in boards.Keys) PrintBoard(board);
        }

        protected void PrintBoard(string board)
        {
            IScore[] scores = boards.TryGetValue(board, out List<Score> list) ? Ranked(list) : new IScore[0];
            Log($"leaderboard '{board}':" + (scores.Length == 0 ? " no scores" : ""));
            for (int i = 0; i < scores.Length; i++) Log($"  {i + 1}. {scores[i].userID} {scores[i].formattedValue}");
        }

        public void ShowAchievementsUI()
        {
            Log("achievements:" + (achievements.Count == 0 ? " none" : ""));
            foreach (Achievement a in achievements.Values) Log($"  {a.id} {a.percentCompleted}%" + (a.completed ? " unlocked" : ""));
        }

        static IScore[] Ranked(List<Score> list) => list.OrderByDescending(s => s.value).Cast<IScore>().ToArray();
    }
}
