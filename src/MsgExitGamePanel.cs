// The game's own "exit game?" confirmation panel.
public static class MsgExitGamePanel
{
    public static void Show()
    {
        UIUtility.ShowPanel("MsgExitGamePanel");
    }
}
