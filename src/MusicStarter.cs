using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the scene's music in and out on its AudioSource. The music stays silent until the first
/// fade in, which rises to the volume the source was set up with; fading out stops it.
/// </summary>
public class MusicStarter : MySingleton<MusicStarter>
{
    AudioSource audioSource;
    float fullVolume;
    Coroutine fade;

    public override void Awake()
    {
        base.Awake();

        audioSource = GetComponent<AudioSource>();
        fullVolume = audioSource.volume;
        audioSource.volume = 0f;
    }

    public void FadeMusicIn(float seconds)
    {
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
        StartFade(fullVolume, seconds);
    }

    /// <summary>
    /// Takes one second, as long as the screen fade before a scene change.
    /// </summary>
    public void FadeMusicOut()
    {
        StartFade(0f, 1f);
    }

    void StartFade(float target, float seconds)
    {
        if (fade != null)
        {
            StopCoroutine(fade);
        }
        fade = StartCoroutine(Fade(target, seconds));
    }

    IEnumerator Fade(float target, float seconds)
    {
        // Unscaled time, so the music also fades while the game is paused.
        float start = audioSource.volume;
        for (float t = 0f; t < seconds; t += Time.unscaledDeltaTime)
        {
            audioSource.volume = Mathf.Lerp(start, target, t / seconds);
            yield return null;
        }
        audioSource.volume = target;
        if (target <= 0f)
        {
            audioSource.Stop();
        }
        fade = null;
    }
}
