using UnityEngine;

public class UIScreen
{
    public ScreenType type;
    /// <summary>
    /// Screens start visible when GetScreen first creates them.
    /// </summary>
    public bool visible = true;

    public UIScreen(ScreenType type)
    {
        this.type = type;
    }

    public void SetVisible(bool visible)
    {
        this.visible = visible;
        Debug.Log("[ui] screen " + type + (visible ? " shown" : " hidden"));
    }
}
