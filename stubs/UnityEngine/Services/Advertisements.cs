// Stand-in for Unity Ads (UnityEngine.Advertisements). Not the service; written for this project's
// scripts. No ad is ever filled: IsReady is false and Show answers ShowResult.Failed at once, unless a
// test sets Advertisement.fill = true (then IsReady is true and Show answers ShowResult.Finished).
// Calls are recorded in Calls (cleared on Engine.Reset).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Stand-in only: "Initialize <id>", "IsReady <placement>", "Show <placement>".
        public static readonly List<string> Calls = new List<string>();
        static Advertisement() { Engine.OnReset += () => { Calls.Clear(); fill = false; }; }

        /// <summary>Stand-in only: set by a test's own call; every placement is then filled and watched to the end.</summary>
        public static bool fill;

        public static void Initialize(string gameId) => Calls.Add("Initialize " + gameId);

        public static bool IsReady(string placementId)
        {
            Calls.Add("IsReady " + placementId);
            return fill;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Calls.Add("Show " + placementId);
            showOptions.resultCallback(fill ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
