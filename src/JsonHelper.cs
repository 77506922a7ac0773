public static class JsonHelper
{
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
