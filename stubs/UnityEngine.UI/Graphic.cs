// Stand-in for Unity UI's Graphic, MaskableGraphic, Canvas, VertexHelper and UIVertex, written from the
// project's callers (UIQuad): colour, rect and canvas, and a dirty graphic rebuilt once at the end of the
// frame through OnPopulateMesh into a VertexHelper that stays readable (stand-in-only LastVertexHelper).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
    }

    public class Canvas : Behaviour
    {
        public float referencePixelsPerUnit { get; set; } = 100f;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Verts.Count;

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v) => m_Verts.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2) => m_Indices.AddRange(new[] { idx0, idx1, idx2 });

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) { AddVert(verts[i]); }
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_Verts[i];

        public void Dispose() => Clear();
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        private static readonly List<Graphic> s_Dirty = new List<Graphic>();

        [SerializeField] private Color m_Color = Color.white;
        private bool m_VertsDirty;

        /// <summary>Stand-in only: the mesh the last rebuild filled.</summary>
        public VertexHelper LastVertexHelper { get; private set; }

        public Color color
        {
            get => m_Color;
            set
            {
                if (m_Color == value) { return; }
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public RectTransform rectTransform => transform as RectTransform;

        public Canvas canvas => GetComponentInParent<Canvas>();

        protected virtual void Awake() { }

        protected virtual void OnEnable() => SetAllDirty();

        public virtual void SetAllDirty() => SetVerticesDirty();

        public virtual void SetVerticesDirty()
        {
            if (!isActiveAndEnabled || m_VertsDirty) { return; }
            m_VertsDirty = true;
            s_Dirty.Add(this);
        }

        /// <summary>
        /// Returns the rect as is, whereas Unity pixel-snaps it on a pixel-perfect canvas.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        /// <summary>
        /// Leaves the mesh empty in this stub; Unity's base Graphic fills a quad of the rect in its
        /// colour.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine()
        {
            // Rebuilds any active dirty graphic whether or not a Canvas is above it; Unity
            // rebuilds graphics only through a canvas that is about to render.
            StandInEngine.AfterLateUpdate += () =>
            {
                Graphic[] dirty = s_Dirty.ToArray();
                s_Dirty.Clear();
                foreach (Graphic g in dirty)
                {
                    g.m_VertsDirty = false;
                    if (!g.isActiveAndEnabled) { continue; }
                    g.LastVertexHelper?.Dispose();
                    g.LastVertexHelper = new VertexHelper();
                    try { g.OnPopulateMesh(g.LastVertexHelper); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            };
            StandInEngine.SceneReset += s_Dirty.Clear;
        }
    }

    public abstract class MaskableGraphic : Graphic { }
}
