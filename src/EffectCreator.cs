/*
 * Instantiates a requested effect prefab through AssetLoader and places it; the returned result
 * lets the caller cancel before the load answers.
 */
using System;
using UnityEngine;

public static class EffectCreator
{
    // Loads "Effects/<id>" (or the blank placeholder) a frame later and places an instance named "eff_<id>".
    public static AsyncLoadResult CreateEffectAt(int effectId, Vector3 position, Vector3 eulerAngles, Action<GameObject> onLoaded = null, Action onFailed = null)
    {
        AsyncLoadResult result = new AsyncLoadResult();
        AssetLoader.Load("Effects/" + effectId, delegate(UnityEngine.Object asset)
        {
            // Once cancelled, nothing is created and neither callback runs.
            if (result.cancelled)
                return;
            // A missing asset falls back to the blank prefab, so onFailed runs only when that
            // fails too.
            GameObject prefab = (asset != null ? asset : Resources.Load("Effects/blank")) as GameObject;
            if (prefab == null)
            {
                Debug.LogWarning("effect " + effectId + " failed to load");
                if (onFailed != null)
                    onFailed();
                return;
            }
            GameObject effect = UnityEngine.Object.Instantiate(prefab);
            // Callers can find the effect by this name.
            effect.name = "eff_" + effectId;
            effect.transform.position = position;
            effect.transform.rotation = Quaternion.Euler(eulerAngles);
            if (onLoaded != null)
                onLoaded(effect);
        }, GameAsset.AssetLoadPriority.Middle);
        return result;
    }
}
