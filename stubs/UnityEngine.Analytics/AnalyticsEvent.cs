// Stand-in for Unity Analytics' AnalyticsEvent, written from its callers (PlayerController,
// InteractAnalytic): each event is recorded in memory (stand-in-only Sent, cleared with the scene).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        /// <summary>Stand-in only: the events sent since the scene started, in order.</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Sent = new List<(string, IDictionary<string, object>)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine() => StandInEngine.SceneReset += Sent.Clear;

        public static AnalyticsResult LevelStart(int levelIndex)
            => Custom("level_start", new Dictionary<string, object> { { "level_index", levelIndex } });

        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            Sent.Add((eventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
