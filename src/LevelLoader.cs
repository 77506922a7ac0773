public class LevelLoader
{
    private static LevelLoader instance;

    // Lazily created; the host may set a fresh one.
    public static LevelLoader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LevelLoader();
            }
            return instance;
        }
        set { instance = value; }
    }

    public LevelBase CurLevel { get; set; }
}
