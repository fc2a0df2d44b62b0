// Stand-in for UnityEngine's audio types and ParticleSystem (not Unity's code): nothing is heard or drawn,
// the state the game sets and reads back is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    // Play starts only with a clip, as in Unity; playing then lasts until Stop.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public void Play(bool withChildren = true) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
