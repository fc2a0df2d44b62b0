// Stand-in for TextMeshPro (not Unity's code): texts keep their values, input field and dropdown behave like TMP's.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : Graphic
    {
        /// <summary>
        /// Setting text only stores the string; nothing is laid out or drawn, unlike TMP, which
        /// rebuilds its mesh from it.
        /// </summary>
        public virtual string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public Vector4 margin { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [NonSerialized] private bool m_SelectAll;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        [field: NonSerialized] public bool isFocused { get; private set; }

        public Graphic placeholder { get; set; }
        public TMP_Text textComponent { get; set; }
        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value)
                return;
            m_Text = value;
            UpdateLabel();
            if (sendCallback)
                onValueChanged.Invoke(m_Text);
        }

        // The text component shows the text; the placeholder only while it is empty.
        private void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = m_Text;
            if (placeholder != null)
                placeholder.enabled = m_Text.Length == 0;
        }

        // Focus selects the whole text, so the first typed character replaces it.
        public void ActivateInputField()
        {
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            isFocused = true;
            m_SelectAll = true;
        }

        public void DeactivateInputField() => isFocused = false;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (IsInteractable())
                ActivateInputField();
        }

        public override void OnSelect(BaseEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
        protected override void OnEnable() => UpdateLabel();
        protected override void OnDisable() => DeactivateInputField();

        /// <summary>
        /// There is no line type here, so Return or keypad Enter always submits a focused field;
        /// TMP inserts a newline instead when the field is multi-line with newline.
        /// </summary>
        protected virtual void Update()
        {
            if (isFocused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                Submit();
        }

        private void Submit()
        {
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        // One typed character: validated, then appended at the end.
        internal void KeyTyped(char c)
        {
            if (!isFocused || !IsActive() || !IsInteractable())
                return;
            if (c == '\n' || c == '\r')
            {
                Submit();
                return;
            }
            if (c == '\b')
            {
                text = m_SelectAll || m_Text.Length == 0 ? "" : m_Text.Substring(0, m_Text.Length - 1);
                m_SelectAll = false;
                return;
            }
            string current = m_SelectAll ? "" : m_Text;
            if (onValidateInput != null)
                c = onValidateInput(current, current.Length, c);
            if (c == '\0')
                return;
            m_SelectAll = false;
            // No character limit is kept, unlike TMP's characterLimit, so every accepted character
            // is appended.
            text = current + c;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;

        public TMP_Text captionText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value { get => m_Value; set => SetValue(value, true); }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        // As in TMP: a different request is clamped to the options and always reported, even if clamping lands on the old index.
        private void SetValue(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0)
                return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value].text : "";
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
                this.options.Add(new OptionData(option));
            RefreshShownValue();
        }


        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
