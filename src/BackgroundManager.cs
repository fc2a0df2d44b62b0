/*
 * Tints the attached UI Image once, at start, from the local clock: darker and more saturated at
 * night, and pale and bright from 6:00 to 17:59.
 */
using System;
using AssetKits.ParticleImage;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundManager : MonoBehaviour
{
    private Image mainBackground;

    [SerializeField]
    private ParticleImage basicParticles;

    private void Awake()
    {
        mainBackground = GetComponent<Image>();
    }

    private void Start()
    {
        SetImageBrightness();
    }

    private void SetImageBrightness()
    {
        float value = GetValueBasedOnTime();
        mainBackground.color = Color.HSVToRGB(0.6472222f,value * 0.25f + 0.1f, 1 - 0.3f * value);
    }


    /// <summary>
    /// Returns a night factor from 0 to 1. It is 0 at 18:00 and rises to 1 at midnight, then falls
    /// again, so 3:00 gives 1 - 3/6 = 0.5.
    /// </summary>
    private float GetValueBasedOnTime()
    {
        int hour = DateTime.Now.Hour;
        if (hour >=18 || hour<6)
        {
            if (hour >= 18)
            {
                return (hour - 18) / 6f;
            }
            else
            {
                return 1f - hour / 6f;
            }
        }
        return 0f;
    }
}
