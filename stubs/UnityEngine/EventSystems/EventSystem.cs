// Stand-in for Unity's UI event system (UnityEngine.EventSystems): EventSystem.current and
// IsPointerOverGameObject. Not the engine; written for this project's scripts. Nothing is
// ray-cast: the answer is the stand-in-only flag pointerOverUI that a host or test sets (false by
// default and after Engine.Reset).
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // Stand-in only: whether the pointer (mouse or any touch) is over a UI element.
        public static bool pointerOverUI;

        private static EventSystem s_Current;

        static EventSystem() { Engine.OnReset += () => { pointerOverUI = false; s_Current = null; }; }

        // The enabled event system of the scene; one is made on first use when there is none.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set => s_Current = value;
        }

        void OnEnable() { s_Current = this; }

        public bool IsPointerOverGameObject() => pointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
    }
}
