/*
 * Third-person orbit camera. Each frame, mouse movement adds to yaw and to a clamped pitch. The
 * rig is then placed behind a point above the player, along the look direction, and pulled in when
 * geometry blocks the line back from that point. The main camera copies the rig's final position
 * and rotation.
 */
using UnityEngine;

public class PlayerCameraControllerAlt1 : MonoBehaviour
{
    [SerializeField] private Transform Player;
    [SerializeField] private Transform Pivot;
    [SerializeField] private float MinDist;
    [SerializeField] private float PitchMin;
    [SerializeField] private float PitchMax;
    [SerializeField] private float CameraSphereRadius;
    private Vector3 m_dir;
    private float m_dist;
    private Camera m_camera;
    /// <summary>
    /// Accumulated look angles in degrees: x is pitch and is clamped every frame, y is yaw and
    /// grows without bound.
    /// </summary>
    private Vector3 m_lookEulerDeg = Vector3.zero;
    public float CameraDist;
    public float CameraVertOffset;

    // Start is called before the first frame update
    void Start()
    {
        m_dir = transform.localPosition.normalized;
        m_dist = transform.localPosition.magnitude;
        m_camera = Camera.main;
        Cursor.lockState = CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {
        float mouseX = Input.GetAxis("Mouse X");
        float mouseY = Input.GetAxis("Mouse Y");
        Vector2 lookDelta = new Vector2(mouseX, mouseY);
        lookDelta *= GameSettings.Instance.LookSensitivity;
        if (GameSettings.Instance.InvertMouseLook)
            lookDelta.y *= -1f;

        m_lookEulerDeg.y += lookDelta.x;
        // Moving the mouse up lowers x, which pitches the view upward in Unity's Euler convention;
        // the clamp keeps x between PitchMin and PitchMax.
        m_lookEulerDeg.x = Mathf.Clamp(m_lookEulerDeg.x - lookDelta.y, PitchMin, PitchMax);
        // The rotation is rebuilt from the stored angles every frame rather than applied
        // incrementally, so roll always stays zero.
        Quaternion targetRotation = Quaternion.Euler(m_lookEulerDeg);
        transform.rotation = targetRotation;
        Vector3 dirLook = transform.forward;

        Vector3 cameraTargetPosition = Player.transform.position + Player.transform.up * CameraVertOffset;
        // If something lies between the player and the raised target, the target moves to the hit
        // point and 0.25 units out along its normal, so the camera does not orbit a point inside
        // the obstacle.
        if (Physics.Linecast(Player.transform.position, cameraTargetPosition, out RaycastHit ray, ~0, QueryTriggerInteraction.Ignore))
            cameraTargetPosition = ray.point + ray.normal * 0.25f;

        Debug.DrawLine(transform.position, cameraTargetPosition, Color.green);
        float dist = CameraDist;
        // Check against collision
        if (Physics.Raycast(cameraTargetPosition, -dirLook, out RaycastHit hit, CameraDist))
        {
            // Pulls the camera in to just short of the hit, leaving room for the sphere radius,
            // but never closer than MinDist: with CameraDist 5, a hit at 3 and radius 0.5, dist
            // becomes 2.5.
            dist = Mathf.Max(MinDist, hit.distance - CameraSphereRadius);
            Debug.DrawLine(transform.parent.position, hit.point, Color.red);
            Debug.DrawLine(transform.parent.position, transform.parent.position + transform.parent.up * 0.1f, Color.red);
        }

        transform.position = cameraTargetPosition + (-dirLook) * dist;
        // Camera.main is moved to this rig's pose every frame, so it follows whatever its own
        // parenting is.
        m_camera.transform.position = transform.position;
        m_camera.transform.rotation = transform.rotation;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, CameraSphereRadius);
    }
}
