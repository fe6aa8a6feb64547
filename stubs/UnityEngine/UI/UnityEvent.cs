// Stand-in for Unity's events (UnityEngine.Events): UnityAction and UnityEvent. Not the engine;
// written for this project's scripts. Runtime listeners (AddListener) live in a delegate, which a
// clone does not copy (as in the engine). AddPersistentListener (stand-in only) stands for a call
// wired in the editor: target and method name are plain data, so Instantiate copies them and
// points the target at the clone.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string methodName;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private UnityAction m_Calls;

        public void AddListener(UnityAction call) { m_Calls += call; }

        // Stand-in only: a call as the editor would wire it (a public or private method without arguments).
        public void AddPersistentListener(Object target, string methodName)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        public void Invoke()
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                if (c.target == null) continue;
                MethodInfo m = c.target.GetType().GetMethod(c.methodName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.methodName);
                try { m.Invoke(c.target, null); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            m_Calls?.Invoke();
        }
    }
}
