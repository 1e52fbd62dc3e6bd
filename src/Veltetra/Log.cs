// Veltetra's Log utility (Veltetra.Core.Plugin.Utils.Log, called as Log): leveled messages to Unity's console
// and, once initialized, to a log file. A message goes where its level is no deeper than that output's level.
using System;
using System.IO;
using UnityEngine;

public static class Log
{
    // From the shallowest to the deepest level; None messages always go out.
    public enum EDebugLevel { None, Error, Warning, Message, QuickDebug }

    static EDebugLevel s_ConsoleLevel = EDebugLevel.QuickDebug;
    static EDebugLevel s_FileLevel;
    static EDebugLevel s_StackTraceFileLevel;
    static StreamWriter s_File;
    static TimeSpan s_FlushInterval;
    static DateTime s_LastFlush;

    // Sets the levels and opens the log file (emptied when overwrite is set); false when the file can't be opened.
    // A flush interval of zero flushes every line.
    public static bool Initialize(EDebugLevel consoleLevel, EDebugLevel fileLevel, EDebugLevel stackTraceFileLevel, string path, TimeSpan flushInterval, bool overwrite)
    {
        s_ConsoleLevel = consoleLevel;
        s_FileLevel = fileLevel;
        s_StackTraceFileLevel = stackTraceFileLevel;
        s_FlushInterval = flushInterval;
        s_File?.Dispose();
        s_File = null;
        if (string.IsNullOrEmpty(path)) return false;
        try
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            s_File = new StreamWriter(path, !overwrite) { AutoFlush = flushInterval <= TimeSpan.Zero };
            s_LastFlush = DateTime.UtcNow;
            return true;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
        {
            Debug.LogWarning($"[Log] Can't open the log file {path}: {e.Message}");
            return false;
        }
    }

    public static void None(object message) => Write(EDebugLevel.None, message?.ToString() ?? "Null");
    public static void Error(object message) => Write(EDebugLevel.Error, message?.ToString() ?? "Null");
    public static void Warning(object message) => Write(EDebugLevel.Warning, message?.ToString() ?? "Null");
    public static void Message(object message) => Write(EDebugLevel.Message, message?.ToString() ?? "Null");
    public static void QuickDebug(object message) => Write(EDebugLevel.QuickDebug, message?.ToString() ?? "Null");
    public static void Exception(Exception exception) => Write(EDebugLevel.Error, exception.ToString());

    static void Write(EDebugLevel level, string message)
    {
        if (level <= s_ConsoleLevel)
        {
            if (level == EDebugLevel.Error) Debug.LogError(message);
            else if (level == EDebugLevel.Warning) Debug.LogWarning(message);
            else Debug.Log(message);
        }
        if (s_File == null || level > s_FileLevel) return;
        s_File.WriteLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{level}] {message}");
        if (level <= s_StackTraceFileLevel) s_File.WriteLine(Environment.StackTrace);
        if (!s_File.AutoFlush && DateTime.UtcNow - s_LastFlush >= s_FlushInterval)
        {
            s_File.Flush();
            s_LastFlush = DateTime.UtcNow;
        }
    }
}
