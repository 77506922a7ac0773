using System;
using UnityEngine;

// Plays effects on its unit, attached at a named bind point (the unit's root when there is none).
public class SpecialEffectTarget : MonoBehaviour
{
    public bool enableCameraVibration;
    public string vibrate = "vibrate_01";

    public void CreateEffect(int effectId, string bindPoint, Action<GameObject> onCreated)
    {
        Transform point = string.IsNullOrEmpty(bindPoint) ? null : transform.FindRecursively(bindPoint);
        if (point == null)
            point = transform;
        EffectCreator.CreateEffectAt(effectId, point.position, Vector3.zero, eff =>
        {
            if (point == null)
            {
                Destroy(eff);
                return;
            }
            eff.transform.AttachTo(point);
            if (enableCameraVibration && Camera.main != null)
                CameraVibrationHelper.Vibrate(Camera.main, vibrate);
            if (onCreated != null)
                onCreated(eff);
        });
    }
}
