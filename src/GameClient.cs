public class GameAccount
{
    public string name = string.Empty;
}

// The game session: the account the game server logged in, set by the login flow (the host here).
public static class GameClient
{
    public static GameAccount account = new GameAccount();
    public static bool loggedIn;
}
