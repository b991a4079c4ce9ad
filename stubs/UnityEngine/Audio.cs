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
        public bool isPlaying { get; private set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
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
