/*
 * Builds each game action once, as a private field with its default binding, and groups the
 * actions into four maps through small structs. Each map property makes a new struct that only
 * keeps a reference to this object and hands out its fields, so every copy reaches the same
 * actions. Actions report nothing until enabled. Enable and Disable here switch all four maps at
 * once, and each map switches its own actions.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, written out as code in the shape Unity generates from an
/// .inputactions asset: one struct per action map with its actions and Enable/Disable.
/// </summary>
public class InputControls
{
    /// <summary>
    /// Press and hold both listen to the left button, so one long press fires LeftClick at once and
    /// LeftHold only after the Input System's default hold time.
    /// </summary>
    private readonly InputAction m_MapClicking_LeftClick = new InputAction("LeftClick", InputActionType.Button, "<Mouse>/leftButton", "press");
    private readonly InputAction m_MapClicking_LeftHold = new InputAction("LeftHold", InputActionType.Button, "<Mouse>/leftButton", "hold");
    private readonly InputAction m_MapClicking_RightClick = new InputAction("RightClick", InputActionType.Button, "<Mouse>/rightButton");
    private readonly InputAction m_MapClicking_Screenshot = new InputAction("Screenshot", InputActionType.Button, "<Keyboard>/f12");
    /// <summary>
    /// touch1 is the second finger on the screen, since the first is touch0.
    /// </summary>
    private readonly InputAction m_Touch_SecondTouch = new InputAction("SecondTouch", InputActionType.Button, "<Touchscreen>/touch1/press");
    private readonly InputAction m_CameraControls_FocusOnNation = new InputAction("FocusOnNation", InputActionType.Button, "<Keyboard>/f");
    /// <summary>
    /// Created with no binding; the constructor adds both of its key sets.
    /// </summary>
    private readonly InputAction m_CameraControls_MoveCamera = new InputAction("MoveCamera", InputActionType.Value, expectedControlType: "Vector2");
    // Held middle button drags the map; left paints and right selects.
    private readonly InputAction m_CameraControls_DragCamera = new InputAction("DragCamera", InputActionType.Button, "<Mouse>/middleButton");
    /// <summary>
    /// Reads only the vertical scroll axis, as a single float.
    /// </summary>
    private readonly InputAction m_CameraControls_ZoomCamera = new InputAction("ZoomCamera", InputActionType.Value, "<Mouse>/scroll/y", expectedControlType: "Axis");
    /// <summary>
    /// The keyboard's shift control matches either shift key.
    /// </summary>
    private readonly InputAction m_Shortcuts_Shift = new InputAction("Shift", InputActionType.Button, "<Keyboard>/shift");

    public InputControls()
    {
        // There are two composites on one action, so WASD and the arrows give the same Vector2. In
        // the 2DVector composite's default mode, a diagonal such as W with D comes out normalised
        // to about (0.71, 0.71) rather than (1, 1).
        m_CameraControls_MoveCamera.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
        m_CameraControls_MoveCamera.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow").With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
    }

    /// <summary>
    /// Call this before reading any action, because a new InputControls leaves every action
    /// disabled.
    /// </summary>
    public void Enable()
    {
        MapClicking.Enable();
        Touch.Enable();
        CameraControls.Enable();
        Shortcuts.Enable();
    }

    public void Disable()
    {
        MapClicking.Disable();
        Touch.Disable();
        CameraControls.Disable();
        Shortcuts.Disable();
    }

    /// <summary>
    /// Makes a fresh struct on every access; this is cheap because the struct only holds the
    /// wrapper reference.
    /// </summary>
    public MapClickingActions MapClicking => new MapClickingActions(this);
    public struct MapClickingActions
    {
        private readonly InputControls m_Wrapper;
        public MapClickingActions(InputControls wrapper) { m_Wrapper = wrapper; }
        public InputAction LeftClick => m_Wrapper.m_MapClicking_LeftClick;
        public InputAction LeftHold => m_Wrapper.m_MapClicking_LeftHold;
        public InputAction RightClick => m_Wrapper.m_MapClicking_RightClick;
        public InputAction Screenshot => m_Wrapper.m_MapClicking_Screenshot;
        /// <summary>
        /// Screenshot belongs to this map, so F12 is switched on and off together with the map
        /// clicks.
        /// </summary>
        public void Enable() { LeftClick.Enable(); LeftHold.Enable(); RightClick.Enable(); Screenshot.Enable(); }
        public void Disable() { LeftClick.Disable(); LeftHold.Disable(); RightClick.Disable(); Screenshot.Disable(); }
    }

    public TouchActions Touch => new TouchActions(this);
    public struct TouchActions
    {
        private readonly InputControls m_Wrapper;
        public TouchActions(InputControls wrapper) { m_Wrapper = wrapper; }
        public InputAction SecondTouch => m_Wrapper.m_Touch_SecondTouch;
        public void Enable() { SecondTouch.Enable(); }
        public void Disable() { SecondTouch.Disable(); }
    }

    public CameraControlsActions CameraControls => new CameraControlsActions(this);
    public struct CameraControlsActions
    {
        private readonly InputControls m_Wrapper;
        public CameraControlsActions(InputControls wrapper) { m_Wrapper = wrapper; }
        public InputAction FocusOnNation => m_Wrapper.m_CameraControls_FocusOnNation;
        public InputAction MoveCamera => m_Wrapper.m_CameraControls_MoveCamera;
        public InputAction DragCamera => m_Wrapper.m_CameraControls_DragCamera;
        public InputAction ZoomCamera => m_Wrapper.m_CameraControls_ZoomCamera;
        /// <summary>
        /// Enabling this map starts reading both MoveCamera key sets along with focus, drag and
        /// zoom.
        /// </summary>
        public void Enable() { FocusOnNation.Enable(); MoveCamera.Enable(); DragCamera.Enable(); ZoomCamera.Enable(); }
        public void Disable() { FocusOnNation.Disable(); MoveCamera.Disable(); DragCamera.Disable(); ZoomCamera.Disable(); }
    }

    public ShortcutsActions Shortcuts => new ShortcutsActions(this);
    public struct ShortcutsActions
    {
        private readonly InputControls m_Wrapper;
        public ShortcutsActions(InputControls wrapper) { m_Wrapper = wrapper; }
        /// <summary>
        /// Shortcuts can be switched apart from the map clicks and camera controls through this
        /// map's own Enable and Disable.
        /// </summary>
        public InputAction Shift => m_Wrapper.m_Shortcuts_Shift;
        public void Enable() { Shift.Enable(); }
        public void Disable() { Shift.Disable(); }
    }
}
