using UnityEngine;
using TMPro;

public class FPSCounter : MonoBehaviour
{
    private float time, pollingTime = 1f;
    private int frameCount;
    private TextMeshProUGUI fpsText;

    // Start is called before the first frame update
    private void Start()
    {
        fpsText = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    private void Update()
    {
        // Unscaled time keeps the count correct while the game is paused or slowed.
        time += Time.unscaledDeltaTime;

        frameCount++;
        if (time >= pollingTime)
        {
            // Example: 61 frames over 1.02 seconds rounds to 60 fps.
            int frameRate = Mathf.RoundToInt(frameCount / time);
            fpsText.text = frameRate.ToString() + " fps";

            // Subtracting rather than zeroing carries the overshoot into the next window.
            time -= pollingTime;
            frameCount = 0;
        }
    }
}
