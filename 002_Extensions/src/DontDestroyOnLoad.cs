/*
 * Moves the object to the scene root and marks it to survive scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        // Unparenting comes first because DontDestroyOnLoad applies only to root objects.
        base.transform.parent = null;
        DontDestroyOnLoad(base.gameObject);
    }
}
