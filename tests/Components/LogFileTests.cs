/*
 * Tests LogFile, which writes into a new temporary persistent-data folder for each test; the file
 * is read back with GetLogStringArray and GetLogContent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class LogFileTests : SceneTest
{
    public LogFileTests()
    {
        NewFolder();
        // Resetting the destroyed flag and the set of seen messages keeps one test's destroyed
        // logger or already-logged messages from silencing the next.
        const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
        typeof(LogFile).GetField("s_wasDestroyed", flags).SetValue(null, false);
        ((HashSet<string>)typeof(LogFile).GetField("s_loggedMessages", flags).GetValue(null)).Clear();
    }

    private static void NewFolder()
        => Application.PersistentDataPathSetting = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"))).FullName;

    [Fact]
    public void LogFile_TrimsTheOldFile_WritesStampedLevels_FiltersNoise_AndStopsWhenDestroyed()
    {
        // A 3000-line old log is trimmed on open to its last 2500 lines, old 500 to old 2999.
        File.WriteAllLines(LogFile.FileName, Enumerable.Range(0, 3000).Select(i => "old " + i));
        var logger = LogFile.Instance;
        Assert.Equal(Path.Combine(Application.persistentDataPath, "Application.log"), LogFile.FileName);
        Debug.Log("hello");
        LogFile.Warn("w {0}", 1);
        // The debug-level call and the three engine messages below are left out, so only hello and
        // w 1 get entries.
        LogFile.Debug("dropped");
        Debug.LogWarning("x doesn't have _Stencil property");
        Debug.Log("Audio source provider is null.");
        Debug.LogError("Sub-emitters may not use stop actions. The Stop action will not be executed.");
        var now = DateTime.UtcNow;
        var lines = LogFile.GetLogStringArray();
        Assert.Equal("old 500", lines[0]);
        Assert.Equal("old 2999", lines[2499]);
        // Each entry starts with day/month and hour. The nine characters after that prefix are
        // skipped, leaving the level tag and the text.
        string stamp = $"[{now.Day:00}/{now.Month:00} {now.Hour}:";
        Assert.Equal(new[] { stamp, stamp }, lines.Skip(2500).Select(l => l.Substring(0, stamp.Length)));
        Assert.Equal(new[] { "] [INFO]  hello", "] [WARN]  w 1" }, lines.Skip(2500).Select(l => l.Substring(stamp.Length + 9)));

        // Once the logger object is destroyed, neither Debug.Log nor LogFile calls reach the file.
        UnityEngine.Object.Destroy(logger.gameObject);
        StandInEngine.RunFrame();
        Debug.Log("gone");
        LogFile.Error("gone");
        Assert.DoesNotContain("gone", File.ReadAllText(LogFile.FileName));
    }

    [Fact]
    public void LogFile_ReadsReopensAndLogsCallstacks_AndWritesEachExceptionOnce_AtMostTen()
    {
        LogFile.Info("first folder");
        NewFolder();
        // ReInit reopens the file in the new folder, whose first entry is then the callstack.
        LogFile.Instance.ReInit();
        LogFile.LogCallstack();
        string content = Encoding.UTF8.GetString(LogFile.GetLogContent());
        // GetLogContent is the UTF-8 text of the same lines, each ending in a newline.
        Assert.Equal(string.Join("\n", LogFile.GetLogStringArray()) + "\n", content);
        Assert.StartsWith("] [INFO]  Callstack: \n", content.Substring(content.IndexOf(']')));
        Assert.Contains("at LogFile.LogCallstack()", content);
        // The same exception twice gives one line in the file, yet both are recorded in
        // LoggedExceptions, which the test then clears.
        Debug.LogException(new InvalidOperationException("boom"));
        Debug.LogException(new InvalidOperationException("boom"));
        // Of twelve assertions only checks 0 to 8 are written; with the exception line that makes
        // ten error entries.
        for (int i = 0; i < 12; i++) { Debug.LogAssertion("check " + i); }
        var lines = LogFile.GetLogStringArray();
        Assert.Single(lines, l => l.EndsWith("[ERROR] Exception - InvalidOperationException: boom"));
        Assert.Equal(2, LoggedExceptions.RemoveAll(e => e.StartsWith("InvalidOperationException: boom")));
        Assert.Equal(Enumerable.Range(0, 9).Select(i => "Assert - check " + i), lines.Where(l => l.Contains("Assert - ")).Select(l => l.Substring(l.IndexOf("Assert"))));
    }
}
