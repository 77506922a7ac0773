/*
 * Schedules the object's destruction delay seconds later through Object.Destroy.
 */
using UnityEngine;

public static class DelayDestroyGameObjectUtil
{
    public static void DelayDestroy(GameObject go, float delay)
    {
        Object.Destroy(go, delay);
    }
}
