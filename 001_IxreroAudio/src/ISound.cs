/*
 * Abstract ScriptableObject base for sound assets, with a serializable block of settings for
 * subclasses to use. Play returns a SoundPlaybackContext. PlayInternal takes that context by ref,
 * together with a parent's SoundProperties and a delay, so nested sounds can pass their settings
 * down. SoundProperties can be copied, and can take on a parent's volume, pitch and mixer group
 * through InheritProperties.
 */
using VeltaTix;

using UnityEngine;
using UnityEngine.Audio;

namespace Ixrero.Audio
{
    /// <summary>
    /// ISound serves as a base class for sound assets.
    /// </summary>
    public abstract class ISound : ScriptableObject
    {
        [System.Serializable]
        public class SoundProperties
        {
            public enum ThrottleType
            {
                StopOldest,
                DoNotPlay
            }

            /// <summary>
            /// A minimum and maximum linear volume between 0 and 1; the default pair of 1 and 1
            /// gives a fixed full volume.
            /// </summary>
            [Header("General settings")]
            [Tooltip("Volume in linear scale")]
            [RangedNumberRange(0f, 1f)]
            public RangedFloat m_volume = new RangedFloat(1f, 1f);
            /// <summary>
            /// A multiplier from -3 to 3; the default pair of 1 and 1 leaves pitch unchanged.
            /// </summary>
            [Tooltip("Pitch multiplier")]
            [RangedNumberRange(-3f, 3f)]
            public RangedFloat m_pitch = new RangedFloat(1f, 1f);
            [Tooltip("SoundCues with higher priority will play instead of SoundCues with lower priority when the maximum number of audiosources is reached")]
            [Range(0, 256)]
            public int m_priority = 128;
            /// <summary>
            /// Values between 0 and 1 blend the 2D and 3D behaviour.
            /// </summary>
            [Tooltip("0 means 2D, 1 means 3D")]
            [Range(0f, 1f)]
            public float m_spatialBlend;
            [Tooltip("Stereo pan from left to right. (-1 = 100% left, 0 = center, 1 = 100% right")]
            [Range(-1f, 1f)]
            public float m_stereoPan;

            [Tooltip("Minimum amount of time (in seconds) that needs to elapse since the last time this sound was played before it is played again.")]
            [Range(0f, 60f)]
            public float m_minRepeatTime = 0.1f;

            public AudioMixerGroup m_audioMixerGroup;

            [Tooltip("How many seconds this sound should take to fade in when played")]
            public float m_fadeInTime;
            [Tooltip("How many seconds this sound should take to fade out when stopped")]
            public float m_fadeOutTime;

            /// <summary>
            /// m_throttleType below chooses what happens once this limit is reached; its default is
            /// DoNotPlay.
            /// </summary>
            [Tooltip("Max number of instances of this sound allowed to play simultaneously. 0 means no limit.")]
            [Range(0, 100)]
            public int m_throttle;
            public ThrottleType m_throttleType = ThrottleType.DoNotPlay;

            /// <summary>
            /// The settings from here on take effect as m_spatialBlend moves above 0.
            /// </summary>
            [Header("3D Sound settings")]
            [Tooltip("Specifies how much the pitch is changed based on the relative velocity between audiolistener and AudioSource")]
            [Range(0f, 5f)]
            public float m_dopplerLevel = 1f;

            /// <summary>
            /// Measured in degrees.
            /// </summary>
            [Range(0f, 360f)]
            [Tooltip("Sets the spread of a 3d sound in speaker space")]
            public float m_spread;

            [Tooltip("Which type of rolloff curve to use")]
            public AudioRolloffMode m_volumeRolloff;

            /// <summary>
            /// Together with m_maxDistance, this sets the distances the m_volumeRolloff curve works
            /// between, 1 and 500 by default.
            /// </summary>
            [Tooltip("Within the minDistance, the volume will stay at the loudest possible. Outside of this minDistance it begins to attenuate")]
            public float m_minDistance = 1.0f;
            [Tooltip("Distance the sound reaches before becoming inaudible")]
            public float m_maxDistance = 500.0f;

            /// <summary>
            /// Leaves every field at its declared default.
            /// </summary>
            public SoundProperties()
            {
            }

            /// <summary>
            /// Copies only the settings below; m_minRepeatTime, both fade times and both throttle
            /// fields keep their defaults in the copy. New RangedFloat values are built, so running
            /// InheritProperties on the copy leaves the ranges of props unchanged.
            /// </summary>
            public SoundProperties(SoundProperties props)
            {
                m_volume = new RangedFloat(props.m_volume.m_min, props.m_volume.m_max);
                m_pitch = new RangedFloat(props.m_pitch.m_min, props.m_pitch.m_max);
                m_priority = props.m_priority;
                m_spatialBlend = props.m_spatialBlend;
                m_stereoPan = props.m_stereoPan;
                m_audioMixerGroup = props.m_audioMixerGroup;
                m_dopplerLevel = props.m_dopplerLevel;
                m_spread = props.m_spread;
                m_volumeRolloff = props.m_volumeRolloff;
                m_minDistance = props.m_minDistance;
                m_maxDistance = props.m_maxDistance;
            }

            /// <summary>
            /// Scales this instance's volume and pitch ranges by the parent's, minimum by minimum
            /// and maximum by maximum. For example, a child volume of 0.5 to 1 under a parent of
            /// 0.8 to 0.8 becomes 0.4 to 0.8. Each call multiplies again, so calling it twice with
            /// the same parent applies that parent twice.
            /// </summary>
            public void InheritProperties(SoundProperties parentProperties)
            {
                m_volume.m_min *= parentProperties.m_volume.m_min;
                m_volume.m_max *= parentProperties.m_volume.m_max;

                m_pitch.m_min *= parentProperties.m_pitch.m_min;
                m_pitch.m_max *= parentProperties.m_pitch.m_max;

                // The parent's mixer group replaces this one outright, even when it is null;
                // priority, blend, pan and the 3D settings stay as they were.
                m_audioMixerGroup = parentProperties.m_audioMixerGroup;
            }
        }

        /// <summary>
        /// Plays the sound on the specified audio source,
        /// and position it in 3D space if appropriate
        /// </summary>
        public abstract SoundPlaybackContext Play(IAudioSourceProvider audioSourceProvider, Vector3 position);

        /// <summary>
        /// Loads the sound to memory
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Unloads the sound from memory
        /// </summary>
        public abstract void Unload();

        /// <summary>
        /// Plays the sound on the specified audio source,
        /// and position it in 3D space if appropriate
        /// </summary>
        protected internal abstract void PlayInternal(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, SoundProperties parentSoundProperties, float delay = 0f);

        /// <summary>
        /// Returns true if the sound is a loop or continuous.
        /// </summary>
        protected internal abstract bool IsLoopOrContinuous();
    }
}
