/*
 * Holds a multi-line inspector note. The component turns itself off in Awake and does nothing at
 * runtime.
 */
using UnityEngine;
using Object = System.Object;

public class Comment : MonoBehaviour
{
    [TextArea(3,10)]
    public string m_Comment;

    void Awake()
    {
        enabled = false;
    }
}
