/*
 * Parents the scene's HUD panels and drives them. CreateHudPanelAsync loads and instantiates a
 * panel, whose Init registers it here through AddHudPanel. Update then checks every registered
 * panel's visibility each frame, and RemoveHudPanel drops panels that destroy themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HudPanelRoot : MonoBehaviour {
    private HashSet<HudPanelLogic> children = new HashSet<HudPanelLogic>();

    public AsyncLoadResult CreateHudPanelAsync(string assetPath, int screenHandle, HudTarget hudTarget, Action<HudPanelLogic> onCreated, Camera gameCamera, Camera uiCamera) {
        // Returned at once so the caller can cancel; the load callback does nothing when
        // result.cancelled is set or when the asset or target is gone.
        AsyncLoadResult result = new AsyncLoadResult();

        AssetLoader.LoadBy(gameObject, assetPath, (asset) => {
            if (asset == null || hudTarget == null || result.cancelled) {
                return;
            }
            GameObject target = asset as GameObject;
            if (target == null) {
                return;
            }

            GameObject newObject = GameObject.Instantiate(target);
            HudPanelLogic hudPanel = newObject.GetComponent<HudPanelLogic>();
            if (hudPanel == null) {
                Debug.LogError("HUD Panel MUST have HudPanelLogic to be attached.");
                GameObject.Destroy(newObject);
                return;
            }

            // Init adds the panel to children and places it before onCreated sees it.
            hudPanel.Init(this, hudTarget, gameCamera, uiCamera);

            if (onCreated != null) {
                onCreated(hudPanel);
            }
        },GameAsset.AssetLoadPriority.Middle);

        return result;
    }

    public void AddHudPanel(HudPanelLogic hudPanel) {
        children.Add(hudPanel);
        hudPanel.transform.AttachTo(transform, true);
        hudPanel.gameObject.SetLayerRecursively(gameObject.layer);
    }

    public void RemoveHudPanel(HudPanelLogic hudPanel) {
        children.Remove(hudPanel);
    }

    public void Update() {
        foreach (var t in children) {
            if (t != null) {
                t.OnUpdateVisibility();
            }
        }
    }

    private void OnUnloadLevel() {
        // Copied first, because each Destroy removes its panel from children during the loop.
        var temp = new List<HudPanelLogic>(children);
        foreach (var item in temp) {

            if (item != null) {
                item.Destroy();
                item.OnUpdateVisibility();
            }
        }
    }
}
