/*
 * Moves a sphere Rigidbody that can walk on and stick to climbable surfaces at any orientation,
 * and lets it grab, throw and drop physics objects. Each LateUpdate reads WASD along the player's
 * own axes and turns the probe rotators toward that heading. It then averages the ground and lip
 * probe normals into m_averageFloorNormal and tilts the body toward it. Finally it applies
 * movement and floor-stick forces when grounded, or gravity along the negative normal otherwise. A
 * wall jump sets m_dropTimer, which pauses normal updates and grounded movement for a quarter
 * second. Grabbing adds a SpringJoint to the nearest Rigidbody ahead; throwing and dropping remove
 * it and notify ReactToGrab.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class PlayerController : MonoBehaviour
{
    // Singleton reference, will only ever be valid while the game scene is loaded
    public static PlayerController Main;

    // Movement config
    [SerializeField] private float MoveSpeed;
    [SerializeField] private float Gravity;
    [SerializeField] private float SurfaceAlignSpeed;
    [SerializeField] private float GroundProbeDistance;
    [SerializeField] private float LipProbeDistance;
    [SerializeField] private Animator Animator;

    // Player 
    [SerializeField] private float JumpVelocity;
    [SerializeField] private float AccelerationRate = 1f;
    [SerializeField] private float DecelerationRate = 2f;

    // Surface probes
    [SerializeField] private Transform[] GroundProbes;
    [SerializeField] private Transform GroundProbeRotator;
    [SerializeField] private Transform[] LipProbes;
    [SerializeField] private Transform LipProbeRotator;
    [SerializeField] private Transform[] DetectCliffProbes;
    [SerializeField] private Transform DetectCliffProbesRotator;
    [SerializeField] private float CliffProbeDistance;
    [SerializeField] private LayerMask ClimableLayerMask;

    // Physics
    private Rigidbody m_rigidBody;
    private SphereCollider m_sphereCollider;
    /// <summary>
    /// Current "down is opposite this" surface normal. It steers body alignment, the floor-stick
    /// force, air gravity and wall jumps, and keeps its last value whenever no probe hits.
    /// </summary>
    private Vector3 m_averageFloorNormal;
    [SerializeField] private Transform YawTransform;
    public bool UseCameraRelativeMovement;
    private Vector3 m_savedIdealForwardWorld;
    /// <summary>
    /// After a wall jump this counts down from 0.25 seconds. While it is above zero, probe results
    /// are ignored and grounded movement is skipped, so the player can leave the wall.
    /// </summary>
    private float m_dropTimer;
    private UserReportingScript m_userReport;
    private int m_noGroundFrames;
    /// <summary>
    /// Object under the sphere as found by CheckOnGround. DetectGrabObject skips it so the player
    /// cannot grab what it stands on.
    /// </summary>
    private GameObject m_groundGameObject;
    [SerializeField] private Transform VisualRoot;
    /// <summary>
    /// Extra pull into the current surface, applied only in the grounded branch, so the player
    /// stays attached on walls and ceilings.
    /// </summary>
    [SerializeField] private float FloorStickGravity;

    // Grab Object
    [SerializeField] private float GrabDistance;
    [SerializeField] private float GrabSphereSize;
    private GameObject m_heldObject;
    /// <summary>
    /// Cached from Awake, then replaced by the joint that GrabObject adds and cleared when a throw
    /// or drop destroys it.
    /// </summary>
    private SpringJoint m_holdSpring;
    public float ThrowForce = 10f;

    private void Awake()
    {
        // Sets the static reference read by PlayerDetector and other scene code; a later
        // instance's Awake overwrites it.
        Main = this;
        m_rigidBody = GetComponent<Rigidbody>();
        m_sphereCollider = GetComponent<SphereCollider>();
        m_holdSpring = GetComponent<SpringJoint>();
        m_averageFloorNormal = Vector3.up;
        // Missions panel and cursor both start visible; the ToggleMissions button flips them
        // together.
        DataSource<MissionsDataSource>.Instance.ShowMissions.SetValue(true);
        DataSource<MissionsDataSource>.Instance.ShowCursor.SetValue(true);
        AnalyticsEvent.LevelStart(0);
    }

    /// <summary>
    /// Keys map to the player's own forward and right, not the camera's. Opposite keys cancel, so
    /// W+S yields a zero vector while isHoldingInput is still true. Normalizing keeps diagonals at
    /// length 1, so W+D gives about 0.707 on each axis.
    /// </summary>
    private Vector3 SampleMovementInputWorldSpace(out bool isHoldingInput)
    {
        bool forward = Input.GetKey(KeyCode.W);
        bool backward = Input.GetKey(KeyCode.S);
        bool left = Input.GetKey(KeyCode.A);
        bool right = Input.GetKey(KeyCode.D);
        isHoldingInput = forward || backward || left || right;

        Vector3 input = Vector3.zero;
        input += (forward == true) ? transform.forward : Vector3.zero;
        input += (backward == true) ? -transform.forward : Vector3.zero;
        input += (left == true) ? -transform.right : Vector3.zero;
        input += (right == true) ? transform.right : Vector3.zero;

        input = input.normalized;
        return input;
    }

    /// <summary>
    /// Averages hit normals from the active probes on ClimableLayerMask, ignoring the player's own
    /// collider. The average is not renormalized: hits with normals up and +x give (0.5, 0.5, 0),
    /// length about 0.707. With no hits it returns false and a zero vector.
    /// </summary>
    private bool ProbeForGroundNormal(Transform[] probes, float probeDistance, out Vector3 groundNormal)
    {
        groundNormal = Vector3.zero;
        int hits = 0;
        for (int i = 0; i < probes.Length; i++)
        {
            if (probes[i].gameObject.activeInHierarchy)
            {
                Transform p = probes[i].transform;
                if (Physics.Raycast(p.position, -p.up, out RaycastHit hit, probeDistance, ClimableLayerMask.value, QueryTriggerInteraction.Ignore))
                {
                    if (hit.collider.gameObject != gameObject)
                    {
                        groundNormal += hit.normal;
                        hits++;
                        Debug.DrawLine(p.position, hit.point, Color.red);
                    }
                }
                else
                {
                    Debug.DrawLine(p.position, p.position - p.up * probeDistance, Color.green);
                }
            }
        }

        if (hits > 0)
        {
            groundNormal /= hits;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Rays only radius + 0.01 below the sphere's centre, on all layers, so it reports ground only
    /// when the sphere is within 1 cm of touching it.
    /// </summary>
    private bool CheckOnGround(out GameObject groundGameObject)
    {
        groundGameObject = null;
        // First check if we're really on the ground
        float downDistance = m_sphereCollider.radius + 0.01f;
        Vector3 downDir = -transform.up;
        Vector3 sphereCenter = transform.TransformPoint( m_sphereCollider.center );
        if (Physics.Raycast(sphereCenter, downDir, out RaycastHit groundHit, downDistance, Physics.AllLayers, QueryTriggerInteraction.Ignore))
        {
            groundGameObject = groundHit.collider.gameObject;
            Debug.DrawLine(sphereCenter, groundHit.point, Color.red);
            return true;
        }
        Debug.DrawLine(sphereCenter, transform.position + downDir * downDistance, Color.green);
        return false;
    }

    /// <summary>
    /// Turns the rotator's local yaw to face the move direction: local (0,0,1) gives 0°, (1,0,0)
    /// gives 90°. Pitch and roll are kept.
    /// </summary>
    private void RotateProbeRotator(Transform rotator, Vector3 moveDirLocal)
    {
        float yaw = Mathf.Atan2(moveDirLocal.x, moveDirLocal.z) * Mathf.Rad2Deg;
        Vector3 euler = rotator.transform.localEulerAngles;
        euler.y = yaw;
        rotator.localEulerAngles = euler;
    }

    /// <summary>
    /// Lazily looked up; FindObjectOfType runs again on each access while no report script exists,
    /// and callers use ?. for that case.
    /// </summary>
    private UserReportingScript UserReport { 
        get {
            if (m_userReport == null)
                m_userReport = FindObjectOfType<UserReportingScript>();
            return m_userReport;
        }
    }

    private void LateUpdate()
    {
        // Toggling the missions panel also cancels any user report in progress, and the cursor
        // follows the panel's visibility.
        if (Input.GetButtonDown("ToggleMissions"))
        {
            bool showMissions = !DataSource<MissionsDataSource>.Instance.ShowMissions.GetTypedValue();
            UserReport?.CancelUserReport();
            DataSource<MissionsDataSource>.Instance.ShowMissions.SetValue(showMissions);
            DataSource<MissionsDataSource>.Instance.ShowCursor.SetValue(showMissions);
        }

        // F5 opens a user report with the cursor shown and the missions panel hidden.
        if (Input.GetKeyDown(KeyCode.F5))
        {
            DataSource<MissionsDataSource>.Instance.ShowCursor.SetValue(true);
            DataSource<MissionsDataSource>.Instance.ShowMissions.SetValue(false);
            UserReport?.CreateUserReport();    
        }

        Vector3 inputWorldSpace = SampleMovementInputWorldSpace(out bool isHoldingInput);
        // Vector3 converts to Vector4 with w = 0, so the matrix ignores translation and yields a
        // local direction. It converts back to Vector3 when passed to RotateProbeRotator.
        Vector4 inputMoveDirLocal = transform.worldToLocalMatrix * inputWorldSpace;

        Camera cam = Camera.main;
        // The camera's position in player space. Its negation with y zeroed is the
        // camera-to-player direction flattened onto the player's own surface plane.
        Vector3 posCamRel = transform.InverseTransformPoint(cam.transform.position);

        Vector3 toCamDir = -posCamRel; ;
        toCamDir.y = 0;
        toCamDir = toCamDir.normalized;

        Vector3 cameraForward = transform.TransformDirection(toCamDir);
        Debug.DrawRay(transform.position, cameraForward, Color.blue);

        float dotUp = Vector3.Dot(posCamRel.normalized, Vector3.up);

        // Wall jump, allowed only when the floor normal is more than 60° from world up (dot below
        // 0.5): a 2-unit impulse along the normal, gravity reset to world down, and the drop timer
        // started.
        if (Input.GetKeyDown(KeyCode.Space) && Vector3.Dot(m_averageFloorNormal, Vector3.up) < 0.5f)
        {
            m_rigidBody.AddForce(m_averageFloorNormal * 2f, ForceMode.Impulse);
            m_averageFloorNormal = Vector3.up;
            m_dropTimer = 0.25f;
            // When the player is nearly upside down, the target normal gets a small sideways
            // component, so the alignment Lerp below is not between two almost opposite vectors.
            if (Vector3.Dot(transform.up, m_averageFloorNormal) < -0.95f)
            {
                m_averageFloorNormal = new Vector3(0.1f, 0.9f, 0f);
            }
            // Returning skips probing and movement for this frame.
            return;
        }
        m_dropTimer -= Time.deltaTime;

        // Right mouse drops the held object and ends the frame's update early.
        if (Input.GetMouseButtonDown(1) && m_heldObject != null)
        {
            DropHeldObject();
            return;
        }

        // Rotate probe rotators to point the direction the player is moving
        if (isHoldingInput)
        {
            RotateProbeRotator(GroundProbeRotator, inputMoveDirLocal);
            RotateProbeRotator(LipProbeRotator, inputMoveDirLocal);
            RotateProbeRotator(DetectCliffProbesRotator, inputMoveDirLocal);
        }

        // Probe for ground normal
        bool groundProbed = ProbeForGroundNormal(GroundProbes, GroundProbeDistance, out Vector3 groundNormal);
        bool lipProbed = ProbeForGroundNormal(LipProbes, LipProbeDistance, out Vector3 lipNormal);

        // Ground probes win over lip probes. If neither hits, or the drop timer is running, the
        // previous normal is kept.
        if (m_dropTimer <= 0f)
        {
            if (groundProbed) m_averageFloorNormal = groundNormal;
            else if (lipProbed) m_averageFloorNormal = lipNormal;
        }

        // Align to floor normal
        Vector3 targetDir = Vector3.Lerp(transform.up, m_averageFloorNormal, SurfaceAlignSpeed * Time.deltaTime);
        transform.rotation = Quaternion.FromToRotation(transform.up, targetDir) * transform.rotation;
        bool isOnGround = CheckOnGround(out m_groundGameObject);

        // Forces are added once per rendered frame, so each is scaled by the frame's share of a
        // physics step; their sum per physics step then does not depend on the frame rate.
        float physicsStepShare = Time.deltaTime / Time.fixedDeltaTime;

        // Each of the ground and lip probes and CheckOnGround counts as grounded, but not while a
        // wall jump's drop timer runs.
        if (  (lipProbed || groundProbed || isOnGround) && m_dropTimer <= 0f)
        {
            float groundNormalDot = Mathf.Max(0.1f, Mathf.Abs(Vector3.Dot(m_averageFloorNormal, transform.up)));

            // The force is proportional to the gap between target and current velocity, scaled by
            // AccelerationRate while keys are held and DecelerationRate otherwise. From rest with
            // MoveSpeed 5, the gap is 5 along the input.
            Vector3 velocityFullMove = inputWorldSpace * MoveSpeed - m_rigidBody.velocity;

            if (isHoldingInput)
            {
                velocityFullMove *= AccelerationRate;
            }
            else
            {
                velocityFullMove *= DecelerationRate;
            }

            // Add extra downward gravity to keep player on floor
            Vector3 floorStickGravityDir = m_averageFloorNormal * -1f;
            Vector3 veloctyExtraGravity = floorStickGravityDir * FloorStickGravity;
            m_rigidBody.AddForce(veloctyExtraGravity * physicsStepShare);

            // Add force to reach full velocity, only when grounded
            m_rigidBody.AddForce(velocityFullMove * physicsStepShare);
            m_noGroundFrames = 0;
        }

        else
        {
            // Normal gravity
            Vector3 gravityDir = m_averageFloorNormal * -1f;
            // Apply gravity in opposite direction to floor normal
            Vector3 gravityAppliedVelocity = gravityDir * Gravity - m_rigidBody.velocity;
            m_rigidBody.AddForce(gravityAppliedVelocity * physicsStepShare);
        }

        Animator.SetFloat("Anim_Magnitude", m_rigidBody.velocity.magnitude);

        // Left mouse throws when something is held, otherwise tries to grab.
        if (Input.GetMouseButtonDown(0))
        {
            if (m_heldObject != null)
            {
                ThrowHeldObject();
            }
            else
            {
                GrabObject();
            }
        }

        // While empty-handed the model turns toward the move heading, but only when moving faster
        // than 0.1. While holding, it turns to the body's facing. Both Slerp at 10 × deltaTime.
        if (m_heldObject == null)
        {
            if (m_rigidBody.velocity.magnitude > 0.1f)
                VisualRoot.transform.rotation = Quaternion.Slerp(VisualRoot.transform.rotation, GroundProbeRotator.rotation, 10f * Time.deltaTime);
        }
        else
        {
            VisualRoot.transform.rotation = Quaternion.Slerp(VisualRoot.transform.rotation, transform.rotation, 10f * Time.deltaTime);
        }
        // The visual root follows the body's position every frame but turns separately.
        VisualRoot.transform.position = transform.position;
    }

    /// <summary>
    /// Aims at whatever the camera's centre ray hits past the player and the held object. With no
    /// hit, it throws forward and up at 45°.
    /// VelocityChange ignores mass, so every object gains the same ThrowForce speed.
    /// </summary>
    private void ThrowHeldObject()
    {
        if (m_heldObject != null)
        {
            ReactToGrab reaction = m_heldObject.GetComponentInChildren<ReactToGrab>();
            if (reaction != null)
            {
                reaction.Released();
            }
        }
        if (m_holdSpring != null)
        {
            Destroy(m_holdSpring);
            m_holdSpring = null;
        }
        if (m_heldObject != null)
        {
            Rigidbody heldBody = m_heldObject.GetComponent<Rigidbody>();
            if (heldBody != null)
            {
                Vector3 throwForce = (transform.forward + transform.up).normalized;
                
                Vector3 rayStart = Camera.main.transform.position;
                RaycastHit hit;
                // The ray goes on through the player and the held object, so the throw aims at what
                // lies beyond them.
                while (Physics.Raycast(rayStart, Camera.main.transform.forward, out hit, float.MaxValue, ~0, QueryTriggerInteraction.Ignore) && (hit.rigidbody == m_rigidBody || hit.rigidbody == heldBody))
                    rayStart = hit.point + Camera.main.transform.forward * 0.01f;
                // If the last raycast missed, hit is left default and its collider is null, so the
                // forward-and-up direction stays.
                if (hit.collider != null)
                {
                    // The direction runs from the player's centre, not from the camera, to the aim
                    // point.
                    throwForce = (hit.point - transform.position).normalized;
                }
                heldBody.AddForce(throwForce * ThrowForce, ForceMode.VelocityChange);
            }
            // The held reference is cleared even when the object had no Rigidbody to throw.
            m_heldObject = null;
        }
    }

    /// <summary>
    /// Same release as a throw but with no impulse. RespawnAt also calls it, and it does nothing
    /// when nothing is held.
    /// </summary>
    private void DropHeldObject()
    {
        if (m_heldObject != null)
        {
            ReactToGrab reaction = m_heldObject.GetComponentInChildren<ReactToGrab>();
            if (reaction != null)
            {
                reaction.Released();
            }
        }
        if (m_holdSpring != null)
        {
            Destroy(m_holdSpring);
            m_holdSpring = null;
        }
        m_heldObject = null;
    }

    private Rigidbody DetectGrabObject(out Vector3 grabPointWorld)
    {
        Rigidbody bestBody = null;
        
        float bestDist = float.MaxValue;
        grabPointWorld = Vector3.zero;
        // Searches a sphere GrabDistance ahead of the player. Among colliders with a Rigidbody on
        // themselves or a parent, it keeps the one whose closest point is nearest the player's
        // centre. It returns that body and the point, or null and zero when none qualify.
        foreach (Collider coll in Physics.OverlapSphere(transform.position + transform.forward * GrabDistance, GrabSphereSize))
        {
            if (coll.gameObject == gameObject) continue;
            if (coll.gameObject == m_groundGameObject) continue;
            Rigidbody rb = coll.GetComponentInParent<Rigidbody>();
            if (rb == null) continue;
            Vector3 closestPoint = coll.ClosestPoint(transform.position);
            float dist = (transform.position - closestPoint).magnitude;
            if (dist < bestDist)
            {
                bestDist = dist;
                grabPointWorld = closestPoint;
                bestBody = rb;
            }   
        }
        return bestBody;
    }

    private void GrabObject()
    {
        Rigidbody grabBody = DetectGrabObject(out Vector3 grabPointWorld);

        if (grabBody != null)
        {
            // A new joint is added on every grab. anchor is in player space, slightly up and
            // ahead, and connectedAnchor is the grabbed point in the body's local space.
            // Auto-configure is off so that point is kept.
            m_holdSpring = gameObject.AddComponent<SpringJoint>();
            m_holdSpring.anchor = new Vector3(0f, 0.15f, 0.3f);
            m_holdSpring.autoConfigureConnectedAnchor = false;
            m_holdSpring.connectedAnchor = grabBody.transform.InverseTransformPoint(grabPointWorld);
            m_holdSpring.connectedBody = grabBody;
            m_holdSpring.spring = 400f;
            m_heldObject = grabBody.gameObject;

            ReactToGrab reaction = grabBody.GetComponentInChildren<ReactToGrab>();
            if (reaction != null)
            {
                reaction.Grabbed();
            }
            // An InteractAnalytic is added to the grabbed object the first time it is grabbed, so
            // every grab is reported.
            InteractAnalytic analytics = grabBody.GetComponentInChildren<InteractAnalytic>();
            if (analytics == null)
                analytics = grabBody.gameObject.AddComponent<InteractAnalytic>();

            if (analytics != null)
                analytics.OnInteracted();

        }
    }

    /// <summary>
    /// Drops anything held and resets gravity to world down before moving. The position and
    /// velocity go through the Rigidbody, while the rotation is set on the transform.
    /// </summary>
    public void RespawnAt(Vector3 pos)
    {
        DropHeldObject();
        m_averageFloorNormal = Vector3.up;
        m_rigidBody.position = pos;
        m_rigidBody.velocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawSphere(transform.position + transform.forward * GrabDistance, GrabSphereSize);
    }
}
