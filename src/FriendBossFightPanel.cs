// "FriendBossFightPanel"; the controller hands itself and the boss over.
public static class FriendBossFightPanel
{
    public static ControllerFriendBoss controller;
    public static FriendBossCreature boss;
}
