// Unity engine stand-in: the frame loop the host drives (Engine), coroutines, Time, Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static float frameTime = 1f / 30f;

    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Component> components = new List<Component>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
    static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
    static Dictionary<string, Type> types = new Dictionary<string, Type>();
    const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Step()
    {
        Time.deltaTime = frameTime * Time.timeScale;
        Time.t += Time.deltaTime;
        Time.unscaledDeltaTime = frameTime;
        Time.realT += frameTime;
        Time.frameCount++;
        var list = components.ToArray();
        foreach (var c in list)
        {
            var b = c as MonoBehaviour;
            if (b == null || b.started || !b.isEnabled || !Live(b))
                continue;
            b.started = true;
            var routine = Call(b, "Start") as IEnumerator;
            if (routine != null)
                b.StartCoroutine(routine);
        }
        Run(list, "Update");
        foreach (var co in coroutines.ToArray())
            if (!co.done && co.Ready())
                co.Step();
        coroutines.RemoveAll(co => co.done);
        Run(list, "LateUpdate");
        for (int i = 0; i < destroys.Count; i++)
        {
            if (destroys[i].Value > Time.t)
                continue;
            Object o = destroys[i].Key;
            destroys.RemoveAt(i--);
            Object.DestroyImmediate(o);
        }
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            Step();
    }

    public static int RunUntil(Func<bool> done, int maxFrames)
    {
        int n = 0;
        while (n < maxFrames && !done())
        {
            Step();
            n++;
        }
        return n;
    }

    public static void Reset()
    {
        foreach (var g in objects.ToArray())
            if (!g.destroyed && g.transform.parent == null)
                g.DestroyNow();
        objects.Clear();
        components.Clear();
        coroutines.Clear();
        destroys.Clear();
        frameTime = 1f / 30f;
        Time.t = Time.realT = 0;
        Time.deltaTime = Time.unscaledDeltaTime = 0f;
        Time.timeScale = 1f;
        Time.frameCount = 0;
        Input.Clear();
        PlayerPrefs.DeleteAll();
        Random.InitState(0);
        Application.ResetState();
        Screen.width = 1920;
        Screen.height = 1080;
        Resources.cache.Clear();
        WWW.hostOverrides.Clear();
    }

    static bool Live(Component c) => !c.destroyed && c.go.activeInHierarchy;

    static void Run(Component[] list, string message)
    {
        foreach (var c in list)
        {
            var b = c as MonoBehaviour;
            if (b != null && b.started && b.isEnabled && Live(b))
                Call(b, message);
        }
    }

    internal static void Activate(Component c)
    {
        if (!c.awoken)
        {
            c.awoken = true;
            Call(c, "Awake");
        }
        var b = c as Behaviour;
        if (b != null && b.isEnabled && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
        {
            b.enableCalled = true;
            Call(b, "OnEnable");
        }
    }

    internal static void Deactivate(Component c)
    {
        var b = c as Behaviour;
        if (b != null && b.enableCalled)
        {
            b.enableCalled = false;
            Call(b, "OnDisable");
        }
        if (!c.go.activeInHierarchy)
            StopCoroutines(c);
    }

    internal static void StopCoroutines(Component owner)
    {
        foreach (var co in coroutines)
            if (co.owner == owner)
                co.done = true;
    }

    internal static void DestroyComponent(Component c)
    {
        if (c.go.activeInHierarchy)
            Deactivate(c);
        if (c.awoken)
            Call(c, "OnDestroy");
        c.destroyed = true;
        StopCoroutines(c);
        c.go.components.Remove(c);
        components.Remove(c);
    }

    // Unity messages: most derived declaration, public or not, below MonoBehaviour
    internal static object Call(Component c, string name)
    {
        if (!(c is MonoBehaviour))
            return null;
        string key = c.GetType().FullName + ":" + name;
        MethodInfo m;
        if (!messages.TryGetValue(key, out m))
            messages[key] = m = FindMethod(c.GetType(), name, null);
        return m == null ? null : Invoke(m, c, null);
    }

    internal static MethodInfo FindMethod(Type t, string name, object arg)
    {
        for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var m in t.GetMethods(Declared))
            {
                if (m.Name != name || m.IsGenericMethodDefinition)
                    continue;
                var ps = m.GetParameters();
                if (ps.Length == 0)
                    return m;
                if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg))
                    return m;
            }
        }
        return null;
    }

    internal static object Invoke(MethodInfo m, object target, object arg)
    {
        try
        {
            return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
            return null;
        }
    }

    internal static Type FindType(string name)
    {
        Type t;
        if (types.TryGetValue(name, out t))
            return t;
        foreach (var prefix in new[] { "", "UnityEngine." })
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                if (t == null)
                    t = a.GetType(prefix + name);
        return types[name] = t;
    }

    internal static GameObject Clone(GameObject src, Dictionary<Object, Object> map, Transform parent)
    {
        var g = new GameObject(src.name, true) { layer = src.layer, tag = src.tag, activeSelf = src.activeSelf };
        map[src] = g;
        map[src.transform] = g.transform;
        Transform s = src.transform, d = g.transform;
        d.localPosition = s.localPosition;
        d.localRotation = s.localRotation;
        d.localScale = s.localScale;
        if (parent != null)
        {
            d.parentT = parent;
            parent.children.Add(d);
        }
        foreach (var c in src.components)
        {
            if (c is Transform || c.destroyed)
                continue;
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            n.go = g;
            if (c is Behaviour)
                ((Behaviour)n).isEnabled = ((Behaviour)c).isEnabled;
            g.components.Add(n);
            map[c] = n;
        }
        foreach (var child in s.children)
            Clone(child.gameObject, map, d);
        return g;
    }

    // copies the fields Unity serializes (public or [SerializeField], not [NonSerialized]) from src to dst
    internal static void CopyFields(object src, object dst, Type stop, Dictionary<Object, Object> map)
    {
        for (Type t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
        {
            foreach (var f in t.GetFields(Declared))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    continue;
                object v;
                if (CloneValue(f.GetValue(src), map, out v))
                    f.SetValue(dst, v);
            }
        }
    }

    // false: a value Unity does not serialize, the copy keeps its own
    static bool CloneValue(object v, Dictionary<Object, Object> map, out object copy)
    {
        copy = v;
        Type t = v?.GetType();
        Object o = v as Object;
        if ((object)o != null)
            copy = map.TryGetValue(o, out o) ? o : v;
        else if (v is IList && (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
        {
            var items = new List<object>();
            foreach (var item in (IList)v)
            {
                CloneValue(item, map, out copy);
                items.Add(copy);
            }
            var list = (IList)(t.IsArray ? Array.CreateInstance(t.GetElementType(), items.Count) : Activator.CreateInstance(t));
            for (int i = 0; i < items.Count; i++)
                if (t.IsArray)
                    list[i] = items[i];
                else
                    list.Add(items[i]);
            copy = list;
        }
        else if (v != null && !(v is string) && !t.IsValueType)
        {
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.FullName.StartsWith("System.") || t.GetConstructor(Type.EmptyTypes) == null)
                return false;
            copy = Activator.CreateInstance(t);
            CopyFields(v, copy, typeof(object), map);
        }
        return true;
    }
}

public static class Time
{
    internal static double t, realT;

    public static float time => (float)t;
    public static float deltaTime { get; internal set; }
    public static float timeScale { get; set; } = 1f;
    public static float unscaledDeltaTime { get; internal set; }
    public static float realtimeSinceStartup => (float)realT;
    public static int frameCount { get; internal set; }
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    object wait;
    double until;
    int frame;

    internal void Step()
    {
        try
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
        }
        catch (Exception e)
        {
            done = true;
            Debug.LogException(e);
            return;
        }
        frame = Time.frameCount;
        wait = routine.Current;
        if (wait is WaitForSeconds)
            until = Time.t + ((WaitForSeconds)wait).seconds;
    }

    internal bool Ready()
    {
        if (Time.frameCount <= frame)
            return false;
        if (wait is WaitForSeconds)
            return Time.t >= until;
        // Any other yielded value, a Coroutine included, resumes on the next frame here, whereas
        // Unity waits for a yielded Coroutine to finish.
        return true;
    }
}
