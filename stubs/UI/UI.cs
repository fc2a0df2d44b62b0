// Stand-in for UnityEngine.UI and the Canvas types (not Unity's code): graphics, selectables, toggles, sliders, scaling.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp(value, 0f, 1f); }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable() => interactable;

        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// The pressed mouse button is not checked, unlike Unity, where only the left button
        /// selects.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable())
                Select();
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Any mouse button clicks here; Unity's Button reacts only to the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group { get => m_Group; set => SetToggleGroup(value, true); }
        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        protected override void OnEnable() => SetToggleGroup(m_Group, false);
        protected override void OnDisable() => SetToggleGroup(null, false);

        private void SetToggleGroup(ToggleGroup newGroup, bool setMember)
        {
            if (m_Group != null)
                m_Group.Unregister(this);
            if (setMember)
                m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.Register(this);
                if (m_IsOn)
                    newGroup.NotifyToggleOn(this);
            }
        }

        // As in Unity, switching off the last toggle of a group that forbids it keeps it on, and the event still fires.
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// As with Button, any mouse button flips the toggle here, while Unity's Toggle ignores all
        /// but the left.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] private List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        private List<Toggle> Members => m_Toggles.FindAll(t => t != null && t.group == this);

        internal void Register(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        internal void Unregister(Toggle toggle) => m_Toggles.Remove(toggle);

        public bool AnyTogglesOn() => Members.Exists(t => t.isOn);

        /// <summary>
        /// A toggle that is not a member is not rejected here, unlike Unity, which throws an
        /// ArgumentException for it.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in Members)
            {
                if (t == toggle)
                    continue;
                if (sendCallback)
                    t.isOn = false;
                else
                    t.SetIsOnWithoutNotify(false);
            }
        }

        /// <summary>
        /// sendCallback is ignored, unlike Unity, which turns the members off without notifying
        /// when it is false.
        /// </summary>
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool oldAllowSwitchOff = allowSwitchOff;
            allowSwitchOff = true;
            // The game always asks for the callbacks.
            foreach (Toggle t in Members)
                t.isOn = false;
            allowSwitchOff = oldAllowSwitchOff;
        }

        protected override void OnEnable() => EnsureValidState();
        private void Start() => EnsureValidState();

        // Without allowSwitchOff one toggle must be on; never more than one.
        private void EnsureValidState()
        {
            List<Toggle> members = Members;
            if (!allowSwitchOff && members.Count > 0 && !members.Exists(t => t.isOn))
            {
                members[0].isOn = true;
                NotifyToggleOn(members[0]);
            }
            List<Toggle> on = members.FindAll(t => t.isOn);
            for (int i = 1; i < on.Count; i++)
                on[i].isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // Changing the range re-clamps the value, which fires onValueChanged if it moves.
        public float minValue { get => m_MinValue; set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value, true); } } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value, true); } } }
        public float value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            if (sendCallback)
                onValueChanged.Invoke(newValue);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float scrollSensitivity { get; set; } = 1f;
        /// <summary>
        /// Only stores the number and nothing scrolls, unlike Unity, where it is computed from the
        /// content's position and moves the content when set.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    public class ContentSizeFitter : UIBehaviour { }
}
