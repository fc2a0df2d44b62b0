/*
 * Caches the AudioSource of its own object in Awake, after Instance is set. Each Play method hands
 * one of four clips, set in the Inspector, to that source.
 */
using UnityEngine;

/// <summary>
/// Interface sounds played on the object's AudioSource; PlayOneShot lets quick clicks overlap.
/// </summary>
public class UISounds : MySingleton<UISounds>
{
    public AudioClip buttonClick;
    public AudioClip smallButtonClick;
    public AudioClip mapClick;
    public AudioClip brush;

    AudioSource audioSource;

    public override void Awake()
    {
        base.Awake();

        // If the object has no AudioSource, this stays null and every Play call then throws.
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayButtonClick()
    {
        audioSource.PlayOneShot(buttonClick);
    }

    public void PlaySmallButtonClick()
    {
        audioSource.PlayOneShot(smallButtonClick);
    }

    public void PlayMapClickSound()
    {
        audioSource.PlayOneShot(mapClick);
    }

    public void PlayBrushSound()
    {
        audioSource.PlayOneShot(brush);
    }
}
