/*
 * Plays a set of child sounds as one cue, choosing which element plays by a weighted random pick
 * with a recent-history exclusion, by a wrapping or clamped sequence, or by playing all of them at
 * once. PlayInternal first applies the minimum repeat time and the instance throttle. It then
 * creates one playback context that every chosen element plays into, and either attaches that
 * context under the caller's context or hands it back as the root. Play is the top-level entry
 * point and afterwards applies fade and volume from the cue's own properties. Picking state (last
 * index, history ring, last play time) lives on the cue instance, so every play of this instance
 * shares it.
 */
using VeltaTix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrero.Audio
{
    /// <summary>
    /// Sound implementation for a collection of different sounds to be played.
    /// <para>For example a collection of footstep noises that are played on random rotation when a footstep occurs.</para>
    /// </summary>
    [CreateAssetMenu(menuName = "Ixrero Audio/Sound Cue")]
    public class SoundCue : ISound
    {
        /// <summary>
        /// Cue-level properties. They supply the minimum repeat time and the throttle and, for a
        /// top-level Play, the fade and volume. They are merged into what child elements receive
        /// unless an element ignores parent properties.
        /// </summary>
        public SoundProperties m_soundProperties;

        //----------------------------------------------------------------------------------------------
        public enum PlaybackMode
        {
            Step,
            /// <summary>
            /// Only takes effect together with PlaybackType.PlayAll (see IsLoopOrContinuous), where
            /// it drives retriggering of elements that do not loop by themselves.
            /// </summary>
            Continuous
        }

        /// <summary>
        /// Defines the playback type for a list of <see cref="ISound"/>.
        /// </summary>
        public enum PlaybackType
        {
            Random,
            Sequential,
            SequentialRepeatLast,
            PlayAll
        }

        [System.Serializable]
        public class SoundCueElement
        {
            [Tooltip("The sound to use")]
            public ISound m_sound;
            [Tooltip("If left unchecked, volume and pitch will be multiplied from parent values and parent mixer group will be used. All other properties remain unchanged regardless.")]
            public bool m_ignoreParentProperties;
            /// <summary>
            /// Weights are summed only over the elements still allowed by the random history; if
            /// that sum is 0, the pick falls back to a uniform choice over all elements.
            /// </summary>
            [Tooltip("Arbitrary weight, relative to other sibling elements of this sound cue. Larger weight means higher chance to play than other elements.")]
            public int m_weighting = 1;
            /// <summary>
            /// Compared against Random.value by PlayElement on every request; a value of exactly 0
            /// is rejected separately.
            /// </summary>
            [Range(0, 1), Tooltip("When this element is requested to play, this determines its percentage chance to *actually* be triggered. (meaning it may not play if chance is less than 1)")]
            public float m_chanceToPlay = 1;
            /// <summary>
            /// Rolled once per play and added to any delay passed down from the parent; continuous
            /// retriggering rolls it again between repeats.
            /// </summary>
            [Tooltip("Delay (in seconds) before the sound will start playing once triggered")]
            public RangedFloat m_delay = new RangedFloat(0, 0);
        }

        /// <summary>
        /// A list of sound elements in this sound cue.
        /// </summary>
        public List<SoundCueElement> m_elements = new List<SoundCueElement>();

        [Space]
        [Header("Playback")]
        [Tooltip("Method used to pick which sound to play when triggered")]
        public PlaybackType m_playbackType;

        /// <summary>
        /// A length of 0 gives plain weighted random picking with no exclusion.
        /// </summary>
        [Tooltip("In random playback, avoid playing recently played sounds. This number defines how long 'recently played' is. Should be LESS than the number of Elements - 1, otherwise it'll tend to cycle.")]
        public int m_randomHistoryLength = 0;

        /// <summary>
        /// Measured in unscaled seconds since LastPlayTime; a longer gap restarts sequential
        /// playback at element 0.
        /// </summary>
        [Tooltip("If set to 0 or lower, the sequence will never reset.")]
        public float m_sequenceResetDelay = 0.0f;

        public PlaybackMode m_playbackMode;

        /// <summary>
        /// Starts at -1 so that the first sequential advance lands on element 0.
        /// </summary>
        protected int m_lastPlayedIndex = -1;

        #region Internal Playback Management

        /// <summary>
        /// Running list of current playback instances.
        /// <para>Used to count running instances to enforce throttling, and to auto-cleanup unused instances.</para>
        /// </summary>
        private LinkedList<SoundPlaybackContext> m_playingInstances = new LinkedList<SoundPlaybackContext>();

        /// <summary>
        /// Scratch buffer of candidate element indices; only its first possibleChoiceCount entries
        /// are valid for the current pick.
        /// </summary>
        private int[] m_randomPicks = null;
        /// <summary>
        /// Ring of recently picked indices; -1 marks an empty slot because 0 is a real element
        /// index.
        /// </summary>
        private int[] m_randomHistory = null;
        /// <summary>
        /// Grows on every recorded pick and is taken modulo the history length when writing, so the
        /// oldest entry is overwritten first.
        /// </summary>
        private int m_randomHistoryCursor = 0;

        public float LastPlayTime
        {
            get;
            protected set;
        }
        private float CurrentTime
        {
            // Unscaled time, so the repeat limit and the sequence reset delay keep counting when
            // Time.timeScale is 0 or changed.
            get { return Time.unscaledTime; }
        }

        #endregion
        //----------------------------------------------------------------------------------------------
        #region Public API

        private void OnEnable()
        {
            ResetState();
        }

        public void ResetState()
        {
            // With float.MinValue, LastPlayTime plus the minimum repeat time stays far below any
            // current time, so the first play after enabling is never blocked and counts as a
            // sequence reset.
            LastPlayTime = float.MinValue;
        }

        public override SoundPlaybackContext Play(IAudioSourceProvider audioSourceProvider, Vector3 position)
        {
            SoundPlaybackContext context = null;
            PlayInternal(audioSourceProvider, position, ref context, null);
            // The context stays null when the play was blocked by repeat time, by the throttle or
            // by an empty element list; only a real root context receives the fade-in and the cue
            // volume.
            if (context != null)
            {
                context.Initialise(m_soundProperties);
            }
            return context;
        }

        protected internal override void PlayInternal(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext parentContext, SoundProperties parentSoundProperties, float delay = 0)
        {
            // Example: with m_minRepeatTime 0.2 and a last play at 10.0, a request at 10.1 gives
            // 10.2 > 10.1 and is dropped silently.
            if (LastPlayTime + m_soundProperties.m_minRepeatTime > CurrentTime)
            {
                return;
            }

            // Throttle of 0 or less disables the instance limit; finished instances are then
            // dropped on every play.
            if (m_playingInstances.Count >= m_soundProperties.m_throttle)
            {
                //Drop instances that have finished playing
                LinkedListNode<SoundPlaybackContext> node = m_playingInstances.First;
                // Next is read before a possible Remove because a removed node is detached and its
                // Next becomes null.
                while (node != null)
                {
                    LinkedListNode<SoundPlaybackContext> nextNode = node.Next;
                    if (!node.Value.IsPlaying())
                    {
                        m_playingInstances.Remove(node);
                    }
                    node = nextNode;
                }

                // Example: with a throttle of 2 and two instances still playing, StopOldest stops
                // and forgets the first-added instance and playback goes ahead; any other throttle
                // type refuses the new play.
                if ((m_soundProperties.m_throttle > 0) && (m_playingInstances.Count >= m_soundProperties.m_throttle))
                {
                    if (m_soundProperties.m_throttleType != SoundProperties.ThrottleType.StopOldest)
                    {
                        return;
                    }

                    m_playingInstances.First.Value.StopPlayback();
                    m_playingInstances.RemoveFirst();
                }
            }

            // Checked after throttling, so a cue with no elements can still prune or stop
            // instances before it warns.
            if (m_elements.Count == 0)
            {
                Debug.LogWarning("No elements to play", this);
                return;
            }

            // A fresh context for each play; since it is already non-null, elements add their
            // sources or child contexts to it through the ref parameter.
            SoundPlaybackContext context = new SoundPlaybackContext(audioSourceProvider);

            switch (m_playbackType)
            {
                case PlaybackType.Random:
                    PlayRandomElement(audioSourceProvider, position, ref context, parentSoundProperties, delay);
                    break;
                case PlaybackType.PlayAll:
                    PlayAllElements(audioSourceProvider, position, ref context, parentSoundProperties, delay);
                    break;
                case PlaybackType.Sequential:
                case PlaybackType.SequentialRepeatLast:
                    PlayNextElement(audioSourceProvider, position, ref context, parentSoundProperties, (m_playbackType == PlaybackType.SequentialRepeatLast), delay);
                    break;
            }

            // Recorded even when every element was skipped by its chance to play; such an empty
            // context reports not playing and is pruned at the next throttle check.
            m_playingInstances.AddLast(context);

            // Top-level calls get this context back through the ref parameter; nested calls attach
            // it so the parent can stop it and include it in IsPlaying.
            if (parentContext == null)
            {
                parentContext = context;
            }
            else
            {
                parentContext.AddChildContext(context);
            }

            // Updated on every play that passed the checks, whether or not an element actually
            // sounded.
            LastPlayTime = CurrentTime;
        }

        private void PlayRandomElement(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, SoundProperties parentProperties, float delay)
        {
            CheckRandomSoundHistoryBuffers();

            // Candidates are all indices not found in the history ring.
            int possibleChoiceCount = 0;
            for (int i = 0; i < m_elements.Count; ++i)
            {
                //Check history
                if (System.Array.IndexOf(m_randomHistory, i) == -1)
                {
                    m_randomPicks[possibleChoiceCount] = i;
                    ++possibleChoiceCount;
                }
            }

            // Happens when the history covers every element; the history is then cleared and all
            // elements become candidates again.
            if (possibleChoiceCount == 0)
            {
                //Reset our history, all elements are blocked by history.
                for (int i = 0; i < m_randomHistory.Length; ++i)
                {
                    m_randomHistory[i] = -1;
                }
                for (int i = 0; i < m_elements.Count; ++i)
                {
                    m_randomPicks[possibleChoiceCount] = i;
                    ++possibleChoiceCount;
                }
            }
                        
            int totalWeight = 0;
            for (int i = 0; i < possibleChoiceCount; ++i)
            {
                totalWeight += m_elements[m_randomPicks[i]].m_weighting;
            }

            if (totalWeight == 0)
            {
                // This fallback picks from all elements rather than the history candidates and
                // records nothing in the history.
                Debug.LogWarning("Total weight of all SoundCue elements is 0");
                PlayElement(audioSourceProvider, position, UnityEngine.Random.Range(0, m_elements.Count), ref context, parentProperties, delay);

                return;
            }

            // Random.Range on ints excludes the upper bound, so the roll runs from 0 to
            // totalWeight - 1.
            int weightRoll = UnityEngine.Random.Range(0, totalWeight);

            // Walks the candidates, subtracting each weight until the roll goes negative. Example:
            // candidates 0 and 1 with weights 1 and 3 give a total of 4; roll 0 ends on element 0,
            // and rolls 1 to 3 end on element 1, a 1-in-4 versus 3-in-4 split.
            int idx = -1;
            while (weightRoll >= 0)
            {
                idx++;
                weightRoll -= m_elements[m_randomPicks[idx]].m_weighting;
            }

            int randomIndex = m_randomPicks[idx];

            // A history length of 0 skips recording, so no element is ever excluded.
            if (m_randomHistory.Length > 0)
            {
                m_randomHistory[m_randomHistoryCursor % m_randomHistory.Length] = randomIndex;
                ++m_randomHistoryCursor;
            }

            PlayElement(audioSourceProvider, position, randomIndex, ref context, parentProperties, delay);
        }

        private void PlayAllElements(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, SoundProperties parentProperties, float delay)
        {
            for (int i = 0; i < m_elements.Count; i++)
            {
                PlayElement(audioSourceProvider, position, i, ref context, parentProperties, delay);
            }
        }

        private void PlayNextElement(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, SoundProperties parentProperties, bool repeatLast, float delay)
        {
            // Also true on the first play after ResetState, because the gap from float.MinValue
            // exceeds any positive delay.
            if ((m_sequenceResetDelay > 0.0f) && ((CurrentTime - LastPlayTime) > m_sequenceResetDelay))
            {
                m_lastPlayedIndex = 0;
            }
            else
            {
                m_lastPlayedIndex++;

                // Example with 3 elements at index 2: the increment gives 3, which becomes 2 when
                // repeating the last element and 0 otherwise.
                if (m_lastPlayedIndex >= m_elements.Count)
                {
                    m_lastPlayedIndex = repeatLast ? m_elements.Count - 1 : 0;
                }
            }

            PlayElement(audioSourceProvider, position, m_lastPlayedIndex, ref context, parentProperties, delay);
        }

        private void PlayElement(IAudioSourceProvider audioSourceProvider, Vector3 position, int elementIndex, ref SoundPlaybackContext context, SoundProperties parentProperties, float delay)
        {
            SoundCueElement element = m_elements[elementIndex];

            // Random.value can return exactly 0, so a chance of 0 is excluded explicitly; a chance
            // of 1 always passes because Random.value never exceeds 1.
            if ((element == null) || (element.m_sound == null) || (element.m_chanceToPlay == 0.0f) || (element.m_chanceToPlay < Random.value))
            {
                return;
            }

            SoundProperties props = null;

            // Ignoring parent properties leaves props null. For a clip element,
            // OwnedAudioSource.SetupParametersForPlay then returns early and the audio source
            // keeps its existing settings.
            if (!element.m_ignoreParentProperties)
            {
                props = CreateAggregateSoundProperties(parentProperties);
            }

            float delayToAdd = delay + element.m_delay.GetRandomValue();
            PlayElement(audioSourceProvider, position, element, ref context, props, delayToAdd);

            // Only a continuous PlayAll cue retriggers, and only for elements that do not loop or
            // continue by themselves. The coroutine runs on the provider and is stored on the
            // context, so StopSources can stop it and IsPlaying keeps reporting true.
            if (IsLoopOrContinuous() && !element.m_sound.IsLoopOrContinuous())
            {
                IEnumerator retriggerRoutine = ContinuousRetrigger(audioSourceProvider, position, element, context, props, delayToAdd);
                context.AddRetriggerCoroutine(audioSourceProvider.StartCoroutine(retriggerRoutine));
            }
        }

        private void PlayElement(IAudioSourceProvider audioSourceProvider, Vector3 position, SoundCueElement element, ref SoundPlaybackContext context, SoundProperties properties, float startDelay)
        {
            element.m_sound.PlayInternal(audioSourceProvider, position, ref context, properties, startDelay);
        }

        private IEnumerator ContinuousRetrigger(IAudioSourceProvider audioSourceProvider, Vector3 position, SoundCueElement element, SoundPlaybackContext context, SoundProperties parentProperties, float startDelay)
        {
            //Initial subsequent delay
            yield return new WaitForSeconds(startDelay);

            //Pessimistic duration = So at least there is no audio overlap in all cases - possibly a gap.
            float playTime = 0;
            // An exact type check: only a plain SoundClip supplies a length, and any other sound
            // repeats with a gap of just the element delay.
            if (element.m_sound.GetType() == typeof(SoundClip))
            {
                SoundClip clip = element.m_sound as SoundClip;
                playTime = clip.m_audioClip.length;
            }

            while (true)
            {
                // Example: a 2 s clip with an element delay of 0.5 to 1 replays every 2.5 to 3 s
                // after its first start. Chance to play is not rolled again here because the
                // element overload is called directly.
                yield return new WaitForSeconds(playTime + element.m_delay.GetRandomValue());
                PlayElement(audioSourceProvider, position, element, ref context, parentProperties, 0);
            }
        }

        private SoundProperties CreateAggregateSoundProperties(SoundProperties parentSoundProperties)
        {
            if (parentSoundProperties == null)
            {
                // Without a parent, the cue's own properties object is returned as it is, not a
                // new one.
                return m_soundProperties;
            }
            else if ((parentSoundProperties != null) && (m_soundProperties == null))
            {
                return parentSoundProperties;
            }

            // InheritProperties is called on a new SoundProperties built from this cue's
            // properties, not on m_soundProperties itself.
            SoundProperties aggregateSoundProperties = new SoundProperties(m_soundProperties);
            aggregateSoundProperties.InheritProperties(parentSoundProperties);

            return aggregateSoundProperties;
        }

        protected internal override bool IsLoopOrContinuous()
        {
            // Continuous mode with Random or Sequential playback is not treated as continuous.
            return (m_playbackType == PlaybackType.PlayAll) && (m_playbackMode == PlaybackMode.Continuous);
        }

        #endregion
        //----------------------------------------------------------------------------------------------
        #region ISound implementation

        public override void Load()
        {
            // Forwards to each element's sound, so nested cues load recursively; null entries are
            // skipped.
            foreach (SoundCueElement elem in m_elements)
            {
                if ((elem == null) || (elem.m_sound == null)) { continue; }

                elem.m_sound.Load();
            }
        }

        public override void Unload()
        {
            foreach (SoundCueElement elem in m_elements)
            {
                if ((elem == null) || (elem.m_sound == null)) { continue; }

                elem.m_sound.Unload();
            }
        }

        #endregion
        //----------------------------------------------------------------------------------------------
        #region Private Implementation

        private void CheckRandomSoundHistoryBuffers()
        {
            // Rebuilt whenever m_randomHistoryLength changes, which discards earlier picks.
            if ((m_randomHistory == null) || (m_randomHistory.Length != m_randomHistoryLength))
            {
                m_randomHistory = new int[m_randomHistoryLength];

                for (int i = 0; i < m_randomHistory.Length; ++i)
                {
                    m_randomHistory[i] = -1;
                }
            }

            // Sized to the element count, the most candidates one pick can have.
            if ((m_randomPicks == null) || (m_randomPicks.Length != m_elements.Count))
            {
                m_randomPicks = new int[m_elements.Count];
            }
        }

        #endregion
    }
}
