using UnityEngine;

// The post-processing effect drawn on this object (the outline of a marked target).
public class PPEffectTarget : MonoBehaviour
{
    public enum EffectTypes
    {
        None,
        Outline,
    }

    public EffectTypes effectType;
    public Color color;
    public float width;
}
