using UnityEngine;
using UnityEngine.UI;

public class CanvasSize : MonoBehaviour
{
    [HideInInspector]
    public bool scaleLimit;
    /// <summary>
    /// Limits in UI Size steps; with the 0.1 factor below, -3 to 3 gives 1.3 to 0.7 times the
    /// reference resolution.
    /// </summary>
    public Vector2 limitValues = new Vector2Int(-3, 3);

    CanvasScaler canvasScaler;

    void Start()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        UpdateScale(PlayerPrefs.GetFloat("UI Size", 0));
        ActionService.uiScaleChanged += UpdateScale;
    }

    // The event is static and outlives the scene, so the canvas leaves it when destroyed.
    void OnDestroy()
    {
        ActionService.uiScaleChanged -= UpdateScale;
    }

    //Changes the referenceResolution of the current UI.
    void UpdateScale(float value)
    {
        //Used to ensure canvases are not scaled so far that they can no longer be seen properly.
        if (scaleLimit)
            value = Mathf.Clamp(value, limitValues.x, limitValues.y);

        // A larger value lowers the reference resolution, which makes the UI bigger: value 2 gives
        // 0.8 times Constants.UI_REFERENCE_RESOLUTION.
        canvasScaler.referenceResolution = Constants.UI_REFERENCE_RESOLUTION * (1 - (value * 0.1f));
    }
}
