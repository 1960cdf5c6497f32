/*
 * Keeps a static registry of game objects grouped by the hash code of a tag string. Each instance
 * adds itself in Start and removes itself on destroy. GetAllTaggedObjects returns the live list
 * for a tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tag : MonoBehaviour
{
    [SerializeField] private string tag = string.Empty;
    public static Dictionary<int, List<GameObject>> TaggedObjects = new Dictionary<int, List<GameObject>>();

    private void Awake()
    {
        Debug.Log("Awake");
    }
    // Start is called before the first frame update
    private void Start()
    {
        Debug.Log("Start");
        if (!TaggedObjects.TryGetValue(tag.GetHashCode(), out List<GameObject> objects))
            objects = new List<GameObject>();
        objects.Add(gameObject);
        TaggedObjects[tag.GetHashCode()] = objects;
    }

    private void OnDestroy()
    {
        if (TaggedObjects.TryGetValue(tag.GetHashCode(), out List<GameObject> objects))
            objects.Remove(gameObject);
    }

    /// <summary>
    /// An unknown tag gets an empty list that is stored right away, so objects registering later
    /// appear in the list the caller already holds.
    /// </summary>
    public static List<GameObject> GetAllTaggedObjects(string tag)
    {
        if (!TaggedObjects.TryGetValue(tag.GetHashCode(), out List<GameObject> objects))
        {
            objects = new List<GameObject>();
            TaggedObjects[tag.GetHashCode()] = objects;
        }
        return objects;
    }

    /// <summary>
    /// Runs before the first scene loads and clears lists left from an earlier play session while
    /// static fields stay alive.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void EditorInitialize()
    {
        Debug.Log("EditorInitialize");
        TaggedObjects.Clear();
    }
}
