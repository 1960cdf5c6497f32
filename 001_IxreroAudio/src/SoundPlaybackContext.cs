using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VeltaTix;


namespace Ixrero.Audio
{
    /// <summary>
    /// A live context which represents the runtime for a sound implementation.
    /// <para>One of these is created each time a <see cref="ISound"/> is played.</para>
    /// <para>Two <see cref="ISound"/>, when played, will produce two different instances of this context.</para>
    /// <para>However, a <see cref="SoundCue"/> playing multiple <see cref="ISound"/>s may generate a hierarchy of several <see cref="SoundPlaybackContext"/>s.</para>
    /// </summary>
    public class SoundPlaybackContext
    {
        private IAudioSourceProvider m_audioProvider = null;
        public IAudioSourceProvider AudioProvider
        {
            get { return m_audioProvider; }
        }
        private List<SoundPlaybackContext> m_children = null;
        private readonly List<OwnedAudioSource> m_sources = new List<OwnedAudioSource>();

        private readonly List<ICoroutineWrapper> m_continuousRetriggerCoroutines = new List<ICoroutineWrapper>();
        private ISound.SoundProperties m_properties = null;
        private ICoroutineWrapper m_fadeInCoroutine;
        private float m_fadeOutTime = 0;
        private float m_volumePercentage = 1f;
        private float m_volume = 1f;


        public SoundPlaybackContext(IAudioSourceProvider audioSourceProvider)
        {
            m_audioProvider = audioSourceProvider;
        }

        /// <summary>
        /// Adds a audio source to this context so it can be served. It also registers this context as having taken ownership of the audio source.
        /// </summary>
        public void AddSource(OwnedAudioSource source)
        {
            source.AddOwnership(this);
            m_sources.Add(source);
        }

        /// <summary>
        /// Record a coroutine on this context that's responsible for continuous retriggering of this context.
        /// <para>That coroutine is maintained so that we can stop it when stopping playback.</para>
        /// </summary>
        public void AddRetriggerCoroutine(ICoroutineWrapper wrapper)
        {
            m_continuousRetriggerCoroutines.Add(wrapper);
        }

        /// <summary>
        /// This context is done playing. Tidy-up, stop playback, etc.
        /// </summary>
        public void StopPlayback()
        {
            // Equals(null) catches destroyed Unity objects, which are not reference-null.
            bool isProviderInvalid = (m_audioProvider == null) || m_audioProvider.Equals(null);

            if ((m_fadeInCoroutine != null) && !isProviderInvalid)
            {
                //If currently fading in but we want do stop playback - stop fade-in
                m_audioProvider.StopCoroutine(m_fadeInCoroutine);
                m_fadeInCoroutine = null;
            }

            // With a fade-out and a live provider, sources are stopped by the fade when it
            // finishes; otherwise they stop at once.
            if (m_fadeOutTime > 0 && !isProviderInvalid)
            {
                m_audioProvider.StartCoroutine(Fade(m_fadeOutTime, false));
            }
            else
            {
                // Stop sources
                StopSources();
            }
        }

        private void StopSources()
        {
            //Tell the source to stop playing this context
            foreach (OwnedAudioSource source in m_sources)
            {
                if (source.m_source != null)
                {
                    source.m_source.Stop();
                }
            }

            //Tell our children to stop themselves
            if (m_children != null)
            {
                foreach (SoundPlaybackContext childContext in m_children)
                {
                    childContext.StopPlayback();
                }
            }

            // Retrigger coroutines are forgotten even when the provider is gone, so IsPlaying then
            // no longer reports them as playing.
            if(m_audioProvider != null && m_audioProvider.Equals(null) == false) {
                //Stop our continuous retriggering
                foreach (ICoroutineWrapper wrapper in m_continuousRetriggerCoroutines)
                {
                    m_audioProvider.StopCoroutine(wrapper);
                }
            }

            m_continuousRetriggerCoroutines.Clear();
        }

        public void Initialise(ISound.SoundProperties property)
        {
            m_properties = property;
            // Requires a non-null property; fade times are taken from it once here.
            m_fadeOutTime = m_properties.m_fadeOutTime;
            m_volume = property.m_volume.GetRandomValue();
            if (m_fadeInCoroutine != null)
            {
                //Stop existing fade-in
                m_audioProvider.StopCoroutine(m_fadeInCoroutine);
                m_fadeInCoroutine = null;
            }
            if (m_properties.m_fadeInTime > 0)
            {
                m_fadeInCoroutine = m_audioProvider.StartCoroutine(Fade(m_properties.m_fadeInTime, true));
            }
        }

        public void SetVolume(float volume)
        {
            m_volume = volume;
            UpdateVolumePercentage(1f);
        }

        /// <summary>
        /// Children receive the already-scaled volume, so volumes multiply down the hierarchy.
        /// </summary>
        protected void UpdateVolumePercentage(float parentVolumePercent)
        {
            float volume = parentVolumePercent * m_volume;
            foreach (OwnedAudioSource source in m_sources)
            {                
                source.m_source.volume = volume;
            }

            if (m_children != null)
            {
                foreach (SoundPlaybackContext childContext in m_children)
                {
                    childContext.UpdateVolumePercentage(volume);
                }
            }

        }

        private IEnumerator Fade(float fadeTime, bool fadeIn)
        {
            float endPercentage = fadeIn ? 1f : 0f;
            // Example: fadeTime 2 gives 0.5 per second, taking about 2 seconds from 0 to 1.
            float percentageDeltaPerSecond = 1 / fadeTime;
            if(fadeIn)
            {
                m_volumePercentage = 0f;
                UpdateVolumePercentage(m_volumePercentage);
            }
            else
            {
                // Fade-out starts from the current level, so a full fade-out takes fadeTime.
                percentageDeltaPerSecond *= -1f;
            }
            
            //While un addressed fade distance
            while((fadeIn && m_volumePercentage < endPercentage) || (!fadeIn && m_volumePercentage > endPercentage))
            {
                // Waits a frame before each step, so the first change happens one frame after the
                // fade starts.
                yield return null;

                float deltaTime = Time.deltaTime;
                m_volumePercentage += deltaTime * percentageDeltaPerSecond;
                UpdateVolumePercentage(m_volumePercentage);
            }

            //Set precise final output volume
            m_volumePercentage = endPercentage;
            UpdateVolumePercentage(m_volumePercentage);

            if (fadeIn)
            {
                m_fadeInCoroutine = null;
            }
            else
            {
                StopSources();
            }
        }

        /// <summary>
        /// Is this context still playing?
        /// </summary>
        public bool IsPlaying()
        {
            // Any retrigger coroutine counts as playing, even between retriggers with silent
            // sources.
            if (m_continuousRetriggerCoroutines.Count > 0)
            {
                //Sound has continuous retriggering. So must be trying to keep playing.
                return true;
            }

            //Check all audio sources that we're known to be playing from
            foreach (OwnedAudioSource source in m_sources)
            {
                // A null source is skipped.
                if (source != null && source.m_source.isPlaying)
                {
                    return true;
                }
            }

            //Check children SoundPlaybackContexts
            if (m_children != null)
            {
                foreach (SoundPlaybackContext child in m_children)
                {
                    if (child.IsPlaying())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Let all children and inherited audio sources know they should no longer reference this context, as they'll continue on without it.
        /// </summary>
        public void RemoveSource(OwnedAudioSource source)
        {
            m_sources.Remove(source);
        }

        /// <summary>
        /// Shift a context as a child to another.
        /// Needed because SoundCues need a context, but then route their playback to their own child ISounds.
        /// In that case, the top-level context must become aware of its lower-level child contexts to play/stop correctly.
        /// </summary>
        public void AddChildContext(SoundPlaybackContext childContext)
        {
            if (m_children == null)
            {
                m_children = new List<SoundPlaybackContext>();
            }

            m_children.Add(childContext);
        }
    }
}
