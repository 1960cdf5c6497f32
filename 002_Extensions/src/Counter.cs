/*
 * Counts IncrementCounter calls and fires OnTrigger once when the count reaches m_TriggerCount;
 * ResetCounter zeroes the count and re-arms the trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class Counter : MonoBehaviour
{
	public int m_CurrentCount;

	public int m_TriggerCount = 3;

	public UnityEvent OnTrigger;

	/// <summary>
	/// Keeps OnTrigger to one firing per reset even as the count keeps rising past the threshold.
	/// </summary>
	private bool HasTriggered;

	public void IncrementCounter()
	{
		this.m_CurrentCount++;

		if (this.m_CurrentCount >= this.m_TriggerCount && !this.HasTriggered)
		{
			UnityEvent onTrigger = this.OnTrigger;
			if (onTrigger != null)
			{
				onTrigger.Invoke();
			}
			this.HasTriggered = true;
		}
	}

	public void ResetCounter()
	{
		this.m_CurrentCount = 0;
		this.HasTriggered = false;
	}
}
