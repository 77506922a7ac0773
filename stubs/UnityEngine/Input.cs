// Unity engine stand-in: Input, read by the game and set by the host between frames.
using System.Collections.Generic;

namespace UnityEngine;

public static class Input
{
    static HashSet<KeyCode> held = new HashSet<KeyCode>();
    static Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
    static Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
    static Dictionary<string, float> axes = new Dictionary<string, float>();

    public static Vector3 mousePosition { get; set; }

    // a press or release made between frames shows in GetKeyDown or GetKeyUp during the next frame only
    public static void SetKey(KeyCode key, bool pressed)
    {
        if (pressed == held.Contains(key))
            return;
        if (pressed)
        {
            held.Add(key);
            downFrame[key] = Time.frameCount + 1;
        }
        else
        {
            held.Remove(key);
            upFrame[key] = Time.frameCount + 1;
        }
    }

    public static void SetAxis(string axisName, float value) => axes[axisName] = value;

    public static bool GetKey(KeyCode key) => held.Contains(key);

    public static bool GetKeyDown(KeyCode key) => OnThisFrame(downFrame, key);

    public static bool GetKeyUp(KeyCode key) => OnThisFrame(upFrame, key);

    public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

    public static float GetAxis(string axisName)
    {
        float v;
        // An axis that was never set reads 0 here, while Unity throws for an axis not defined in
        // its input settings.
        return axes.TryGetValue(axisName, out v) ? v : 0f;
    }

    static bool OnThisFrame(Dictionary<KeyCode, int> frames, KeyCode key)
    {
        int f;
        return frames.TryGetValue(key, out f) && f == Time.frameCount;
    }

    internal static void Clear()
    {
        held.Clear();
        downFrame.Clear();
        upFrame.Clear();
        axes.Clear();
        mousePosition = Vector3.zero;
    }
}
