// Stand-in for Unity Analytics (UnityEngine.Analytics). Not the service; written for this project's
// scripts. Nothing is sent: every custom event is recorded in Events (cleared on Engine.Reset).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public class Event
        {
            public string name;
            public Dictionary<string, object> data;
        }

        // Stand-in only: the custom events sent, in order.
        public static readonly List<Event> Events = new List<Event>();

        static Analytics() { Engine.OnReset += Events.Clear; }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
            => Events.Add(new Event { name = customEventName, data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData) });
    }
}
