// "CJYX2_PvpFightPanel", shown by ControllerPvP and ControllerPvP4.
public static class PvpFightPanel3
{
    public static ControllerPvP controllerPVP;
    public static ControllerPvP4 controller;
}
