// Stand-in for Google Play Games Services for Unity (GooglePlayGames, GooglePlayGames.BasicApi). Not
// the plugin; written for this project's scripts. It signs nobody in unless a test sets signIn:
// Authenticate and ReportScore answer that, LoadScores answers no scores, and the other calls do nothing.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;

        /// <summary>Stand-in only: set by a test's own call; cleared by Engine.Reset.</summary>
        public static bool signIn;

        static PlayGamesPlatform() { Engine.OnReset += () => signIn = false; }
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        // Makes Play Games the platform behind UnityEngine.Social.
        public static void Activate() { Social.Active = Instance; }

        public ILocalUser localUser => this;
        public void Authenticate(Action<bool> callback) => callback(signIn);
        public void ReportScore(long score, string board, Action<bool> callback) => callback(signIn);
        public void LoadScores(string leaderboardID, Action<IScore[]> callback) => callback(new IScore[0]);

        public void SignOut() { }
        public void ShowLeaderboardUI(string leaderboardId) { }
    }
}
