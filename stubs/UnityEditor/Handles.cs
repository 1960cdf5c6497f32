// Stand-in for the editor's Handles.Label and the GUI style types it takes (GUIStyle, GUIStyleState,
// GUI.skin, FontStyle), written from the project's caller GizmoUtils.DrawText: a label is recorded in
// Gizmos.Drawn as kind "Text:" + its text, in the style's text colour.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal.textColor = other.normal.textColor;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
        }
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle { normal = { textColor = Color.black } };
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
    }
}

namespace UnityEditor
{
    using UnityEngine;

    public static class Handles
    {
        public static void Label(Vector3 position, string text, GUIStyle style)
            => Gizmos.Drawn.Add(("Text:" + text, position, Vector3.zero, style.normal.textColor, Gizmos.matrix));
    }
}
