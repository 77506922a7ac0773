using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class GameLaunch
{
    static Dictionary<string, string> errorTexts;

    // Shows a dialog and calls back with the button pressed (0 = ok, 1 = cancel). Phones answer through
    // their native alert; elsewhere there is no dialog, so it is logged and taken as ok.
    public static IEnumerator ShowMobileAlert(Action<int> onResult, string title, string msg, string ok, string cancel)
    {
        int result = 0;
        if (PlatformUtils.IsMobilePlatform)
        {
            result = -1;
            PlatformUtils.ShowAlert(title, msg, ok, cancel, r => result = r);
            while (result < 0)
                yield return null;
        }
        else
        {
            Debug.Log("Alert: " + title + " | " + msg + " [" + ok + "]");
        }
        onResult(result);
    }

    // Launcher texts from Resources/Config/error_texts.json; an unknown key is its own text.
    public static string GetErrorText(string key)
    {
        if (errorTexts == null)
            errorTexts = JsonHelper.LoadResource<Dictionary<string, string>>("Config/error_texts");
        string text;
        return errorTexts.TryGetValue(key, out text) ? text : key;
    }
}
