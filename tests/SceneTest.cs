using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts in a fresh, empty scene of the stand-in engine, and fails when an exception is
/// logged that it does not expect (a test that expects some takes them out of LoggedExceptions).</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly List<string> LoggedExceptions = new List<string>();

    protected SceneTest()
    {
        Debug.PrintToConsole = false;
        StandInEngine.NewScene();
        Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) { LoggedExceptions.Add(message + "\n" + stack); } };
    }

    public void Dispose() => Assert.True(LoggedExceptions.Count == 0, "Exceptions logged: " + string.Join("\n", LoggedExceptions));

    /// <summary>Sets serialized fields, as the inspector would.</summary>
    internal static T Set<T>(T o, string field, object value)
    {
        Field(o, field).SetValue(o, value);
        return o;
    }

    internal static T Set<T>(T o, params (string field, object value)[] fields)
    {
        foreach (var (f, v) in fields) { Set(o, f, v); }
        return o;
    }

    internal static object Get(object o, string field) => Field(o, field).GetValue(o);

    static FieldInfo Field(object o, string f) => o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
}
