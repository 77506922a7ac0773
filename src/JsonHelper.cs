using LitJson;
using UnityEngine;

public static class JsonHelper
{
    // A data file in Resources read through LitJson; a missing file is logged and gives an empty T.
    public static T LoadResource<T>(string path) where T : new()
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogWarning("data file missing: " + path);
            return new T();
        }
        return JsonMapper.ToObject<T>(asset.text);
    }

    // Cuts a server answer down to its JSON: drops whitespace, a BOM and any text (script notices) before the
    // first '{' or '[' and after the last '}' or ']'. Text without brackets comes back only trimmed.
    public static string TrimJson(string json)
    {
        if (string.IsNullOrEmpty(json))
            return string.Empty;
        json = json.Trim('\uFEFF', ' ', '\t', '\r', '\n');
        int start = json.IndexOfAny(new[] { '{', '[' });
        int end = json.LastIndexOfAny(new[] { '}', ']' });
        if (start < 0 || end < start)
            return json;
        return json.Substring(start, end - start + 1);
    }
}
