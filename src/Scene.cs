using UnityEngine;

public static class Scene
{
    // The SDK signed the player out (or switched account): drop the game session and go back to the login.
    public static void OnSDKLogOut()
    {
        Debug.Log("Scene: SDK logout, session of '" + GameClient.account.name + "' dropped, back to login");
        GameClient.account = new GameAccount();
        GameClient.loggedIn = false;
        if (LoginPanel.Instance != null)
            LoginPanel.Instance.ServerToken = string.Empty;
        UIUtility.ShowPanel("LoginPanel");
    }
}
