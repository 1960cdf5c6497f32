/*
 * Plays one sound at this object's position through the SingleAudioSource on the same object, or
 * through the audio manager when there is none. It keeps the returned context so that Stop can end
 * it.
 */
using UnityEngine;

namespace Ixrero.Audio
{
    public class SoundCueTrigger : SoundTrigger
    {
        [Tooltip("The sound to trigger")]
        public ISound m_sound;

        private IAudioSourceProvider m_audioSourceProvider;
        private AudioManager m_audioManager;
        private SoundPlaybackContext m_playbackContext;

        protected override void Awake()
        {
            // If no SingleAudioSource is on this object, or it is destroyed later, playback falls
            // back to the audio manager as provider.
            m_audioSourceProvider = GetComponent<SingleAudioSource>();
            base.Awake();
        }

        protected override void OnEnable()
        {
            m_audioManager = AudioManager.Instance;
            // The audio manager is assigned as the coroutine runner before base.OnEnable runs.
            m_coroutineRunner = m_audioManager;
            base.OnEnable();
        }

        protected override void PlayInternal()
        {
            if (m_sound != null)
            {
                // Casting to Object uses Unity's null check, so a destroyed SingleAudioSource
                // counts as missing.
                m_playbackContext = m_sound.Play((m_audioSourceProvider as Object) != null ? m_audioSourceProvider : m_audioManager, transform.position);
            }
        }

        public override void Stop()
        {
            if ((m_playbackContext != null) && (m_playbackContext.IsPlaying()))
            {
                m_playbackContext.StopPlayback();
                m_playbackContext = null;
            }
        }
    }
}
