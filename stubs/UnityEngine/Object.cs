// Unity engine stand-in: Object, Component, Behaviour, MonoBehaviour, GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 660, 661
namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    string objName = "";

    public virtual string name
    {
        get { return objName; }
        set { objName = value; }
    }

    static bool IsNull(Object o) => (object)o == null || o.destroyed;

    public static bool operator ==(Object a, Object b)
    {
        if (IsNull(a) || IsNull(b))
            return IsNull(a) && IsNull(b);
        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object o) => !IsNull(o);

    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static void Destroy(Object obj, float t = 0f)
    {
        if (IsNull(obj))
            return;
        Engine.destroys.Add(new KeyValuePair<Object, double>(obj, t > 0f ? Time.t + t : double.NegativeInfinity));
    }

    public static void DestroyObject(Object obj, float t = 0f) => Destroy(obj, t);

    public static void DestroyImmediate(Object obj)
    {
        if (IsNull(obj))
            return;
        if (obj is GameObject)
            ((GameObject)obj).DestroyNow();
        else if (obj is Transform)
            Debug.LogError("Destroying the transform component is not permitted.");
        else if (obj is Component)
            Engine.DestroyComponent((Component)obj);
        else
            obj.destroyed = true;
    }

    public static Object Instantiate(Object original)
    {
        GameObject src = IsNull(original) ? null : original as GameObject ?? (original as Component)?.gameObject;
        // Any other Object, such as an asset that is neither a GameObject nor a Component, is
        // refused here, while Unity's Instantiate copies it.
        if (src == null)
            throw new ArgumentException("The Object you want to instantiate is null or not a GameObject or Component.");
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject copy = Engine.Clone(src, map, null);
        copy.name = src.name + "(Clone)";
        foreach (var kv in map)
            if (kv.Key is Component && !(kv.Key is Transform))
                Engine.CopyFields(kv.Key, kv.Value, typeof(Behaviour), map);
        copy.Materialize();
        return map[original];
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

    public static T[] FindObjectsOfType<T>() where T : Object
    {
        return Engine.objects.Concat<Object>(Engine.components).OfType<T>()
            .Where(o => (o as GameObject ?? ((Component)(Object)o).go).activeInHierarchy).ToArray();
    }
}

public class Component : Object
{
    internal bool awoken;
    internal GameObject go;

    public GameObject gameObject => go;

    /// <summary>
    /// This keeps working after the component is destroyed, unlike Unity, which throws
    /// MissingReferenceException when gameObject, transform or name is read on a destroyed object.
    /// </summary>
    public Transform transform => go.transform;

    public override string name
    {
        get { return go.name; }
        set { go.name = value; }
    }

    public T GetComponent<T>() => go.GetComponent<T>();

    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);

    public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
}

public class Behaviour : Component
{
    internal bool isEnabled = true;
    internal bool enableCalled;
    internal bool started;

    public bool enabled
    {
        get { return isEnabled; }
        set
        {
            if (value == isEnabled)
                return;
            isEnabled = value;
            if (destroyed || !awoken || go.isAsset || !go.activeInHierarchy)
                return;
            if (value)
                Engine.Activate(this);
            else
                Engine.Deactivate(this);
        }
    }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!go.activeInHierarchy || destroyed)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { owner = this, routine = routine };
        Engine.coroutines.Add(co);
        co.Step();
        return co;
    }

    public void StopAllCoroutines() => Engine.StopCoroutines(this);
}

public sealed class GameObject : Object
{
    internal bool isAsset;
    internal List<Component> components = new List<Component>();
    readonly Transform tr;

    public int layer;
    /// <summary>
    /// Any string is accepted as a tag here, while Unity throws when a tag that the project does
    /// not define is assigned.
    /// </summary>
    public string tag = "Untagged";
    public bool activeSelf { get; internal set; } = true;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name) : this(name, false)
    {
    }

    internal GameObject(string name, bool asset)
    {
        this.name = name;
        isAsset = asset;
        tr = new Transform { go = this, awoken = true };
        components.Add(tr);
        if (!asset)
        {
            Engine.objects.Add(this);
            Engine.components.Add(tr);
        }
    }

    public Transform transform => tr;

    public bool activeInHierarchy => activeSelf && !destroyed && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (value != activeSelf)
            ChangeActive(() => activeSelf = value);
    }

    // applies a change that may alter activeInHierarchy below this object, then sends OnEnable/OnDisable
    internal void ChangeActive(Action change)
    {
        var tree = Tree();
        bool[] was = tree.Select(g => g.activeInHierarchy).ToArray();
        change();
        for (int i = 0; i < tree.Count; i++)
        {
            GameObject g = tree[i];
            if (g.isAsset || g.destroyed || g.activeInHierarchy == was[i])
                continue;
            foreach (var c in g.components.ToArray())
            {
                if (was[i])
                    Engine.Deactivate(c);
                else
                    Engine.Activate(c);
            }
        }
    }

    // this object and everything below it, parents first
    internal List<GameObject> Tree()
    {
        var list = new List<GameObject> { this };
        foreach (var child in tr.children)
            list.AddRange(child.gameObject.Tree());
        return list;
    }

    internal void Materialize()
    {
        var tree = Tree();
        foreach (var g in tree)
        {
            g.isAsset = false;
            Engine.objects.Add(g);
            Engine.components.AddRange(g.components);
        }
        foreach (var g in tree)
            if (g.activeInHierarchy)
                foreach (var c in g.components.ToArray())
                    Engine.Activate(c);
    }

    internal void DestroyNow()
    {
        var tree = Tree();
        foreach (var g in tree)
            if (g.activeInHierarchy)
                foreach (var c in g.components.ToArray())
                    Engine.Deactivate(c);
        foreach (var g in tree)
            foreach (var c in g.components.ToArray())
                if (c.awoken && !c.destroyed)
                    Engine.Call(c, "OnDestroy");
        foreach (var g in tree)
        {
            foreach (var c in g.components)
            {
                c.destroyed = true;
                Engine.StopCoroutines(c);
                Engine.components.Remove(c);
            }
            g.destroyed = true;
            Engine.objects.Remove(g);
        }
        if (tr.parentT != null)
            tr.parentT.children.Remove(tr);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform))
            return tr;
        foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (rc.type != null && GetComponent(rc.type) == null)
                AddComponent(rc.type);
        var c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        components.Add(c);
        if (!isAsset)
        {
            Engine.components.Add(c);
            if (activeInHierarchy)
                Engine.Activate(c);
        }
        return c;
    }

    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

    public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

    public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        return Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public T GetComponentInParent<T>()
    {
        for (Transform t = tr; t != null; t = t.parentT)
        {
            // Inactive objects are searched too, unlike Unity, whose GetComponentInParent skips
            // inactive GameObjects unless told to include them.
            T c = t.gameObject.GetComponent<T>();
            if (c != null)
                return c;
        }
        return default(T);
    }

    public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

    // to every script of the object, private methods too; a method with one parameter gets a non-null value
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        bool found = false;
        foreach (var c in components.ToArray())
        {
            var m = c is MonoBehaviour && !c.destroyed ? Engine.FindMethod(c.GetType(), methodName, value) : null;
            if (m == null)
                continue;
            found = true;
            Engine.Invoke(m, c, value);
        }
        if (!found && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
}
