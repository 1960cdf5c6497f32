/*
 * Drives gameplay components through StandInEngine frames and messages, and checks their
 * UnityEvents, transforms and enabled states. Ev reads a UnityEvent field by name, Near compares
 * vectors within 0.001, and Ball makes a sphere collider of radius 0.25. Set returns the object it
 * changed, so calls chain. The AutoMove numbers show the frame-based tests assume 0.02 s a frame.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Ixrero.Audio;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static SoundKit;

public class GameplayTests : SceneTest
{
    static UnityEvent Ev(object o, string field) => (UnityEvent)Get(o, field);

    static void Near(Vector3 e, Vector3 a) => Assert.True((e - a).magnitude < 1e-3f, $"{e} vs {a}");

    static GameObject Ball(Vector3 at)
    {
        var go = new GameObject("Ball");
        go.AddComponent<SphereCollider>().radius = 0.25f;
        go.transform.position = at;
        return go;
    }

    [Fact]
    public void ObjectTriggerVolume_EventsForListedObjectsOnly_LimitCountDeactivates()
    {
        var vol = new GameObject("Volume");
        var t = vol.AddComponent<ObjectTriggerVolume>();
        // Adding the volume also gives its object a BoxCollider set as a trigger.
        Assert.True(vol.GetComponent<BoxCollider>().isTrigger);
        Vector3 away = new Vector3(5f, 0f, 0f);
        GameObject a = Ball(away), b = Ball(away), other = Ball(Vector3.zero);
        foreach (var go in new[] { a, b, other }) { go.AddComponent<Rigidbody>().isKinematic = true; } // no trigger messages without a body
        // Only a and b are listed; other starts inside the volume at the origin and never raises
        // an event.
        Set(t, "Objects", new[] { a, b });
        var log = new List<string>();
        foreach (var e in new[] { "OnObjectEnter", "OnObjectLeave", "OnAllObjectsContained", "OnAllObjectsVacated" })
        {
            Ev(t, e).AddListener(() => log.Add(e.Substring(2)));
        }
        StandInEngine.RunFrame();
        // a and b move in, then other moves out, then a and b leave, one frame each. The second
        // arrival also raises AllObjectsContained, and the second departure raises
        // AllObjectsVacated.
        foreach (var (go, at) in new[] { (a, Vector3.zero), (b, Vector3.zero), (other, away), (a, away), (b, away) })
        {
            go.transform.position = at;
            StandInEngine.RunFrame();
        }
        Assert.Equal("ObjectEnter ObjectEnter AllObjectsContained ObjectLeave ObjectLeave AllObjectsVacated", string.Join(" ", log));

        // A limit of three triggers is set and the object is toggled off and on. Then a moves in,
        // out and in again, which reaches the count, and the volume deactivates its object; it is
        // still active before each move.
        Set(Set(t, "LimitCount", true), "TriggerCount", 3);
        vol.SetActive(false);
        vol.SetActive(true);
        foreach (var at in new[] { Vector3.zero, away, Vector3.zero })
        {
            Assert.True(vol.activeSelf);
            a.transform.position = at;
            StandInEngine.RunFrame();
        }
        Assert.False(vol.activeSelf);
    }

    [Fact]
    public void OnUnityEventCallbacks_RaisesEachLifecycleAndPhysicsEvent()
    {
        var go = Ball(Vector3.zero);
        // The object stays inactive while the events are hooked, so Awake and the first Enable are
        // logged on activation.
        go.SetActive(false);
        var c = go.AddComponent<OnUnityEventCallbacks>();
        var body = go.AddComponent<Rigidbody>();
        // With no gravity the ball stays still, so only the added colliders cause contacts.
        body.useGravity = false;
        var log = new List<string>();
        foreach (var e in new[] { "Awake", "Start", "Enable", "Disable", "Destroy", "CollisionEnter", "TriggerEnter" })
        {
            // Field names are m_on plus the event name, with Event appended except for the two
            // Enter events.
            Ev(c, "m_on" + e + (e.EndsWith("Enter") ? "" : "Event")).AddListener(() => log.Add(e));
        }
        go.SetActive(true);
        StandInEngine.RunFrame();
        // A solid box at the origin overlaps the ball and gives CollisionEnter; the larger trigger
        // box then gives TriggerEnter.
        new GameObject("Wall").AddComponent<BoxCollider>();
        StandInEngine.RunFrame();
        var zone = new GameObject("Zone").AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = Vector3.one * 10f;
        StandInEngine.RunFrame();
        // Toggling gives Disable then Enable, and destroying gives Disable then Destroy.
        go.SetActive(false);
        go.SetActive(true);
        UnityEngine.Object.Destroy(go);
        StandInEngine.RunFrame();
        Assert.Equal("Awake Enable Start CollisionEnter TriggerEnter Disable Enable Disable Destroy", string.Join(" ", log));
    }

    [Fact]
    public void AutoMove_MovesBySpeedAndWrapsChosenAxes_AutoRotateTurns()
    {
        var move = new GameObject("Move").AddComponent<AutoMove>();
        Set(move, "Speed", new Vector3(15f, 5f, -15f));
        Set(move, "WrapMin", -Vector3.one);
        Set(move, "WrapMax", Vector3.one);
        Set(Set(move, "WrapX", true), "WrapZ", true);
        var rotate = Set(new GameObject("Rotate").AddComponent<AutoRotate>(), "Speed", new Vector3(0f, 90f, 0f));
        // At 0.02 s a frame, three frames move x by 15 × 0.06 = 0.9, y by 0.3 and z by -0.9.
        StandInEngine.RunFrames(3);
        Near(new Vector3(0.9f, 0.3f, -0.9f), move.transform.localPosition);
        // The fourth frame takes x to 1.2 and z to -1.2, past the ±1 bounds. The wrapped axes jump
        // to the opposite bound, -1 and 1, while the unwrapped y goes on to 0.4.
        StandInEngine.RunFrame();
        Near(new Vector3(-1f, 0.4f, 1f), move.transform.localPosition);
        // Four frames at 90° per second turn 90 × 0.08 = 7.2°.
        Assert.Equal(7.2f, rotate.transform.localRotation.eulerAngles.y, 2);
    }

    [Fact]
    public void AutoScale_LerpsClamped_AutoShake_StaysWithinAmountAndReturns()
    {
        var scale = new GameObject("Scale").AddComponent<AutoScale>();
        Set(scale, "MaxScale", new Vector3(3f, 5f, 1f));
        // Fraction 0.5 lands midway from scale 1 to MaxScale (3, 5, 1), giving (2, 3, 1); fraction
        // 2 is clamped to MaxScale.
        scale.ScaleFraction = 0.5f;
        Near(new Vector3(2f, 3f, 1f), scale.transform.localScale);
        scale.ScaleFraction = 2f;
        Near(new Vector3(3f, 5f, 1f), scale.transform.localScale);

        var start = new Vector3(1f, 2f, 3f);
        var shake = new GameObject("Shake").AddComponent<AutoShake>();
        shake.transform.position = start;
        bool moved = false;
        for (int i = 0; i < 20; i++)
        {
            StandInEngine.RunFrame();
            Vector3 d = shake.transform.position - start;
            // Each frame, the offset from start is between 0 and 0.1 on every axis, and at least
            // one frame moves the object.
            Assert.True(d.x >= 0f && d.y >= 0f && d.z >= 0f && Mathf.Max(d.x, Mathf.Max(d.y, d.z)) <= 0.1f, d.ToString());
            moved |= d != Vector3.zero;
        }
        Assert.True(moved);
        // Stopping the shake puts the object back at its start after one frame.
        shake.m_IsShaking = false;
        StandInEngine.RunFrame();
        Assert.Equal(start, shake.transform.position);
    }

    [Fact]
    public void BillboardGameObject_FacesAwayFromTheMainCamera_ByItsAxes()
    {
        var cam = PlayerRig.MainCamera("Camera");
        // The billboards sit at the origin, so facing away from the camera at (3, 5, -10) means a
        // forward along (-3, -5, 10).
        cam.transform.position = new Vector3(3f, 5f, -10f);
        cam.transform.rotation = Quaternion.Euler(30f, 40f, 0f);
        Transform Bill(string flag)
        {
            var b = new GameObject(flag).AddComponent<BillboardGameObject>();
            return (flag == "" ? b : Set(b, flag, true)).transform;
        }
        Transform free = Bill(""), yaw = Bill("OnlyYaw"), pitch = Bill("OnlyPitch"), align = Bill("AlignToCameraForward");
        StandInEngine.RunFrame();
        Near(new Vector3(-3f, -5f, 10f).normalized, free.forward);
        // OnlyYaw drops the vertical part and OnlyPitch the sideways part; AlignToCameraForward
        // copies the camera's forward.
        Near(new Vector3(-3f, 0f, 10f).normalized, yaw.forward);
        Near(new Vector3(0f, -5f, 10f).normalized, pitch.forward);
        Near(cam.transform.forward, align.forward);
    }

    [Fact]
    public void Counter_TriggersOnceAtTheCount_AgainOnlyAfterReset()
    {
        var counter = new GameObject("Counter").AddComponent<Counter>();
        int fired = 0;
        counter.OnTrigger.AddListener(() => fired++);
        // The event fires on the third increment only, not on the fourth or fifth.
        for (int i = 0; i < 5; i++) { counter.IncrementCounter(); Assert.Equal(i < 2 ? 0 : 1, fired); }
        // After a reset the count starts over, and the third increment fires again.
        counter.ResetCounter();
        counter.IncrementCounter();
        counter.IncrementCounter();
        Assert.Equal(1, fired);
        counter.IncrementCounter();
        Assert.Equal(2, fired);
    }

    [Fact]
    public void AnimationEvents_ByMessageInvokeTheirEvents_AndPlaySoundPlaysTheBoundCue()
    {
        var go = new GameObject("Actor");
        var source = go.AddComponent<ActorAnimationEventSource>();
        var names = new[] { "LeftFootFallFrame", "RightFootFallFrame", "WeaponFireFrame", "MeleeDamageBeginFrame",
            "MeleeDamageEndFrame", "AnimationComplete", "ThrowAnimGrabFrame", "ThrowAnimReleaseFrame" };
        var log = new List<string>();
        foreach (var n in names) { Ev(source, "On" + n).AddListener(() => log.Add(n)); }
        // Each animation message raises the matching On event, in the order sent.
        foreach (var n in names) { go.SendMessage(n); }
        Assert.Equal(names, log);

        var m = Manager(2);
        go.transform.position = new Vector3(1f, 2f, 3f);
        var binding = go.AddComponent<AnimationSoundBinding>();
        // SoundBinding is a private nested type, so one entry is built and filled by reflection,
        // binding the id step to a random cue of one clip.
        Type type = typeof(AnimationSoundBinding).GetNestedType("SoundBinding", BindingFlags.NonPublic);
        var sounds = Array.CreateInstance(type, 1);
        sounds.SetValue(Set(Set(Activator.CreateInstance(type, true), "Id", "step"), "Sound", Cue(SoundCue.PlaybackType.Random, Clip("stepClip"))), 0);
        Set(binding, "Sounds", sounds);
        // An id with no binding plays nothing; step plays its clip on a pooled source at the
        // object's position.
        binding.PlaySound("jump");
        Assert.Empty(Playing(m));
        binding.PlaySound("step");
        var playing = Assert.Single(Playing(m));
        Assert.Equal("stepClip", playing.clip.name);
        Assert.Equal(go.transform.position, playing.transform.position);
    }

    [Fact]
    public void InputTextValidator_ValidOnlyWhenTheRegexMatchesTheWholeText()
    {
        var v = Set(new GameObject("Input").AddComponent<InputTextValidator>(), "ValidRegex", "[a-z]+[0-9]");
        var log = new List<bool>();
        Ev(v, "OnTextValid").AddListener(() => log.Add(true));
        Ev(v, "OnTextNotValid").AddListener(() => log.Add(false));
        // Text is valid only when the pattern matches all of it: abc12 has an extra digit, !abc1
        // has a leading symbol and the empty string fails. Each call raises exactly one event.
        foreach (var text in new[] { "abc1", "abc12", "!abc1", "" }) { v.OnTextUpdated(text); }
        Assert.Equal(new[] { true, false, false, false }, log);
    }

    [Fact]
    public void RagdollActor_StartAnimates_MakeRagdollAndMakeAnimatedSwitchEverything()
    {
        var root = new GameObject("Actor");
        var r = root.AddComponent<RagdollActor>();
        r.Animator = root.AddComponent<Animator>();
        r.DefaultColliders = new Collider[] { root.AddComponent<BoxCollider>() };
        var limb = Ball(Vector3.up);
        limb.transform.SetParent(root.transform);
        r.RagdollRigidBodies = new[] { limb.AddComponent<Rigidbody>() };
        r.RagdollColliders = new Collider[] { limb.GetComponent<SphereCollider>() };
        // The animator and the default collider are turned off first to show that Start turns them
        // back on.
        r.Animator.enabled = false;
        r.DefaultColliders[0].enabled = false;
        // Animated means the animator and default colliders are on, the ragdoll bodies are
        // kinematic and the ragdoll colliders are off; ragdoll is the reverse of each.
        void Check(bool animated)
        {
            Assert.Equal(animated, r.Animator.enabled);
            Assert.Equal(animated, r.RagdollRigidBodies[0].isKinematic);
            Assert.Equal(!animated, r.RagdollColliders[0].enabled);
            Assert.Equal(animated, r.DefaultColliders[0].enabled);
        }
        StandInEngine.RunFrame();
        Check(true);
        r.MakeRagdoll();
        Check(false);
        r.MakeAnimated();
        Check(true);
    }
}
