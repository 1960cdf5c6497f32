/*
 * Sets local scale by interpolating between two vectors only when ScaleFraction is assigned.
 * Nothing runs per frame.
 */
using UnityEngine;

public class AutoScale : MonoBehaviour
{
    [SerializeField] Vector3 MinScale = Vector3.one;
    [SerializeField] Vector3 MaxScale = Vector3.one;

    float m_scale;

    public float ScaleFraction
    {
        get => m_scale;
        set
        {
            m_scale = value;
            // Vector3.Lerp clamps value to 0..1, so 1.5 gives MaxScale while m_scale still holds
            // 1.5.
            transform.localScale = Vector3.Lerp(MinScale, MaxScale, value);
        }
    }
}
