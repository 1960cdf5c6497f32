/*
 * Relays grab and release calls from the player controller to inspector-assigned UnityEvents, one
 * for each.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReactToGrab : MonoBehaviour
{
    [SerializeField] private UnityEvent OnGrabbed;
    [SerializeField] private UnityEvent OnReleased;

    public void Grabbed()
    {
        OnGrabbed?.Invoke();
    }
    public void Released()
    {
        OnReleased?.Invoke();
    }
}
