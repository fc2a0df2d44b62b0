/*
 * Caps the frame rate at the display's refresh rate in builds, and leaves it unlimited in the
 * editor.
 */
using UnityEngine;

public class FPSLimiter : MonoBehaviour
{
    void Awake()
    {
        if (!Application.isEditor)
        { Application.targetFrameRate = Screen.currentResolution.refreshRate; }
        else
        { Application.targetFrameRate = -1; }
    }
}
