/*
 * Exposes Unity lifecycle and physics messages as inspector UnityEvents, so behaviour can be wired
 * without code. Each handler only invokes its matching event and passes no message arguments on.
 * Optional gizmos draw the wiring.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnUnityEventCallbacks : MonoBehaviour
{
    public UnityEvent m_onAwakeEvent;
    public UnityEvent m_onStartEvent;
    public UnityEvent m_onEnableEvent;
    public UnityEvent m_onDisableEvent;
    public UnityEvent m_onDestroyEvent;
    public UnityEvent m_onCollisionEnter;
    public UnityEvent m_onTriggerEnter;
    public bool ShowConnections;

    void Awake()
    {
        m_onAwakeEvent?.Invoke();
    }

    void Start()
    {
        m_onStartEvent?.Invoke();
    }

    void OnEnable()
    {
        // This fires on every enable, including the first one, which comes after Awake and before
        // Start.
        m_onEnableEvent?.Invoke();
    }

    void OnDisable()
    {
        m_onDisableEvent?.Invoke();
    }

    void OnDestroy()
    {
        m_onDestroyEvent?.Invoke();
    }

    /// <summary>
    /// Unity sends this only when a Rigidbody is involved. The Collision is not forwarded, so
    /// listeners cannot tell what hit.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        m_onCollisionEnter?.Invoke();
    }

    /// <summary>
    /// The entering Collider is not forwarded to listeners.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        m_onTriggerEnter?.Invoke();
    }

    /// <summary>
    /// Draws the connections for all seven events from this transform, only when ShowConnections is
    /// ticked.
    /// </summary>
    void OnDrawGizmos()
    {
        if (ShowConnections)
        {
            UnityEventUtils.ShowConnectionsFor(transform, m_onAwakeEvent);
            UnityEventUtils.ShowConnectionsFor(transform, m_onStartEvent);
            UnityEventUtils.ShowConnectionsFor(transform, m_onEnableEvent);
            UnityEventUtils.ShowConnectionsFor(transform, m_onDisableEvent);
            UnityEventUtils.ShowConnectionsFor(transform, m_onDestroyEvent);
            UnityEventUtils.ShowConnectionsFor(transform, m_onCollisionEnter);
            UnityEventUtils.ShowConnectionsFor(transform, m_onTriggerEnter);
        }
    }
}
