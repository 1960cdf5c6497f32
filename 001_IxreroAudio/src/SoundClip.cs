using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// Sound implementation for a single playback of a <see cref="AudioClip"/>.
    /// </summary>
    public class SoundClip : ISound
    {
        /// <summary>
        /// Unity AudioClip asset this wraps around.
        /// </summary>
        public AudioClip m_audioClip;

        /// <summary>
        /// Whether this audio clip is set to play on loop
        /// </summary>
        public bool m_loop;

        /// <summary>
        /// The Unity AudioSource component in use for playing this sound.
        /// </summary>
        private AudioSource m_source;

        public override SoundPlaybackContext Play(IAudioSourceProvider audioSourceProvider, Vector3 position)
        {
            SoundPlaybackContext context = null;
            // A fresh default SoundProperties is passed, so a clip played directly never gets null
            // props.
            PlayInternal(audioSourceProvider, position, ref context, new SoundProperties());

            return context;
        }

        /// <summary>
        /// Internal function for playing the sound.
        /// </summary>
        protected internal override void PlayInternal(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext parentContext, SoundProperties parentSoundProperties, float delay = 0)
        {
            if (audioSourceProvider == null)
            {
                Debug.LogWarning("Audio source provider is null.", this);
                return;
            }

            OwnedAudioSource ownedSource = audioSourceProvider.GetAudioSource();

            if (ownedSource == null)
            {
                Debug.LogWarning("Could not get an audio source from provider", this);
                return;
            }

            // A top-level play creates its own context; when played from a cue the cue's context
            // is reused and the source is added to it.
            if (parentContext == null)
            {
                parentContext = new SoundPlaybackContext(audioSourceProvider);
            }

            parentContext.AddSource(ownedSource);
            SetupParametersForPlay(ownedSource, position, parentSoundProperties);

            // The delay comes from the cue element's delay, accumulated through nested cues.
            ownedSource.m_source.PlayDelayed(delay);
        }

        private void SetupParametersForPlay(OwnedAudioSource source, Vector3 position, SoundProperties props)
        {
            // Remembers the last source used so Unload can stop it if it still holds this clip.
            m_source = source.m_source;

            m_source.loop = m_loop;
            m_source.clip = m_audioClip;

            m_source.transform.position = position;

            source.SetupParametersForPlay(props);
        }

        protected internal override bool IsLoopOrContinuous()
        {
            return m_loop;
        }

        /// <summary>
        /// Loads the audio data for this sound into memory.
        /// </summary>
        public override void Load()
        {
            if (!m_audioClip) { return; }

            // Only loads from the Unloaded state, so a clip already loading or loaded is left
            // alone.
            if (m_audioClip.loadState != AudioDataLoadState.Unloaded) { return; }

            m_audioClip.LoadAudioData();
        }

        public override void Unload()
        {
            if (!m_audioClip) { return; }

            if (m_audioClip.loadState != AudioDataLoadState.Loaded) { return; }

            // Stops playback before unloading the data, but only if the remembered source still
            // plays this clip.
            if ((m_source != null) && (m_source.clip == m_audioClip))
            {
                m_source.Stop();
            }

            m_audioClip.UnloadAudioData();
        }
    }
}
