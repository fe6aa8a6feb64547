// Stand-in for Unity's UI system (UnityEngine.UI): Button, InputField and ScrollRect.
// Not the engine; written for this project's scripts. Plain holders: a host or test presses a
// button by invoking its onClick (or calling the handler the editor would have wired).
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public UnityEvent onClick => m_OnClick;
    }

    public class InputField : MonoBehaviour
    {
        [SerializeField] private string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;
        public float verticalNormalizedPosition { get => m_VerticalNormalizedPosition; set => m_VerticalNormalizedPosition = value; }
    }
}
