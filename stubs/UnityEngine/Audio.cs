// Stand-in for audio: AudioSource and AudioClip keep state and record what played; nothing is heard or printed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Linear exists, so a new source's rolloffMode defaults to Linear, where Unity's defaults
    /// to Logarithmic.
    /// </summary>
    public enum AudioRolloffMode { Linear }

    public class AudioClip : Object
    {
        /// <summary>Seconds (placeholder clips last one second).</summary>
        public float length = 1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Names of every clip played (Play, PlayOneShot, PlayClipAtPoint), oldest first; for tests.</summary>
        public static List<string> playedClips = new List<string>();

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] bool playing;
        [NonSerialized] float playedFor;

        public bool isPlaying { get { return playing; } }
        public float time { get { return playedFor; } set { playedFor = value; } }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playedFor = 0f;
            playedClips.Add(clip.name);
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }

        /// <summary>
        /// volumeScale is ignored; only the clip name is recorded.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c != null) playedClips.Add(c.name);
        }

        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { PlayClipAtPoint(c, position, 1f); }

        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume)
        {
            if (c != null) playedClips.Add(c.name);
        }

        internal override void EngineTick(float dt)
        {
            if (!playing) return;
            playedFor += dt;
            if (!loop && clip != null && playedFor >= clip.length) playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }

    public class AudioMixerGroup : Object { }
}
