/// <summary>
/// Opens the tutorial fight panel through UIUtility by name.
/// </summary>
public static class GuideStageFightPanel
{
    public static void Show()
    {
        UIUtility.ShowPanel("GuideStageFightPanel");
    }
}
