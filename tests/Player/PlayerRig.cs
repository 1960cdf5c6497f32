/*
 * Builds scenes for player-controller tests: child transforms, box colliders, a kinematic floor, a
 * tagged main camera, and players whose serialized fields are set by reflection through
 * SceneTest.Set. Near compares positions within 0.02, and Click holds a mouse button down for one
 * engine frame.
 */
using UnityEngine;

static class PlayerRig
{

    public static Transform Node(string name, Transform parent, Vector3 local = default)
    {
        var t = new GameObject(name).transform;
        // Passing false keeps the local transform, so local is the offset from the parent.
        t.SetParent(parent, false);
        t.localPosition = local;
        return t;
    }

    public static GameObject Box(string name, Vector3 pos, Vector3 size, bool body = false)
    {
        var go = new GameObject(name);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().size = size;
        if (body) { go.AddComponent<Rigidbody>(); }
        return go;
    }

    public static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// A slab 1 unit thick centred at y = -0.5 has its top at y = 0, and being kinematic it does
    /// not fall.
    /// </summary>
    public static void Floor() => Box("Floor", V(0, -0.5f, 0), V(100, 1, 100), true).GetComponent<Rigidbody>().isKinematic = true;

    public static void Near(Vector3 e, Vector3 a) => Xunit.Assert.True(Vector3.Distance(e, a) < 0.02f, $"{e} != {a}");

    public static void Click(int button)
    {
        Input.SetMouseButton(button, true);
        StandInEngine.RunFrame();
        // The button is released after the frame, so only that frame sees it held.
        Input.SetMouseButton(button, false);
    }

    /// <summary>
    /// The MainCamera tag is what Camera.main looks up.
    /// </summary>
    public static Camera MainCamera(string name) => new GameObject(name) { tag = "MainCamera" }.AddComponent<Camera>();

    // A main camera and a player with only what its LateUpdate reads, for scenes where it does not walk.
    public static PlayerController BarePlayer(Vector3 at)
    {
        MainCamera("Camera");
        var go = new GameObject("Player");
        go.transform.position = at;
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<SphereCollider>();
        // VisualRoot and GroundProbeRotator both point at the player's own transform.
        return SceneTest.Set(go.AddComponent<PlayerController>(), ("Animator", go.AddComponent<Animator>()), ("VisualRoot", go.transform), ("GroundProbeRotator", go.transform));
    }

    // What the player prefab wires, and a main camera.
    public static PlayerController Player()
    {
        MainCamera("Camera");
        var go = new GameObject("Player");
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<SphereCollider>();
        var p = go.AddComponent<PlayerController>();
        Transform t = go.transform, ground = Node("GroundRot", t), lip = Node("LipRot", t), lipProbe = Node("Lip", lip);
        // Euler(-90, 0, 0) turns the forward axis of the lip probe to point up along +y.
        lipProbe.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        // A mask of ~0 makes every layer climbable.
        SceneTest.Set(p, ("Animator", go.AddComponent<Animator>()), ("GroundProbes", new[] { Node("Ground", ground) }), ("GroundProbeRotator", ground),
            ("LipProbes", new[] { lipProbe }), ("LipProbeRotator", lip), ("DetectCliffProbesRotator", Node("CliffRot", t)),
            ("VisualRoot", new GameObject("Visual").transform), ("ClimableLayerMask", (LayerMask)~0), ("MoveSpeed", 4f), ("Gravity", 10f),
            ("SurfaceAlignSpeed", 10f), ("GroundProbeDistance", 1.5f), ("LipProbeDistance", 1.5f), ("FloorStickGravity", 5f),
            ("AccelerationRate", 9f), ("GrabDistance", 1f), ("GrabSphereSize", 0.6f));
        // At y = 0.5, the bottom of the default 0.5-radius sphere collider rests on y = 0, the top
        // of Floor.
        t.position = V(0, 0.5f, 0);
        return p;
    }
}
