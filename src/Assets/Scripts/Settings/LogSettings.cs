/*
 * Holds the logging levels and flush interval in a singleton settings asset and starts the Log
 * system with them when the asset awakes, writing a header of the chosen settings to the log.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "LogSettings", menuName = "Settings/LogSettings")]
public class LogSettings : SingletonSO<LogSettings>
{
    [Tooltip("The deepest level you want printed to Unity's Console")]
    [SerializeField] protected Log.EDebugLevel _consoleDebugLevel;

    [Tooltip("The deepest level you want written to the file")]
    [SerializeField] protected Log.EDebugLevel _fileDebugLevel;

    [Tooltip("The deepest level you want the StackTrace written to the file.")]
    [SerializeField] protected Log.EDebugLevel _stackTraceFileLevel;

    [Tooltip("Interval between file flushes in milliseconds (0 = autoflush)")]
    [Min(0)]
    [SerializeField] protected int _flushInterval;

    /// <summary>
    /// These read through Instance, so they require the settings asset to be loaded.
    /// </summary>
    public static Log.EDebugLevel ConsoleDebugLevel => Instance._consoleDebugLevel;
    public static Log.EDebugLevel FileDebugLevel => Instance._fileDebugLevel;
    public static Log.EDebugLevel StackTraceFileLevel => Instance._stackTraceFileLevel;
    
    /// <summary>
    /// The stored value is in milliseconds, so 500 becomes half a second and 0 becomes a zero
    /// TimeSpan.
    /// </summary>
    public static TimeSpan FlushInterval => TimeSpan.FromMilliseconds(Instance._flushInterval);
    
    protected override void Awake()
    {
        base.Awake();//<-- this is necessary to account for domain reload settings
        InitializeLog();
    }

    public static void InitializeLog()
    {
        // The header is written only when Initialize returns true; it records each level, the
        // flush interval and the application version.
        if (Log.Initialize(ConsoleDebugLevel, FileDebugLevel, StackTraceFileLevel, GameLoader.GameLogPath, FlushInterval, true))
        {
            Log.None("-----Log initialized-----");
            Log.None($"{nameof(ConsoleDebugLevel)} = {ConsoleDebugLevel}");
            Log.None($"{nameof(FileDebugLevel)} = {FileDebugLevel}");
            Log.None($"{nameof(StackTraceFileLevel)} = {StackTraceFileLevel}");
            Log.None($"{nameof(FlushInterval)} = {FlushInterval}");
            Log.None($"Game Version = {Application.version}");
            Log.None("-------------------------");
        }
    }
}
