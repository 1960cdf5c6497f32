/*
 * Each frame, turns the object to look along the camera-to-object direction, or copies the
 * camera's forward direction. It can optionally flatten that direction to yaw-only or pitch-only.
 */
using UnityEngine;

public class BillboardGameObject : MonoBehaviour
{
    [SerializeField] private bool OnlyYaw;
    [SerializeField] private bool OnlyPitch;
    [SerializeField] private bool AlignToCameraForward;
    
    Camera m_camera;

    private void Awake()
    {
        // Camera.main is cached once here, so a later change of main camera is not followed.
        m_camera = Camera.main;
    }

    void Update()
    {
        if (AlignToCameraForward)
        {
            transform.forward = m_camera.transform.forward;
            return;
        }
        
        var myPos = transform.position;
        var cameraPos = m_camera.transform.position;

        // Zeroing y on both positions removes the height difference, so the look direction stays
        // horizontal. Zeroing x in the same way removes the sideways difference.
        if (OnlyYaw) myPos.y = cameraPos.y = 0f;
        if (OnlyPitch) myPos.x = cameraPos.x = 0f;

        transform.rotation = Quaternion.LookRotation(myPos - cameraPos);
    }
}
