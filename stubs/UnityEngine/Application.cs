// Unity engine stand-in: Application (state set by the host), SystemInfo, PlayerPrefs (in memory), Debug (to Console.Out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine;

public enum RuntimePlatform
{
    WindowsPlayer = 2,
    IPhonePlayer = 8,
    Android = 11
}

public static class Application
{
    static string runFolder;

    public static RuntimePlatform platform { get; set; }
    public static bool isEditor { get; set; }
    public static bool quitRequested { get; set; }

    static Application()
    {
        ResetState();
    }

    public static string persistentDataPath => RunFolder("persistent");

    // nothing to open here
    public static void OpenURL(string url)
    {
    }

    /// <summary>
    /// Only raises quitRequested and the process keeps running, whereas Unity's Quit closes the
    /// player and is ignored in the editor.
    /// </summary>
    public static void Quit() => quitRequested = true;

    // one temp folder per process
    static string RunFolder(string sub)
    {
        if (runFolder == null)
            runFolder = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
        string p = Path.Combine(runFolder, sub);
        Directory.CreateDirectory(p);
        return p;
    }

    internal static void ResetState()
    {
        platform = RuntimePlatform.WindowsPlayer;
        isEditor = false;
        quitRequested = false;
    }
}

public static class SystemInfo
{
    public static string deviceUniqueIdentifier => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToString();
}

public static class PlayerPrefs
{
    static Dictionary<string, object> prefs = new Dictionary<string, object>();

    static T Get<T>(string key, T defaultValue)
    {
        object v;
        return prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    public static void SetString(string key, string value) => prefs[key] = value;
    public static void DeleteAll() => prefs.Clear();

    // kept in memory only: nothing to write
    public static void Save()
    {
    }
}

public static class Debug
{
    static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));

    public static void Log(object message) => Write("[log] ", message);
    public static void LogWarning(object message) => Write("[warn] ", message);
    public static void LogError(object message) => Write("[error] ", message);

    // the exception and the first line of its stack, as one line
    public static void LogException(Exception e)
    {
        // Keeps only the first stack frame with its file location cut off, where Unity logs the
        // full stack trace.
        string at = (e.StackTrace ?? "").Trim().Split('\n')[0].Split(" in ")[0].Trim();
        LogError(e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
    }
}
