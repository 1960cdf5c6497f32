/*
 * Mirrors Unity console output and direct calls into Application.log under persistentDataPath,
 * through one persistent singleton. Awake trims the file, opens it for auto-flushed appending, and
 * subscribes to logMessageReceived; OnDestroy undoes all three. Every static writer funnels into
 * Msg(Level, string), which filters messages, stamps them with UTC time and a level tag, and
 * writes one line. Readers close the stream, read the file, then reopen it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class LogFile : MonoBehaviour
{
    const string LogFileName = "Application.log";

    /// <summary>
    /// This flag is never cleared, so after any LogFile is destroyed, every later Msg call is
    /// dropped even if a new instance exists.
    /// </summary>
    private static bool s_wasDestroyed = false; // Needed to avoid null reference crashes on destruction.
    /// <summary>
    /// Limits exception and assert logging: each distinct message is written once, and after 10
    /// distinct messages no more are written.
    /// </summary>
    private static HashSet<string> s_loggedMessages = new HashSet<string>();

    private static LogFile s_instance = null;

    private StreamWriter m_fileStream;
    
    /// <summary>
    /// Returns the cached instance, or else finds one in the scene or creates a new GameObject.
    /// Either way the instance becomes a root object kept across scene loads. A newly added
    /// component runs Awake inside AddComponent, which opens the file.
    /// </summary>
    public static LogFile Instance
    {
        get
        {
            if (s_instance != null)
                return s_instance;

            var logFile = FindObjectOfType<LogFile>();
            
            if (logFile == null) logFile = new GameObject(typeof(LogFile).Name).AddComponent<LogFile>();
            
            logFile.transform.SetParent(null);
            DontDestroyOnLoad(logFile.gameObject);

            s_instance = logFile;
            return s_instance;
        }
    }

    public static bool HasInstance => s_instance != null;

    public void ReInit()
    {
        CloseFile();
        OpenFile();
    }

    /// <summary>
    /// Awake assigns s_instance directly, so a second LogFile becomes the write target in place of
    /// the first.
    /// </summary>
    void Awake()
    {
        s_instance = this;
        // Trimming rewrites the file, so it must happen before the append stream opens. The limit
        // keeps the last 2500 lines.
        TrimLogFile(FileName, 2500);
        OpenFile();

        // Every Unity console message is mirrored into the file until this logger is destroyed.
        Application.logMessageReceived += LogMessageReceived;
    }

    private void LogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Any failure while writing is swallowed, so this console callback never throws.
        try
        {
            switch (type)
            {
                case LogType.Assert:
                case LogType.Exception:
                    // Each Error call adds the current stack trace after its text. One exception
                    // therefore yields four entries: the message, this handler's trace, Unity's
                    // trace, and the handler's trace again.
                    if (!s_loggedMessages.Contains(condition) && s_loggedMessages.Count < 10)
                    {
                        s_loggedMessages.Add(condition);
                        Error(type + " - " + condition);
                        Error(stackTrace);
                    }
                    break;

                // Console errors and warnings are written at Info level, not at their own level.
                case LogType.Error:
                case LogType.Log:
                case LogType.Warning:
                default:
                    Info(condition);
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    public enum Level { Debug, Info, Warn, Error, };

    public static string LogFilePath => Application.persistentDataPath;

    public static string FileName => string.Format("{0}/{1}", LogFilePath, LogFileName);

    void OpenFile()
    {
        try
        {
            // AppendText creates the file if it is missing. AutoFlush sends each WriteLine to the
            // file without waiting for Close.
            m_fileStream = File.AppendText(FileName);

            if (m_fileStream != null)
            {
                m_fileStream.AutoFlush = true;
            }
        }
        catch (Exception)
        {
            // If opening fails, m_fileStream is left null, and Msg drops every message until
            // ReInit succeeds.
            CloseFile();
        }
    }

    void CloseFile()
    {
        if (m_fileStream != null)
        {
            m_fileStream.Flush();
            m_fileStream.Close();
            m_fileStream = null;
        }
    }

    void OnDestroy()
    {
        s_wasDestroyed = true;
        Application.logMessageReceived -= LogMessageReceived;
        CloseFile();
    }

    /// <summary>
    /// With no parameters the text is passed through unformatted, so braces in a plain message do
    /// not trip string.Format.
    /// </summary>
    public static void Msg(Level level, string text, params object[] parameters)
    {
        if (parameters != null && parameters.Length > 0)
        {
            Msg(level, string.Format(text, parameters));
        }
        else
        {
            Msg(level, text);
        }
    }

    public static void Debug(string text, params object[] parameters)
    {
        if (parameters != null && parameters.Length > 0)
        {
            Msg(Level.Debug, string.Format(text, parameters));
        }
        else
        {
            Msg(Level.Debug, text);
        }
    }

    public static void Info(string text, params object[] parameters)
    {
        if (parameters != null && parameters.Length > 0)
        {
            Msg(Level.Info, string.Format(text, parameters));
        }
        else
        {
            Msg(Level.Info, text);
        }
    }

    public static void Warn(string text, params object[] parameters)
    {
        if (parameters != null && parameters.Length > 0)
        {
            Msg(Level.Warn, string.Format(text, parameters));
        }
        else
        {
            Msg(Level.Warn, text);
        }
    }

    public static void Error(string text, params object[] parameters)
    {
        if (parameters != null && parameters.Length > 0)
        {
            Msg(Level.Error, string.Format(text, parameters));
        }
        else
        {
            Msg(Level.Error, text);
        }

        // The stack trace is written even when the message itself was empty and dropped.
        Msg(Level.Error, StackTraceUtility.ExtractStackTrace());
    }

    /// <summary>
    /// Indexed by Level value. The padding gives every tag seven characters, so messages line up.
    /// </summary>
    private static string[] s_levelText = { "[DEBUG]", "[INFO] ", "[WARN] ", "[ERROR]" };
    
    protected static void Msg(Level level, string text)
    {
        // Nothing is written outside play mode, which also keeps editor-time calls from creating
        // an instance.
        if (!Application.isPlaying) return;

        if (s_wasDestroyed) return;

        // Debug is the only level below Info, so Debug messages are always dropped.
        if (level < Level.Info) return;

        if(string.IsNullOrEmpty(text)) return;

        // This may create the logger if none exists yet.
        var logFile = Instance;
        
        if (logFile == null || logFile.m_fileStream == null)
        {
            return;
        }

        // Messages containing these fixed substrings are suppressed entirely.
        if (text.Contains("doesn't have _Stencil property"))
        {
            return;
        }
        
        if (text.Contains("Audio source provider is null."))
        {
            return;
        }

        if (text.Contains("Sub-emitters may not use stop actions. The Stop action will not be executed."))
        {
            return;
        }

        var utcNow = DateTime.UtcNow;
        // The stamp is day/month then hour:minute:second.millisecond in UTC, and the hour is not
        // zero-padded. Example: 05/03 9:07:09.042.
        var timeStamp = string.Format("{0:00}/{1:00} {2}:{3:00}:{4:00}.{5:000}", utcNow.Day, utcNow.Month, utcNow.Hour, utcNow.Minute, utcNow.Second, utcNow.Millisecond);

        var levelStr = s_levelText[(int)level];

        // Example line: "[05/03 9:07:09.042] [INFO]  text". The padded INFO tag plus the format's
        // space gives two spaces before the text.
        var output = string.Format("[{0}] {1} {2}", timeStamp, levelStr, text);

        logFile.m_fileStream.WriteLine(output);
    }

    public static void LogCallstack()
    {
        Msg(Level.Info, "Callstack: ");
        Msg(Level.Info, StackTraceUtility.ExtractStackTrace());
    }

    void TrimLogFile(string fileName, int maxLines)
    {
        if (!File.Exists(fileName)) return;
        
        var allLines = File.ReadAllLines(fileName);
        var numToTake = Mathf.Min(allLines.Length, maxLines);
        var remainingLines = new string[numToTake];
        Array.Copy(allLines, allLines.Length - numToTake, remainingLines, 0, numToTake);
        File.WriteAllLines(fileName, remainingLines);
    }

    public static string[] GetLogStringArray()
    {
        var instance = Instance;
        // Closing the writer releases its handle so ReadAllLines can open the file. Writing then
        // resumes in append mode.
        instance.CloseFile();

        var lines = File.ReadAllLines(FileName);
        
        instance.OpenFile();

        return lines;
    }

    public static byte[] GetLogContent()
    {
        var lines = GetLogStringArray();
        
        // Joins the lines with \n, so the result ends in a newline and any \r\n endings become \n.
        var allLines = "";
        foreach (var line in lines)
        {
            allLines += line;
            allLines += "\n";
        }

        return Encoding.UTF8.GetBytes(allLines);
    }
}
