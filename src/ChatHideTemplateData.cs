using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;

public static class ChatHideTemplateData
{
    private static List<string> words;

    public static string ReplaceHideWords(string text)
    {
        if (words == null)
        {
            TextAsset asset = Resources.Load<TextAsset>("Data/hide_words");
            words = asset != null ? JsonMapper.ToObject<List<string>>(asset.text) : new List<string>();
        }
        if (string.IsNullOrEmpty(text))
            return text;
        foreach (string word in words)
        {
            text = Regex.Replace(text, Regex.Escape(word), m => new string('*', m.Length), RegexOptions.IgnoreCase);
        }
        return text;
    }
}
