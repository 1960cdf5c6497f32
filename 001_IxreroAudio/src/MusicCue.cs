using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;

namespace Ixrero.Audio
{
    /// <summary>
    /// A ScriptableObject holding information about music tracks.
    /// </summary>
    [CreateAssetMenu(menuName = "Ixrero Audio/Music Cue")]
    public class MusicCue : SoundClip
    {
        public AudioMixerGroup m_audioMixerGroup;

        [Range(0f, 1f)]
        [Tooltip("Volume in linear scale")]
        public float m_volume = 1f;

        /// <summary>
        /// Start in samples, not seconds, used only while PlayCount is 0.
        /// </summary>
        [Tooltip("On first play, the MusicCue will start at the sample count specified here")]
        public int m_firstPlaySampleCountStartPoint;
        /// <summary>
        /// Used once the cue has played before; an empty list starts at time 0.
        /// </summary>
        [Tooltip("On all plays (other than the first), the MusicCue will start at a randomly selected sample count from this list")]
        public List<int> m_possibleSampleCountStartPoints = new List<int>();

        public int PlayCount { get; set; } //Number of times a SoundCue has been played (start from 0)

        /// <summary>
        /// Resets the count whenever the asset is enabled, so the first-play start point applies
        /// again.
        /// </summary>
        private void OnEnable()
        {
            PlayCount = 0;
        }
    }
}
