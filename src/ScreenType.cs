public enum ScreenType
{
    /// <summary>
    /// This is a key in UIUtility's screen table, which holds one UIScreen per value.
    /// </summary>
    SCREEN_BATTLE,
}
