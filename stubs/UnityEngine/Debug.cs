// Stand-in for Unity's Debug, Application, LogType and StackTraceUtility, written from the project's
// callers: log calls print and raise Application.logMessageReceived; Quit is recorded; the data paths
// come from a setting (folders under the working folder by default).
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Stand-in only: whether log messages are printed to the console.</summary>
        public static bool PrintToConsole = true;

        private static void Raise(string condition, LogType type)
        {
            string stack = StackTraceUtility.ExtractStackTrace();
            if (PrintToConsole) { Console.WriteLine($"[{type}] {condition}"); }
            Application.RaiseLog(condition, stack, type);
        }

        public static void Log(object message) => Raise(message?.ToString() ?? "Null", LogType.Log);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Raise(message?.ToString() ?? "Null", LogType.Warning);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Raise(message?.ToString() ?? "Null", LogType.Error);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogAssertion(object message) => Raise(message?.ToString() ?? "Null", LogType.Assert);

        public static void LogException(Exception exception)
        {
            string condition = $"{exception.GetType().Name}: {exception.Message}";
            if (PrintToConsole) { Console.WriteLine($"[Exception] {condition}"); }
            Application.RaiseLog(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => Environment.StackTrace;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Stand-in only: folders the paths point at; set by a test or the example.</summary>
        public static string DataPathSetting = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        public static string PersistentDataPathSetting = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");

        /// <summary>Stand-in only: how many times Quit was called.</summary>
        public static int QuitCount { get; set; }

        public static bool isPlaying => true;
        public static string dataPath => DataPathSetting;
        public static string persistentDataPath => PersistentDataPathSetting;

        public static void Quit() => QuitCount++;

        internal static void Reset()
        {
            logMessageReceived = null;
            QuitCount = 0;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            foreach (LogCallback callback in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
            {
                try { callback(condition, stackTrace, type); }
                catch (Exception e) { Console.WriteLine($"[Exception in log callback] {e.Message}"); }
            }
        }
    }
}
