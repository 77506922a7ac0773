// Host part of the 3 v 3 arena played by ControllerPvP4, on Pvp3Job's scene.
public static class Pvp4Job
{
    public static void Run(string file)
    {
        Pvp3Job.Play(file == "pvp4.json" ? "pvp3.json" : file, true);
    }
}
