// Stand-in for Unity's UnityEngine.AudioSource and AudioClip (Unity is not here): state only, no sound. A source
// plays for its clip's length of unscaled time, as audio ignores Time.timeScale; a blank clip has length 0.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }

        /// <summary>Nothing to load: a clip here has no sample data.</summary>
        public bool LoadAudioData()
        {
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        /// <summary>True from Play until the clip's length has passed, or while it loops.</summary>
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.unscaledTime < startTime + clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
