/*
 * Exercises the player controller end to end: keyboard movement and its animator parameter, wall
 * sticking, grabbing and throwing props, and the checkpoint respawn sequence. Tests hold keys or
 * click buttons and advance simulated time. They then assert on rigidbody velocity, transforms,
 * the SpringJoint that links a held body, ReactToGrab events and the list of sent analytics
 * events. The grab test expects level_start to be in that list before any click.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using Xunit;
using static PlayerRig;
using static UnityEngine.StandInEngine;

public class PlayerControllerTests : SceneTest
{
    [Fact]
    public void Keys_MoveAtAboutMoveSpeed_AnimatorFollows_NoJumpOnFloor()
    {
        Floor();
        var p = Player();
        var rb = p.GetComponent<Rigidbody>();
        Input.SetKey(KeyCode.W, true);
        RunSeconds(1.5f);
        // Holding W for 1.5 s settles velocity at about 4 units per second along +z, and
        // Anim_Magnitude mirrors that speed.
        Near(V(0, 0, 4), rb.velocity);
        Assert.Equal(rb.velocity.magnitude, p.GetComponent<Animator>().GetFloat("Anim_Magnitude"));
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.A, true);
        // Space on flat ground must not add vertical speed, and the player's height stays at 0.5.
        Input.SetKey(KeyCode.Space, true);
        RunFrame();
        Assert.InRange(rb.velocity.y, -0.01f, 0.01f);
        RunSeconds(1.5f);
        Near(V(-4, 0, 0), rb.velocity);
        Assert.Equal(0.5f, p.transform.position.y, 2);
        Input.SetKey(KeyCode.A, false);
        RunSeconds(2.5f);
        // After 2.5 s with no key held, Anim_Magnitude must have fallen below 0.05.
        Assert.InRange(p.GetComponent<Animator>().GetFloat("Anim_Magnitude"), 0f, 0.05f);
    }

    [Fact]
    public void Wall_BodyTurnsAndSticks_GravityAlongLastNormal_SpacePushesOff()
    {
        // There is no floor. The wall's near face is at z = 1, so the player falls onto it, turns
        // its up axis to the wall normal (-z) and rests at z 0.5.
        Box("Wall", V(0, 0, 1.5f), V(10, 10, 1));
        var p = Player();
        var rb = p.GetComponent<Rigidbody>();
        RunSeconds(2f);
        Assert.InRange(Vector3.Angle(p.transform.up, Vector3.back), 0f, 2f);
        Assert.Equal(0.5f, p.transform.position.z, 2);

        // Placed away from the wall with zero velocity, the player accelerates toward +z. Gravity
        // now acts against the last contact normal rather than downward.
        p.transform.position = V(0, 0.5f, -5);
        rb.velocity = Vector3.zero;
        RunFrames(10);
        Assert.InRange(Vector3.Angle(rb.velocity, Vector3.forward), 0f, 1f);
        RunSeconds(3f);
        Assert.Equal(0.5f, p.transform.position.z, 2);

        // Space pushes off along -z, and a few frames later the player is moving down and has left
        // the wall.
        Input.SetKey(KeyCode.Space, true);
        RunFrame();
        Assert.True(rb.velocity.z < -1.5f);
        RunFrames(5);
        Assert.True(rb.velocity.y < -0.5f && p.transform.position.z < 0.4f);
    }

    [Fact]
    public void Grab_NearestAheadNotGroundOrSelf_RightDrops_LeftThrowsAtAim()
    {
        Floor();
        var p = Player();
        // A is nearer and straight ahead, so it must be picked over B. Target gives the camera an
        // off-axis aim point.
        var a = Box("A", V(0, 0.25f, 1), Vector3.one * 0.5f, true);
        Box("B", V(0.6f, 0.25f, 1.3f), Vector3.one * 0.5f, true);
        var target = Box("Target", V(4, 3, 8), Vector3.one).transform;
        Camera.main.transform.position = V(0, 3, -2);
        Camera.main.transform.LookAt(target);
        var react = a.AddComponent<ReactToGrab>();
        int grabbed = 0, released = 0;
        ((UnityEvent)Get(react, "OnGrabbed")).AddListener(() => grabbed++);
        ((UnityEvent)Get(react, "OnReleased")).AddListener(() => released++);

        Click(0);
        Assert.Same(a.GetComponent<Rigidbody>(), p.GetComponent<SpringJoint>().connectedBody);
        Assert.Equal((1, 0), (grabbed, released));
        Assert.Equal(new[] { "level_start", "interact" }, AnalyticsEvent.Sent.Select(e => e.name));
        Assert.Equal("A", AnalyticsEvent.Sent[1].data["object"]);
        // Right click drops A without throwing: the joint is removed and OnReleased fires once.
        Click(1);
        Assert.Equal(1, released);
        Assert.False(p.GetComponent<SpringJoint>());

        // This grabs A again and then throws it. The second grab sends another interact event (3
        // in total) but must not add a second InteractAnalytic.
        Click(0);
        Click(0);
        Assert.Equal((2, 2), (grabbed, released));
        Assert.Single(a.GetComponents<InteractAnalytic>());
        Assert.Equal(3, AnalyticsEvent.Sent.Count);
        Assert.False(p.GetComponent<SpringJoint>());
        var v = a.GetComponent<Rigidbody>().velocity;
        // Thrown speed equals ThrowForce, and the direction follows the camera's aim at the
        // target.
        Assert.Equal(p.ThrowForce, v.magnitude, 1);
        Assert.InRange(Vector3.Angle(v, target.position - p.transform.position), 0f, 3f);

        Click(0);
        var held = p.GetComponent<SpringJoint>().connectedBody;
        // Moving the camera and target to one level line checks that aim is read at throw time,
        // giving a flat +z throw.
        target.position = V(0, 0.5f, 8);
        Camera.main.transform.position = V(0, 0.5f, -3);
        Camera.main.transform.LookAt(target);
        held.velocity = Vector3.zero;
        Click(0);
        Assert.InRange(Vector3.Angle(held.velocity, Vector3.forward), 0f, 3f);
    }

    [Fact]
    public void Respawn_FadesOut_PutsPlayerAtActiveCheckpoint_FadesBack()
    {
        Floor();
        var p = Player();
        Box("A", V(0, 0.25f, 1), Vector3.one * 0.5f, true);
        // A is held here so the test can confirm that the respawn releases it.
        Click(0);
        var active = new GameObject("Active").AddComponent<Checkpoint>();
        active.transform.position = V(5, 0.5f, 5);
        active.MakeActive();
        Assert.Same(active, Checkpoint.ActiveCheckpoint);
        var runner = new GameObject("Other").AddComponent<Checkpoint>();
        var alpha = DataSource<MissionsDataSource>.Instance.FadeToBlackAlpha;
        // With no active checkpoint, the sequence must still fade back in and re-enable the
        // player.
        Checkpoint.ActiveCheckpoint = null;
        runner.RunRespawnSequence();
        RunSeconds(2f);
        Assert.True(alpha.GetTypedValue() <= 0f && p.enabled);
        active.MakeActive();
        p.GetComponent<Rigidbody>().velocity = V(3, 0, 0);
        (float alpha, bool enabled) atBlack = default;
        // Records alpha and the player's enabled flag at the moment the screen reports fully
        // black.
        runner.OnScreenFadedToBlack.AddListener(() => atBlack = (alpha.GetTypedValue(), p.enabled));
        p.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

        runner.RunRespawnSequence();
        RunSeconds(1f);
        Assert.True(atBlack.alpha >= 1f && !atBlack.enabled && !p.enabled);
        Near(active.transform.position, p.transform.position);
        // The respawn also resets rotation to identity and drops the held body.
        Assert.Equal(Quaternion.identity, p.transform.rotation);
        Assert.False(p.GetComponent<SpringJoint>());
        RunSeconds(1f);
        Assert.True(alpha.GetTypedValue() <= 0f && p.enabled);
    }
}
