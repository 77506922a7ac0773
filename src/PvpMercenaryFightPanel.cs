// "CJYX2_PvpMercenaryFightPanel", shown by ControllerPvP3.
public static class PvpMercenaryFightPanel
{
    public static ControllerPvP3 controller;
}
