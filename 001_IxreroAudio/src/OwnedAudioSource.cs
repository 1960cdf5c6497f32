using System.Collections.Generic;
using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// Contains an audio source which a <see cref="SoundPlaybackContext"/> wishes to use to play its sound.
    /// <para>This is mostly an internal class used by the audio manager, but it can be access through a <see cref="IAudioSourceProvider"/>, through the <see cref="IAudioSourceProvider.GetAudioSource"/> method.</para>
    /// </summary>
    public class OwnedAudioSource
    {
        /// <summary>
        /// The audio source this object contains
        /// </summary>
        public readonly AudioSource m_source;

        /// <summary>
        /// Gets the volume level the audio source should be.
        /// <para>Could be different from what's set on the AudioSource directly, if it played sounds from multiple <see cref="SoundPlaybackContext"/>s.</para>
        /// <para>
        /// Audio sources could have a fade-in and fade-out component, and the value we read back from the AudioSource Volume property could be artificially lowered if there were possibly multiple sounds all trying to fade. 
        /// <see cref="TargetVolume"/> should represent the true volume we'd end up with if everything was playing with no fade.
        /// </para>
        /// </summary>
        public float TargetVolume { get { return m_targetVolume; } }

        /// <summary>
        /// Set this boolean to prevent this audio source overwriting rolloff parameters (min distance etc).
        /// <para>This done by unchecking the Rolloff parameters in the ISound instance being played.</para>
        /// </summary>
        public bool KeepAudioSourceRolloffProperties
        {
            get;
            set;
        }

        /// <summary>
        /// Set this boolean to prevent this audio source overwriting volume parameters.
        /// <para>This done by unchecking the Volume parameter in the ISound instance being played.</para>
        /// </summary>
        public bool KeepAudioSourceVolumeProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Set this boolean to prevent this audio source overwriting pitch parameters.
        /// <para>This done by unchecking the Pitch parameter in the ISound instance being played.</para>
        /// </summary>
        public bool KeepAudioSourcePitchProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Whether to 'virtually' pause the sound.
        /// </summary>
        public bool IsPaused
        {
            get;
            set;
        }

        private LinkedList<SoundPlaybackContext> m_contexts = new LinkedList<SoundPlaybackContext>();
        private float m_targetVolume = 1.0f;

        public OwnedAudioSource(AudioSource source)
        {
            m_source = source;
        }

        /// <summary>
        /// Let the given <paramref name="context"/> know this audio source is being used by it.
        /// </summary>
        public void AddOwnership(SoundPlaybackContext context)
        {
            // A source can be owned by several contexts at once; RemoveAllOwnership later detaches
            // every one of them.
            m_contexts.AddLast(context);

            // Snapshots the source's current volume as the target, so it should be called before
            // any fade lowers the volume.
            m_targetVolume = m_source.volume;
        }

        /// <summary>
        /// Let all contexts which own this audio source know this audio source is no longer being used by them.
        /// </summary>
        public void RemoveAllOwnership()
        {
            // Each context drops this source from its own list, so the contexts no longer reach
            // this source after release.
            foreach (SoundPlaybackContext context in m_contexts)
            {
                context.RemoveSource(this);
            }

            m_contexts.Clear();
        }

        /// <summary>
        /// A null props leaves every AudioSource setting unchanged.
        /// </summary>
        public void SetupParametersForPlay(ISound.SoundProperties props)
        {
            if (props == null) { return; }

            // Mixer group, priority, doppler, spread, pan and spatial blend are always
            // overwritten; only pitch, volume and rolloff can be kept via the Keep flags.
            m_source.outputAudioMixerGroup = props.m_audioMixerGroup;

            m_source.priority = props.m_priority;
            m_source.dopplerLevel = props.m_dopplerLevel;
            m_source.spread = props.m_spread;
            m_source.panStereo = props.m_stereoPan;
            m_source.spatialBlend = props.m_spatialBlend;

            if (!KeepAudioSourcePitchProperty)
            {
                // Pitch and volume are re-rolled from their ranges on every play, so repeated
                // plays can differ.
                m_source.pitch = props.m_pitch.GetRandomValue();
            }

            if (!KeepAudioSourceVolumeProperty)
            {
                m_source.volume = props.m_volume.GetRandomValue();
            }

            if (!KeepAudioSourceRolloffProperties)
            {
                m_source.rolloffMode = props.m_volumeRolloff;
                m_source.minDistance = props.m_minDistance;
                m_source.maxDistance = props.m_maxDistance;
            }
        }
    }
}
