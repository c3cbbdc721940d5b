// Stand-in for UnityEngine.UI.InputField (plain headless engine replacement): text kept and shown on
// its Text component, onValueChanged when it changes, focus on click, typed keys (Input.inputString,
// backspace) edit it while focused, Return ends the edit; deselecting ends it too.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] LineType m_LineType;
        [SerializeField] protected string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] bool m_Focused;

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text { get => m_Text; set => SetText(value, true); }

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\r", "");
            if (m_Text == value) { UpdateLabel(); return; }
            m_Text = value;
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { m_Focused = false; base.OnDisable(); }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_Focused = true;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject && !EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!m_Focused) ActivateInputField();
        }

        /// <summary>Typed keys reach a focused field here (the event system calls it each frame on the selected object).</summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!m_Focused) return;
            var s = m_Text;
            // Characters are always added at the end and backspace always removes the last one.
            // There is no caret, selection, character limit or content validation as in Unity.
            foreach (char ch in Input.inputString)
            {
                if (ch == '\b') { if (s.Length > 0) s = s.Substring(0, s.Length - 1); }
                else if (ch != '\n' && ch != '\r') s += ch;
            }
            if (Input.GetKeyDown(KeyCode.Backspace) && Input.inputString.IndexOf('\b') < 0 && s.Length > 0) s = s.Substring(0, s.Length - 1);
            if (s != m_Text) SetText(s, true);
            // Return ends the edit whatever the line type, and it only clears focus. In Unity,
            // Return adds a newline in MultiLineNewline fields, and ending an edit fires
            // onEndEdit.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                DeactivateInputField();
            }
            eventData.Use();
        }
    }
}
