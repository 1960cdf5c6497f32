using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts in a fresh, empty scene of the stand-in engine.</summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Debug.PrintToConsole = false;
        StandInEngine.NewScene();
    }
}
