/// <summary>
/// Layers whose speeds GameSpeedMgr multiplies together into Time.timeScale.
/// </summary>
public enum GameSpeedLayer
{
    System,
    Pause,
}
