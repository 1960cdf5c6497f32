/*
 * Checks non-player characters built as their prefab builds them. They patrol waypoints with
 * waits, turns and animations; a detector sees the player in a cone or by angle unless blocked and
 * steps through normal, cautious and alert states; when alerted they pursue or flee. The tests
 * also cover reacting to collision force, a security camera that sweeps until it sees the player,
 * and speech popups tied to a mission. Objects are built inactive and then enabled so setup finds
 * their children and settings. Settings are assigned by name through Set, and timing checks
 * bracket each threshold on both sides.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using AS = PlayerDetector.AlertState;

public class NpcTests : SceneTest
{
    /// <summary>
    /// Cone colours: green for normal, yellow for cautious and red for alert, each at 0.1 alpha.
    /// </summary>
    static readonly Color Green = new Color(0f, 1f, 0f, 0.1f), Yellow = new Color(1f, 1f, 0f, 0.1f), Red = new Color(1f, 0f, 0f, 0.1f);

    /// <summary>
    /// Adds a child at height y. Passing false for worldPositionStays keeps the local position
    /// relative to the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float y = 0f)
    {
        var c = new GameObject(name);
        c.transform.SetParent(parent.transform, false);
        c.transform.localPosition = new Vector3(0f, y, 0f);
        return c;
    }

    /// <summary>
    /// A detector child that alerts after 0.2 s of being cautious.
    /// </summary>
    static PlayerDetector Eye(GameObject parent, float y = 0f)
        => Set(Set(Child(parent, "Eye", y).AddComponent<PlayerDetector>(), "alertOnPlayerSeen", true), "timeCautiousBeforeAlert", 0.2f);

    static MeshRenderer Cone(GameObject parent) => Child(parent, "Cone").AddComponent<MeshRenderer>();

    // Builds the NPC as its prefab has it: `extra` adds components before Awake.
    static NPCController Npc(Vector3 at, System.Action<GameObject> extra = null)
    {
        var go = new GameObject("NPC");
        go.SetActive(false);
        Child(go, "Model").AddComponent<Animator>();
        extra?.Invoke(go);
        var npc = go.AddComponent<NPCController>();
        go.transform.position = at;
        go.SetActive(true);
        return npc;
    }

    /// <summary>
    /// Adds a speech controller wired to quest and react popups and to an optional mission, and
    /// returns the popups for checks.
    /// </summary>
    static (GameObject q, GameObject r) Popups(GameObject go, Mission m)
    {
        GameObject q = Child(go, "Quest"), r = Child(go, "React");
        Set(Set(Set(go.AddComponent<SpeechController>(), "questPopup", q), "reactPopup", r), "questMission", m);
        return (q, r);
    }

    static Animator Anim(NPCController n) => n.GetComponentInChildren<Animator>();

    /// <summary>
    /// Variants are named name_0 up to name_(variants-1). Returns true if the current state is any
    /// of them.
    /// </summary>
    static bool Plays(NPCController n, string name, int variants)
        => Enumerable.Range(0, variants).Any(i => Anim(n).GetCurrentAnimatorStateInfo(0).IsName(name + "_" + i));

    static void Near(Vector3 e, Vector3 a, float tol = 0.01f) => Assert.True((e - a).magnitude < tol, $"{e} vs {a}");

    [Fact]
    public void Patrol_WalksWaitsTurnsAnimatesAndWraps_LooksAtSeenPlayer()
    {
        var p = PlayerRig.BarePlayer(new Vector3(0f, 0.5f, 4f));
        var npc = Npc(Vector3.zero);
        // Without a detector of its own, the NPC places its detector 1.6 above its origin.
        Assert.Equal(new Vector3(0f, 1.6f, 0f), npc.PlayerDetector.transform.localPosition);
        var path = npc.gameObject.AddComponent<PatrolPath>();
        // At the first waypoint the NPC waits 1 s facing +x (90° yaw) and plays one of three Chat
        // variants.
        path.Waypoints.Add(new PatrolPath.Waypoint { Position = new Vector3(0f, 0f, 2f), Rotation = Quaternion.Euler(0f, 90f, 0f), WaitTime = 1f, AnimationName = "Chat", AnimationRandomNumber = 3 });
        path.Waypoints.Add(new PatrolPath.Waypoint { Position = new Vector3(2f, 0f, 2f) });
        npc.GetComponent<NavMeshController>().patrolPath = path;
        var lost = Npc(new Vector3(9f, 0f, -9f));
        lost.GetComponent<NavMeshController>().patrolPath = lost.gameObject.AddComponent<PatrolPath>();
        // This waypoint is raised 5 above the ground, and the NPC never leaves its start.
        lost.GetComponent<PatrolPath>().Waypoints.Add(new PatrolPath.Waypoint { Position = new Vector3(9f, 5f, 0f), WaitTime = 1f });

        // After ten frames the NPC has moved 0.8 toward the first waypoint (0.08 per frame) and is
        // looking at the player ahead of it.
        StandInEngine.RunFrames(10);
        Near(new Vector3(9f, 0f, -9f), lost.transform.position);
        Near(new Vector3(0f, 0f, 0.8f), npc.transform.position);
        Assert.True(Anim(npc).GetCurrentAnimatorStateInfo(0).IsName("Movement"));
        Assert.True(Anim(npc).LookAtWeights.x > 0.5f);
        Assert.Equal(p.transform.position, Anim(npc).LookAtPosition);

        // Fifty frames later it has arrived, turned to the waypoint's rotation, is playing a Chat
        // variant, and is no longer looking at the player.
        StandInEngine.RunFrames(50);
        Near(new Vector3(0f, 0f, 2f), npc.transform.position);
        Near(Vector3.right, npc.transform.forward);
        Assert.True(Plays(npc, "Chat", 3));
        Assert.Equal(0f, Anim(npc).LookAtWeights.x);

        // It has reached the second waypoint and wrapped back toward the first, so it is walking
        // in -x between them.
        StandInEngine.RunFrames(50);
        Assert.InRange(npc.transform.position.x, 0.5f, 1.9f);
        Assert.True(npc.transform.forward.x < -0.9f);
        Assert.True(Anim(npc).GetCurrentAnimatorStateInfo(0).IsName("Movement"));
    }

    [Fact]
    public void Detector_SeesInConeOrAngles_UnlessBlocked_AndStepsThroughStates()
    {
        var p = PlayerRig.BarePlayer(Vector3.zero);
        // A bare detector at the origin facing +z, with a 0.2 s alert duration.
        var d = Set(new GameObject("Eye").AddComponent<PlayerDetector>(), "alertDuration", 0.2f);
        var log = new List<AS>();
        d.OnAlertStateChanged.AddListener(log.Add);
        // Moves the player, sets the dot-product mode, and lets 8 frames pass before reading
        // CanSeePlayer.
        bool Sees(float x, float y, float z, bool dot)
        {
            Set(d, "useDotProduct", dot);
            p.transform.position = new Vector3(x, y, z);
            StandInEngine.RunFrames(8);
            return d.CanSeePlayer;
        }
        // Without dot product the cone sees straight ahead at 3 but not 2 to the side, while dot
        // product accepts that offset. 1.5 above is out and 2.5 below is in. A point behind and
        // one at range 6 are out.
        Assert.True(Sees(0f, 0f, 3f, false));
        Assert.False(Sees(2f, 0f, 3f, false));
        Assert.True(Sees(2f, 0f, 3f, true));
        Assert.False(Sees(0f, 1.5f, 3f, false));
        Assert.True(Sees(0f, -2.5f, 3f, false));
        Assert.False(Sees(4f, 0f, -1f, true));
        Assert.False(Sees(0f, 0f, 6f, true));
        // A collider between the detector and the player blocks sight. Nothing has alerted yet, so
        // nothing is logged.
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(0f, 0f, 1.5f);
        Assert.False(Sees(0f, 0f, 3f, true));
        Assert.Empty(log);

        // Seeing the player makes the detector cautious, then alert after 0.2 s. Once sight is
        // lost it stays Alert for the 0.2 s alert duration and is Normal by 0.45 s.
        Set(Set(d, "alertOnPlayerSeen", true), "timeCautiousBeforeAlert", 0.2f);
        wall.enabled = false;
        StandInEngine.RunFrames(8);
        Assert.Equal(AS.Cautious, d.CurrentAlertState);
        StandInEngine.RunSeconds(0.3f);
        Assert.Equal(AS.Alert, d.CurrentAlertState);
        wall.enabled = true;
        StandInEngine.RunSeconds(0.15f);
        Assert.Equal(AS.Alert, d.CurrentAlertState);
        StandInEngine.RunSeconds(0.3f);
        Assert.Equal(AS.Normal, d.CurrentAlertState);

        // With a 1 s cautious timer, the player is seen for 20 frames and then hidden for 9. If
        // the timer resets out of sight the state returns to Normal; otherwise it stays Cautious.
        Set(d, "timeCautiousBeforeAlert", 1f);
        foreach (bool reset in new[] { false, true })
        {
            Set(d, "resetCautiousTimerOnPlayerOutOfSight", reset);
            wall.enabled = false;
            StandInEngine.RunFrames(20);
            wall.enabled = true;
            StandInEngine.RunFrames(9);
            Assert.Equal(reset ? AS.Normal : AS.Cautious, d.CurrentAlertState);
            StandInEngine.RunSeconds(0.5f);
        }

        // Forcing twice logs only one Alert, and the 0.5 s wait logs the return to Normal.
        d.ForceAlertState();
        d.ForceAlertState();
        StandInEngine.RunSeconds(0.5f);
        Assert.Equal(new[] { AS.Cautious, AS.Alert, AS.Normal, AS.Cautious, AS.Normal, AS.Cautious, AS.Normal, AS.Alert, AS.Normal }, log);
    }

    [Fact]
    public void Alert_PursuerCatchesPlayerAndRespawns_FleerTargetsRandomPoint_ConeColoured()
    {
        // The player starts 3 ahead, and the checkpoint 20 behind is where the player respawns
        // after being caught.
        var p = PlayerRig.BarePlayer(new Vector3(0f, 0.5f, 3f));
        var cp = new GameObject("Checkpoint").AddComponent<Checkpoint>();
        cp.transform.position = new Vector3(0f, 0.5f, -20f);
        cp.MakeActive();
        int fades = 0;
        cp.OnScreenFadedToBlack.AddListener(() => fades++);
        MeshRenderer cone = null;
        // Prefab setup: an eye at 1.6, a view cone, and a catcher that colours the cone.
        System.Action<GameObject> prefab = go => { Eye(go, 1.6f); cone = Cone(go); Set(go.AddComponent<PlayerCatcher>(), "viewConeMesh", cone); };
        var npc = Npc(Vector3.zero, prefab);
        Set(npc, "alertBehaviour", NPCController.AlertBehaviour.Pursue);
        Assert.Equal(Green, cone.material.color);

        // The first frame sees the player and turns cautious. After the 0.2 s cautious time it
        // alerts, and the pursuer moves at a full Forward of 1.
        StandInEngine.RunFrame();
        Assert.Equal(Yellow, cone.material.color);
        StandInEngine.RunSeconds(0.3f);
        Assert.Equal(Red, cone.material.color);
        Assert.Equal(1f, Anim(npc).GetFloat("Forward"), 3);
        // Steps at most 200 frames, until the player has been sent back past z = -10. By then the
        // pursuer is back on its start point.
        for (int i = 0; i < 200 && p.transform.position.z > -10f; i++) { StandInEngine.RunFrame(); }
        Near(Vector3.zero, npc.transform.position, 1e-4f);
        // Two seconds later the player is enabled again, the screen has faded to black once, and
        // the cone is green again.
        StandInEngine.RunSeconds(2f);
        Assert.True(p.enabled);
        Assert.Equal(1, fades);
        Assert.Equal(Green, cone.material.color);

        var fleer = Npc(new Vector3(40f, 0f, 0f), prefab);
        Set(fleer, "alertBehaviour", NPCController.AlertBehaviour.Flee);
        var path = fleer.gameObject.AddComponent<PatrolPath>();
        path.Waypoints.Add(new PatrolPath.Waypoint { Position = new Vector3(40f, 0f, 0f), Rotation = Quaternion.Euler(0f, 90f, 0f), WaitTime = 3f });
        fleer.GetComponent<NavMeshController>().patrolPath = path;
        StandInEngine.RunFrame();
        fleer.ForceAlert();
        Assert.Equal(AS.Alert, fleer.PlayerDetector.CurrentAlertState);
        StandInEngine.RunFrames(3);
        Vector3 dest = fleer.GetComponent<NavMeshAgent>().destination;
        // The flee destination is on the ground within 25 of the origin. After 3 frames the fleer
        // has moved 0.24 toward it, 0.08 per frame.
        Assert.True(dest.y == 0f && dest.magnitude <= 25f, dest.ToString());
        Near((dest - new Vector3(40f, 0f, 0f)).normalized * 0.24f, fleer.transform.position - new Vector3(40f, 0f, 0f));
        StandInEngine.RunFrames(30);
        Assert.Equal(1f, Anim(fleer).GetFloat("Forward"), 2);
    }

    /// <summary>
    /// Places the object at (x, 0, z). On first use it gets a gravity-free body and a sphere of
    /// radius 0.25. Then its velocity and mass are set.
    /// </summary>
    static void Shoot(GameObject go, float x, float z, Vector3 v, float mass = 1f)
    {
        go.transform.position = new Vector3(x, 0f, z);
        if (!go.GetComponent<Rigidbody>()) { go.AddComponent<Rigidbody>().useGravity = false; go.AddComponent<SphereCollider>().radius = 0.25f; }
        var rb = go.GetComponent<Rigidbody>();
        rb.velocity = v;
        rb.mass = mass;
    }

    [Fact]
    public void CollisionForce_ThresholdsIgnorePlayerAndCalculation_NpcPlaysHitAndReacts()
    {
        var p = PlayerRig.BarePlayer(Vector3.zero);
        ReactToCollisionForce r = null;
        (GameObject q, GameObject r) pop = default;
        var npc = Npc(Vector3.zero, go =>
        {
            // A box 12 wide, so objects fired from x = -5 to 3 all hit the NPC. With thresholds 1
            // and 5, speeds of 0.5, 3 and 8 fall into three bands.
            go.AddComponent<BoxCollider>().size = new Vector3(12f, 1f, 1f);
            r = Set(Set(go.AddComponent<ReactToCollisionForce>(), "IgnoreForceThreshold", 1f), "HighForceThreshold", 5f);
            pop = Popups(go, null);
        });
        int low = 0, high = 0;
        r.OnLowForceCollision.AddListener(() => low++);
        r.OnHighForceCollision.AddListener(() => high++);
        Shoot(new GameObject("Slow"), -3f, -0.8f, new Vector3(0f, 0f, 0.5f));
        // The player's hit at speed 8 is ignored, as is the slow object at 0.5, so no event fires
        // and the react popup stays hidden.
        Shoot(p.gameObject, -1.5f, -1.05f, new Vector3(0f, 0f, 8f));
        StandInEngine.RunFrames(10);
        Assert.Equal((0, 0), (low, high));
        Assert.False(pop.r.activeSelf);

        // Speeds 3 and 8 give one low and one high collision. A hit plays a Hit variant and shows
        // the react popup, leaving the quest popup hidden.
        Shoot(new GameObject("Mid"), 0f, -0.8f, new Vector3(0f, 0f, 3f));
        Shoot(new GameObject("Fast"), 3f, -0.8f, new Vector3(0f, 0f, 8f));
        StandInEngine.RunFrames(10);
        Assert.Equal((1, 1), (low, high));
        Assert.True(Plays(npc, "Hit", 4));
        Assert.True(pop.r.activeSelf);
        Assert.False(pop.q.activeSelf);

        // With force calculation on, two mass-2 hits at speed 4, one head-on and one at 60°, add
        // one low and one high collision between them.
        Set(r, "UseForceCalculation", true);
        Shoot(new GameObject("Head-on"), -5f, -0.8f, new Vector3(0f, 0f, 4f), 2f);
        Shoot(new GameObject("Glancing"), 1f, -0.8f, Quaternion.Euler(0f, 60f, 0f) * new Vector3(0f, 0f, 4f), 2f);
        StandInEngine.RunFrames(10);
        Assert.Equal((2, 2), (low, high));
    }

    [Fact]
    public void SecurityCamera_SweepsInNormal_PausesOtherwise_ConeColoured_AlertRespawns()
    {
        var p = PlayerRig.BarePlayer(new Vector3(0f, 2f, -5f));
        var cp = new GameObject("Checkpoint").AddComponent<Checkpoint>();
        cp.transform.position = new Vector3(0f, 2f, -20f);
        cp.MakeActive();
        var cam = new GameObject("Camera");
        cam.SetActive(false);
        // A looping yoyo tween to 90° yaw over 2 s drives the sweep, so after 1 s the yaw lies
        // between 30 and 60.
        var tween = cam.AddComponent<DOTweenAnimation>();
        tween.endValueV3 = new Vector3(0f, 90f, 0f);
        tween.duration = 2f;
        tween.loops = -1;
        tween.loopType = LoopType.Yoyo;
        var body = Child(cam, "Body").transform;
        body.localRotation = Quaternion.Euler(20f, 0f, 0f);
        Set(Eye(cam), "useDotProduct", true);
        var cone = Cone(cam);
        Set(Set(cam.AddComponent<SecurityCamera>(), "viewConeMesh", cone), "cameraBody", body);
        cam.transform.position = new Vector3(0f, 2f, 0f);
        cam.SetActive(true);
        // The tilt was 20 at enable and is set to 60 afterwards. Finding 20 one second later shows
        // the camera keeps the tilt it had at enable.
        body.localRotation = Quaternion.Euler(60f, 0f, 0f);

        StandInEngine.RunSeconds(1f);
        Assert.InRange(cam.transform.eulerAngles.y, 30f, 60f);
        Assert.InRange(body.localEulerAngles.x, 19.5f, 20.5f);
        Assert.Equal(Green, cone.material.color);

        // The player placed 4 ahead along the camera's facing makes it cautious. The sweep stops,
        // with yaw unchanged over 5 frames, and 0.3 s later the camera alerts and disables the
        // player.
        p.transform.position = cam.transform.position + cam.transform.forward * 4f;
        StandInEngine.RunFrames(8);
        Assert.Equal(Yellow, cone.material.color);
        float yaw = cam.transform.eulerAngles.y;
        StandInEngine.RunFrames(5);
        Assert.Equal(yaw, cam.transform.eulerAngles.y);
        StandInEngine.RunSeconds(0.3f);
        Assert.Equal(Red, cone.material.color);
        Assert.False(p.enabled);

        // After 2.5 s the cone is green again and the sweep has resumed.
        StandInEngine.RunSeconds(2.5f);
        Assert.Equal(Green, cone.material.color);
        yaw = cam.transform.eulerAngles.y;
        StandInEngine.RunFrames(5);
        Assert.NotEqual(yaw, cam.transform.eulerAngles.y);
    }

    [Fact]
    public void Speech_QuestPopupFollowsMission_ReactPopupBlocksIt()
    {
        // A locked mission keeps the quest popup hidden. Unlocking it shows the popup on the next
        // frame.
        var m = ScriptableObject.CreateInstance<Mission>();
        m.IsLocked = true;
        var go = new GameObject("Speaker");
        go.SetActive(false);
        var (q, r) = Popups(go, m);
        var s = go.GetComponent<SpeechController>();
        go.SetActive(true);
        StandInEngine.RunFrame();
        Assert.False(q.activeSelf || r.activeSelf);
        m.IsLocked = false;
        StandInEngine.RunFrame();
        Assert.True(q.activeSelf);

        // While the react popup is active the quest popup stays hidden. Hiding the react popup
        // brings the quest popup back, and completing the mission hides it.
        s.ShowReactPopup();
        s.ShowQuestPopup(false);
        StandInEngine.RunFrame();
        Assert.True(r.activeSelf && !q.activeSelf);
        r.SetActive(false);
        StandInEngine.RunFrame();
        Assert.True(q.activeSelf);

        m.IsComplete = true;
        StandInEngine.RunFrame();
        Assert.False(q.activeSelf);
    }
}
