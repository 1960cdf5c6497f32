/*
 * Starts a MusicPlaylist on the scene's MusicPlayer when the SoundTrigger fires, and stops it with
 * a fade-out.
 */
using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// Trigger to play a MusicPlaylist.
    /// </summary>
    public class MusicPlaylistTrigger : SoundTrigger
    {
        public MusicPlaylist m_playlist;

        [Tooltip("Time (in seconds) to fade in this music track.")]
        public float m_fadeInTime;
        [Tooltip("Time (in seconds) to fade out the currently playing music track.")]
        public float m_fadeOutTime;
        [Tooltip("If checked, both this track and the currently playing music track will fade in and out at the same time. Otherwise they will do so one after the other.")]
        public bool m_crossfade;

        private MusicPlayer m_player;

        protected override void OnEnable()
        {
            m_player = MusicPlayer.Instance;
            m_coroutineRunner = m_player;
            base.OnEnable();
        }

        protected override void PlayInternal()
        {
            if (m_player != null)
            {
                // The player copies the tracks and settings into its own playlist, so later edits
                // to m_playlist take effect only on the next trigger. These fade values cover only
                // this first change; later tracks use the playlist's own times.
                m_player.Play(m_playlist, m_fadeInTime, m_fadeOutTime, m_crossfade);
            }
        }

        public override void Stop()
        {
            if (m_player != null)
            {
                m_player.StopPlayback(m_fadeOutTime);
            }
        }
    }
}
