using UnityEngine;

public static class UIEffect
{
    public static void PlayAt(int effectId, float x, float y)
    {
        Debug.Log("[uieffect] " + effectId + " at (" + x + ", " + y + ")");
        EffectCreator.CreateEffectAt(effectId, new Vector3(x, y, 0f), Vector3.zero, delegate(GameObject effect)
        {
            // With no UI camera, the effect keeps the layer it was created with.
            Camera uiCamera = UIUtility.GetCamera();
            if (uiCamera != null)
                effect.SetLayerRecursively(uiCamera.gameObject.layer);
        });
    }
}
