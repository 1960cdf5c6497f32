/*
 * Drives a security camera from a child PlayerDetector. In the Normal state its DOTween animation
 * plays and the body eases back to its starting pitch; in Cautious or Alert the tween pauses.
 * Reaching Alert starts the active checkpoint's respawn sequence, if one is set. Update recolours
 * the view cone each frame from the last reported state.
 */
using DG.Tweening;
using UnityEngine;

public class SecurityCamera : MonoBehaviour
{
    private readonly Color normalColor = new Color(0.0f, 1.0f, 0.0f, 0.1f);
    private readonly Color cautiousColor = new Color(1.0f, 1.0f, 0.0f, 0.1f);
    private readonly Color alertColor = new Color(1.0f, 0.0f, 0.0f, 0.1f);

    private PlayerDetector playerDetector;

    private DOTweenAnimation doTweenAnimation;

    [SerializeField] private MeshRenderer viewConeMesh;

    [SerializeField] private Transform cameraBody;

    /// <summary>
    /// Cached from the detector's event; it stays Normal until the first change is reported.
    /// </summary>
    private PlayerDetector.AlertState alertState = PlayerDetector.AlertState.Normal;

    private float defaultAngle;

    void Awake()
    {
        doTweenAnimation = GetComponent<DOTweenAnimation>();
        playerDetector = GetComponentInChildren<PlayerDetector>();
        playerDetector.OnAlertStateChanged.AddListener(AlertStateChanged);

        // Only the starting x angle is kept, and the Normal-state lerp rebuilds the rotation with
        // y and z at zero.
        defaultAngle = cameraBody.localEulerAngles.x;
    }

    void AlertStateChanged(PlayerDetector.AlertState state)
    {
        alertState = state;
        if (alertState == PlayerDetector.AlertState.Normal)
        {
            doTweenAnimation.DOPlay();
        }
        else
        {
            doTweenAnimation.DOPause();
        }
        if (alertState == PlayerDetector.AlertState.Alert)
        {
            if (Checkpoint.ActiveCheckpoint != null)
            {
                Checkpoint.ActiveCheckpoint.RunRespawnSequence();
            }
        }
    }

    void Update()
    {
        if (alertState == PlayerDetector.AlertState.Normal)
        {
            viewConeMesh.material.color = normalColor;
            // With a factor of deltaTime times 5, about 8% of the remaining angle is closed per
            // frame at 60 fps.
            cameraBody.localRotation = Quaternion.Lerp(cameraBody.localRotation, Quaternion.Euler(new Vector3(defaultAngle, 0.0f, 0.0f)), Time.deltaTime * 5.0f);
        }
        else if (alertState == PlayerDetector.AlertState.Cautious)
        {
            viewConeMesh.material.color = cautiousColor;
        }
        else if (alertState == PlayerDetector.AlertState.Alert)
        {
            viewConeMesh.material.color = alertColor;
        }
    }

    void LookAtPlayer()
    {
        Vector3 lookAngles = Quaternion.LookRotation(PlayerController.Main.transform.position - cameraBody.position, Vector3.up).eulerAngles;
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0.0f, lookAngles.y, 0.0f)), Time.deltaTime * 5.0f);
        cameraBody.localRotation = Quaternion.Lerp(cameraBody.localRotation, Quaternion.Euler(new Vector3(lookAngles.x, 0.0f, 0.0f)), Time.deltaTime * 5.0f);

    }
}
