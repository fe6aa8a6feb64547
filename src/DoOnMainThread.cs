/*
 * Lets any thread queue actions in a static concurrent queue, and each Update call drains that
 * queue and runs the actions on Unity's main thread.
 */
using UnityEngine;
using System.Collections.Concurrent;
using System;

public class DoOnMainThread : MonoBehaviour {
    public static readonly ConcurrentQueue<Action> ExecuteOnMainThread = new ConcurrentQueue<Action>();
    public virtual void Update() {
        while (ExecuteOnMainThread.TryDequeue(out Action action)) {
            action.Invoke();
        }
    }
}
