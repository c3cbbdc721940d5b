// Stand-in for TextMesh Pro's TMP_InputField and TMP_InputValidator (plain headless engine
// replacement): a Selectable that holds its text and shows it in its text component (the
// placeholder is enabled while the text is empty). Typing comes from the host (HostType): each
// character goes through the content type's validation or the custom validator and the character
// limit, onValueChanged fires per accepted character, then Enter ends the edit (onEndEdit, onSubmit).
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
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected ContentType m_ContentType = ContentType.Standard;
        [SerializeField] protected CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] protected TMP_InputValidator m_InputValidator;
        [SerializeField] protected LineType m_LineType = LineType.SingleLine;
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] protected bool m_ReadOnly;
        [SerializeField] protected char m_AsteriskChar = '*';
        [SerializeField] protected string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [NonSerialized] bool m_HasFocus;
        [NonSerialized] int m_Caret;
        [NonSerialized] OnValidateInput m_OnValidateInput;

        // ---- content
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public int characterLimit
        {
            get => m_CharacterLimit;
            set { m_CharacterLimit = Math.Max(0, value); if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) SetText(m_Text, true); }
        }
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.Standard: case ContentType.Autocorrected: case ContentType.Password: m_CharacterValidation = CharacterValidation.None; break;
                    case ContentType.IntegerNumber: m_CharacterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: m_CharacterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: m_CharacterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: m_CharacterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: m_CharacterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Pin: m_CharacterValidation = CharacterValidation.Digit; break;
                }
                if (value != ContentType.Standard && value != ContentType.Autocorrected && value != ContentType.Custom) m_LineType = LineType.SingleLine;
                UpdateLabel();
            }
        }
        public CharacterValidation characterValidation
        {
            get => m_CharacterValidation;
            set { m_CharacterValidation = value; m_ContentType = ContentType.Custom; }
        }
        public TMP_InputValidator inputValidator
        {
            get => m_InputValidator;
            set { m_InputValidator = value; if (value != null) characterValidation = CharacterValidation.CustomValidator; }
        }
        public LineType lineType { get => m_LineType; set => m_LineType = value; }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }

        // ---- events (settable, as in TMP)
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // ---- focus and caret
        public bool isFocused => m_HasFocus;
        public int caretPosition { get => m_Caret; set => m_Caret = Mathf.Clamp(value, 0, m_Text.Length); }

        /// <summary>Focuses the field (and selects it in the event system, which fires onSelect).</summary>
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
            m_OnSelect?.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            m_OnDeselect?.Invoke(m_Text);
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
        /// Enter ends the edit: onEndEdit, then onSubmit, with the final text (the order of the UI
        /// InputField stand-in). A newline in the text is
        /// Enter, except in a multi-line field that takes new lines. Typing into an inactive or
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
                // As a click would: selected in the event system (onSelect) and focused.
                bool selected = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
                ActivateInputField();
                if (selected || EventSystem.current == null) m_OnSelect?.Invoke(m_Text);
            }
            m_Caret = m_Text.Length;
            foreach (char c in text ?? "")
            {
                if (c == '\r') continue;
                if (c == '\n' && m_LineType != LineType.MultiLineNewline) break;
                Append(c);
                if (!m_HasFocus || !this) return;   // a listener ended the edit
            }
            DeactivateInputField();
            if (!m_ReadOnly) m_OnSubmit?.Invoke(m_Text);
        }

        void Append(char input)
        {
            if (m_ReadOnly) return;
            if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) return;
            int pos = Mathf.Clamp(m_Caret, 0, m_Text.Length);
            if (m_OnValidateInput != null) input = m_OnValidateInput(m_Text, pos, input);
            else if (m_CharacterValidation == CharacterValidation.CustomValidator)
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
            else if (m_CharacterValidation != CharacterValidation.None) input = Validate(m_Text, pos, input);
            if (input == '\0') return;
            m_Text = m_Text.Insert(pos, input.ToString());
            m_Caret = pos + 1;
            UpdateLabel();
            m_OnValueChanged?.Invoke(m_Text);
        }

        // The built-in character checks of the content types.
        char Validate(string text, int pos, char ch)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Digit:
                    return ch >= '0' && ch <= '9' ? ch : '\0';
                case CharacterValidation.Integer:
                case CharacterValidation.Decimal:
                    {
                        bool minusFirst = text.Length > 0 && text[0] == '-';
                        if (minusFirst && pos == 0) return '\0';
                        if (ch >= '0' && ch <= '9') return ch;
                        if (ch == '-' && pos == 0 && !minusFirst) return ch;
                        if ((ch == '.' || ch == ',') && m_CharacterValidation == CharacterValidation.Decimal && text.IndexOf('.') < 0 && text.IndexOf(',') < 0) return ch;
                        return '\0';
                    }
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) && ch < 128 ? ch : '\0';
                case CharacterValidation.Name:
                    {
                        char prev = pos > 0 ? text[pos - 1] : ' ';
                        if (char.IsLetter(ch))
                            return prev == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                        if (ch == '\'' && prev != ' ' && prev != '\'' && text.IndexOf('\'') < 0) return ch;
                        if (ch == ' ' && pos > 0 && prev != ' ' && prev != '\'') return ch;
                        return '\0';
                    }
                case CharacterValidation.EmailAddress:
                    {
                        if (char.IsLetterOrDigit(ch) && ch < 128) return ch;
                        if (ch == '@') return text.IndexOf('@') < 0 ? ch : '\0';
                        if (ch == '.') return pos > 0 && text[pos - 1] != '.' && (pos >= text.Length || text[pos] != '.') ? ch : '\0';
                        return "!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0 ? ch : '\0';
                    }
                default:
                    return ch;
            }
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
            string shown = m_ContentType == ContentType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
            if (m_TextComponent != null) m_TextComponent.text = shown;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
