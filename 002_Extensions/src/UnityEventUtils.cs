/*
 * Gizmo helper that draws a line from a transform to every persistent UnityEvent listener whose
 * target is a MonoBehaviour; call it during gizmo drawing.
 */
using UnityEngine;
using UnityEngine.Events;

public static class UnityEventUtils
{
	public static void ShowConnectionsFor(Transform fromTransform, UnityEvent unityEvent)
	{
		for (int i = 0; i < unityEvent.GetPersistentEventCount(); i++)
		{
			MonoBehaviour monoBehaviour = unityEvent.GetPersistentTarget(i) as MonoBehaviour;
			if (monoBehaviour != null)
			{
				Gizmos.DrawLine(fromTransform.position, monoBehaviour.transform.position);
			}
		}
	}
}
