// Unity engine stand-in: Application (state set by the host), SystemInfo, PlayerPrefs (in memory), Debug (to Console.Out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine;

public enum RuntimePlatform
{
    WindowsPlayer = 2,
    WindowsEditor = 7,
    IPhonePlayer = 8,
    Android = 11,
    LinuxPlayer = 13
}

public enum NetworkReachability
{
    NotReachable = 0,
    ReachableViaCarrierDataNetwork = 1,
    ReachableViaLocalAreaNetwork = 2
}

public static class Application
{
    static string runFolder;

    public static RuntimePlatform platform { get; set; }
    public static bool isEditor { get; set; }
    public static NetworkReachability internetReachability { get; set; }
    public static string version { get; set; }
    public static string bundleIdentifier { get; set; }
    public static bool quitRequested { get; set; }
    public static string lastOpenedURL { get; set; }

    static Application()
    {
        ResetState();
    }

    public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

    public static string persistentDataPath => RunFolder("persistent");
    public static string temporaryCachePath => RunFolder("cache");
    public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
    public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

    public static void OpenURL(string url) => lastOpenedURL = url;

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
        internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        version = "1.0";
        bundleIdentifier = "com.example.game";
        quitRequested = false;
        lastOpenedURL = null;
    }
}

public static class SystemInfo
{
    public static string deviceUniqueIdentifier => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToString();
    public static string deviceModel => "PC";
    public static string operatingSystem => RuntimeInformation.OSDescription;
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
    public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
    public static void SetString(string key, string value) => prefs[key] = value;
    public static void SetInt(string key, int value) => prefs[key] = value;
    public static void SetFloat(string key, float value) => prefs[key] = value;
    public static bool HasKey(string key) => prefs.ContainsKey(key);
    public static void DeleteKey(string key) => prefs.Remove(key);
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
    public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

    // the exception and the first line of its stack, as one line
    public static void LogException(Exception e)
    {
        string at = (e.StackTrace ?? "").Trim().Split('\n')[0].Split(" in ")[0].Trim();
        LogError(e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
    }
}
