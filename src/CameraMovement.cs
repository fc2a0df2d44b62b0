/*
 * Eases the attached camera toward a follow position and an orthographic size, both read every
 * frame from delegates. Nothing moves until Setup has stored both delegates and set the flag.
 * After that, the setter methods can swap either delegate, and the fixed-value setters wrap a
 * constant in a lambda. Movement uses unscaled time, so the camera keeps easing while the time
 * scale is zero.
 */
using System;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    private Func<Vector3> GetFollowPosition;
    private Func<float> GetZoom;
    public Camera mainCamera;

    /// <summary>
    /// Set only by Setup, so Update does nothing before both delegates exist.
    /// </summary>
    private bool setupDone = false;

    private void Start()
    {
        mainCamera = GetComponent<Camera>();
    }

    private void Update()
    {
        if (setupDone)
        {
            HandleFollow();
            HandleZoom();
        }
    }

    public void Setup(Func<Vector3> GetFollowPosition_Func, Func<float> GetZoom_Func)
    {
        this.GetFollowPosition = GetFollowPosition_Func;
        this.GetZoom = GetZoom_Func;
        setupDone = true;
    }

    public void SetFollowPosition_Func(Func<Vector3> FollowPosition_Func)
    {
        this.GetFollowPosition = FollowPosition_Func;
    }

    public void SetFollowPosition(Vector3 followPosition)
    {
        SetFollowPosition_Func(() => followPosition);
    }

    public void SetZoom_Func(Func<float> Zoom_Func)
    {
        this.GetZoom = Zoom_Func;
    }
    public void SetZoom(float zoom)
    {
        SetZoom_Func(() => zoom);
    }

    private void HandleFollow()
    {
        Vector3 followPosition = GetFollowPosition();
        // Keeps the camera's own depth, so only x and y are chased and measured.
        followPosition.z = transform.position.z;

        float followDistance = Vector3.Distance(followPosition, transform.position);
        if (followDistance > 0)
        {
            Vector3 dirToFollow = (followPosition - transform.position).normalized;
            float followSpeed = 4f;
            // The step is the gap times 4 times the frame time, so motion slows as the camera
            // nears the target. For example, a gap of 10 and a frame of 0.02 s gives a step of
            // 0.8.
            Vector3 newCamPosition = transform.position + dirToFollow * followDistance * followSpeed * Time.unscaledDeltaTime;

            // If a long frame would land the camera farther from the target than it started, it
            // snaps onto the target instead.
            if (Vector3.Distance(newCamPosition, followPosition) > followDistance)
            {
                newCamPosition = followPosition;
            }
            transform.position = newCamPosition;
        }
    }

    private void HandleZoom()
    {
        float zoom = GetZoom();
        float zoomDiff = zoom - mainCamera.orthographicSize;
        float zoomSpeed = 2f;

        // Closes twice the frame time's share of the gap. For example, size 5, target 10 and a
        // frame of 0.1 s gives +1.
        mainCamera.orthographicSize += zoomDiff * Time.unscaledDeltaTime * zoomSpeed;

        // The sign of the gap decides which side to clamp on, so the size never passes the target.
        // A zero gap takes the else branch and changes nothing.
        if (zoomDiff > 0)
        {
            if (mainCamera.orthographicSize > zoom)
            {
                mainCamera.orthographicSize = zoom;
            }
        } 
        else 
        {
            if (mainCamera.orthographicSize < zoom)
            {
                mainCamera.orthographicSize = zoom;
            }
        }
    }
}
