/*
 * Decides whether the player is visible, with the test throttled to every 0.1 seconds. It then
 * drives a three-state Normal, Cautious, Alert machine, firing OnAlertStateChanged on each actual
 * change. Visibility needs PlayerController.Main, a position inside either a cone or a box of
 * horizontal and vertical angles within visionRange, and a raycast whose first hit is the player's
 * Rigidbody. Timers in UpdateAlertState advance every frame on the latched canSeePlayer value.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerDetector : MonoBehaviour
{
    [SerializeField] private bool alertOnPlayerSeen;
    /// <summary>
    /// Seconds the player must stay seen while Cautious before the state becomes Alert.
    /// </summary>
    [SerializeField] private float timeCautiousBeforeAlert = 3f;
    [Tooltip("Immediately resets to Normal state if player exits view, otherwise will stay in Caution until 'Time Cautious Before Alert' decreases to 0")]
    [SerializeField] private bool resetCautiousTimerOnPlayerOutOfSight;
    /// <summary>
    /// Seconds that Alert persists once the player leaves sight; the timer is held at this value
    /// while the player is seen.
    /// </summary>
    [SerializeField] private float alertDuration = 1f;
    [Tooltip("For conical-style views (security cameras), uses the Horizontal Vision Angle value")]
    [SerializeField] private bool useDotProduct;
    [SerializeField] private float horizontalVisionAngles = 60;
    [Tooltip("X is upper angle, Y is lower angle")]
    [SerializeField] private Vector2 verticalVisionAngles = new Vector2(20, 90);
    [SerializeField] private float visionRange = 5;

    private bool canSeePlayer;
    private AlertState currentAlertState;
    /// <summary>
    /// Throttle countdown for the sight test; canSeePlayer keeps its last value between tests.
    /// </summary>
    private float timeToNextCheckSeePlayerUpdate;
    /// <summary>
    /// Shared by two states: it counts up toward timeCautiousBeforeAlert in Cautious and down from
    /// alertDuration in Alert. It is not reset on entering Cautious.
    /// </summary>
    private float playerSeenTimer;
    public enum AlertState { Normal, Cautious, Alert }
    public UnityEvent<AlertState> OnAlertStateChanged;

    /// <summary>
    /// Packs the vision settings as (horizontal angle, upper angle, lower angle, range).
    /// </summary>
    public Vector4 VisionEditorValues => new Vector4(horizontalVisionAngles, verticalVisionAngles.x, verticalVisionAngles.y, visionRange);
    public bool UseDotProduct => useDotProduct;
    public AlertState CurrentAlertState => currentAlertState;
    public bool CanSeePlayer => canSeePlayer;

    private void Update()
    {
        CheckIfPlayerInView();
        UpdateAlertState();
    }

    private void UpdateAlertState()
    {
        switch (currentAlertState)
        {
            case AlertState.Normal:
                // With alertOnPlayerSeen off, sight alone never leaves Normal; only
                // ForceAlertState does.
                if (canSeePlayer && alertOnPlayerSeen)
                {
                    SetAlertState(AlertState.Cautious);
                }
                break;

            case AlertState.Cautious:
                if(canSeePlayer)
                {
                    // Alert comes on the first seen frame after the timer reaches the threshold.
                    // With 3 seconds, about 3 seconds of continuous sight are needed.
                    if (playerSeenTimer < timeCautiousBeforeAlert)
                    {
                        playerSeenTimer += Time.deltaTime;
                    }
                    else
                    {
                        SetAlertState(AlertState.Alert);
                    }
                }
                else
                {
                    // With the reset option the timer drops to 0 at once and Normal follows on the
                    // next frame; otherwise it decays at real time.
                    if(playerSeenTimer > 0f)
                    {
                        if(resetCautiousTimerOnPlayerOutOfSight)
                        {
                            playerSeenTimer = 0;
                        }
                        else
                        {
                            playerSeenTimer -= Time.deltaTime;
                        }
                    }
                    else
                    {
                        SetAlertState(AlertState.Normal);
                    }
                }
                break;
          
            // Alert returns straight to Normal, skipping Cautious, once the player has been out of
            // sight for alertDuration seconds.
            case AlertState.Alert:
                if (canSeePlayer)
                {
                    playerSeenTimer = alertDuration;
                }
                else
                {
                    if(!canSeePlayer && playerSeenTimer > 0)
                    {
                        playerSeenTimer -= Time.deltaTime;
                    }
                    else
                    {
                        SetAlertState(AlertState.Normal);
                    }
                }
                break;
        }
    }

    public void ForceAlertState()
    {
        // Sets sight and timer so Alert lasts at least alertDuration. The next sight test
        // overwrites canSeePlayer.
        canSeePlayer = true;
        playerSeenTimer = alertDuration;
        SetAlertState(AlertState.Alert);
    }

    private void SetAlertState(AlertState state)
    {
        // Setting the current state again fires no event.
        if(currentAlertState != state)
        {
            currentAlertState = state;
            OnAlertStateChanged?.Invoke(currentAlertState);
        }
    }

    private void CheckIfPlayerInView()
    {
        // Without a live player, sight is not updated and canSeePlayer keeps its last value.
        if (!PlayerController.Main)
        {
            return;
        }
        if (timeToNextCheckSeePlayerUpdate > 0f)
        {
            timeToNextCheckSeePlayerUpdate -= Time.deltaTime;
            return;
        }
        timeToNextCheckSeePlayerUpdate = 0.1f;

        Vector3 playerPos = PlayerController.Main.transform.position;
        
        Transform thisTransform = transform;
        Vector3 eyeToPlayer = playerPos - thisTransform.position;
        Vector3 eyeForward = thisTransform.forward;
        bool inSight = false;
                
        if (UseDotProduct)
        {
            float distToPlayer = eyeToPlayer.magnitude;
            float angleSightPlayer = (Vector3.Angle(eyeToPlayer.normalized, eyeForward));

            // Cone test: the angle off forward is compared with the full horizontalVisionAngles,
            // so 60 admits directions up to 60° away.
            inSight = distToPlayer < visionRange && angleSightPlayer < horizontalVisionAngles;
        }
        else
        {
            // The variable named up holds transform.right and the one named right holds
            // transform.up. The horizontal angle is measured in the plane normal to transform.up,
            // and the vertical angle in the plane normal to transform.right.
            Vector3 up = thisTransform.right;
            Vector3 right = thisTransform.up;

            Vector3 eyeToPlayerDir = eyeToPlayer.normalized;

            Vector3 eyeToPlayerProjectOnRight = Vector3.ProjectOnPlane(eyeToPlayerDir, right);
            Vector3 eyeToPlayerProjectOnUp = Vector3.ProjectOnPlane(eyeToPlayerDir, up);

            Vector3 eyeForwardProjectOnRight = Vector3.ProjectOnPlane(eyeForward, right);
            Vector3 eyeForwardProjectOnUp = Vector3.ProjectOnPlane(eyeForward, up);

            float distToPlayer = eyeToPlayer.magnitude;
            float angleSightPlayer = (Vector3.Angle(eyeToPlayerProjectOnRight, eyeForwardProjectOnRight));
            float angleSightPlayerUp = Vector3.SignedAngle(eyeToPlayerProjectOnUp, eyeForwardProjectOnUp, up);
            // The horizontal test uses half the angle, so 60 gives ±30°. The signed vertical angle
            // is positive when the player is above forward and must lie between -y and +x: 20
            // above and 90 below by default.
            inSight = distToPlayer < visionRange
                && angleSightPlayer < horizontalVisionAngles / 2 
                && angleSightPlayerUp < verticalVisionAngles.x && angleSightPlayerUp > -verticalVisionAngles.y;


        }
        if (inSight)
        {
            // Line of sight: the first thing hit within 100 units must be the player's Rigidbody,
            // so any collider in between blocks it.
            if (Physics.Raycast(transform.position, playerPos - transform.position, out RaycastHit hit, 100))
            {
                canSeePlayer = hit.rigidbody && hit.rigidbody.transform == PlayerController.Main.transform;
            }
            else
            {
                canSeePlayer = false;
            }
        }
        else
        {
            canSeePlayer = false;
        }
    }
}
