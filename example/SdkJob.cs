/*
 * Drives QUICKSDKConnector through one SDK session against a QuickSDK whose account, channel and
 * exit-dialog flag come from the input. The steps are init, login, a game-server login played by
 * the host, the role report, a charge, pause and resume, switching accounts, logout and the back
 * key. The order matters: a failed login ends the run, and GameServerLogin copies the SDK account
 * into GameClient so the later switches and logout have a session to act on. After each step,
 * PrintAccount and PrintSession show the connector's statics and the game session.
 */
using System;
using LitJson;
using quicksdk;
using UnityEngine;

// The sdk job: the scene's QUICKSDKConnector signing in, reporting the role, charging, switching account,
// logging out and exiting through the QuickSDK stand-in, called as the game's other scripts call it.
public static class SdkJob
{
    public class SdkScene { public QUICKSDKConnector connector; public QuickSDK sdk; }

    // The SDK is given the file's account (or none); Host.NewScene has put the connector's statics as a new run has them.
    public static SdkScene Setup(JsonData input)
    {
        var scene = new SdkScene { sdk = QuickSDK.getInstance() };
        // Without an "account" key the SDK has no account, so login fails and Run stops after
        // printing.
        scene.sdk.account = input.Keys.Contains("account") ? User(input["account"]) : null;
        scene.sdk.channel = (int)input["channel"];
        // Starts false so the back key opens the game's own exit panel; it is set true only for
        // the last step.
        scene.sdk.hasExitDialog = false;
        scene.connector = new GameObject("QUICKSDKConnector").AddComponent<QUICKSDKConnector>();
        return scene;
    }

    static UserInfo User(JsonData a) => new UserInfo { uid = (string)a["uid"], userName = (string)a["userName"], token = (string)a["token"] };

    public static void Run(string file)
    {
        JsonData input = Host.Read(file);
        Host.NewScene();
        SdkScene s = Setup(input);

        Host.Print("== DoQUICKInit");
        // Each SDK call is followed by a couple of frames for its callbacks to arrive.
        QUICKSDKConnector.DoQUICKInit();
        Engine.Run(2);
        Host.Print("isInited: " + QUICKSDKConnector.isInited);

        Host.Print("== DoQUICKLogin");
        QUICKSDKConnector.DoQUICKLogin();
        Engine.Run(2);
        PrintAccount();
        // Role, charge and the later steps assume a logged-in user, so a failed login ends the run
        // here.
        if (!QUICKSDKConnector.bLogined)
        {
            Host.Print("login failed: the account stays empty");
            return;
        }
        GameServerLogin();

        JsonData r = input["role"];
        Host.Print("== UpdateUserData, OnUserEnterServer");
        // The seven role fields go in the same order (level, vip, name, id, server, serverName,
        // createTime) to both calls.
        string[] a = { (string)r["level"], (string)r["vip"], (string)r["name"], (string)r["id"], (string)r["server"], (string)r["serverName"], (string)r["createTime"] };
        QUICKSDKConnector.UpdateUserData(a[0], a[1], a[2], a[3], a[4], a[5], a[6]);
        QUICKSDKConnector.OnUserEnterServer(a[0], a[1], a[2], a[3], a[4], a[5], a[6]);
        Host.Print("SDK role: vip " + s.sdk.role.vipLevel + ", server " + s.sdk.role.serverName + ", created " + s.sdk.role.roleCreateTime);

        JsonData c = input["charge"];
        Host.Print("== DoQUICKCharge");
        QUICKSDKConnector.DoQUICKCharge((string)c["name"], (int)c["cost"], (string)c["ex"]);
        OrderInfo o = s.sdk.order;
        Host.Print("order: " + JsonMapper.ToJson(o));
        // Everything except the last five characters is printed as ticks, then the last five
        // separately; an id shorter than five characters would make Substring throw.
        Host.Print("cpOrderID: ticks " + o.cpOrderID.Substring(0, o.cpOrderID.Length - 5) + " + " + o.cpOrderID.Substring(o.cpOrderID.Length - 5));
        // Two frames are captured and searched for "onPayFailed" to tell an unpaid order from a
        // paid one or no answer.
        string answer = Host.Capture(() => Engine.Run(2));
        Console.Write(answer);
        Host.Print("answer: " + (answer.Contains("onPayFailed") ? "unpaid (onPayFailed)" : "paid or none"));

        Host.Print("== onPauseGame / onResumeGame (sent to the object)");
        // SendMessage calls the method by name on the object's components, as the SDK's messages
        // do; timeScale is printed after each call.
        s.connector.gameObject.SendMessage("onPauseGame");
        Host.Print("paused: timeScale " + Time.timeScale);
        s.connector.gameObject.SendMessage("onResumeGame");
        Host.Print("resumed: timeScale " + Time.timeScale);

        Host.Print("== SDK switches to the same account (new empty token)");
        // Same uid with an empty token, to see whether a switch to the same account ends the game
        // session.
        UserInfo same = User(input["account"]);
        same.token = string.Empty;
        s.connector.onSwitchAccountSuccess(same);
        PrintAccount();
        PrintSession();
        Host.Print("== SDK switches to another account");
        s.connector.onSwitchAccountSuccess(User(input["switchTo"]));
        PrintAccount();
        PrintSession();

        GameServerLogin();

        Host.Print("== DoQUICKLogout");
        // State is printed one frame after logout and again three frames later, showing what
        // changes only after a delay.
        QUICKSDKConnector.DoQUICKLogout();
        Engine.Run(1);
        PrintSession();
        PrintAccount();
        Engine.Run(3);
        PrintAccount();

        Host.Print("== back key held 3 s (the game's exit panel)");
        // Escape is held for 90 frames; when the exit panel shows it is hidden again, so each
        // reopening prints its time.
        Input.SetKey(KeyCode.Escape, true);
        for (int i = 0; i < 90; i++)
        {
            Engine.Step();
            if (UIUtility.IsPanelShown("MsgExitGamePanel"))
            {
                Host.Print("exit panel opened at t=" + Time.time.ToString("0.00"));
                UIUtility.HidePanel("MsgExitGamePanel");
            }
        }
        Input.SetKey(KeyCode.Escape, false);
        // 60 frames with the key up before the channel's own exit dialog is switched on.
        Engine.Run(60);
        Host.Print("== back key on a channel with its own exit dialog");
        s.sdk.hasExitDialog = true;
        // A one-frame press, then two frames, after which the line shows whether the game's panel
        // opened and whether quit was requested.
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
        Engine.Run(2);
        Host.Print("game exit panel shown: " + UIUtility.IsPanelShown("MsgExitGamePanel") + ", application quit: " + Application.quitRequested);
    }

    // The game server's login with the SDK account (the host plays the server).
    static void GameServerLogin()
    {
        // The session takes the SDK account name, is marked logged in, and hides the login panel,
        // the way a successful server login would.
        GameClient.account.name = QUICKSDKConnector.GetQUICKAccount();
        GameClient.loggedIn = true;
        UIUtility.HidePanel("LoginPanel");
        PrintSession();
    }

    static void PrintAccount()
    {
        UserInfo u = QUICKSDKConnector.user;
        Host.Print("user: " + (u == null ? "none" : u.uid + " (" + u.userName + ")") + ", bLogined " + QUICKSDKConnector.bLogined
            + ", GetQUICKAccount '" + QUICKSDKConnector.GetQUICKAccount() + "', GetQUICKToken '" + QUICKSDKConnector.GetQUICKToken() + "'");
    }

    static void PrintSession()
    {
        Host.Print("game session: '" + GameClient.account.name + "', logged in " + GameClient.loggedIn + ", login panel shown " + UIUtility.IsPanelShown("LoginPanel"));
    }
}
