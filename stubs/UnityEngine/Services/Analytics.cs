// Stand-in for Unity Analytics (UnityEngine.Analytics). Not the service; written for this project's
// scripts. Nothing is sent: every custom event is recorded in Events (cleared on Engine.Reset).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public class Event
        {
            public string name;
            public Dictionary<string, object> data;
            public override string ToString() => name;
        }

        // Stand-in only: the custom events sent, in order.
        public static readonly List<Event> Events = new List<Event>();

        static Analytics() { Engine.OnReset += Events.Clear; }

        public static AnalyticsResult CustomEvent(string customEventName)
            => CustomEvent(customEventName, null);

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new Event { name = customEventName, data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData) });
            return AnalyticsResult.Ok;
        }
    }
}
