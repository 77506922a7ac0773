/// <summary>
/// Data holding a Resources path for an avatar prefab.
/// </summary>
public class AvatarTemplate
{
    public string avatarPath;
}
