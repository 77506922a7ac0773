// Unity engine stand-in: Resources (files in the output's Resources folder), TextAsset, and the prefab loader.
//
// <path>.prefab.json is a prefab, a GameObject asset (not in the scene, no messages; Instantiate it):
//   {"name": "Root", "active": true, "layer": 0, "tag": "Untagged",
//    "position": [x,y,z], "euler": [x,y,z], "scale": [x,y,z],          (all local, all optional)
//    "components": [{"type": "TypeName", "fields": {"field": value, ...}}],
//    "children": [ {same as the root} ]}
// Field values: numbers, strings (also enum names), bools; [x,y] / [x,y,z] / [x,y,z,w] for Vector2/3/4,
// [r,g,b] or [r,g,b,a] for Color; arrays for array and List fields; an object for a plain serializable class.
// References: "@" is the root, "@Bubble/Label" the GameObject at that path of names below the root,
// "@Bubble/Label:UILabel" that object's component; a GameObject or Component field gets the object or the
// component of the field's type. "res:path" is Resources.Load(path) (another prefab).
// Types are found by name: global namespace first, then UnityEngine, then quicksdk.
// <path>.json or <path>.txt is a TextAsset. A path with no file gives null.
using System;
using System.Collections;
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
        else if (File.Exists(file + ".txt"))
            o = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
        if (o != null)
            cache[path] = o;
        return o;
    }

    public static T Load<T>(string path) where T : Object
    {
        Object o = Load(path);
        if (o is GameObject && typeof(Component).IsAssignableFrom(typeof(T)))
            return ((GameObject)o).GetComponent<T>();
        return o as T;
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
        if (Has(d, "layer"))
            g.layer = (int)d["layer"];
        if (Has(d, "tag"))
            g.tag = (string)d["tag"];
        if (Has(d, "position"))
            t.localPosition = (Vector3)Value(d["position"], typeof(Vector3));
        if (Has(d, "euler"))
            t.localEulerAngles = (Vector3)Value(d["euler"], typeof(Vector3));
        if (Has(d, "scale"))
            t.localScale = (Vector3)Value(d["scale"], typeof(Vector3));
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
            PropertyInfo p = t.GetProperty(name, Members);
            if (p != null && p.CanWrite)
            {
                p.SetValue(target, Value(v, p.PropertyType));
                return;
            }
        }
        Debug.LogError("prefab " + root.name + ": no field " + name + " on " + target.GetType().Name);
    }

    static double Num(JsonData v) => v.IsDouble ? (double)v : v.IsInt ? (int)v : v.IsLong ? (long)v : double.Parse(v.ToString(), CultureInfo.InvariantCulture);

    static float F(JsonData a, int i, float otherwise) => i < a.Count ? (float)Num(a[i]) : otherwise;

    object Value(JsonData v, Type type)
    {
        if (v == null)
            return null;
        if (v.IsString)
        {
            string s = (string)v;
            if (s.StartsWith("@"))
                return Ref(s, type);
            if (s.StartsWith("res:"))
            {
                Object asset = Resources.Load(s.Substring(4));
                return asset is GameObject && typeof(Component).IsAssignableFrom(type) ? ((GameObject)asset).GetComponent(type) : asset;
            }
            return type.IsEnum ? Enum.Parse(type, s) : s;
        }
        if (v.IsBoolean)
            return (bool)v;
        if (v.IsArray)
        {
            if (type == typeof(Vector2))
                return new Vector2(F(v, 0, 0f), F(v, 1, 0f));
            if (type == typeof(Vector3))
                return new Vector3(F(v, 0, 0f), F(v, 1, 0f), F(v, 2, 0f));
            if (type == typeof(Vector4))
                return new Vector4(F(v, 0, 0f), F(v, 1, 0f), F(v, 2, 0f), F(v, 3, 0f));
            if (type == typeof(Color))
                return new Color(F(v, 0, 0f), F(v, 1, 0f), F(v, 2, 0f), F(v, 3, 1f));
            Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
            for (int i = 0; i < v.Count; i++)
                list.Add(Value(v[i], e));
            if (!type.IsArray)
                return list;
            Array a = Array.CreateInstance(e, list.Count);
            list.CopyTo(a, 0);
            return a;
        }
        if (v.IsObject)
        {
            object o = Activator.CreateInstance(type, true);
            SetMembers(o, v);
            return o;
        }
        if (type.IsEnum)
            return Enum.ToObject(type, (long)Num(v));
        return Convert.ChangeType(Num(v), type == typeof(object) ? typeof(double) : type, CultureInfo.InvariantCulture);
    }

    object Ref(string s, Type type)
    {
        string[] parts = s.Substring(1).Split(':');
        Transform t = parts[0].Length == 0 ? root.transform : root.transform.Find(parts[0]);
        if (t == null)
        {
            Debug.LogError("prefab " + root.name + ": no object at " + s);
            return null;
        }
        if (parts.Length > 1)
            return t.gameObject.GetComponent(Engine.FindType(parts[1]));
        if (typeof(Component).IsAssignableFrom(type))
            return t.gameObject.GetComponent(type);
        return t.gameObject;
    }
}
