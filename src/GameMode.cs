/// <summary>
/// Fight mode and global flags any code may read or set.
/// </summary>
public enum Fight_Mode
{
    None,
    PVP,
}

public static class GameMode
{
    public static Fight_Mode fightMode;
    public static bool IsInNewCJYX;
    public static bool IsHeroJoinSeq;
    public static bool isActionPlay;
}
