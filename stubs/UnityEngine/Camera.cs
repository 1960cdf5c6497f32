// Stand-in for Unity's Camera, Renderer, MeshRenderer, Material and Gizmos, written from the project's
// callers: Camera.main is the first enabled camera tagged "MainCamera" on an active object, each renderer has its own
// material, and each Gizmos draw is recorded with the colour and matrix of the moment.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        private Material m_material;
        public Material material => m_material ?? (m_material = new Material());
    }

    public class MeshRenderer : Renderer { }

    public static class Gizmos
    {
        /// <summary>Stand-in only: each draw call made since the scene started.</summary>
        public static readonly List<(string kind, Vector3 a, Vector3 b, Color color, Matrix4x4 matrix)> Drawn
            = new List<(string, Vector3, Vector3, Color, Matrix4x4)>();

        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        private static void Draw(string kind, Vector3 a, Vector3 b) => Drawn.Add((kind, a, b, color, matrix));

        public static void DrawLine(Vector3 from, Vector3 to) => Draw("Line", from, to);
        public static void DrawCube(Vector3 center, Vector3 size) => Draw("Cube", center, size);
        public static void DrawWireCube(Vector3 center, Vector3 size) => Draw("WireCube", center, size);
        public static void DrawSphere(Vector3 center, float radius) => Draw("Sphere", center, Vector3.one * radius);
        public static void DrawWireSphere(Vector3 center, float radius) => Draw("WireSphere", center, Vector3.one * radius);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine()
        {
            StandInEngine.SceneReset += () =>
            {
                Drawn.Clear();
                color = Color.white;
                matrix = Matrix4x4.identity;
            };
        }
    }
}
