/*
 * Sets the CanvasScaler match once at start: screens wider than 16:9.5 (about 1.684) match height
 * (1) and narrower ones match width (0), with inverted swapping the two.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasMatchModeManager : MonoBehaviour
{
    [SerializeField] private bool inverted = false;

    void Start()
    {
        float aspectRatio = (float)Screen.width / Screen.height;

        // For example 1920x1080 gives 1.78 and matches height, while 1920x1200 gives 1.6 and
        // matches width.
        if (aspectRatio > 16f/9.5f)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = inverted ? 0 : 1;
        }
        else
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = inverted ? 1 : 0;
        }
    }
}
