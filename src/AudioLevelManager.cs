using UnityEngine;
using UnityEngine.Audio;

public class AudioLevelManager : MySingleton<AudioLevelManager>
{
    [SerializeField] AudioMixer audioMixer;

    public static readonly string gameAudioKey = "Game Volume";
    public static readonly string uiAudioKey = "UI Volume";
    public static readonly string musicAudioKey = "Music Volume";

    // Start is called before the first frame update
    void Start()
    {
        // Stored values are already in mixer units; the music level defaults to -10.
        audioMixer.SetFloat(gameAudioKey, PlayerPrefs.GetInt(gameAudioKey, 0));
        audioMixer.SetFloat(uiAudioKey, PlayerPrefs.GetInt(uiAudioKey, 0));
        audioMixer.SetFloat(musicAudioKey, PlayerPrefs.GetInt(musicAudioKey, -10));
    }

    public int GetValue(string key)
    {
        audioMixer.GetFloat(key, out var value);
        Debug.Log(key + " " + value.ToString());
        // Converts mixer -40..40 to the slider's 0..80; a muted -80 gives 0.
        return Mathf.Max(Mathf.RoundToInt(value + 40), 0);
    }

    public void SetValue(string key, float value)
    {
        // convert value from 0-80 to -40-40
        value -= 40;

        // set to silent if value 0
        if (value <= -40)
        {
            value = -80;
        }

        audioMixer.SetFloat(key, value);
        // Storing as int drops fractions, e.g. 12.7 becomes -27 after the offset.
        PlayerPrefs.SetInt(key, (int)value);
    }
}
