// Stand-in for Unity's AudioClip, AudioSource and AudioMixerGroup, written from the project's callers:
// no device, playback runs in simulated time (time advances by deltaTime times pitch, a looping clip
// wraps, a non-looping clip stops at its end) and every other setting is kept as set.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loaded }

    public enum AudioRolloffMode { Logarithmic }

    public sealed class AudioClip : Object
    {
        private int m_samples;
        private int m_frequency;

        public float length => m_frequency > 0 ? (float)m_samples / m_frequency : 0f;
        public int samples => m_samples;
        public int frequency => m_frequency;
        public AudioDataLoadState loadState { get; private set; }

        /// <summary>Creates a silent clip of the given length in samples.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The channels and stream arguments are ignored in this stub, unlike Unity, whose clip
            // keeps and reports its channel count.
            return new AudioClip { name = name, m_samples = lengthSamples, m_frequency = frequency, loadState = AudioDataLoadState.Loaded };
        }

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;
        private float m_delay;
        private float m_time;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => m_playing && !m_paused;

        public float time
        {
            get => m_time;
            set => m_time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f;
        }

        public int timeSamples
        {
            get => clip != null ? (int)(m_time * clip.frequency) : 0;
            set => time = clip != null ? (float)value / clip.frequency : 0f;
        }

        public void Play()
        {
            if (clip == null) { return; }
            if (m_playing) { m_time = 0f; }
            m_playing = true;
            m_paused = false;
            m_delay = 0f;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            m_delay = delay;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_time = 0f;
        }

        public void Pause()
        {
            if (m_playing) { m_paused = true; }
        }

        public void UnPause() => m_paused = false;

        internal override void OnStandInEnable()
        {
            if (playOnAwake && clip != null && !m_playing) { Play(); }
        }

        // Moves playback on by one frame; run by the engine after Update.
        internal void Advance(float deltaTime)
        {
            if (!isPlaying || !isActiveAndEnabled) { return; }
            if (m_delay > 0f)
            {
                m_delay -= deltaTime;
                if (m_delay > 0f) { return; }
                deltaTime = -m_delay;
                m_delay = 0f;
            }
            // A negative pitch still moves time forward in this stub, unlike Unity, where a
            // negative pitch plays the clip backwards.
            m_time += deltaTime * Math.Abs(pitch);
            float length = clip != null ? clip.length : 0f;
            if (m_time >= length)
            {
                if (loop && length > 0f) { m_time %= length; }
                else { Stop(); }
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine()
        {
            StandInEngine.AfterUpdate += () =>
            {
                foreach (GameObject go in StandInEngine.AllGameObjects())
                {
                    foreach (AudioSource source in go.GetComponents<AudioSource>()) { source.Advance(Time.deltaTime); }
                }
            };
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
