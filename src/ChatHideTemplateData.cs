/*
 * Masks listed words in text case-insensitively, turning each match into as many asterisks; the
 * list loads from Resources on the first call.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class ChatHideTemplateData
{
    private static List<string> words;

    public static string ReplaceHideWords(string text)
    {
        if (words == null)
            words = JsonHelper.LoadResource<List<string>>("Data/hide_words");
        if (string.IsNullOrEmpty(text))
            return text;
        foreach (string word in words)
        {
            // Escaped, so words match literally.
            text = Regex.Replace(text, Regex.Escape(word), m => new string('*', m.Length), RegexOptions.IgnoreCase);
        }
        return text;
    }
}
