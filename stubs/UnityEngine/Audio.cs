// Stand-in for the Unity engine, not the engine: audio sources that keep what they play, with
// nothing heard, and blank clips.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// The one-shots played since the host last cleared the list: clip and volume.
        /// </summary>
        public readonly List<(AudioClip clip, float volume)> oneShots = new List<(AudioClip, float)>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        private bool playing;
        private double startTime;

        /// <summary>
        /// A blank clip lasts one second of real time, unless it loops.
        /// </summary>
        public bool isPlaying => playing && (loop || Time.unscaledTime - startTime < 1.0);
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                oneShots.Add((clip, volume * volumeScale));
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
