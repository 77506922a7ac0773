// Unity engine stand-in: Resources (files in the output's Resources folder), TextAsset, and the prefab loader.
//
// <path>.prefab.json is a prefab, a GameObject asset (not in the scene, no messages; Instantiate it):
//   {"name": "Root", "active": true, "position": [x,y,z],          (all optional, position local)
//    "components": [{"type": "TypeName", "fields": {"field": value, ...}}],
//    "children": [ {same as the root} ]}
// Field values: numbers and strings. "@Bubble/Label" is the GameObject at that path of names below the root;
// a GameObject or Component field gets the object or the component of the field's type.
// Types are found by name: global namespace first, then UnityEngine.
// <path>.json is a TextAsset. A path with no file gives null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using LitJson;

namespace UnityEngine;

public class TextAsset : Object
{
    public string text { get; internal set; }
}

public static class Resources
{
    public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
    internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

    public static Object Load(string path)
    {
        Object o;
        if (cache.TryGetValue(path, out o))
            return o;
        string file = Path.Combine(root, path);
        if (File.Exists(file + ".prefab.json"))
            o = new PrefabLoader().Load(File.ReadAllText(file + ".prefab.json"), Path.GetFileName(path));
        else if (File.Exists(file + ".json"))
            o = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".json") };
        if (o != null)
            cache[path] = o;
        return o;
    }

    public static T Load<T>(string path) where T : Object
    {
        return Load(path) as T;
    }
}

class PrefabLoader
{
    const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    GameObject root;
    List<KeyValuePair<object, JsonData>> pending = new List<KeyValuePair<object, JsonData>>();

    public GameObject Load(string json, string defaultName)
    {
        Build(JsonMapper.ToObject(json), null, defaultName);
        // fields last, so that references find every object of the tree
        foreach (var p in pending)
            SetMembers(p.Key, p.Value);
        return root;
    }

    static bool Has(JsonData d, string key) => d.IsObject && d.ContainsKey(key) && d[key] != null;

    void Build(JsonData d, Transform parent, string defaultName)
    {
        var g = new GameObject(Has(d, "name") ? (string)d["name"] : defaultName, true);
        Transform t = g.transform;
        if (parent == null)
            root = g;
        else
        {
            t.parentT = parent;
            parent.children.Add(t);
        }
        if (Has(d, "active"))
            g.activeSelf = (bool)d["active"];
        if (Has(d, "position"))
            t.localPosition = new Vector3(F(d["position"], 0), F(d["position"], 1), F(d["position"], 2));
        if (Has(d, "components"))
        {
            JsonData list = d["components"];
            for (int i = 0; i < list.Count; i++)
            {
                string typeName = (string)list[i]["type"];
                Type type = Engine.FindType(typeName);
                if (type == null)
                {
                    Debug.LogError("prefab " + root.name + ": no component type " + typeName);
                    continue;
                }
                Component c = g.GetComponent(type);
                if (c == null || c.GetType() != type)
                    c = g.AddComponent(type);
                if (Has(list[i], "fields"))
                    pending.Add(new KeyValuePair<object, JsonData>(c, list[i]["fields"]));
            }
        }
        if (Has(d, "children"))
            for (int i = 0; i < d["children"].Count; i++)
                Build(d["children"][i], t, "GameObject");
    }

    void SetMembers(object target, JsonData fields)
    {
        foreach (string key in fields.Keys)
            SetMember(target, key, fields[key]);
    }

    void SetMember(object target, string name, JsonData v)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members);
            if (f != null)
            {
                f.SetValue(target, Value(v, f.FieldType));
                return;
            }
        }
        Debug.LogError("prefab " + root.name + ": no field " + name + " on " + target.GetType().Name);
    }

    static double Num(JsonData v) => v.IsDouble ? (double)v : v.IsInt ? (int)v : (long)v;

    static float F(JsonData a, int i) => (float)Num(a[i]);

    object Value(JsonData v, Type type)
    {
        if (v.IsString)
        {
            string s = (string)v;
            if (s.StartsWith("@"))
                return Ref(s, type);
            return s;
        }
        return Convert.ChangeType(Num(v), type, CultureInfo.InvariantCulture);
    }

    object Ref(string s, Type type)
    {
        Transform t = root.transform.Find(s.Substring(1));
        if (t == null)
        {
            Debug.LogError("prefab " + root.name + ": no object at " + s);
            return null;
        }
        if (typeof(Component).IsAssignableFrom(type))
            return t.gameObject.GetComponent(type);
        return t.gameObject;
    }
}
