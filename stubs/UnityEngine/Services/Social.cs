// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms,
// UnityEngine.SocialPlatforms.GameCenter). Not the engine; written for this project's scripts.
// Nobody signs in unless a test sets SocialStandIn.signIn = true; every call is recorded in
// SocialStandIn.Calls; reported scores are kept and LoadScores answers them. All of it is reset on
// Engine.Reset. The Play Games stand-in (GooglePlayGames) shares this state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;
        static Social() { Engine.OnReset += () => s_Active = null; }

        public static ISocialPlatform Active { get => s_Active ?? (s_Active = new Local()); set => s_Active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void ShowLeaderboardUI();
    }

    // Stand-in only: the switches and records of the social stand-ins.
    public static class SocialStandIn
    {
        // Whether Authenticate succeeds; false by default and after Engine.Reset.
        public static bool signIn;
        // "Authenticate ok|failed", "ReportScore <board> <score> ok|failed", "LoadScores <board>",
        // "ShowLeaderboardUI [board]", and the Play Games calls ("PlayGames.Activate", "SignOut", ...).
        public static readonly List<string> Calls = new List<string>();
        public static readonly List<IScore> Scores = new List<IScore>();
        internal static readonly StandInUser user = new StandInUser();

        static SocialStandIn() { Engine.OnReset += () => { signIn = false; user.authenticated = false; Calls.Clear(); Scores.Clear(); }; }

        internal class StandInUser : ILocalUser
        {
            public string userName => authenticated ? "StandInPlayer" : "";
            public string id => authenticated ? "standin-player" : "0";
            public bool authenticated { get; internal set; }
            public void Authenticate(Action<bool> callback)
            {
                authenticated = signIn;
                Calls.Add("Authenticate " + (signIn ? "ok" : "failed"));
                callback?.Invoke(signIn);
            }
        }

        internal class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public DateTime date { get; internal set; }
            public string formattedValue => value.ToString();
            public string userID { get; internal set; }
            public int rank { get; internal set; }
        }
    }

    // The platform in use when no other was activated (Social.Active).
    public class Local : ISocialPlatform
    {
        public ILocalUser localUser => SocialStandIn.user;

        // A score is kept only for a signed-in user.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = SocialStandIn.user.authenticated;
            SocialStandIn.Calls.Add("ReportScore " + board + " " + score + (ok ? " ok" : " failed"));
            if (ok) SocialStandIn.Scores.Add(new SocialStandIn.Score { leaderboardID = board, value = score, date = DateTime.Now, userID = SocialStandIn.user.id, rank = 1 });
            callback?.Invoke(ok);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            SocialStandIn.Calls.Add("LoadScores " + leaderboardID);
            callback?.Invoke(SocialStandIn.Scores.Where(s => s.leaderboardID == leaderboardID).OrderByDescending(s => s.value).ToArray());
        }

        public void ShowLeaderboardUI() => SocialStandIn.Calls.Add("ShowLeaderboardUI");
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Named only in `using` by the scripts (the iOS platform).
    public class GameCenterPlatform : Local
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }
    }
}
