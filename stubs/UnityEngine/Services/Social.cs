// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms,
// UnityEngine.SocialPlatforms.GameCenter). Not the engine; written for this project's scripts.
// Social passes every call to the active platform, which the Play Games stand-in (GooglePlayGames)
// becomes on Activate; nobody signs in there.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Named only in `using` by the scripts (the iOS platform).
    public class GameCenterPlatform { }
}
