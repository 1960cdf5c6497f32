/*
 * Moves an NPC by hand along a NavMeshController's desired velocity. Each frame, Update picks
 * patrol, caution or alert handling from the PlayerDetector's alert state, then moves and turns
 * the transform and feeds local velocity to the Animator. Awake finds or creates a PlayerDetector,
 * adds an AnimationListener to the Animator's object for the look-at, and hooks the alert-state
 * and collision-force events. Hit reactions and waypoint animations both go through
 * SetAnimationState, which remembers the requested clip so a repeated request doesn't restart it.
 */
using UnityEngine;

[RequireComponent(typeof(NavMeshController))]
public class NPCController : MonoBehaviour
{
    /// <summary>
    /// Units per second the transform moves; runSpeed applies only in the Alert state with
    /// runOnAlert set.
    /// </summary>
    [SerializeField] private float walkSpeed = 4.0f;
    [SerializeField] private float runSpeed = 8.0f;
    /// <summary>
    /// Lerp factor per second for turning, scaled by deltaTime.
    /// </summary>
    [SerializeField] private float turnSpeed = 15.0f;
    private Animator animator;
    private AnimationListener animationListener;

    public enum AlertBehaviour { Ignore, Flee, Pursue }

    public enum SeePlayerBehaviour { Ignore, Alert }

    private PlayerDetector playerDetector;
    public PlayerDetector PlayerDetector => playerDetector; 
    private NavMeshController navMeshController;
    public bool CanSeePlayer => playerDetector.CanSeePlayer;

    private SpeechController speechController;

    [SerializeField] private bool runOnAlert = false;
    [SerializeField] private AlertBehaviour alertBehaviour;
    /// <summary>
    /// Last requested state name, or "Movement" for the default; SetAnimationState compares against
    /// it to skip repeat requests.
    /// </summary>
    private string currentAnimation = null;
    /// <summary>
    /// Seconds until HandleAlert picks a new target; 0 or less means it picks one on the next Alert
    /// frame.
    /// </summary>
    private float timeToNextAlertPointUpdate = 0.0f;

    void Awake()
    {
        animator = GetComponentInChildren<Animator>();

        // Added on the Animator's object because Unity calls OnAnimatorIK only on the object that
        // holds the Animator.
        animationListener = animator.gameObject.AddComponent<AnimationListener>();

        navMeshController = GetComponent<NavMeshController>();

        speechController = GetComponent<SpeechController>();

        // OnValidate may already have set playerDetector in the editor; otherwise a child is
        // searched and, failing that, one is created 1.6 units above the root.
        if (!playerDetector)
        {
            playerDetector = GetComponentInChildren<PlayerDetector>();
            if (!playerDetector)
            {
                playerDetector = new GameObject("PlayerDetector").AddComponent<PlayerDetector>();
                playerDetector.transform.SetParent(transform);
                playerDetector.transform.localPosition = new Vector3(0.0f, 1.6f, 0.0f);
                playerDetector.transform.localRotation = Quaternion.identity;
            }
        }

        playerDetector.OnAlertStateChanged.AddListener(OnStateChanged);

        var collisionForce = gameObject.GetComponentInChildren<ReactToCollisionForce>();
        if (collisionForce)
        {
            collisionForce.OnLowForceCollision.AddListener(OnLowForceCollision);
            collisionForce.OnHighForceCollision.AddListener(OnHighForceCollision);
        }
    }

    private void OnLowForceCollision()
    {
        OnHitWithObject(false);
    }

    private void OnHighForceCollision()
    {
        OnHitWithObject(true);
    }

    /// <summary>
    /// Runs in the editor, so the detector child exists in the scene before play; it repeats
    /// Awake's lookup and creation.
    /// </summary>
    async void OnValidate()
    {
        if (!playerDetector)
        {
            playerDetector = GetComponentInChildren<PlayerDetector>();
            if (!playerDetector)
            {
                playerDetector = new GameObject("PlayerDetector").AddComponent<PlayerDetector>();
                playerDetector.transform.parent = transform;
                playerDetector.transform.localPosition = new Vector3(0.0f, 1.6f, 0.0f);
                playerDetector.transform.localRotation = Quaternion.identity;
            }
        }
    }

    public void ForceAlert()
    {
        playerDetector.ForceAlertState();
        Debug.Log("ForcedAlert", gameObject);
    }

    void OnStateChanged(PlayerDetector.AlertState state)
    {
        switch (state)
        {
            case PlayerDetector.AlertState.Normal:
                {
                    break;
                }
            case PlayerDetector.AlertState.Cautious:
                {
                    break;
                }
            case PlayerDetector.AlertState.Alert:
                {
                    break;
                }
        }

        // Every state change requests the default Movement clip, which also replaces any waypoint
        // or hit animation still recorded as current.
        SetAnimationState("");
    }

    void Start()
    {
        // Aims the agent at the current waypoint before the first Update; this does nothing when
        // there is no path or the path has no waypoints.
        navMeshController.GetPatrolPosition();

        SetAnimationState("");
    }

    void SetAnimationState(string state = "", int randomMax = -1)
    {
        // If layer 0 is already back in Movement, for example after a hit clip ends, this is
        // recorded so a later Movement request is skipped and a new hit or waypoint request plays
        // again.
        var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.IsName("Movement"))
        {
            currentAnimation = "Movement";
        }

        // HandlePatrol requests the same state every frame, so an unchanged request must not
        // restart the clip. An empty request stands for Movement, which is stored by name.
        if (currentAnimation == (string.IsNullOrEmpty(state) ? "Movement" : state))
        {
            return;
        }

        currentAnimation = state;

        if (string.IsNullOrEmpty(currentAnimation))
        {
            animator.Play("Movement");
            currentAnimation = "Movement";
            return;
        }

        // A request for Chat with randomMax 4 plays one of Chat_0 to Chat_3, while
        // currentAnimation keeps the bare name so later frames that ask for Chat match it and
        // don't roll again.
        string animState = currentAnimation;
        if (randomMax > 0)
        {
            animState += string.Format("_{0}", Random.Range(0, randomMax));
        }
        animator.Play(animState);
    }

    void Update()
    {
        // The state handler updates the target first; movement and animation then follow the
        // agent's velocity in every state.
        switch (playerDetector.CurrentAlertState)
        {
            case PlayerDetector.AlertState.Normal:
                HandlePatrol();
                break;
            case PlayerDetector.AlertState.Cautious:
                HandleCaution();
                break;
            case PlayerDetector.AlertState.Alert:
                HandleAlert();
                break;
        }
        HandleMovement();
        HandleAnimations();
    }

    void HandleMovement()
    {
        Vector3 pos = transform.position;
        // Only the direction of the agent's velocity is used, since the agent has a tiny speed and
        // never moves itself. The step length comes from walkSpeed or runSpeed: at 4 and 60 fps it
        // is about 0.067 units.
        Vector3 vel = navMeshController.Velocity.normalized;
        pos = Vector3.MoveTowards(pos, pos + vel, Time.deltaTime * ((playerDetector.CurrentAlertState == PlayerDetector.AlertState.Alert && runOnAlert) ? runSpeed : walkSpeed));
        transform.position = pos;
        // While waiting at a waypoint, the NPC turns toward that waypoint's stored facing, with
        // world up kept as up.
        if (navMeshController.IsWaiting && navMeshController.patrolPath)
        {
            var patrolWaypoint = navMeshController.patrolPath.GetCurrentWaypoint();
            var patrolRotation = Quaternion.LookRotation(patrolWaypoint.Rotation * Vector3.forward, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, patrolRotation, Time.deltaTime * turnSpeed);
        }
        else if (vel.sqrMagnitude > 0.0f)
        {
            // If not waiting, rotate to face direction of travel
            Vector3 projectedVel = vel;
            projectedVel.y = 0.0f;
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(projectedVel), Time.deltaTime * turnSpeed);
        }
    }

    void HandlePatrol()
    {
        // On arrival the waypoint's animation is requested and the next target is asked for each
        // frame; PatrolPath keeps returning the same waypoint until its wait time has passed.
        if (navMeshController.AtDestination)
        {
            if (navMeshController.IsWaiting && navMeshController.patrolPath)
            {
                var currentWaypoint = navMeshController.patrolPath.GetCurrentWaypoint();
                if (!string.IsNullOrEmpty(currentWaypoint.AnimationName))
                {
                    SetAnimationState(currentWaypoint.AnimationName, currentWaypoint.AnimationRandomNumber);
                }
            }
            navMeshController.GetPatrolPosition(true);
            return;
        }

        SetAnimationState();
    }

    void HandleCaution()
    {
    }

    void HandleAlert()
    {
        // Target refreshes are throttled: Flee picks a random point every 10 s and Pursue
        // retargets the player every 0.1 s. Ignore sets no timer, so it rechecks every frame
        // without acting.
        if (timeToNextAlertPointUpdate > 0.0f)
        {
            timeToNextAlertPointUpdate -= Time.deltaTime;
        }
        else
        {
            switch (alertBehaviour)
            {
                case AlertBehaviour.Flee:
                    {
                        navMeshController.SetTargetPosition(navMeshController.GetRandomPosition());
                        timeToNextAlertPointUpdate = 10.0f;
                        break;
                    }
                case AlertBehaviour.Pursue:
                    {
                        var playerPos = PlayerController.Main.transform.position;
                        navMeshController.SetTargetPosition(playerPos);
                        timeToNextAlertPointUpdate = 0.1f;
                        break;
                    }
                default: break;
            }
        }

        // A fleeing NPC that arrives before its 10 s timer ends picks another random point at
        // once.
        if (navMeshController.AtDestination)
        {
            switch (alertBehaviour)
            {
                case AlertBehaviour.Flee:
                    navMeshController.SetTargetPosition(navMeshController.GetRandomPosition());
                    break;
                default: break;
            }
        }
    }


    void HandleAnimations()
    {
        Vector3 animVel = navMeshController.Velocity.normalized;
        animVel.y = 0.0f;
        // Converting to the NPC's local frame makes Forward and Right relative to its facing;
        // while waiting, both are 0.
        Vector3 localVel = navMeshController.IsWaiting ? Vector3.zero : transform.InverseTransformDirection(animVel);
        if (playerDetector.CurrentAlertState == PlayerDetector.AlertState.Alert && runOnAlert)
        {
            // Moving straight ahead gives Forward 1 normally and 2 when running on alert.
            localVel *= 2.0f;
        }

        animator.SetFloat("Forward", localVel.z);
        animator.SetFloat("Right", localVel.x);
    }

    public void OnHitWithObject(bool heavy)
    {
        // Integer Random.Range excludes the maximum, so this picks one of Hit_0 to Hit_3.
        int animNum = Random.Range(0, 4);
        SetAnimationState(string.Format("Hit_{0}", animNum));

        // SpeechController is optional; without one, only the hit animation plays.
        if (speechController)
        {
            speechController.ShowReactPopup();
        }
    }
}
