// Stand-in for the Unity engine (UnityEngine): Animator. Not the engine; written for this project's
// scripts. No animation runs: the parameters are kept and every call is recorded so tests can read them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        struct Param { public string name; public float f; public int i; public bool b; }

        List<Param> m_floats = new List<Param>(), m_ints = new List<Param>(), m_bools = new List<Param>();
        List<string> m_pendingTriggers = new List<string>();

        public float speed = 1f;
        public bool applyRootMotion;
        /// <summary>Stand-in only: every SetTrigger name, in order.</summary>
        public List<string> triggers = new List<string>();
        /// <summary>Stand-in only: every state name given to Play, in order.</summary>
        public List<string> playedStates = new List<string>();

        static int Find(List<Param> list, string name) { for (int k = 0; k < list.Count; k++) if (list[k].name == name) return k; return -1; }
        static void Put(List<Param> list, Param p) { int k = Find(list, p.name); if (k >= 0) list[k] = p; else list.Add(p); }

        public void SetTrigger(string name) { triggers.Add(name); if (!m_pendingTriggers.Contains(name)) m_pendingTriggers.Add(name); }
        public void ResetTrigger(string name) => m_pendingTriggers.Remove(name);
        /// <summary>Stand-in only: set by SetTrigger and not yet reset (no state machine consumes it).</summary>
        public bool IsTriggerSet(string name) => m_pendingTriggers.Contains(name);

        public void SetBool(string name, bool value) => Put(m_bools, new Param { name = name, b = value });
        public bool GetBool(string name) { int k = Find(m_bools, name); return k >= 0 && m_bools[k].b; }
        public void SetInteger(string name, int value) => Put(m_ints, new Param { name = name, i = value });
        public int GetInteger(string name) { int k = Find(m_ints, name); return k >= 0 ? m_ints[k].i : 0; }
        public void SetFloat(string name, float value) => Put(m_floats, new Param { name = name, f = value });
        public float GetFloat(string name) { int k = Find(m_floats, name); return k >= 0 ? m_floats[k].f : 0f; }

        public void Play(string stateName) => playedStates.Add(stateName);
        public void Play(string stateName, int layer) => playedStates.Add(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => playedStates.Add(stateName);
    }
}
