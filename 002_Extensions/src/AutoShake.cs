/*
 * Jitters the object around the world position it had at Start, using a fresh random offset each
 * frame. When shaking is off, it snaps the object back to that position.
 */
using UnityEngine;

public class AutoShake : MonoBehaviour
{
    [SerializeField]
    public float m_ShakeAmount = 0.1f;
    [SerializeField]
    public bool m_IsShaking = true;
    
    Vector3 m_StartingPosition;
    
    void Start()
    {
        // Every frame sets the position from this stored origin, so other movement of this object
        // is overwritten while the component runs.
        m_StartingPosition = gameObject.transform.position;

    }

    void Update()
    {
        if (m_IsShaking)
        {
            // Each axis offset lies in 0..m_ShakeAmount and is never negative. The shake therefore
            // sits on the positive side of the origin instead of being centred on it.
            float shake_x = Random.Range(0f, m_ShakeAmount);
            float shake_y = Random.Range(0f, m_ShakeAmount);
            float shake_z = Random.Range(0f, m_ShakeAmount);

            gameObject.transform.position = m_StartingPosition + new Vector3(shake_x, shake_y, shake_z);
        }
        else
        {
            gameObject.transform.position = m_StartingPosition;

        }

    }
}
