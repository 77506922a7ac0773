/// <summary>
/// Load priorities, ordered Low to High; StopLoaders drops AssetLoader's queued requests.
/// </summary>
public class GameAsset
{
    public enum AssetLoadPriority
    {
        Low,
        Middle,
        High,
    }

    public static void StopLoaders()
    {
        AssetLoader.DropPending();
    }
}
