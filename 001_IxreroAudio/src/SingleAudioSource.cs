using UnityEngine;
using VeltaTix;

namespace Ixrero.Audio
{
    /// <summary>
    /// Represents a single, physical audio source.
    /// <para>Audio sources are used by <see cref="ISound"/> classes to run the playback.</para>
    /// <para>Use as a <see cref="IAudioSourceProvider"/> to trigger manual playback of sounds through, for example, <see cref="SoundClip.Play(IAudioSourceProvider, Vector3)"/>.</para>
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SingleAudioSource : MonoBehaviour, IAudioSourceProvider
    {
        [Tooltip("If true, the associated audio source's rolloff properties won't be overridden (i.e. left as configured on the AudioSource component in editor).")]
        public bool m_keepRolloffProperties;
        
        /// <summary>
        /// Setting Pitch or Volume directly also locks that property, so later sounds played here
        /// stop overriding it.
        /// </summary>
        public float Pitch
        {
            get
            {
                return Source.m_source.pitch;
            }
            set
            {
                Source.KeepAudioSourcePitchProperty = true;
                Source.m_source.pitch = value;
            }
        }

        public float Volume
        {
            get
            {
                return Source.m_source.volume;
            }
            set
            {
                Source.KeepAudioSourceVolumeProperty = true;
                Source.m_source.volume = value;
            }
        }

        private OwnedAudioSource m_source = null;
        private bool m_isInitialised;
        /// <summary>
        /// Lazily initialises on first access, so any member using Source works even before
        /// Awake-order dependencies settle.
        /// </summary>
        private OwnedAudioSource Source
        {
            get
            {
                Initialise();
                return m_source;
            }
        }

        private void Initialise()
        {
            if (m_isInitialised) { return; }

            var sourceComponent = GetComponent<AudioSource>();

            sourceComponent.playOnAwake = false;
            // The source starts muted when the manager reports audio disabled.
            sourceComponent.mute = AudioManager.Instance && !AudioManager.Instance.IsAudioEnabled;
            m_source = new OwnedAudioSource(sourceComponent);

            //It can be desirable to leave the rollout properties as configured in the inspector. 
            //If we're overriding rollout mode and min/max distance for every sound played regardless, it means sounds will never use the values in the inspector.
            m_source.KeepAudioSourceRolloffProperties = m_keepRolloffProperties;

            // The flag is set before subscribing, so re-entrant access through Source cannot
            // initialise twice.
            m_isInitialised = true;

            if (AudioManager.Instance)
            {
                AudioManager.Instance.OnAudioPaused += OnPause;
            }
        }

        private void OnDestroy()
        {
            // Releases ownership so contexts stop holding a destroyed source; note this
            // initialises the source if it never was.
            Source.RemoveAllOwnership();

            if (AudioManager.Instance)
            {
                AudioManager.Instance.OnAudioPaused -= OnPause;
            }
        }

        public OwnedAudioSource GetAudioSource()
        {
            return Source;
        }

        ICoroutineWrapper IAudioSourceProvider.StartCoroutine(System.Collections.IEnumerator routine)
        {
            return new CoroutineWrapperEngine
            {
                Coroutine = StartCoroutine(routine)
            };
        }

        public void StopCoroutine(ICoroutineWrapper coroutine)
        {
            CoroutineWrapperEngine engineCoroutine = coroutine as CoroutineWrapperEngine;

            // Only wrappers created by this class's StartCoroutine carry an engine coroutine;
            // anything else is ignored with a warning.
            if ((engineCoroutine == null) || (engineCoroutine.Coroutine == null))
            {
                Debug.LogWarning("Trying to stop a null coroutine");
                return;
            }

            StopCoroutine(engineCoroutine.Coroutine);
        }

        /// <summary>
        /// Follows the manager's global pause, pausing and resuming rather than stopping so
        /// playback position is kept.
        /// </summary>
        private void OnPause(bool pause)
        {
            if(pause)
            {
                Source.m_source.Pause();
                return;
            }
            
            Source.m_source.UnPause();
        }
    }
}
