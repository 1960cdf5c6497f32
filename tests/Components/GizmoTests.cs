/*
 * Checks what gizmo helpers and components draw by reading the draw calls Gizmos records, each
 * with its kind, two points, colour and matrix. Drawn clears that record, sends OnDrawGizmos to
 * one component and returns only that component's calls.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class GizmoTests : SceneTest
{
    private static (string, Vector3, Vector3, Color, Matrix4x4)[] Drawn(object component)
    {
        Gizmos.Drawn.Clear();
        StandInEngine.SendMessageTo(component, "OnDrawGizmos");
        return Gizmos.Drawn.ToArray();
    }

    [Fact]
    public void GizmoUtils_DrawInTheGivenColour_AndRestoreColourAndMatrix()
    {
        var t = new GameObject("box").transform;
        t.position = new Vector3(1, 2, 3);
        var trs = Matrix4x4.TRS(t.position, t.rotation, t.lossyScale);
        Gizmos.color = Color.blue;
        // true draws a wire cube and false a solid one, both in the transform's
        // position-rotation-scale matrix, while lines and text draw with the identity matrix.
        GizmoUtils.DrawCube(true, t, Vector3.up, Vector3.one, Color.red);
        GizmoUtils.DrawCube(false, t, Vector3.up, Vector3.one, Color.green);
        GizmoUtils.DrawLine(Vector3.zero, Vector3.one, Color.yellow);
        GizmoUtils.DrawText(Vector3.zero, "label", Color.white);
        Assert.Equal(new[] { ("WireCube", Vector3.up, Vector3.one, Color.red, trs), ("Cube", Vector3.up, Vector3.one, Color.green, trs),
            ("Line", Vector3.zero, Vector3.one, Color.yellow, Matrix4x4.identity), ("Text:label", Vector3.zero, Vector3.zero, Color.white, Matrix4x4.identity) }, Gizmos.Drawn);
        // The colour and matrix set before the calls are restored afterwards.
        Assert.Equal((Color.blue, Matrix4x4.identity), (Gizmos.color, Gizmos.matrix));
    }

    [Fact]
    public void Components_DrawTheirShapes_AndLinesToPersistentMonoBehaviourListeners()
    {
        var target = new GameObject("target").AddComponent<Comment>();
        target.transform.position = new Vector3(0, 5, 0);
        var e = new UnityEvent();
        // Of the two persistent listeners, only the MonoBehaviour gives a line, from the source
        // transform at the origin to the target's position.
        e.AddPersistentListener(target, "Awake");
        e.AddPersistentListener(target.gameObject, "SetActive");
        var from = new GameObject("from").transform;
        UnityEventUtils.ShowConnectionsFor(from, e);
        Assert.Equal(("Line", Vector3.zero, target.transform.position), Gizmos.Drawn.Select(d => (d.kind, d.a, d.b)).Single());

        var checkpoint = new GameObject("checkpoint").AddComponent<Checkpoint>();
        // A checkpoint draws its name in white, then a green cube.
        Assert.Equal(new[] { ("Text:checkpoint", Color.white), ("Cube", Color.green) }, Drawn(checkpoint).Select(d => (d.Item1, d.Item4)));

        var volume = new GameObject("volume").AddComponent<ObjectTriggerVolume>();
        volume.transform.position = Vector3.right;
        Set(volume, "Objects", new[] { target.gameObject });
        ((UnityEvent)Get(volume, "OnObjectEnter")).AddPersistentListener(target, "Awake");
        // The volume draws a solid cube and a wire cube, then two lines from its position to
        // target, which is both a listed object and an OnObjectEnter listener.
        Assert.Equal(new[] { "Cube", "WireCube", "Line", "Line" }, Drawn(volume).Select(d => d.Item1));
        Assert.All(Drawn(volume).Skip(2), d => Assert.Equal((Vector3.right, target.transform.position), (d.Item2, d.Item3)));

        var callbacks = new GameObject("callbacks").AddComponent<OnUnityEventCallbacks>();
        callbacks.m_onStartEvent.AddPersistentListener(target, "Awake");
        callbacks.m_onTriggerEnter.AddPersistentListener(target, "Awake");
        // Connections are drawn only when ShowConnections is on, and then there is one line for
        // each of the two listeners.
        Assert.Empty(Drawn(callbacks));
        callbacks.ShowConnections = true;
        Assert.Equal(2, Drawn(callbacks).Length);
    }
}
