// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour. Not the engine;
// written for this project's scripts. Lifecycle messages (Awake, OnEnable, Start, Update, ...) are
// found by name and called by Engine; coroutines and Invoke are run by Engine's player loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public Component()
        {
            // AddComponent and Instantiate set the owner before the constructor runs, so field
            // initialisers and constructors may already use gameObject / transform.
            m_gameObject = Engine.s_constructingFor;
        }

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;

        internal override string GetName() => m_gameObject is null ? base.GetName() : m_gameObject.name;
        internal override void SetName(string value)
        {
            if (m_gameObject is null) base.SetName(value); else m_gameObject.name = value;
        }

        public string tag => m_gameObject.tag;
        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();

        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        // Lifecycle bookkeeping (Engine): Awake called, OnEnable in effect, Start called.
        internal bool m_awoken, m_onEnabled, m_started;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!m_destroyed && !(m_gameObject is null)) Engine.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => !m_destroyed && m_enabled && !(m_gameObject is null) && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(this, routine); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
