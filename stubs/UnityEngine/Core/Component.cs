// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour. Not the engine;
// written for this project's scripts. Lifecycle messages (Awake, OnEnable, Start, Update, ...) are
// found by name and called by Engine; coroutines and Invoke are run by Engine's player loop.
using System;
using System.Collections;
using System.Collections.Generic;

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

        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(string type) => m_gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentInChildren(type, includeInactive);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type) => m_gameObject.GetComponentsInChildren(type);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_gameObject.GetComponentInParent(type);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => m_gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_gameObject.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, parameter, options);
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
        public bool useGUILayout = true;

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Engine.CallByName(this, methodName, value, out bool found);
            if (!found)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return result is IEnumerator e ? Coroutines.Start(this, e, methodName) : null;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(this, routine); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutines.Stop(this, routine); }
        public void StopCoroutine(string methodName) { if (methodName != null) Coroutines.Stop(this, methodName); }
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => Invocations.Add(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Invocations.Add(this, methodName, time, repeatRate);
        }
        public void CancelInvoke() => Invocations.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invocations.Cancel(this, methodName);
        public bool IsInvoking() => Invocations.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Invocations.IsInvoking(this, methodName);
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }
}
