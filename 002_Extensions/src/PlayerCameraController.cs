/*
 * Mouse look: horizontal movement turns the Player about world up, and vertical movement pitches
 * the Pivot between PitchMin and PitchMax. This transform stays along its starting local offset
 * from its parent and is pulled in when geometry blocks that line. The main Camera is then placed
 * on this transform each frame.
 */
using UnityEngine;

public class PlayerCameraController : MonoBehaviour
{
	[SerializeField] private Transform Player = null;
	[SerializeField] private Transform Pivot = null;
	[SerializeField] private float MinDist = 0.0f;
	[SerializeField] private float PitchMin;
	[SerializeField] private float PitchMax;

	[SerializeField] private float CameraSphereRadius;
	[SerializeField] private LayerMask CameraRayCollisionMask;

	private Vector3 m_dir;
	private float m_dist;

	private Camera m_camera;
	
	void Start()
	{
		// The starting local offset fixes the direction and the maximum distance; (0, 2, -4) gives
		// a distance of about 4.47.
		m_dir = transform.localPosition.normalized;
		m_dist = transform.localPosition.magnitude;
		
		m_camera = Camera.main;
		Cursor.lockState = CursorLockMode.Locked;
	}

	void Update()
	{
		// While the cursor is unlocked, input is ignored and the camera is not moved.
		if (Cursor.lockState == CursorLockMode.None)
		{
			return;
		}

		float mouseX = Input.GetAxis("Mouse X");
		float mouseY = Input.GetAxis("Mouse Y");
		Vector2 mouseMove = new Vector2(mouseX, mouseY);
		mouseMove *= GameSettings.Instance.LookSensitivity;
		if (GameSettings.Instance.InvertMouseLook)
		{
			mouseMove.y *= -1.0f;
		}
		Player.transform.Rotate(new Vector3(0, mouseMove.x, 0), Space.World);

		Vector3 pitch = Pivot.transform.localEulerAngles;
		pitch.x = MathUtil.ClampAngleDeg(pitch.x - mouseMove.y, PitchMin, PitchMax);
		Pivot.transform.localEulerAngles = pitch;
		
		float distanceFromPlayer = m_dist;
		// The ray runs from the parent along the offset direction, turned into world space. A hit
		// pulls the camera in to the hit distance minus the sphere radius, but never closer than
		// MinDist.
		if (Physics.Raycast(transform.parent.position, transform.parent.localToWorldMatrix * m_dir,
			out var raycastHit, m_dist, CameraRayCollisionMask, QueryTriggerInteraction.Ignore))
		{
			distanceFromPlayer = Mathf.Max(MinDist, raycastHit.distance - CameraSphereRadius);
			Debug.DrawLine(transform.parent.position, raycastHit.point, Color.red);
			Debug.DrawLine(transform.parent.position, transform.parent.position + transform.parent.up * 0.1f, Color.red);
		}
		
		transform.localPosition = m_dir * distanceFromPlayer;

		m_camera.transform.position = transform.position;
		m_camera.transform.rotation = transform.rotation;
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, CameraSphereRadius);
	}
}
