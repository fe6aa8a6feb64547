// Stand-in for Unity's UI system (UnityEngine.UI): Selectable, Button, InputField and ScrollRect.
// Not the engine; written for this project's scripts. Plain holders: a host or test presses a
// button by invoking its onClick (or calling the handler the editor would have wired).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public float horizontalNormalizedPosition { get => m_NormalizedPosition.x; set => m_NormalizedPosition.x = value; }
        public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => m_NormalizedPosition.y = value; }
        public Vector2 normalizedPosition { get => m_NormalizedPosition; set => m_NormalizedPosition = value; }
    }
}
