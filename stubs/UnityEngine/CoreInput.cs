// Stand-in for UnityEngine's legacy Input and KeyCode (not Unity's code), fed by HostInput (the host's typed input).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => new Vector3(HostInput.MousePosition.x, HostInput.MousePosition.y, 0f);
        public static bool GetKeyDown(KeyCode key) => HostInput.now.Contains(key) && !HostInput.before.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    // Not a Unity type: the state the host feeds. A key pressed and released between two frames still counts
    // as down for the next frame.
    public static class HostInput
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static Vector2 pendingScroll;

        public static Vector2 MousePosition { get; private set; }
        public static Vector2 ScrollDelta { get; private set; }

        public static void SetMousePosition(Vector2 screen) => MousePosition = screen;
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void Scroll(Vector2 delta) => pendingScroll += delta;
        public static bool IsKey(KeyCode key) => now.Contains(key);
        public static bool IsMouseButton(int button) => now.Contains(KeyCode.Mouse0 + button);

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
                pressed.Add(key);
            }
            else
                held.Remove(key);
        }

        internal static void BeginFrame()
        {
            (before, now) = (now, before);
            now.Clear();
            now.UnionWith(held);
            now.UnionWith(pressed);
            pressed.Clear();
            ScrollDelta = pendingScroll;
            pendingScroll = Vector2.zero;
        }
    }

    public enum KeyCode
    {
        // The keys the game, its input actions and the host's tests read.
        Return = 13, Escape = 27, Space = 32, A = 97, D = 100, F = 102, S = 115, W = 119, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F12 = 293, RightShift = 303, LeftShift = 304,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }
}
