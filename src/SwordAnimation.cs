/*
 * Plays one of three serialized sword clips through the AudioSource on the same object, which is
 * fetched in Start. PlayOneShot lets calls overlap instead of cutting off a clip that is still
 * playing.
 */
using UnityEngine;

public class SwordAnimation : MonoBehaviour
{
    private AudioSource audioSource;
    [SerializeField] private AudioClip swordCling;
    [SerializeField] private AudioClip swordClang;
    [SerializeField] private AudioClip swordBoom;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlaySwordAudio1()
    {
        audioSource.PlayOneShot(swordCling);
    }

    public void PlaySwordAudio2()
    {
        audioSource.PlayOneShot(swordClang);
    }

    public void PlayBoom()
    {
        audioSource.PlayOneShot(swordBoom);
    }
}
