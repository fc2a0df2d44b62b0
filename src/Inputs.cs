/*
 * Reads player input each frame and turns it into map clicks, brush painting and camera moves.
 * Awake picks terrain-editor mode from the scene build index, and EnableInputs binds the click
 * handlers for that mode. Update first finds the click target and the mouse world position, which
 * the handlers read later. The camera target (cameraFollowPosition) and zoom are kept here, and
 * CameraMovement reads them through delegates. Camera input is skipped while any object sits in
 * movementBlockers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using static MapUtils;

public class Inputs : MySingleton<Inputs>
{
    private InputControls inputs;

    [SerializeField] private CameraMovement cameraMovement;

    /// <summary>
    /// Set by EnableInputs. Until then, Update does no camera handling and no click handlers are
    /// bound.
    /// </summary>
    private bool allowCameraMovement = false;
    private bool terrainEditor = false;

    public static event Action<float, Vector2> onZoom;
    public static event Action onNonUIClick;

    private Vector3 cameraFollowPosition = new Vector3();

    private bool drag = false;
    private Vector3 dragOrigin;
    private Vector3 cameraDifference;

    public float zoom { get; private set; } = 11.25f;

    /// <summary>
    /// Any entry here pauses camera handling. Objects add and remove themselves, so the list works
    /// as a reference count.
    /// </summary>
    public List<object> movementBlockers = new List<object>();

    private Vector2 moveLimitX;
    private Vector2 moveLimitY;
    private Vector2 zoomLimit;

    private ClickTarget clickTarget = ClickTarget.None;
    private Vector3 mouseWorldPosition = new Vector3();
    private LandTile tileUnderMouse;


    public override void Awake()
    {
        base.Awake();

        inputs = new InputControls();
        movementBlockers = new List<object>();
        // Scenes with build index 0 or 1 use the normal map mode; any higher index uses the
        // terrain editor mode.
        terrainEditor = SceneManager.GetActiveScene().buildIndex > 1;
    }

    private void OnEnable()
    {
        inputs.Enable();
    }

    private void OnDisable()
    {
        inputs.Disable();
    }

    private void Update()
    {
        // Cached once per frame so that the callback handlers and the camera methods all see the
        // same target and position.
        clickTarget = GetClickTarget(out Vector3 currentMousePosition);
        mouseWorldPosition = currentMousePosition;

        if (terrainEditor)
        {
            if (inputs.MapClicking.LeftHold.inProgress)
            {
                if (!inputs.Touch.SecondTouch.inProgress &&
                    clickTarget == ClickTarget.Map)
                {
                    TerrainEditor.Instance.PaintBrush(currentMousePosition);
                }
            }
        }
        else
        {
            if (inputs.MapClicking.LeftHold.inProgress)
            {
                if (!inputs.Touch.SecondTouch.inProgress &&
                    clickTarget == ClickTarget.Map &&
                    AreaPainter.Instance.IsPainting())
                {
                    AreaPainter.Instance.Paint(currentMousePosition);
                }
            }
        }

        // Painting above still runs even while camera movement is blocked or not yet enabled.
        if (allowCameraMovement && movementBlockers.Count == 0)
        {
            HandleCameraMoveInput();
            HandleCameraDragInput();
            HandleCameraZoomInput();
        }
    }

    /// <summary>
    /// Example: width 100, cellSize 0.5 and center x 0 give x limits of -25 to 25. Zoom may range
    /// from 3 to height*cellSize and starts at 75% of that maximum.
    /// </summary>
    public void InitializeCamera(int width, int height, Vector2 mapCenter, float cellSize)
    {
        moveLimitX = new Vector2(mapCenter.x - width * cellSize / 2, mapCenter.x + width * cellSize / 2);
        moveLimitY = new Vector2(mapCenter.y - height * cellSize / 2, mapCenter.y + height * cellSize / 2);
        zoomLimit = new Vector2(3, height*cellSize);

        var mainCam = Camera.main;
        var position = new Vector3(mapCenter.x, mapCenter.y, mainCam.transform.position.z);
        mainCam.transform.position = position;
        cameraFollowPosition = position;
        zoom = height * cellSize * 0.75f;

        // Lambdas are passed so that CameraMovement reads the current follow position and zoom
        // each time, not copies taken now.
        cameraMovement.Setup(() => cameraFollowPosition, () => zoom);
    }

    public void EnableInputs()
    {
        // Guard against binding the handlers twice, which would run each click more than once.
        if (allowCameraMovement) return;

        allowCameraMovement = true;

        if (terrainEditor)
        {
            inputs.MapClicking.LeftClick.performed += OnLeftClickTerrainEditor;
            inputs.MapClicking.LeftHold.started += OnLeftHoldTerrainEditor;
        }
        else
        {
            inputs.MapClicking.LeftClick.performed += OnLeftClick;
            inputs.MapClicking.LeftHold.started += OnLeftHold;
            inputs.MapClicking.RightClick.performed += OnRightClick;
            inputs.CameraControls.FocusOnNation.performed += OnFocusNation;
        }

        inputs.MapClicking.Screenshot.performed += OnScreenshot;
    }

    private void OnScreenshot(InputAction.CallbackContext context)
    {
        Map.Instance.SaveScreenshot();
    }

    public bool isPressingShift()
    {
        return inputs.Shortcuts.Shift.IsPressed();
    }

    private void OnRightClick(InputAction.CallbackContext context)
    {
        // Right click on the map selects or clears the nation under the cursor. Right click on
        // empty space clears the selection unless the area painter is active.
        if (clickTarget == ClickTarget.Map)
        {
            tileUnderMouse = Map.grid.GetValue(this.mouseWorldPosition);
            ClickNationOnMap(tileUnderMouse);
        }
        else if (clickTarget == ClickTarget.None)
        {
            if (!AreaPainter.Instance.IsActive())
            {
                Session.Instance.SetSelectedNation(null);

                onNonUIClick?.Invoke();
            }
        }
    }

    private void OnLeftClick(InputAction.CallbackContext context)
    {
        if (clickTarget == ClickTarget.Map)
        {
            tileUnderMouse = Map.grid.GetValue(this.mouseWorldPosition);

            // Priority order: the area painter takes the click first. Next, a pending nation
            // action is performed or cancelled. Only if neither handles it does the click select a
            // nation.
            if (AreaPainter.Instance.IsActive())
            {
                AreaPainter.Instance.PerformClick(tileUnderMouse);
            }
            else if(!NationActionsView.Instance.PerformOrCancelAction(tileUnderMouse.owner, true))
            {
                ClickNationOnMap(tileUnderMouse);
            }


            onNonUIClick?.Invoke();
        }
        else if (clickTarget == ClickTarget.None)
        {
            Session.Instance.SetSelectedNation(null);

            onNonUIClick?.Invoke();
        }
    }

    private void ClickNationOnMap(LandTile t)
    {
        // Water tiles with an owner can be selected only when crossings are displayed.
        if (t.owner != null && (t.isLand || Settings.displayCrossings))
        {
            UISounds.Instance.PlayMapClickSound();
            Session.Instance.SetSelectedNation(t.owner);
        }
        else
        {
            Session.Instance.SetSelectedNation(null);
        }
    }

    private void OnLeftHold(InputAction.CallbackContext context)
    {
        if (AreaPainter.Instance.IsPainting() &&
            clickTarget == ClickTarget.Map)
        {
            UISounds.Instance.PlayBrushSound();
        }
    }

    private void OnLeftClickTerrainEditor(InputAction.CallbackContext context)
    {
        if (clickTarget == ClickTarget.Map)
        {
            TerrainEditor.Instance.Paintbucket(this.mouseWorldPosition);
        }
    }

    private void OnLeftHoldTerrainEditor(InputAction.CallbackContext context)
    {
        if (clickTarget == ClickTarget.Map && TerrainEditor.Instance.IsActive())
        {
            UISounds.Instance.PlayBrushSound();
        }
    }

    public void HandleCameraMoveInput()
    {
        // Keyboard/stick movement at 20 world units per second, using unscaled time so it still
        // works while the game is paused, then clamped to the map bounds.
        cameraFollowPosition += (Vector3)inputs.CameraControls.MoveCamera.ReadValue<Vector2>()
            * 20f
            * Time.unscaledDeltaTime;

        cameraFollowPosition.x = Mathf.Clamp(cameraFollowPosition.x, moveLimitX.x, moveLimitX.y);
        cameraFollowPosition.y = Mathf.Clamp(cameraFollowPosition.y, moveLimitY.x, moveLimitY.y);
    }

    public void HandleCameraDragInput()
    {
        // Drag cannot start over UI. Releasing the control or moving over UI ends the drag.
        if(inputs.CameraControls.DragCamera.inProgress && clickTarget != ClickTarget.UI)
        {
            // Recomputed every frame while dragging. dragOrigin is fixed at drag start, so origin
            // minus difference keeps the grabbed world point under the cursor.
            cameraDifference = Utils.GetMouseWorldPosition() - cameraMovement.mainCamera.transform.position;

            if (drag == false)
            {
                drag = true;
                dragOrigin = Utils.GetMouseWorldPosition();
            }
        }
        else
        {
            drag = false;
        }

        if (drag)
        {
            cameraFollowPosition = dragOrigin - cameraDifference;
        }
    }

    public void HandleCameraZoomInput()
    {
        if (clickTarget == ClickTarget.UI)
        {
            return;
        }

        // Positive scroll reduces zoom. The result is clamped and then sent to listeners together
        // with the limits.
        zoom -= inputs.CameraControls.ZoomCamera.ReadValue<float>() * Time.unscaledDeltaTime * Settings.scrollSensitivity;
        zoom = Mathf.Clamp(zoom, zoomLimit.x, zoomLimit.y);
        onZoom?.Invoke(zoom, zoomLimit);
    }

    public void SetZoom(float zoomAmount)
    {
        zoom = zoomAmount;
        onZoom?.Invoke(zoom, zoomLimit);
    }

    private void OnFocusNation(InputAction.CallbackContext context)
    {
        if (ModalInputPanel.Instance.isActive) return;

        if (Session.Instance.selectedNation != null)
        {
            FocusNation(Session.Instance.selectedNation);
        }
    }

    public void FocusNation(Nation nation)
    {
        if (nation == null)
        {
            return;
        }

        // Only x and y are copied so the camera keeps its z depth.
        var newPos = Map.grid.GetWorldPosition(nation.capital, false);
        cameraFollowPosition.x = newPos.x;
        cameraFollowPosition.y = newPos.y;
    }

    public void FocusPoint(Vector2Int position)
    {
        var newPos = Map.grid.GetWorldPosition(position.x, position.y, false);
        cameraFollowPosition.x = newPos.x;
        cameraFollowPosition.y = newPos.y;
    }
}
