using System;
using UnityEngine;

/// <summary>
/// Runs an action once after a delay in unscaled time, so pausing does not hold it back. The timer
/// lives on its own object in the scene, so a scene change drops it unrun.
/// </summary>
public class FunctionTimer : MonoBehaviour
{
    private Action action;
    private float secondsLeft;

    public static FunctionTimer Create(Action action, float seconds)
    {
        FunctionTimer timer = new GameObject(nameof(FunctionTimer)).AddComponent<FunctionTimer>();
        timer.action = action;
        timer.secondsLeft = seconds;
        return timer;
    }

    private void Update()
    {
        secondsLeft -= Time.unscaledDeltaTime;
        if (secondsLeft > 0f) return;

        Destroy(gameObject);
        action();
    }
}
