/*
 * Drives the player camera controllers through simulated frames and checks where the main camera
 * ends up. Each test builds a player, a pivot and a rig node and configures the controller. It
 * then alternates between setting mouse axes or moving colliders, running a frame and asserting on
 * transforms. Look writes the shared GameSettings singleton, so Dispose restores sensitivity 1
 * without inversion to keep other tests from inheriting these values.
 */
using System;
using UnityEngine;
using Xunit;
using static PlayerRig;
using static UnityEngine.StandInEngine;

public class PlayerCameraTests : SceneTest, IDisposable
{
    public void Dispose() => Look(1f, false);

    static void Look(float sensitivity, bool invert)
    {
        GameSettings.Instance.LookSensitivity = sensitivity;
        GameSettings.Instance.InvertMouseLook = invert;
    }

    [Fact]
    public void MouseTurnsAndPitchesWithinLimits_WallPullsIn_MainCopies_UnlockedStops()
    {
        Look(2f, false);
        var main = PlayerRig.MainCamera("Main").transform;
        var player = new GameObject("Player").transform;
        var pivot = Node("Pivot", player, Vector3.up);
        var c = Node("Rig", pivot, V(0, 0, -4)).gameObject.AddComponent<PlayerCameraController>();
        // The rig sits 4 units behind a pivot 1 unit above the player, and the wall's near face is
        // at z = -2. Less the 0.3 sphere radius, that puts the camera at z = -1.7.
        Set(c, ("Player", player), ("Pivot", pivot), ("MinDist", 0.5f), ("PitchMin", -30f), ("PitchMax", 60f),
            ("CameraSphereRadius", 0.3f), ("CameraRayCollisionMask", (LayerMask)~0));
        var wall = Box("Wall", V(0, 1, -2.5f), V(10, 10, 1));
        RunFrame();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Near(V(0, 1, -1.7f), main.position);
        // With the wall's face now at -0.5, the sphere cannot fit, so the camera stops at MinDist
        // 0.5 from the pivot.
        wall.transform.position = V(0, 1, -1);
        RunFrame();
        Near(V(0, 1, -0.5f), main.position);
        wall.SetActive(false);

        // The axes keep their value across frames, so Mouse X adds 10 × sensitivity 2 = 20 degrees
        // of yaw each locked frame: 20, 40, then 60.
        Input.SetAxis("Mouse X", 10f);
        Input.SetAxis("Mouse Y", 5f);
        RunFrame();
        Assert.Equal(20f, player.eulerAngles.y, 2);
        Assert.Equal(350f, pivot.localEulerAngles.x, 2);
        Near(pivot.position + pivot.rotation * V(0, 0, -4), main.position);
        Assert.Equal(c.transform.rotation, main.rotation);
        Input.SetAxis("Mouse Y", 20f);
        RunFrame();
        // -10 - 40 = -50 is clamped to PitchMin -30, reported as 330.
        Assert.Equal(330f, pivot.localEulerAngles.x, 2);
        Look(2f, true);
        Input.SetAxis("Mouse Y", 5f);
        RunFrame();
        // Inversion flips the sign: 330 + 5 × 2 = 340.
        Assert.Equal(340f, pivot.localEulerAngles.x, 2);

        Cursor.lockState = CursorLockMode.None;
        RunFrame();
        // An unlocked cursor adds neither yaw nor pitch.
        Assert.Equal(60f, player.eulerAngles.y, 2);
        Assert.Equal(340f, pivot.localEulerAngles.x, 2);
    }

    [Fact]
    public void Alt1_OrbitsBehindAtVertOffset_PulledInFrontOfWalls()
    {
        Look(1f, false);
        var main = PlayerRig.MainCamera("Main").transform;
        var player = new GameObject("Player").transform;
        var c = Node("Orbit", Node("Pivot", player), V(0, 0, -4)).gameObject.AddComponent<PlayerCameraControllerAlt1>();
        Set(c, ("Player", player), ("MinDist", 0.5f), ("CameraSphereRadius", 0.3f), ("PitchMin", -30f), ("PitchMax", 60f));
        c.CameraDist = 4f;
        c.CameraVertOffset = 1.5f;
        RunFrame();
        Near(V(0, 1.5f, -4), main.position);
        Input.SetAxis("Mouse X", 90f);
        RunFrame();
        Input.SetAxis("Mouse X", 0f);
        // 90 degrees of yaw moves the behind position from -z to -x.
        Near(V(-4, 1.5f, 0), main.position);
        Box("Wall", V(-2.5f, 1, 0), V(1, 10, 10));
        RunFrame();
        Near(V(-1.7f, 1.5f, 0), main.position);
        Box("Ceiling", V(0, 1.1f, 0), Vector3.one);
        RunFrame();
        // The low ceiling drops the camera height while the wall still holds x at -1.7.
        Near(V(-1.7f, 0.35f, 0), main.position);
        Assert.Equal(c.transform.rotation, main.rotation);
        Input.SetAxis("Mouse Y", -50f);
        RunFrames(3);
        // For Alt1, negative Mouse Y pitches down, and 3 × 50 is clamped at PitchMax 60.
        Assert.Equal(60f, main.eulerAngles.x, 2);
        Input.SetAxis("Mouse Y", 100f);
        RunFrames(2);
        Assert.Equal(330f, main.eulerAngles.x, 2);
    }
}
