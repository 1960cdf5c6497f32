/*
 * Keeps a fixed pool of child AudioSources, each wrapped in an OwnedAudioSource, and hands out one
 * that is neither playing nor paused on request. Awake builds the pool once, on the single
 * surviving instance. GetAudioSource scans the pool round-robin, starting from where the last scan
 * stopped. SetAudioEnabled and PauseAudio apply mute and pause across every pooled source, and
 * coroutines requested through IAudioSourceProvider run on this MonoBehaviour.
 */
using System.Collections.Generic;

using VeltaTix;

using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// Provides audio sources to request audio clips, handles enabling and disabling audio, and reports whether audio is on/off.
    /// </summary>
    public class AudioManager : MonoBehaviour, IAudioSourceProvider
    {
        /// <summary>
        /// Read only in Awake, so changing it later does not resize the pool.
        /// </summary>
        [Range(1, 50)]
        public int m_numAudioSources = 32; //Amount of audio sources
        private List<OwnedAudioSource> m_audioSources;
        /// <summary>
        /// Position where the next GetAudioSource scan starts; it is left on the source most
        /// recently handed out.
        /// </summary>
        private int m_audioSourceIndex;

        public System.Action<bool> OnAudioPaused;

        /// <summary>
        /// Specifies whether any of the audio clips managed by this class are being audibly played by an audio listener.
        /// </summary>
        public bool IsAudioEnabled => m_isAudioEnabled;

        private bool m_isAudioEnabled = true;

        public static AudioManager Instance
        {
            get
            {
                // A destroyed instance compares equal to null under Unity's object equality, so
                // the lookup runs again once it is gone.
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<AudioManager>();
                }
                return s_instance;
            }
        }

        static AudioManager s_instance;

        private void Awake()
        {
            // A second AudioManager destroys itself before building a pool, which leaves its
            // m_audioSources null.
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            m_audioSources = new List<OwnedAudioSource>(m_numAudioSources);
            for (int i = 0; i < m_numAudioSources; ++i)
            {
                var go = new GameObject("AudioSource" + i);
                go.transform.parent = transform;
                var audioSource = go.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
                // New sources take the current enabled flag so they agree with later
                // SetAudioEnabled calls.
                audioSource.mute = !m_isAudioEnabled;
                m_audioSources.Add(new OwnedAudioSource(audioSource));
            }
        }

        private void OnDestroy()
        {
            // Null on a duplicate that was destroyed in Awake.
            if (m_audioSources != null)
            {
                foreach (var audioSource in m_audioSources)
                {
                    audioSource.RemoveAllOwnership();
                }
                m_audioSources.Clear();
            }
        }

        public OwnedAudioSource GetAudioSource()
        {
            var startIndex = m_audioSourceIndex; //fix to avoid infinite loop
            // Paused sources report isPlaying as false, so IsPaused is checked too, to keep them
            // from being handed out. Example with three sources, index 1, and sources 1 and 2
            // busy: the index moves to 2, then to 0, and source 0 is returned. If all three were
            // busy, the index would come back to 1 and null would be returned.
            while (m_audioSources[m_audioSourceIndex].m_source.isPlaying || m_audioSources[m_audioSourceIndex].IsPaused)
            {
                m_audioSourceIndex = (m_audioSourceIndex + 1) % m_audioSources.Count;
                if (startIndex == m_audioSourceIndex)
                {
                    //no more free audio sources ! return null
                    return null;
                }
            }

            var result = m_audioSources[m_audioSourceIndex];
            result.RemoveAllOwnership();
            return result;
        }

        public void FadeInSound(AudioSource source, float fadeTime)
        {
            StartCoroutine(AudioUtils.FadeIn(source, fadeTime));
        }

        public void FadeOutSound(AudioSource source, float fadeTime)
        {
            StartCoroutine(AudioUtils.FadeOut(source, fadeTime));
        }

        ICoroutineWrapper IAudioSourceProvider.StartCoroutine(System.Collections.IEnumerator routine)
        {
            // Wraps the Unity Coroutine so that StopCoroutine below can unwrap it; both methods
            // rely on CoroutineWrapperEngine.
            return new CoroutineWrapperEngine { Coroutine = StartCoroutine(routine) };
        }

        public void StopCoroutine(ICoroutineWrapper coroutine)
        {
            // A null wrapper casts to null and ends at the warning.
            var coroutineWrapper = (CoroutineWrapperEngine)coroutine;
            if (coroutineWrapper == null || coroutineWrapper.Coroutine == null)
            {
                Debug.LogWarning("Trying to stop a null coroutine");
                return;
            }
            StopCoroutine(coroutineWrapper.Coroutine);
        }

        public void SetAudioEnabled(bool enabled)
        {
            // An unchanged value skips the loop.
            if (enabled != m_isAudioEnabled)
            {
                m_isAudioEnabled = enabled;
                foreach (var audioSource in m_audioSources)
                {
                    audioSource.m_source.mute = !m_isAudioEnabled;
                }
            }
        }

        public void PauseAudio(bool paused)
        {
            foreach (var audioSource in m_audioSources)
            {
                if (paused)
                {
                    // Only sources playing at this moment are marked, so unpausing resumes just
                    // those and leaves stopped sources alone.
                    if (audioSource.m_source.isPlaying)
                    {
                        audioSource.IsPaused = true;
                        audioSource.m_source.Pause();
                    }
                }
                else
                {
                    if (audioSource.IsPaused)
                    {
                        audioSource.IsPaused = false;
                        audioSource.m_source.UnPause();
                    }
                }
            }

            // Raised after every source is updated, even when none of them changed.
            if (OnAudioPaused != null)
            {
                OnAudioPaused(paused);
            }
        }
    }
}
