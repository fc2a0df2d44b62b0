/*
 * Shows or hides the on-screen joystick canvas, starting from the saved "Hide Joysticks"
 * preference.
 */
using UnityEngine;

public class MobileJoysticks : MySingleton<MobileJoysticks>
{
    private void Start()
    {
        UpdateVisibility(PlayerPrefs.GetInt("Hide Joysticks", 0) > 0);
    }

    public void UpdateVisibility(bool hideJoysticks)
    {
        GetComponent<Canvas>().enabled = !hideJoysticks;
    }
}
