public class Player
{
    /// <summary>
    /// Static and null until something assigns it.
    /// </summary>
    public static Player mainPlayer;

    public int level = 1;
}
