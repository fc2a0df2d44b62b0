/*
 * Plays one-shot clips for game events through the object's AudioSource, whose volume follows the
 * camera zoom. Awake subscribes to Inputs.onZoom and OnDestroy unsubscribes, so a destroyed
 * instance stops receiving zoom updates.
 */
using UnityEngine;

public class GameSounds : MySingleton<GameSounds>
{
    /// <summary>
    /// Maps zoom, normalised to 0..1 between its limits, to the popup volume.
    /// </summary>
    public AnimationCurve zoomSoundCurve;

    public AudioClip warDeclaration;
    public AudioClip peaceResolution;
    public AudioClip allianceJoin;
    public AudioClip puppetSound;
    public AudioClip death;
    public AudioClip spawn;
    public AudioClip coins;

    AudioSource audioSource;

    public override void Awake()
    {
        base.Awake();

        audioSource = GetComponent<AudioSource>();
        Inputs.onZoom += UpdatePopupVolume;
    }

    void OnDestroy()
    {
        Inputs.onZoom -= UpdatePopupVolume;
    }

    void UpdatePopupVolume(float zoom, Vector2 limits) 
    {
        // Converts zoom to a 0..1 position within the limits before sampling the curve. For
        // example, zoom 15 with limits (10, 30) gives 0.25.
        audioSource.volume = zoomSoundCurve.Evaluate((zoom - limits.x) / (limits.y - limits.x));
    }

    public void PlayWarSound() 
    {
        // PlayOneShot lets clips overlap without cutting each other off, and each one plays at the
        // current zoom-based volume.
        audioSource.PlayOneShot(warDeclaration);
    }

    public void PlayPeaceSound() 
    {
        audioSource.PlayOneShot(peaceResolution);
    }

    public void PlayAllyJoinSound() 
    {
        audioSource.PlayOneShot(allianceJoin);
    }

    public void PlayDeathSound() 
    {
        audioSource.PlayOneShot(death);
    }

    public void PlaySpawnSound() 
    {
        audioSource.PlayOneShot(spawn);
    }

    public void PlayCoinSound() 
    {
        audioSource.PlayOneShot(coins);
    }

    public void PlayPuppetSound() 
    {
        audioSource.PlayOneShot(puppetSound);
    }
}
