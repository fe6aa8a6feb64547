/*
 * Signs the player into Google Play Games through Unity's Social API, then reports scores to a
 * leaderboard and shows it. The leaderboard ID comes from the loaded game data for the selected
 * game mode. The static isLoggedIn flag is the shared state: AuthenticateToGameCenter sets it,
 * LogOut clears it, ReportScore does nothing unless it is true, and ShowLeaderboard shows an error
 * dialog unless it is true. Authentication must run first, because it activates the Play Games
 * platform that ShowLeaderboardResult later casts Social.Active to.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameCenterManager
{

    /// <summary>
    /// Key into the leaderboardIds section of Data.json; the getter below reads the entry list
    /// stored under this key.
    /// </summary>
    private static string leaderBoardPlatform = "google";
    public static bool isLoggedIn = false;

    public delegate void AuthenticateResultAction(bool _state);

    public static string leaderBoardID
    {
        get
        {
            // Indexes the platform's leaderboard list by Common.selectedGameMode, so mode 0 uses
            // the first entry's "id" string, and each call re-reads it so a mode change takes
            // effect at once.
            return Data.json["leaderboardIds"][leaderBoardPlatform].list[Common.selectedGameMode]["id"].str;
        }
    }

    public static void AuthenticateToGameCenter(AuthenticateResultAction _authenticateResultAction = null)
    {
        // Already signed in: answer the callback with true right away and skip reinitializing the
        // platform.
        if(isLoggedIn)
        {
            if(_authenticateResultAction != null)
            {
                _authenticateResultAction(true);
            }
            return;
        }

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;
        // Activate makes Play Games the Social.Active provider, which the Social calls below and
        // the cast in ShowLeaderboardResult depend on.
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                isLoggedIn = true;
                YetiAnalytics.sendEvent("nativeLeaderboard", "loggedIn");
                Debug.Log("Authentication successful");
                if (_authenticateResultAction != null)
                {
                    _authenticateResultAction(true);
                }

                Debug.Log("leaderBoardID: " + leaderBoardID);
                // Loads scores only to log them; nothing else uses the result.
                Social.LoadScores(leaderBoardID,(scores =>
                {
                    if (scores.Length > 0)
                    {
                        Debug.Log("Got " + scores.Length + " scores");
                        string myScores = "Leaderboard:\n";
                        foreach (IScore score in scores) myScores += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
                        Debug.Log(myScores);
                    }
                    else Debug.Log("No scores loaded");
                }));

            }else
            {
                YetiAnalytics.sendEvent("nativeLeaderboard", "logFailed");
                isLoggedIn = false;
                Debug.Log("Authentication failed");
                if(_authenticateResultAction != null)
                {
                    _authenticateResultAction(false);
                }
            }
        });
    }

        public static void LogOut()
        {
            isLoggedIn = false;
            // Clearing the flag means the next AuthenticateToGameCenter call initializes and
            // activates the platform again.
            PlayGamesPlatform.Instance.SignOut();
        }

        public static void ReportScore(long score)
        {
            // Offline reports are dropped, not queued; the same happens when the player is not
            // signed in.
            if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
            {
                return;
            }

            if (isLoggedIn)
            {
                Social.ReportScore(score, leaderBoardID, (bool success) =>
            {
                if (success)
                {
                    YetiAnalytics.sendEvent("nativeLeaderboard", "scoreSuccess", "",(int)score);
                    Debug.Log("Reported score successfully");
                }
                else
                {
                    YetiAnalytics.sendEvent("nativeLeaderboard", "scoreFailed","", (int)score);
                    Debug.Log("Failed to report score");
                }
                Debug.Log(!success ? "Failed to report score" : "Reported score successfully");
                Debug.Log("New Score:" + score);
            });

            }
        }

        public static void ShowLeaderboard()
        {
        // Offline and signed-out players get the same connectivity message; only a signed-in
        // player reaches the leaderboard UI.
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            MessageDialog.show(Data.getMsg("CHECK_CONNECTIVITY"),null, "HATA", false);
        }
        else if (isLoggedIn)
            {
                ShowLeaderboardResult(true);
            }else
            {
                MessageDialog.show(Data.getMsg("CHECK_CONNECTIVITY"), null, "HATA", false);
            }
        }

        public static void ShowLeaderboardResult(bool _state)
        {
            if (_state)
            {
                YetiAnalytics.sendEvent("nativeLeaderboard", "show");
                // Requires that AuthenticateToGameCenter has activated Play Games; otherwise
                // Social.Active is not this type and the cast throws.
                PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
                platform.ShowLeaderboardUI(leaderBoardID);
            }
        }
    }
