// Stand-in for UnityEngine's audio types and ParticleSystem (not Unity's code): nothing is heard or drawn,
// the state the game sets and reads back is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    // No clip is ever given a source here, so as in Unity Play starts nothing and isPlaying stays false.
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => false;

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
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
