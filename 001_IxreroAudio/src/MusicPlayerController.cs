/*
 * Applies one MusicPlayer change, chosen in the inspector, when the component starts, and another
 * when it is destroyed. Both changes go through HandleChange to the public methods, and each of
 * those checks for a player first.
 */
using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// Allows you to stop or skip tracks of the MusicPlayer when this component is created
    /// and when it is destroyed.
    /// </summary>
    public class MusicPlayerController : MonoBehaviour
    {
        public enum MusicPlayerChange
        {
            None,
            StopPlayback,
            PlayNextTrack,
            PlayPreviousTrack
        }

        [Tooltip("Select the change to make to the MusicPlayer when this component is created")]
        public MusicPlayerChange m_changeOnStart;

        [Tooltip("Select the change to make to the MusicPlayer when this component is destroyed")]
        public MusicPlayerChange m_changeOnDestroy;

        /// <summary>
        /// Used only by StopPlayback; the next and previous track changes fade with the playlist's
        /// own times.
        /// </summary>
        [Tooltip("Time (in seconds) to fade out the currently playing music track.")]
        public float m_fadeOutTime;

        private MusicPlayer m_player;

        private void Start()
        {
            // Set only here, so a component destroyed before Start runs skips its destroy change.
            m_player = MusicPlayer.Instance;
            HandleChange(m_changeOnStart);
        }

        private void OnDestroy()
        {
            HandleChange(m_changeOnDestroy);
        }

        private void HandleChange(MusicPlayerChange change)
        {
            switch (change)
            {
                case MusicPlayerChange.StopPlayback:
                    StopPlayback();
                    break;
                case MusicPlayerChange.PlayNextTrack:
                    PlayNextTrack();
                    break;
                case MusicPlayerChange.PlayPreviousTrack:
                    PlayPreviousTrack();
                    break;
                // None falls through to here and changes nothing.
                default:
                    break;
            }
        }

        public void StopPlayback()
        {
            if (m_player != null)
            {
                m_player.StopPlayback(m_fadeOutTime);
            }
        }

        public void PlayNextTrack()
        {
            if (m_player != null)
            {
                // Once the index passes the last track, this returns false and changes nothing.
                m_player.PlayNextTrack();
            }
        }

        public void PlayPreviousTrack()
        {
            if (m_player != null)
            {
                // At the first track, this wraps around to the last track.
                m_player.PlayPreviousTrack();
            }
        }
    }
}
