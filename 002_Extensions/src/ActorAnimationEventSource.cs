/*
 * Turns parameterless method calls into UnityEvent broadcasts. Each public method invokes only its
 * paired event, and the ?. skips an event that is null, so a caller needs no reference to the
 * listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActorAnimationEventSource : MonoBehaviour
{
    /// <summary>
    /// These are public fields, so Unity serializes them and lists them in the inspector for wiring
    /// listeners.
    /// </summary>
    public UnityEvent OnLeftFootFallFrame;
    public UnityEvent OnRightFootFallFrame;
    public UnityEvent OnWeaponFireFrame;
    public UnityEvent OnMeleeDamageBeginFrame;
    public UnityEvent OnMeleeDamageEndFrame;
    public UnityEvent OnAnimationComplete;
    public UnityEvent OnThrowAnimGrabFrame;
    public UnityEvent OnThrowAnimReleaseFrame;
    
    /// <summary>
    /// None of these methods pass arguments, so listeners learn nothing about the frame beyond
    /// which event fired.
    /// </summary>
    public void WeaponFireFrame()
        { OnWeaponFireFrame?.Invoke(); }
        
    public void LeftFootFallFrame()
        { OnLeftFootFallFrame?.Invoke(); }
        
    public void RightFootFallFrame()
        { OnRightFootFallFrame?.Invoke(); }
        
    public void MeleeDamageBeginFrame()
        { OnMeleeDamageBeginFrame?.Invoke();}
        
    public void MeleeDamageEndFrame()
        { OnMeleeDamageEndFrame?.Invoke();}
        
    public void AnimationComplete()
        {OnAnimationComplete?.Invoke();}

    public void ThrowAnimGrabFrame()
        { OnThrowAnimGrabFrame?.Invoke(); }

    public void ThrowAnimReleaseFrame()
        { OnThrowAnimReleaseFrame?.Invoke(); }
}
