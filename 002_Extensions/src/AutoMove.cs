/*
 * Moves the object in local space at a constant per-second velocity each frame. It can wrap any
 * axis between WrapMin and WrapMax, which suits endless scrolling loops.
 */
using UnityEngine;

/// <summary>
/// SpeedScale starts at 1, so the serialized Speed applies unless another script changes it.
/// </summary>
public class AutoMove : MonoBehaviour
{
    public float SpeedScale { get; set; } = 1f;
    [SerializeField] Vector3 Speed;
    [SerializeField] Vector3 WrapMin;
    [SerializeField] Vector3 WrapMax;
    [SerializeField] bool WrapX;
    [SerializeField] bool WrapY;
    [SerializeField] bool WrapZ;
    
    void Update()
    {
        // Multiplying by deltaTime makes Speed units per second. A SpeedScale of 0 freezes the
        // motion.
        var localPosition = transform.localPosition + Speed * SpeedScale * Time.deltaTime;
        
        // Wrapping jumps to the opposite bound and drops the overshoot. For example, with
        // WrapMin.x -5, WrapMax.x 5 and a step to -5.2, x becomes 5, not 4.8.
        if (WrapX && localPosition.x < WrapMin.x) localPosition.x = WrapMax.x;
        if (WrapY && localPosition.y < WrapMin.y) localPosition.y = WrapMax.y;
        if (WrapZ && localPosition.z < WrapMin.z) localPosition.z = WrapMax.z;
        
        if (WrapX && localPosition.x > WrapMax.x) localPosition.x = WrapMin.x;
        if (WrapY && localPosition.y > WrapMax.y) localPosition.y = WrapMin.y;
        if (WrapZ && localPosition.z > WrapMax.z) localPosition.z = WrapMin.z;

        transform.localPosition = localPosition;
    }
}
