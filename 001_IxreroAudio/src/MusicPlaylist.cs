using System.Collections.Generic;

using VeltaTix;

using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// A ScriptableObject for the MusicPlayer to use to change music
    /// </summary>
    [CreateAssetMenu(menuName = "Ixrero Audio/Music Playlist")]
    public class MusicPlaylist : ScriptableObject
    {
        public enum PlayOrder //Ordering of the Music Playlist
        {
            Sequential,
            Shuffled
        }

        public enum LoopType //Behaviour at end of current clip
        {
            None,
            LoopCue,
            LoopPlaylist
        }

        /// <summary>
        /// The way the next track should transition
        /// </summary>
        public enum TransitionType
        {
            /// <summary>
            /// This track should always start at the first sample
            /// </summary>
            NewClipFromBeginning,
            /// <summary>
            /// Copy the current playback time of the previous clip (or as close as possible to the previous time)
            /// </summary>
            SynchroniseClips
        }

        public PlayOrder m_playOrder;
        public LoopType m_loopType;
        public TransitionType m_transitionType;
        public int CurrentTrackIndex { get; set; }

        public float m_fadeInTime = 3f;
        public float m_fadeOutTime = 3f;
        public bool m_crossfade = true;

        public List<MusicCue> m_tracks = new List<MusicCue>();
        /// <summary>
        /// Track positions in play order; it is only changed for Shuffled playlists.
        /// </summary>
        private List<int> m_order = new List<int>();

        private void OnEnable()
        {
            // -1 means nothing played yet, so the first "next" step gives 0.
            CurrentTrackIndex = -1;
            CreateTrackOrder();
            ReShuffle();
        }

        //The order of the tracks in the playlist is stored in a list
        private void CreateTrackOrder()
        {
            m_order.Clear();
            for (var i = 0; i < m_tracks.Count; ++i)
            {
                m_order.Add(i);
            }
        }

        //If playOrder == Shuffled, reshuffles the playlist, else does nothing
        public void ReShuffle()
        {
            if (m_playOrder != PlayOrder.Shuffled)
            {
                return;
            }

            // Rebuilt from the current tracks, so tracks added after OnEnable are shuffled too.
            CreateTrackOrder();

            // Draws without replacement so every index appears once, in random order.
            var shuffledIndexes = new List<int>();
            while (m_order.Count > 0)
            {
                var index = Random.Range(0, m_order.Count);
                shuffledIndexes.Add(m_order[index]);
                m_order.RemoveAt(index);
            }
            m_order = shuffledIndexes;
        }

        //A track just added to m_tracks at index takes the same position in a shuffled play order
        public void AddToTrackOrder(int index)
        {
            if (m_playOrder != PlayOrder.Shuffled)
            {
                return;
            }
            for (var i = 0; i < m_order.Count; ++i)
            {
                if (m_order[i] >= index)
                {
                    m_order[i]++;
                }
            }
            m_order.Insert(index, index);
        }

        //Goes to specified clip (or next in playlist if -1), checks loop type to work out next clip region
        public MusicCue GetClip(int index = -1)
        {
            if (index == -1)
            {
                switch (m_loopType)
                {
                    case LoopType.None:
                        CurrentTrackIndex += 1;
                        break;
                    case LoopType.LoopPlaylist:
                        // Wraps to the start: with 3 tracks, index 2 goes to 0. An empty list
                        // divides by zero.
                        CurrentTrackIndex = (CurrentTrackIndex + 1) % m_tracks.Count;
                        break;
                    case LoopType.LoopCue:
                        // A looping cue stays on its index; it only leaves -1 for the first play.
                        if (CurrentTrackIndex == -1)
                        {
                            CurrentTrackIndex = 0;
                        }
                        break;
                    default:
                        return null;
                }
            }
            else
            {
                CurrentTrackIndex = index;
            }

            // Past the end means the playlist has finished; the caller gets null.
            if (CurrentTrackIndex >= m_tracks.Count)
            {
                return null;
            }

            var trackIndex = CurrentTrackIndex; //m_playOrder == Sequential
            if (m_playOrder == PlayOrder.Shuffled)
            {
                // Maps a position in play order to the track list index.
                trackIndex = m_order[CurrentTrackIndex];//Get next track from shuffled playlist
            }

            return m_tracks[trackIndex];
        }

        /// <summary>
        /// Same tracks regardless of order; duplicates are only compared by total count.
        /// </summary>
        public bool ContainsSameTracks(MusicPlaylist playlist)
        {
            foreach (var cue in playlist.m_tracks)
            {
                if (!m_tracks.Contains(cue))
                {
                    return false;
                }
            }
            return m_tracks.Count == playlist.m_tracks.Count;
        }
    }
}
