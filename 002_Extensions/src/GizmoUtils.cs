using UnityEngine;

public static class GizmoUtils
{
    public static void DrawCube(bool asWire, Transform transform, Vector3 centre, Vector3 size, Color colour)
    {
        if (asWire)
        {
            DrawWireCube(transform, centre, size, colour);
        }
        else
        {
            DrawCube(transform, centre, size, colour);
        }
    }
    
    public static void DrawCube(Transform transform, Vector3 centre, Vector3 size, Color colour)
    {
        if (transform != null)
        {
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        }
        Color existing = Gizmos.color;
        Gizmos.color = colour;
        Gizmos.DrawCube(centre, size);
        Gizmos.color = existing;
        
        if (transform != null)
        {
            Gizmos.matrix = Matrix4x4.identity;
        }
    }
    
    public static void DrawWireCube(Transform transform, Vector3 centre, Vector3 size, Color colour)
    {
        if (transform != null)
        {
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        }
        Color existing = Gizmos.color;
        Gizmos.color = colour;
        Gizmos.DrawWireCube(centre, size);
        Gizmos.color = existing;
        
        if (transform != null)
        {
            Gizmos.matrix = Matrix4x4.identity;
        }
    }
    
    public static void DrawLine(Vector3 start, Vector3 end, Color colour)
    {
        Color existing = Gizmos.color;
        Gizmos.color = colour;

        Gizmos.DrawLine(start, end);

        Gizmos.color = existing;
    }
    
    public static void DrawText(Vector3 position, string text, Color colour)
    {
#if UNITY_EDITOR
        UnityEditor.Handles.Label(position, text, new GUIStyle(GUI.skin.label) { normal = { textColor = colour }, fontSize = 20, fontStyle = FontStyle.Bold });
#endif
    }
}
