// Stand-in for the Unity engine (UnityEngine): Animator. Not the engine; written for this project's
// scripts. No animation runs: the parameters are kept and triggers are recorded and bools and ints kept (a bool as 0 or 1) so tests can read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        public Dictionary<string, int> parameters = new Dictionary<string, int>();

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
    }
}
