/*
 * Keeps one static active checkpoint, shared by all instances and set by MakeActive. It also runs
 * a respawn coroutine: disable the player, fade the shared black overlay in, fire
 * OnScreenFadedToBlack, move the player to the active checkpoint, wait one second, fade out, then
 * re-enable the player.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PlayerLoop;

public class Checkpoint : MonoBehaviour
{
    public static Checkpoint ActiveCheckpoint;
    
    public UnityEvent OnScreenFadedToBlack;

    public void MakeActive()
    {
        ActiveCheckpoint = this;
    }

    [EditorButton]
    public void RunRespawnSequence()
    {
        StartCoroutine(RespawnSequence());
    }

    IEnumerator RespawnSequence()
    {
        // When no PlayerController exists, the coroutine ends before touching the fade or the
        // player.
        var player = FindObjectOfType<PlayerController>();

        if (player is null) yield break;

        // Disabling the controller stops its own update code for the whole sequence.
        player.enabled = false;

        var alpha = 0f;

        while (alpha < 1f)
        {
            // A rate of 2 per second gives a fade-in of about half a second. Alpha is not clamped,
            // so the last frame may set a value slightly above 1.
            alpha += 2f * Time.deltaTime;
            DataSource<MissionsDataSource>.Instance.FadeToBlackAlpha.SetValue(alpha);

            yield return new WaitForEndOfFrame();
        }
        
        OnScreenFadedToBlack?.Invoke();

        // This uses the static active checkpoint, which need not be this one, so any checkpoint
        // can run the sequence. With none active, the player stays where it is.
        if (ActiveCheckpoint != null) player.RespawnAt(ActiveCheckpoint.transform.position);
        
        yield return new WaitForSeconds(1f);

        while (alpha > 0f)
        {
            // A rate of 3 per second fades out in about a third of a second, and the final value
            // may dip slightly below 0.
            alpha -= 3f * Time.deltaTime;
            DataSource<MissionsDataSource>.Instance.FadeToBlackAlpha.SetValue(alpha);

            yield return new WaitForEndOfFrame();
        }

        player.enabled = true;
    }

    /// <summary>
    /// In the editor, this draws the object's name and a 0.1-unit green cube at the checkpoint.
    /// </summary>
    void OnDrawGizmos()
    {
        GizmoUtils.DrawText(transform.position, name, Color.white);
        GizmoUtils.DrawCube(transform, Vector3.zero, Vector3.one * 0.1f, Color.green);
    }
}
