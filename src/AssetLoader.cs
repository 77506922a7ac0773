/*
 * Queues Resources loads and serves them from a runner object created on first use. Each request
 * is stamped with realtimeSinceStartup. Update serves only the requests stamped before its own
 * reading of that clock, so requests added by a callback wait for a later Update. Due requests run
 * High, then Middle, then Low, by the enum's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Loads answer a frame later from Resources (null for a missing path), higher priority first.
public static class AssetLoader
{
    private static AssetLoaderRunner runner;

    public static void Load(string path, Action<UnityEngine.Object> onLoaded, GameAsset.AssetLoadPriority priority)
    {
        LoadBy(null, path, onLoaded, priority);
    }

    // The answer is dropped (no callback) when the owner is gone by then.
    public static void LoadBy(GameObject owner, string path, Action<UnityEngine.Object> onLoaded, GameAsset.AssetLoadPriority priority)
    {
        if (runner == null)
            runner = new GameObject("AssetLoader").AddComponent<AssetLoaderRunner>();
        AssetRequest request = new AssetRequest();
        request.owner = owner;
        // Unity's == treats a destroyed object as null, so ReferenceEquals tells a request with no
        // owner from one whose owner is later destroyed.
        request.hasOwner = !ReferenceEquals(owner, null);
        request.path = path;
        request.onLoaded = onLoaded;
        request.priority = priority;
        request.time = Time.realtimeSinceStartup;
        runner.pending.Add(request);
    }

    internal static void DropPending()
    {
        if (runner != null)
            runner.pending.Clear();
    }
}

internal class AssetRequest
{
    public GameObject owner;
    public bool hasOwner;
    public string path;
    public Action<UnityEngine.Object> onLoaded;
    public GameAsset.AssetLoadPriority priority;
    public float time;
}

internal class AssetLoaderRunner : MonoBehaviour
{
    public List<AssetRequest> pending = new List<AssetRequest>();

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        List<AssetRequest> due = pending.FindAll(r => r.time < now);
        // Uses the same predicate and time as FindAll, so exactly the requests being served leave
        // the queue.
        pending.RemoveAll(r => r.time < now);
        foreach (AssetRequest request in due.OrderByDescending(r => r.priority))
        {
            if (request.hasOwner && request.owner == null)
                continue;
            if (request.onLoaded != null)
                request.onLoaded(Resources.Load(request.path));
        }
    }
}
