using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The Lua scripts are not part of this code: each call handed to the Lua side is kept, in order, and logged.
public class LuaSystem
{
    private static LuaSystem instance;

    public List<LuaCall> calls = new List<LuaCall>();

    public static LuaSystem Instance()
    {
        if (instance == null)
            instance = new LuaSystem();
        return instance;
    }

    public void CacheCall(string funcName, params object[] args)
    {
        LuaCall call = new LuaCall();
        call.name = funcName;
        // An explicit null argument arrives as a null array; it becomes empty so ToString can
        // iterate it.
        call.args = args ?? new object[0];
        calls.Add(call);
        Debug.Log("[lua] " + call);
    }
}

public class LuaCall
{
    public string name;
    public object[] args;

    public override string ToString()
    {
        List<string> parts = new List<string>();
        foreach (object arg in args)
            parts.Add(Format(arg));
        return name + "(" + string.Join(", ", parts) + ")";
    }

    private static string Format(object arg)
    {
        if (arg == null)
            return "null";
        // Arrays print recursively, e.g. new int[] { 1, 2 } prints as [1, 2].
        if (arg is Array)
        {
            List<string> items = new List<string>();
            foreach (object item in (Array)arg)
                items.Add(Format(item));
            return "[" + string.Join(", ", items) + "]";
        }
        // Invariant culture, so 1.5 prints "1.5" whatever the device locale.
        return Convert.ToString(arg, CultureInfo.InvariantCulture);
    }
}
