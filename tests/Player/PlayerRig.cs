using System.Reflection;
using UnityEngine;

/// <summary>Builds in code what the player prefab wires.</summary>
static class PlayerRig
{
    public static void Set(object o, string field, object value) => Field(o, field).SetValue(o, value);
    public static object Get(object o, string field) => Field(o, field).GetValue(o);
    static FieldInfo Field(object o, string f) => o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    public static Transform Node(string name, Transform parent, Vector3 local = default)
    {
        var t = new GameObject(name).transform;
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

    public static PlayerController Player(Vector3 pos)
    {
        new GameObject("Camera").AddComponent<Camera>();
        var go = new GameObject("Player");
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<SphereCollider>();
        var p = go.AddComponent<PlayerController>();
        Transform t = go.transform, ground = Node("GroundRot", t), lip = Node("LipRot", t);
        Transform lipProbe = Node("Lip", lip);
        lipProbe.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        Set(p, "Animator", go.AddComponent<Animator>());
        Set(p, "GroundProbes", new[] { Node("Ground", ground) });
        Set(p, "GroundProbeRotator", ground);
        Set(p, "LipProbes", new[] { lipProbe });
        Set(p, "LipProbeRotator", lip);
        Set(p, "DetectCliffProbesRotator", Node("CliffRot", t));
        Set(p, "VisualRoot", new GameObject("Visual").transform);
        Set(p, "ClimableLayerMask", (LayerMask)~0);
        foreach (var (f, v) in new[] { ("MoveSpeed", 4f), ("Gravity", 10f), ("SurfaceAlignSpeed", 10f), ("GroundProbeDistance", 1.5f),
            ("LipProbeDistance", 1.5f), ("FloorStickGravity", 5f), ("AccelerationRate", 9f), ("GrabDistance", 1f), ("GrabSphereSize", 0.5f) })
        {
            Set(p, f, v);
        }
        t.position = pos;
        return p;
    }
}
