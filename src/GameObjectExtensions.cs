using System;
using System.Collections;
using UnityEngine;

public static class GameObjectExtensions
{
    // Parents t under parent at its origin; keepScale leaves the local scale as it was, else it is reset.
    public static void AttachTo(this Transform t, Transform parent, bool keepScale = false)
    {
        t.SetParent(parent, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        if (!keepScale)
            t.localScale = Vector3.one;
    }

    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
            child.gameObject.SetLayerRecursively(layer);
    }

    // The first descendant named name (depth first), or null.
    public static Transform FindRecursively(this Transform root, string name)
    {
        foreach (Transform child in root)
        {
            if (child.name == name)
                return child;
            Transform found = child.FindRecursively(name);
            if (found != null)
                return found;
        }
        return null;
    }

    // A getter that yields the object while it lives and null once it is destroyed.
    public static Func<T> MakeSafeRef<T>(this T obj) where T : UnityEngine.Object
    {
        return () => obj != null ? obj : null;
    }

    // Runs action once after delay seconds of game time, unless owner is destroyed by then; it runs on the
    // game's main loop object, so it outlives its owner being hidden.
    public static void ExecuteAfter(this Component owner, Action action, float delay)
    {
        GameProcedure.Instance().StartCoroutine(RunAfter(owner, action, delay));
    }

    private static IEnumerator RunAfter(Component owner, Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (owner != null)
            action();
    }
}
