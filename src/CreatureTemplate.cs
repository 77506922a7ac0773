public class CreatureTemplate
{
    public string name;
    // 0 normal, 1 elite, 2 boss, 3 invincible, 4 building
    public int rank;
    public int job;
    public string avatarPath;
}
