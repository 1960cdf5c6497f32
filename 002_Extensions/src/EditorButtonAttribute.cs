/*
 * An empty attribute that can be placed only on methods. It tags them, as Checkpoint and
 * RagdollActor do, and carries no data.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class EditorButtonAttribute : PropertyAttribute
{
}
