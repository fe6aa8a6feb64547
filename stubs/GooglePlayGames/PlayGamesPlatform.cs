// Stand-in for Google Play Games Services for Unity (GooglePlayGames, GooglePlayGames.BasicApi). Not
// the plugin; written for this project's scripts. It signs nobody in unless a test sets
// UnityEngine.SocialPlatforms.SocialStandIn.signIn = true, and records its calls in
// SocialStandIn.Calls (shared with the UnityEngine.Social stand-in).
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
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform s_Instance;
        static PlayGamesPlatform() { Engine.OnReset += () => { s_Instance = null; DebugLogEnabled = false; }; }

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => s_Instance ?? (s_Instance = new PlayGamesPlatform());

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            SocialStandIn.Calls.Add("PlayGames.InitializeInstance");
            s_Instance = new PlayGamesPlatform();
        }

        // Makes Play Games the platform behind UnityEngine.Social.
        public static PlayGamesPlatform Activate()
        {
            SocialStandIn.Calls.Add("PlayGames.Activate");
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            SocialStandIn.Calls.Add("SignOut");
            ((SocialStandIn.StandInUser)localUser).authenticated = false;
        }

        public void ShowLeaderboardUI(string leaderboardId) => SocialStandIn.Calls.Add("ShowLeaderboardUI " + leaderboardId);
    }
}
