// Stand-in for TextMesh Pro's TMP_InputField and TMP_InputValidator (plain headless engine
// replacement): a Selectable that holds its text and shows it in its text component (the
// placeholder is enabled while the text is empty). Typing comes from the host (HostType): each
// character goes through the custom validator and the character limit, onValueChanged fires per
// accepted character, then Enter ends the edit (onEndEdit).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A custom character check: returns the character to add, or '\0' to refuse it. It may
    /// also write the text and caret itself (then its text is taken as is).</summary>
    [Serializable]
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        public enum CharacterValidation { None, CustomValidator }

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] protected TMP_InputValidator m_InputValidator;
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] protected string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [NonSerialized] bool m_HasFocus;
        [NonSerialized] int m_Caret;

        // ---- content
        public string text { get => m_Text; set => SetText(value, true); }

        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public int characterLimit
        {
            get => m_CharacterLimit;
            set { m_CharacterLimit = Math.Max(0, value); if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) SetText(m_Text, true); }
        }
        public CharacterValidation characterValidation
        {
            get => m_CharacterValidation;
            set { m_CharacterValidation = value; }
        }
        public TMP_InputValidator inputValidator
        {
            get => m_InputValidator;
            set { m_InputValidator = value; if (value != null) characterValidation = CharacterValidation.CustomValidator; }
        }

        // ---- events (settable, as in TMP)
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Focuses the field (and selects it in the event system).</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!m_HasFocus) m_Caret = m_Text.Length;
            m_HasFocus = true;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }

        /// <summary>Ends the edit: onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_HasFocus) return;
            m_HasFocus = false;
            m_OnEndEdit?.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ActivateInputField();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null) m_Text = "";
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            m_HasFocus = false;
            base.OnDisable();
        }

        /// <summary>The host's typing (the `type NAME TEXT` command): the characters are typed one by one
        /// as a user would (validation, character limit, onValueChanged per accepted character), then
        /// Enter ends the edit: onEndEdit with the final text. A newline in the text is
        /// Enter. Typing into an inactive or
        /// non-interactable field does nothing.</summary>
        public void HostType(string text)
        {
            if (!IsActive() || !IsInteractable())
            {
                Debug.LogWarning("type: the input field " + name + " is not active and interactable");
                return;
            }
            if (!m_HasFocus)
            {
                // As a click would: selected in the event system and focused.
                ActivateInputField();
            }
            m_Caret = m_Text.Length;
            foreach (char c in text ?? "")
            {
                if (c == '\r') continue;
                if (c == '\n') break;
                Append(c);
                if (!m_HasFocus || !this) return;   // a listener ended the edit
            }
            DeactivateInputField();
        }

        void Append(char input)
        {
            if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) return;
            int pos = Mathf.Clamp(m_Caret, 0, m_Text.Length);
            if (m_CharacterValidation == CharacterValidation.CustomValidator)
            {
                if (m_InputValidator != null)
                {
                    string t = m_Text;
                    int p = pos;
                    input = m_InputValidator.Validate(ref t, ref p, input);
                    if (input == '\0') return;
                    if (t != m_Text)
                    {
                        // The validator wrote the text itself: take it and its caret.
                        m_Text = t ?? "";
                        m_Caret = Mathf.Clamp(p, 0, m_Text.Length);
                        UpdateLabel();
                        m_OnValueChanged?.Invoke(m_Text);
                        return;
                    }
                }
            }
            if (input == '\0') return;
            m_Text = m_Text.Insert(pos, input.ToString());
            m_Caret = pos + 1;
            UpdateLabel();
            m_OnValueChanged?.Invoke(m_Text);
        }

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (value == m_Text) return;
            m_Text = value;
            m_Caret = Mathf.Clamp(m_Caret, 0, m_Text.Length);
            UpdateLabel();
            if (sendCallback) m_OnValueChanged?.Invoke(m_Text);
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
