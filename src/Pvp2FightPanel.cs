using UnityEngine;

public static class Pvp2FightPanel
{
    public static ControllerPvP2 controller;

    // A switch button: index is the slot in the player's warrior list.
    public static void OnSwitchButton(int index)
    {
        if (controller == null || !UIUtility.IsPanelShown("Pvp2FightPanel"))
        {
            return;
        }
        Debug.Log("[ui] switch " + index);
        controller.SwitchWarrior(index);
    }
}
