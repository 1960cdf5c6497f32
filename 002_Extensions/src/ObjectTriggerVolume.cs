/*
 * Watches a box trigger for a fixed list of GameObjects and raises UnityEvents when any of them
 * enters or leaves, when all are inside and when all are out. Each enter or exit of a listed
 * object uses one trigger; with LimitCount set, the volume deactivates its GameObject once
 * TriggerCount triggers are spent. Objects inside are kept in a list so the all-in and all-out
 * checks can count membership.
 */
using UnityEngine;

public class ObjectTriggerVolume : MonoBehaviour
{
	[SerializeField] private GameObject[] Objects = null;
	[Tooltip("Invoked when ANY object in Objects Enters this volume")]
	[SerializeField] private UnityEngine.Events.UnityEvent OnObjectEnter = null;
	[Tooltip("Invoked when ANY object in Objects Leaves this volume")]
	[SerializeField] private UnityEngine.Events.UnityEvent OnObjectLeave = null;
	[Tooltip("Invoked when ALL objects in Objects are inside this volume")]
	[SerializeField] private UnityEngine.Events.UnityEvent OnAllObjectsContained = null;
	[Tooltip("Invoked when ALL objects in Objects are outside this volume")]
	[SerializeField] private UnityEngine.Events.UnityEvent OnAllObjectsVacated = null;
	
	[SerializeField] private bool LimitCount = false;
	[SerializeField] private int TriggerCount = 0;
	
	private int m_triggerCountRemaining;

	private BoxCollider m_collider;

	private void Awake()
	{
		// An existing BoxCollider is used as it is; only a collider added here is made a trigger.
		m_collider = GetComponent<BoxCollider>();
		if (m_collider == null)
		{
			m_collider = gameObject.AddComponent<BoxCollider>();
			m_collider.isTrigger = true;
		}
	}

	private void OnEnable()
	{
		// The count resets on each enable, so reactivating the object restores the full
		// TriggerCount.
		m_triggerCountRemaining = TriggerCount;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!CanTrigger(other.gameObject)) return;

		OnObjectEnter?.Invoke();
		DidTrigger();

		m_containedObjects.Add(other.gameObject);
		// Each entry of Objects counts at most once, so with three listed objects the
		// all-contained event fires when the third distinct one is inside.
		if (NumObjectsContained() == Objects.Length)
		{
			OnAllObjectsContained?.Invoke();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (!CanTrigger(other.gameObject)) return;

		OnObjectLeave?.Invoke();
		DidTrigger();

		m_containedObjects.Remove(other.gameObject);
		if (NumObjectsContained() == 0)
		{
			OnAllObjectsVacated?.Invoke();
		}
	}

	private bool CanTrigger(GameObject target)
	{
		if (m_triggerCountRemaining <= 0 && LimitCount) return false;

		foreach (var obj in Objects)
		{
			if (obj == target)
			{
				return true;
			}
		}
		return false;
	}

	private void DidTrigger()
	{
		--m_triggerCountRemaining;
		// With TriggerCount 2, the first enter leaves 1 and the matching exit leaves 0, which
		// disables the GameObject; the exit's removal and vacated check still run after that.
		if (m_triggerCountRemaining <= 0 && LimitCount)
		{
			m_triggerCountRemaining = 0;
			gameObject.SetActive(false);
		}
	}

	private void OnDrawGizmos()
	{
		GizmoUtils.DrawCube(transform, Vector3.zero, Vector3.one, new Color(1.0f, 0.0f, 0.0f, 0.1f));
		GizmoUtils.DrawWireCube(transform, Vector3.zero, Vector3.one, new Color(1.0f, 0.0f, 0.0f, 0.5f));
		UnityEventUtils.ShowConnectionsFor(transform, OnObjectEnter);
		DrawLinesTo(Objects);
	}

	private void DrawLinesTo(MonoBehaviour[] targets)
	{
		foreach (var target in targets)
		{
			if (target != null)
			{
				Gizmos.DrawLine(transform.position, target.transform.position);
			}
		}
	}
	private void DrawLinesTo(GameObject[] targets)
	{
		foreach (var target in targets)
		{
			if (target != null)
			{
				Gizmos.DrawLine(transform.position, target.transform.position);
			}
		}
	}

	private int NumObjectsContained()
	{
		int count = 0;
		foreach (var obj in Objects)
		{
			if (m_containedObjects.Contains(obj))
			{
				count++;
			}
		}
		return count;
	}

	private System.Collections.Generic.List<GameObject> m_containedObjects = new System.Collections.Generic.List<GameObject>();
}
