using UnityEngine;

// The on-screen joystick, read from the "Horizontal"/"Vertical" axes.
public static class KofJoystickEvent
{
    // How far ahead of the warrior the joystick sets its destination each frame.
    public const float STEP = 2f;

    public static Warrior warrior;
    public static bool visible = true;
    // Set by PvP3/PvP4: the joystick's action buttons are hidden in those modes.
    public static bool isActionHide;
    public static bool isForceHide;

    public static void OnWarriorLoaded(Warrior warrior)
    {
        KofJoystickEvent.warrior = warrior;
    }

    public static void SetVisible(bool visible)
    {
        KofJoystickEvent.visible = visible;
    }

    public static bool IsWorking()
    {
        Vector3 dir = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
        if (dir.sqrMagnitude == 0f || warrior == null || warrior.isDead || !visible || isForceHide)
        {
            return false;
        }
        if (dir.sqrMagnitude > 1f)
        {
            dir.Normalize();
        }
        warrior.GetWarriorController().SetDestPoint(warrior.transform.position + dir * STEP, false);
        return true;
    }
}
