// Stand-in for the Unity engine (UnityEngine): Animator. Not the engine; written for this project's
// scripts. No animation runs: the parameters are kept and triggers are recorded and bools and ints kept (a bool as 0 or 1) so tests can read them.
// The animation events of the clip a trigger starts are clip data, set by whoever builds the scene
// (AddClipEvent, stand-in only); after SetTrigger each is called at its time on this GameObject, by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        public Dictionary<string, int> parameters = new Dictionary<string, int>();

        public class ClipEvent { public string trigger; public float time; public string functionName; public object argument; }
        public List<ClipEvent> clipEvents = new List<ClipEvent>();
        List<KeyValuePair<float, ClipEvent>> dueEvents = new List<KeyValuePair<float, ClipEvent>>();

        public void AddClipEvent(string trigger, float time, string functionName, object argument = null)
        {
            clipEvents.Add(new ClipEvent { trigger = trigger, time = time, functionName = functionName, argument = argument });
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            foreach (ClipEvent e in clipEvents)
                if (e.trigger == name) dueEvents.Add(new KeyValuePair<float, ClipEvent>(Time.time + e.time, e));
        }
        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        void Update()
        {
            foreach (KeyValuePair<float, ClipEvent> due in dueEvents.ToArray())
                if (due.Key <= Time.time && dueEvents.Remove(due)) SendMessage(due.Value.functionName, due.Value.argument);
        }
    }
}
