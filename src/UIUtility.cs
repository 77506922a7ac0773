using System;
using System.Collections.Generic;
using UnityEngine;

public static class UIUtility
{
    // Design width of the UI; an int, so DEV_SCREEN_WIDTH * 9 / 16 is exactly 1080.
    public const int DEV_SCREEN_WIDTH = 1920;

    // The UI camera; set by the host, else looked up on the "UI" layer.
    public static Camera uiCamera;

    // Screen rects (x, y, width, height in pixels) of panels, by panel name; IsOverUI counts only shown panels.
    public static Dictionary<string, Rect> panelRects = new Dictionary<string, Rect>();

    /// <summary>
    /// This is a set, so showing a panel twice and then hiding it once leaves it hidden.
    /// </summary>
    static HashSet<string> openPanels = new HashSet<string>();
    static Dictionary<ScreenType, UIScreen> screens = new Dictionary<ScreenType, UIScreen>();

    public static IEnumerable<string> OpenPanels
    {
        get { return openPanels; }
    }

    public static bool IsPanelShown(string panelName)
    {
        return openPanels.Contains(panelName);
    }

    /// <summary>
    /// UIScreen objects are dropped, so GetScreen afterwards returns new, visible ones.
    /// </summary>
    public static void Reset()
    {
        openPanels.Clear();
        screens.Clear();
        panelRects.Clear();
        uiCamera = null;
    }

    public static void ShowPanel(string panelName)
    {
        openPanels.Add(panelName);
        Debug.Log("[ui] show " + panelName);
    }

    public static void HidePanel(string panelName)
    {
        openPanels.Remove(panelName);
        Debug.Log("[ui] hide " + panelName);
    }

    /// <summary>
    /// screenHandle is only logged. Panels are tracked by name alone, across all screens.
    /// </summary>
    public static void HidePanel(int screenHandle, string panelName)
    {
        openPanels.Remove(panelName);
        Debug.Log("[ui] hide " + panelName + " (screen " + screenHandle + ")");
    }

    public static UIScreen GetScreen(ScreenType type)
    {
        UIScreen screen;
        if (!screens.TryGetValue(type, out screen))
        {
            screen = new UIScreen(type);
            screens[type] = screen;
        }
        return screen;
    }

    public static void SetScreenSizeVisible(ScreenType type, bool visible)
    {
        GetScreen(type).SetVisible(visible);
    }

    public static bool IsOverUI(Vector3 screenPos)
    {
        foreach (var pair in panelRects)
        {
            // z is ignored. Rect.Contains counts the left and bottom edges but not the right and
            // top ones.
            if (openPanels.Contains(pair.Key) && pair.Value.Contains(new Vector2(screenPos.x, screenPos.y)))
            {
                return true;
            }
        }
        return false;
    }

    public static Camera FindGameCamera()
    {
        return Camera.main;
    }

    public static Camera GetCamera()
    {
        // The search runs only while nothing is cached, so it repeats on every call until a
        // UI-layer camera exists. If there is no "UI" layer, NameToLayer gives -1 and nothing
        // matches.
        if (uiCamera == null)
        {
            int uiLayer = LayerMask.NameToLayer("UI");
            foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
            {
                if (cam.gameObject.layer == uiLayer)
                {
                    uiCamera = cam;
                    break;
                }
            }
        }
        return uiCamera;
    }

    // Where the line from the viewport centre towards viewportPoint meets the border (x or y exactly 0 or 1).
    public static bool GetViewportSidePoint(Vector2 viewportPoint, out Vector2 sidePoint)
    {
        // For example, (1, 0.75) gives d = (0.5, 0.25) and side point (1, 0.75), while (0.75,
        // 0.625) also gives (1, 0.75).
        Vector2 d = viewportPoint - new Vector2(0.5f, 0.5f);
        sidePoint = viewportPoint;
        // The exact centre has no direction: sidePoint stays the input and the result is false.
        if (d.x == 0f && d.y == 0f)
        {
            return false;
        }
        // Ties go to the left or right edge, e.g. d = (0.3, 0.3) gives (1, 1).
        if (Mathf.Abs(d.x) >= Mathf.Abs(d.y))
        {
            sidePoint = new Vector2(d.x > 0f ? 1f : 0f, 0.5f + d.y * 0.5f / Mathf.Abs(d.x));
        }
        else
        {
            sidePoint = new Vector2(0.5f + d.x * 0.5f / Mathf.Abs(d.y), d.y > 0f ? 1f : 0f);
        }
        return true;
    }

    // HudPanelRoot has no screen field, so the first active root serves every screen handle.
    public static AsyncLoadResult CreateHudPanel(string hudPanelName, int screenHandle, HudTarget hudTarget, Action<HudPanelLogic> onCreated, Camera gameCamera, Camera uiCamera)
    {
        HudPanelRoot root = null;
        foreach (HudPanelRoot r in UnityEngine.Object.FindObjectsOfType<HudPanelRoot>())
        {
            // Keeps the first root found unless that one is inactive and a later one is active.
            if (root == null || (!root.gameObject.activeInHierarchy && r.gameObject.activeInHierarchy))
            {
                root = r;
            }
        }
        if (root == null)
        {
            Debug.LogWarning("[ui] no HudPanelRoot for screen " + screenHandle);
            // Callers get null when no root exists.
            return null;
        }
        return root.CreateHudPanelAsync(hudPanelName, screenHandle, hudTarget, onCreated, gameCamera, uiCamera);
    }
}
