using System.Collections.Generic;
using UnityEngine;

// The Lua side's constants and messages, read from "Lua/constants" in Resources.
public static class TemplateLuaData
{
    private class LuaTables
    {
        public Dictionary<string, double> constants = new Dictionary<string, double>();
        public Dictionary<string, string> messages = new Dictionary<string, string>();
    }

    private static LuaTables tables;

    private static LuaTables Tables
    {
        get
        {
            // Loaded once, on first access, and then shared by both lookups.
            if (tables == null)
                tables = JsonHelper.LoadResource<LuaTables>("Lua/constants");
            return tables;
        }
    }

    public static float GetConstFromLua(string key)
    {
        double value;
        if (Tables.constants.TryGetValue(key, out value))
            return (float)value;
        Debug.LogWarning("no Lua constant " + key);
        // A missing constant reads as 0 with a warning, not an exception.
        return 0f;
    }

    public static string GetMessageFromLua(string key)
    {
        string value;
        if (Tables.messages.TryGetValue(key, out value))
            return value;
        Debug.LogWarning("no Lua message " + key);
        // A missing message shows its key.
        return key;
    }
}
