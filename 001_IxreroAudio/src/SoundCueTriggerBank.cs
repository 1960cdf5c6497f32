/*
 * Plays a named sound from a fixed set, always through the audio manager at this object's
 * position. Awake indexes the sounds by asset name, Play(string) selects one and then calls the
 * base Play, and the last returned context is kept for Stop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrero.Audio
{
    public class SoundCueTriggerBank : SoundTrigger
    {
        public ISound [] m_sounds;

        private AudioManager m_audioManager;
        private SoundPlaybackContext m_playbackContext;
        private ISound m_selectedSound;
        private Dictionary<string, ISound> m_soundBank = new Dictionary<string, ISound>();

        protected override void Awake()
        {
            foreach(ISound sound in m_sounds)
            {
                // A duplicate name makes Dictionary.Add throw an ArgumentException.
                m_soundBank.Add(sound.name, sound);
            }
            base.Awake();
        }

        protected override void OnEnable()
        {
            m_audioManager = AudioManager.Instance;
            m_coroutineRunner = m_audioManager;
            base.OnEnable();
        }

        protected override void PlayInternal()
        {
            if (m_selectedSound != null)
            {
                m_playbackContext = m_selectedSound.Play(m_audioManager, transform.position);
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

        public void Play(string sound)
        {
            // A name not in the bank sets m_selectedSound to null, so nothing plays and any
            // earlier selection is cleared.
            m_soundBank.TryGetValue(sound, out m_selectedSound);
            
            if (m_selectedSound != null)
            {
               Play();
            }
        }
    }
}
