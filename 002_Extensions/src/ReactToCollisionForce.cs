/*
 * Classifies each collision by a force value and fires a low-force or high-force event. Weak hits
 * are ignored, and the player can optionally be ignored too. The force is the relative speed, or
 * with UseForceCalculation a mass-and-angle weighted figure from CalcForce.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReactToCollisionForce : MonoBehaviour
{
    [SerializeField] bool IgnorePlayer = true;
    [Tooltip("Force under this is totally ignored")]
    [SerializeField] float IgnoreForceThreshold;
    [Tooltip("Force under this triggers OnLowForceCollision. Force over this triggers OnHighForceCollision")]
    [SerializeField] float HighForceThreshold;
    [Tooltip("Calculate force by taking impact angle and the mass of the thing that hit this object into account.")]
    [SerializeField] bool UseForceCalculation;

    public UnityEvent OnLowForceCollision = new UnityEvent();
    public UnityEvent OnHighForceCollision = new UnityEvent();

    private void OnCollisionEnter(Collision collision)
    {
        // collision.rigidbody is the other body, so this skips hits whose Rigidbody sits on the
        // player's GameObject.
        if (IgnorePlayer && collision.rigidbody && collision.rigidbody.gameObject == PlayerController.Main.gameObject)
        {
            return;
        }

        var force = collision.relativeVelocity.magnitude;
        if (UseForceCalculation)
        {
            force = CalcForce(collision);
            Debug.Log(force);
        }

        // Force at or below IgnoreForceThreshold is dropped, force below HighForceThreshold is
        // low, and anything else is high. Example with thresholds 1 and 5: 0.8 does nothing, 3 is
        // low, and 5 is high.
        if (force <= IgnoreForceThreshold)
        {
            return;
        }

        if (force < HighForceThreshold)
        {
            OnLowForceCollision?.Invoke();
        }
        else
        {
            OnHighForceCollision?.Invoke();
        }
    }

    private float CalcForce(Collision collision)
    {
        // No contacts, or a hit from an object without a Rigidbody, yields 0.
        if (collision.contacts.Length == 0 || collision.rigidbody == null)
        {
            return 0f;
        }

        // The contact normal dotted with the unit relative velocity, clamped to 0..1, is
        // multiplied by the other body's mass and the speed. Example: a 2 kg body at 10 m/s gives
        // 20 head-on (dot 1) and 2 for a glancing hit (dot 0.1).
        return Mathf.Clamp01(Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity.normalized)) * collision.rigidbody.mass * collision.relativeVelocity.magnitude;
    }

}
