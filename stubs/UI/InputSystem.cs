// Stand-in for Unity's Input System (not Unity's code): actions bound by Unity binding paths, evaluated each frame from HostInput.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        /// <summary>
        /// The struct is empty, so handlers get a context with no value, phase or action to read,
        /// while Unity's context carries them.
        /// </summary>
        public struct CallbackContext
        {
        }

        // A plain binding has a path; a composite has named parts (up/down/left/right).
        internal class Binding
        {
            public string path;
            public List<KeyValuePair<string, string>> parts;
        }

        private const float PressPoint = 0.5f;
        private static readonly Vector2 Down = new Vector2(1f, 0f);
        // One mouse wheel notch in HostInput is 120 in the Input System's scroll, as on Windows.
        private const float ScrollPerNotch = 120f;
        private static readonly List<InputAction> s_Enabled = new List<InputAction>();

        internal readonly List<Binding> m_Bindings = new List<Binding>();
        private float m_HoldTime = -1f;
        private Vector2 m_Value;
        private bool m_WasPressed;
        private float m_PressTime;

        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        static InputAction()
        {
            Engine.FrameStart += () =>
            {
                foreach (InputAction action in s_Enabled.ToArray())
                    if (action.enabled)
                        action.Evaluate();
            };
        }

        /// <summary>
        /// Name, processors and expected control type are ignored, and interactions other than
        /// "hold" add nothing.
        /// </summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.type = type;
            // "hold" (default duration); "press" (press only) behaves as a plain button.
            if (interactions == "hold")
                m_HoldTime = 0.4f;
            if (binding != null)
                m_Bindings.Add(new Binding { path = binding });
        }

        public void Enable()
        {
            if (enabled)
                return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            // Buttons already down when enabled wait for a fresh press; values report their current state next frame.
            m_Value = Vector2.zero;
            m_WasPressed = IsButtonLike && Length(Read()) >= PressPoint;
            s_Enabled.Add(this);
        }

        public void Disable()
        {
            if (!enabled)
                return;
            if (inProgress)
                Fire(InputActionPhase.Canceled);
            enabled = false;
            phase = InputActionPhase.Disabled;
            s_Enabled.Remove(this);
        }

        public bool IsPressed() => Length(m_Value) >= PressPoint;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            object value = typeof(TValue) == typeof(Vector2) ? m_Value : (object)m_Value.x;
            return (TValue)value;
        }

        private bool IsButtonLike => type == InputActionType.Button || m_HoldTime >= 0f;

        private void Evaluate()
        {
            Vector2 last = m_Value;
            m_Value = Read();
            if (!IsButtonLike)
            {
                if (m_Value.x == last.x && m_Value.y == last.y)
                    return;
                if (Length(m_Value) > 0f)
                {
                    if (phase == InputActionPhase.Waiting)
                        Fire(InputActionPhase.Started);
                    Fire(InputActionPhase.Performed);
                }
                else if (inProgress)
                    Fire(InputActionPhase.Canceled);
                return;
            }

            bool pressed = Length(m_Value) >= PressPoint;
            if (pressed && !m_WasPressed)
            {
                m_PressTime = Time.unscaledTime;
                Fire(InputActionPhase.Started);
                if (m_HoldTime < 0f)
                    Fire(InputActionPhase.Performed);
            }
            else if (pressed && m_HoldTime >= 0f && phase == InputActionPhase.Started && Time.unscaledTime - m_PressTime >= m_HoldTime)
                Fire(InputActionPhase.Performed);
            else if (!pressed && m_WasPressed && inProgress)
                Fire(InputActionPhase.Canceled);
            m_WasPressed = pressed;
        }

        private void Fire(InputActionPhase newPhase)
        {
            phase = newPhase;
            (newPhase == InputActionPhase.Started ? started : newPhase == InputActionPhase.Performed ? performed : canceled)?.Invoke(default);
            if (newPhase == InputActionPhase.Canceled)
                phase = InputActionPhase.Waiting;
        }

        // The strongest binding wins, as Unity resolves several bound controls.
        private Vector2 Read()
        {
            Vector2 best = Vector2.zero;
            foreach (Binding binding in m_Bindings)
            {
                Vector2 v = binding.parts == null ? ReadPath(binding.path) : ReadComposite(binding.parts);
                if (Length(v) > Length(best))
                    best = v;
            }
            return best;
        }

        private static Vector2 ReadComposite(List<KeyValuePair<string, string>> parts)
        {
            float Part(string name) => parts.Exists(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase) && Length(ReadPath(p.Value)) >= PressPoint) ? 1f : 0f;
            float x = Part("right") - Part("left"), y = Part("up") - Part("down"), length = Length(new Vector2(x, y));
            return length > 0f ? new Vector2(x / length, y / length) : new Vector2(x, y);
        }

        private static float Length(Vector2 v) => MathF.Sqrt(v.x * v.x + v.y * v.y);

        // "<Keyboard>/space", "<Mouse>/leftButton", "<Mouse>/scroll/y" ...; devices the host lacks read zero.
        private static Vector2 ReadPath(string path)
        {
            int slash = path.IndexOf('/');
            string device = path.Substring(0, slash).Trim('<', '>').ToLowerInvariant();
            string control = path.Substring(slash + 1);
            if (device == "keyboard")
                return Array.Exists(Keys(control), HostInput.IsKey) ? Down : Vector2.zero;
            if (device != "mouse")
                return Vector2.zero;
            switch (control)
            {
                case "leftButton": return HostInput.IsMouseButton(0) ? Down : Vector2.zero;
                case "rightButton": return HostInput.IsMouseButton(1) ? Down : Vector2.zero;
                case "middleButton": return HostInput.IsMouseButton(2) ? Down : Vector2.zero;
                case "scroll/y": return new Vector2(HostInput.ScrollDelta.y * ScrollPerNotch, 0);
                // Other mouse controls, such as position or delta, read zero, unlike Unity.
                default: return Vector2.zero;
            }
        }

        // Unity key control names to KeyCode: "shift" is either shift key, "upArrow" is UpArrow.
        private static KeyCode[] Keys(string control)
        {
            if (control == "shift")
                return new[] { KeyCode.LeftShift, KeyCode.RightShift };
            // Key names that are not also KeyCode names, such as "enter" or "leftCtrl", never read
            // as pressed.
            return Enum.TryParse(control, true, out KeyCode key) ? new[] { key } : Array.Empty<KeyCode>();
        }
    }

    public static class InputActionSetupExtensions
    {
        public struct CompositeSyntax
        {
            internal InputAction.Binding m_Binding;

            public CompositeSyntax With(string name, string binding)
            {
                m_Binding.parts.Add(new KeyValuePair<string, string>(name, binding));
                return this;
            }
        }

        // "2DVector" with parts up/down/left/right (normalized, as its default mode).
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            // The composite name is not read, so every composite acts as a normalized 2DVector.
            var binding = new InputAction.Binding { parts = new List<KeyValuePair<string, string>>() };
            action.m_Bindings.Add(binding);
            return new CompositeSyntax { m_Binding = binding };
        }
    }
}
