/*
 * Switches a character between animator-driven and physics-driven poses. It toggles the Animator,
 * the ragdoll bodies' kinematic flag and two collider sets in opposite directions. Start puts the
 * character in the animated state.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class RagdollActor : MonoBehaviour
{
    public Rigidbody[] RagdollRigidBodies;
    
    public Collider[] RagdollColliders;
    
    public Collider[] DefaultColliders;
    
    public Animator Animator;

    private void Start()
    {
        MakeAnimated();
    }

    [EditorButton]
    public void MakeRagdoll()
    {
        Animator.enabled = false;
        foreach (var rigidBody in RagdollRigidBodies)
        {
            // Non-kinematic bodies are simulated by physics once the Animator stops posing them.
            rigidBody.isKinematic = false;
        }
        foreach (var coll in RagdollColliders)
        {
            coll.enabled = true;
        }
        foreach (var coll in DefaultColliders)
        {
            coll.enabled = false;
        }
    }

    [EditorButton]
    public void MakeAnimated()
    {
        Animator.enabled = true;
        foreach (var rigidBody in RagdollRigidBodies)
        {
            rigidBody.isKinematic = true;
        }
        // In either state exactly one of the two collider sets is enabled.
        foreach (var coll in RagdollColliders)
        {
            coll.enabled = false;
        }
        foreach (var coll in DefaultColliders)
        {
            coll.enabled = true;
        }
    }
}
