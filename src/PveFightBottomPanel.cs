using System;
using UnityEngine;

public class PveFightBottomPanel : MonoBehaviour
{
    public const string PanelName = "PveFightBottomPanel";

    public static PveFightBottomPanel instance;

    public LockButton DodgeBtn = new LockButton();
    public bool isUpdateHelpBtns = true;
    public bool showSwitch;
    public bool showAI;
    public bool showSwitchHint;

    // The panel reads the fight through these, so it always sees the live state.
    Func<bool> isEnabled;
    Func<Warrior> getActiveWarrior;
    Action<bool> setAutoAI;
    Func<bool> getAutoAI;

    /// <summary>
    /// There is only one panel object, and it is reused. Each call replaces every callback and
    /// flag, so an omitted showSwitchHint resets it to false.
    /// </summary>
    public static void Show(Func<bool> isEnabled, Func<Warrior> getActiveWarrior, Action<bool> setAutoAI, Func<bool> getAutoAI, bool showSwitch, bool showAI, bool showSwitchHint = false)
    {
        if (instance == null)
        {
            instance = new GameObject(PanelName).AddComponent<PveFightBottomPanel>();
        }
        instance.isEnabled = isEnabled;
        instance.getActiveWarrior = getActiveWarrior;
        instance.setAutoAI = setAutoAI;
        instance.getAutoAI = getAutoAI;
        instance.showSwitch = showSwitch;
        instance.showAI = showAI;
        instance.showSwitchHint = showSwitchHint;
        UIUtility.ShowPanel(PanelName);
    }

    // The AI button: flips the auto/AI toggle while the panel is shown and the fight allows it.
    public void OnAIButton()
    {
        // Only isEnabled is checked for null, so getAutoAI and setAutoAI must be supplied whenever
        // showAI is true.
        if (!showAI || !UIUtility.IsPanelShown(PanelName) || isEnabled == null || !isEnabled())
        {
            return;
        }
        bool auto = !getAutoAI();
        setAutoAI(auto);
        Debug.Log("[ui] AI " + (auto ? "on" : "off"));
    }

    public void OnKO()
    {
        Debug.Log("[ui] KO");
    }

    public void OnActiveWarriorChange()
    {
        // This is safe to call before Show and logs "none".
        Warrior warrior = getActiveWarrior != null ? getActiveWarrior() : null;
        Debug.Log("[ui] active warrior " + (warrior != null ? warrior.name : "none"));
    }
}
