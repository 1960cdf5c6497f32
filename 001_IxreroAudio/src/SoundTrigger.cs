/*
 * Plays and stops a sound in response to chosen lifecycle events, button clicks or a randomised
 * repeat timer. Play starts a coroutine on m_coroutineRunner, which waits the optional delay,
 * skips the first trigger if asked, calls the subclass's PlayInternal, counts the attempt and may
 * destroy the object. Subclasses must assign m_coroutineRunner, or Play does nothing. Stop is left
 * entirely to subclasses.
 */
using System.Collections;
using VeltaTix;
using UnityEngine;
using UnityEngine.UI;

namespace Ixrero.Audio
{
	public abstract class SoundTrigger : MonoBehaviour
	{
		// --------------
		// Inspector Data
		// --------------
		public enum Event
		{
			None		=   0,

			Start			= 1,
			Destroy			= 2,
			ButtonClick		= 3,
			Enable			= 4,
			Disable			= 5,
			Update			= 8,
		}

		[Tooltip("The event that will trigger the playing of the associated sound.")]
		public Event m_playEvent;
		[Tooltip("The event that will trigger the stopping of the associated sound")]
		public Event m_stopEvent;

		[Tooltip("If checked, the game object will be destroyed when the sound starts playing")]
		public bool m_destroyGameObjectOnPlay;

		[Tooltip("If checked, the first time the event tries to play it will be ignored")]
		public bool m_ignoreFirst;

		[Tooltip("If the trigger event is 'Update' a random value from this range will be used as a delay between trigger attempts")]
		public RangedFloat m_updatePlayInterval;

		[Tooltip("Delay (in seconds) before sound will play after being triggered")]
		public float m_startDelay;

		// -------------
		// Internal Data
		// -------------
		protected MonoBehaviour m_coroutineRunner;

		// Button, if present
		Button m_button;
		/// <summary>
		/// Counts finished play attempts, including an ignored first one, and drives the
		/// ignore-first and destroy checks.
		/// </summary>
		int m_playCount;

		/// <summary>
		/// Holds only the latest routine, so a second Play before the first finishes replaces it
		/// and OnDestroy stops only that one.
		/// </summary>
		Coroutine m_playRoutine;

		/// <summary>
		/// Seconds left before the next Update-driven play.
		/// </summary>
		float m_playIntervalTimer;

		protected abstract void PlayInternal();

		public abstract void Stop();

		// ------------
		// MonoBehavior
		// ------------
		protected virtual void OnEnable()
		{
			if( m_playEvent == Event.Enable )		{ Play(); }
			if( m_stopEvent == Event.Enable  )		{ Stop(); }
		}

		protected virtual void OnDisable()
		{
			if( m_playEvent == Event.Disable )		{ Play(); }
			if( m_stopEvent == Event.Disable )		{ Stop(); }
		}

		protected virtual void Awake()
		{
			if( m_playEvent == Event.Update )
			{
				// Seeding the timer here makes the first Update play wait one random interval
				// instead of firing on the first frame.
				m_playIntervalTimer = m_updatePlayInterval.GetRandomValue();
			}
		}

		protected virtual void Start()
		{
			if( m_playEvent == Event.Start )		{ Play(); }
			if( m_stopEvent == Event.Start  )		{ Stop(); }

			if( m_playEvent == Event.ButtonClick || m_stopEvent == Event.ButtonClick )
			{
				// The Button is looked up once, here; without one on this object, ButtonClick
				// events never fire.
				m_button = GetComponent<Button>();

				if( m_button != null )
				{
					if( m_playEvent == Event.ButtonClick )		{ m_button.onClick.AddListener( Play ); }
					if( m_stopEvent == Event.ButtonClick )		{ m_button.onClick.AddListener( Stop ); }
				}
			}
		}

		protected virtual void Update()
		{
			if( m_playEvent != Event.Update )
			{
				return;
			}

			// With timer 0.5 and frames of 0.2 seconds, it goes to 0.3, 0.1, then -0.1, and the
			// sound plays on the fourth frame.
			if( m_playIntervalTimer > 0 )
			{
				m_playIntervalTimer -= Time.deltaTime;
				return;
			}

			Play();
			m_playIntervalTimer = m_updatePlayInterval.GetRandomValue();
		}

		void OnDestroy()
		{
			if( m_playEvent == Event.Destroy )		{ Play(); }
			if( m_stopEvent == Event.Destroy )		{ Stop(); }

			if( m_button != null )
			{
				if( m_playEvent == Event.ButtonClick )		{ m_button.onClick.RemoveListener( Play ); }
				if( m_stopEvent == Event.ButtonClick )		{ m_button.onClick.RemoveListener( Stop ); }
			}

			// The runner may be another object that outlives this one, so a pending delayed play
			// is stopped there.
			if( m_playRoutine != null && m_coroutineRunner != null )
			{
				m_coroutineRunner.StopCoroutine(m_playRoutine);
			}
		}

		// ----------------
		// Public Interface
		// ----------------
		public virtual void Play()
		{
			if( m_coroutineRunner != null )
			{
				m_playRoutine = m_coroutineRunner.StartCoroutine( PlayRoutine() );
			}
		}

		// ----------------
		// Internal Methods
		// ----------------
		IEnumerator PlayRoutine()
		{
			// WaitForSeconds uses scaled time, so a time scale of zero holds the sound back.
			if( m_startDelay > 0 )
			{
				yield return new WaitForSeconds(m_startDelay);
			}

			// If the object was disabled during the delay, nothing plays and m_playCount stays
			// unchanged, so an ignored first trigger is still pending. A Disable event plays
			// although its object is disabled.
			if( m_startDelay > 0 && ! isActiveAndEnabled && m_playEvent != Event.Disable )
			{
				yield break;
			}

			// With m_ignoreFirst set, the first pass sees a count of 0 and skips playing.
			if( (m_ignoreFirst && m_playCount > 0) || ! m_ignoreFirst )
			{
				PlayInternal();
			}

			m_playCount++;
			m_playRoutine = null;

			// The object is destroyed when the sound plays, not on an ignored first trigger.
			if( m_destroyGameObjectOnPlay && ( ! m_ignoreFirst || m_playCount > 1 ) )
			{
				Destroy(gameObject);
			}
		}
	}
}
