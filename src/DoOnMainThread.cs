using UnityEngine;
using System.Collections.Generic;
using System;

public class DoOnMainThread : MonoBehaviour {
    /// <summary>
    /// Other threads enqueue here, and this Update drains it, so actions run on Unity's main
    /// thread.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();
    public virtual void Update() {
        while (ExecuteOnMainThread.Count > 0) {
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }
}
