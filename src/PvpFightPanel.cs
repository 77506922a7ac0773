// Arena fight panel ("PvpFightPanel"); it reads the fight through the controller.
public static class PvpFightPanel
{
    public static ControllerPvP controllerPVP;
}
