/*
 * Builds a dotted path from the scene root down to the object, prefixed with 'root.'. For example,
 * child B under A gives "root.A.B.", with a trailing dot.
 */
using UnityEngine;

public static class GameObjectUtils
{
    public static string FullNameAndPath(GameObject obj)
    {
        string name = "";
        Transform t;
        for (t = obj.transform; t != null; t = t.transform.parent)
        {
            name = t.name + "." + name;
        }
        name = "root." + name;
        return name;
    }
}
