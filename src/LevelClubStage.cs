/// <summary>
/// A level with a static current instance and the boss's current hp.
/// </summary>
public class LevelClubStage : LevelBase
{
    public static LevelClubStage current;

    public float bossCurHp;
}
