/*
 * Tints an NPC's view-cone mesh by its PlayerDetector's alert state. While alerted, it catches a
 * player within catchRange by starting the active checkpoint's respawn sequence. Once that screen
 * has faded to black, the NPC itself is moved back to where it stood at Awake.
 */
using UnityEngine;

public class PlayerCatcher : MonoBehaviour
{
    [SerializeField] private float catchRange = 1.0f;

    private readonly Color normalColor = new Color(0.0f, 1.0f, 0.0f, 0.1f);
    private readonly Color cautiousColor = new Color(1.0f, 1.0f, 0.0f, 0.1f);
    private readonly Color alertColor = new Color(1.0f, 0.0f, 0.0f, 0.1f);

    private PlayerDetector detector;

    private NPCController controller;

    [SerializeField] private MeshRenderer viewConeMesh;

    private Vector3 startPosition;

    void Awake()
    {
        controller = GetComponent<NPCController>();

        detector = GetComponentInChildren<PlayerDetector>();
        // Captured in Awake, before any movement, so Respawn can return the NPC to this spot.
        startPosition = transform.position;

        detector.OnAlertStateChanged.AddListener(AlertStateChanged);
        // Starts green to match the Normal state; every state colour uses alpha 0.1.
        viewConeMesh.material.color = normalColor;
    }

    void AlertStateChanged(PlayerDetector.AlertState state)
    {
        switch (state)
        {
            case PlayerDetector.AlertState.Normal:
                viewConeMesh.material.color = normalColor;
                break;
            case PlayerDetector.AlertState.Cautious:
                viewConeMesh.material.color = cautiousColor;
                break;
            case PlayerDetector.AlertState.Alert:
                viewConeMesh.material.color = alertColor;
                break;
        }
    }

    void Update()
    {
        if (!(bool)PlayerController.Main || !PlayerController.Main.enabled)
        {
            return;
        }
        if (detector.CurrentAlertState == PlayerDetector.AlertState.Alert
            && Vector3.Distance(transform.position, PlayerController.Main.transform.position) <= catchRange
            && Checkpoint.ActiveCheckpoint != null)
        {
            // Respawn is subscribed before the sequence starts so it runs when the screen reaches
            // black, and it unsubscribes itself there.
            Checkpoint.ActiveCheckpoint.OnScreenFadedToBlack.AddListener(Respawn);
            Checkpoint.ActiveCheckpoint.RunRespawnSequence();
        }
    }

    void Respawn()
    {
        Checkpoint.ActiveCheckpoint.OnScreenFadedToBlack.RemoveListener(Respawn);
        transform.position = startPosition;
    }
}
