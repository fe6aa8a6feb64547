// Stand-in for Unity's UI event system (UnityEngine.EventSystems): EventSystem.current and
// IsPointerOverGameObject. Not the engine; written for this project's scripts. Nothing is
// ray-cast: the pointer is over a UI element only while the host or a test sets pointerOverUI.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        /// <summary>Stand-in only: set by the host or a test; cleared by Engine.Reset.</summary>
        public static bool pointerOverUI;

        static EventSystem() { Engine.OnReset += () => pointerOverUI = false; }

        // The event system of the scene; one is made on first use when there is none.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        public bool IsPointerOverGameObject() => pointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
    }
}
