/*
 * A global gray-effect flag; SetEnable stores it and logs the change.
 */
using UnityEngine;

public static class GrayEffect
{
    public static bool isEnabled;

    public static void SetEnable(bool enable)
    {
        isEnabled = enable;
        Debug.Log("[gray] " + (enable ? "on" : "off"));
    }
}
