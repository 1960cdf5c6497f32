// Stand-in for Unity's SceneManager and LoadSceneMode, written from the project's callers: LoadScene
// records the scene, and a Single load destroys every object DontDestroyOnLoad does not keep.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Stand-in only: each LoadScene call since the scene started.</summary>
        public static readonly List<(string sceneName, LoadSceneMode mode)> Loaded = new List<(string, LoadSceneMode)>();

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Loaded.Add((sceneName, mode));
            if (mode == LoadSceneMode.Single) { StandInEngine.UnloadSceneObjects(); }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine() => StandInEngine.SceneReset += Loaded.Clear;
    }
}
