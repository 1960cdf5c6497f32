/*
 * A Mission asset, made from the Create menu, holding lock and completion flags.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Mission")]
public class Mission : ScriptableObject
{
    public bool IsLocked;
    public bool IsComplete;
}
