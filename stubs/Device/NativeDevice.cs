// Stand-in for the phone's native side shared by AndroidUtils and IOSUtils: holds what it is told.
using System;
using UnityEngine;

public abstract class NativeDevice
{
    public string account = string.Empty;
    public string token = string.Empty;
    public bool isAllPluginReadied = true;
    public bool isLoginPluginReadied = true;
    public string deviceModel = "StandInPhone";
    public string bundleId = "com.example.game";
    public string channelName = string.Empty;
    public int freeSpace = 1024 * 1024 * 1024;
    public int networkStatus = 1;
    public string clipboardText = string.Empty;

    public string GetPersistentPath() => Application.persistentDataPath;
    public void OpenUrl(string url) => Application.OpenURL(url);
    public string GetClipboardText() => clipboardText;
    public void SetClipboardText(string text) => clipboardText = text;
    public void OnUserUpdate() => Note("OnUserUpdate");
    public void OnUserEnterServer() => Note("OnUserEnterServer");

    public void ShowAlert(string title, string msg, string ok, string cancel, Action<int> onCallback)
    {
        // answered with the first button
        Note("ShowAlert", title, msg, 0);
        if (onCallback != null)
            onCallback(0);
    }

    public void LogoutSDK()
    {
        Note("LogoutSDK");
        account = string.Empty;
        token = string.Empty;
    }

    protected void Note(string what, params object[] args) => Debug.Log(GetType().Name + "." + what + " " + string.Join(" ", args));
}
