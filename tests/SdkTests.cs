/*
 * Drives the QuickSDK connector in the scene from SdkJob and checks login, account switching, the
 * back key and payment answers. SignedIn calls DoQUICKInit before DoQUICKLogin, then runs four
 * frames so the callbacks have landed before a test asserts.
 */
using LitJson;
using quicksdk;
using UnityEngine;
using Xunit;

public class SdkTests
{
    // Signed in with the account of sdk.json unless another input is given.
    static SdkJob.SdkScene SignedIn(JsonData input = null)
    {
        Host.NewScene();
        SdkJob.SdkScene s = SdkJob.Setup(input ?? Host.Read("sdk.json"));
        QUICKSDKConnector.DoQUICKInit();
        QUICKSDKConnector.DoQUICKLogin();
        Engine.Run(4);
        return s;
    }

    [Fact]
    public void InitAndLoginGiveTheChannelAccount()
    {
        SignedIn();
        Assert.True(QUICKSDKConnector.isInited);
        Assert.Equal("24_abc9", QUICKSDKConnector.GetQUICKAccount());
        Assert.Equal("tk-5e1f", QUICKSDKConnector.GetQUICKToken());
    }

    [Fact]
    public void AccountAndTokenBranches()
    {
        // Without an account, login fails and both getters return empty strings.
        SignedIn(Host.Read("sdk_noaccount.json"));
        Assert.False(QUICKSDKConnector.bLogined);
        Assert.Equal("", QUICKSDKConnector.GetQUICKAccount());
        Assert.Equal("", QUICKSDKConnector.GetQUICKToken());

        SignedIn(JsonMapper.ToObject("{\"channel\":7,\"account\":{\"uid\":\"a@b_()@_()c\",\"userName\":\"A\",\"token\":\"\"}}"));
        // An empty token is replaced with defaultToken.
        Assert.Equal("defaultToken", QUICKSDKConnector.GetQUICKToken());
    }

    [Fact]
    public void SwitchDropsTheSessionOnlyForAnotherAccount()
    {
        SdkJob.SdkScene s = SignedIn();
        GameClient.account.name = "24_abc9";
        // This uid resolves to the account already signed in, so only the token changes and the
        // session stays.
        s.connector.onSwitchAccountSuccess(new UserInfo { uid = "ab@_()c9", token = "tk2" });
        Assert.Equal("24_abc9", GameClient.account.name);
        Assert.Equal("tk2", QUICKSDKConnector.GetQUICKToken());

        // A different account clears the game account name, shows the login panel and takes the
        // new uid with the channel prefix.
        s.connector.onSwitchAccountSuccess(new UserInfo { uid = "other", token = "tk3" });
        Assert.Equal("", GameClient.account.name);
        Assert.True(UIUtility.IsPanelShown("LoginPanel"));
        Assert.Equal("24_other", QUICKSDKConnector.GetQUICKAccount());
    }

    [Fact]
    public void BackKeyHeldOpensTheExitOnce()
    {
        SdkJob.SdkScene s = SignedIn();
        int opened = 0;
        // Holding Escape for 75 frames opens the exit panel once, not on every frame, and does not
        // quit.
        Input.SetKey(KeyCode.Escape, true);
        for (int i = 0; i < 75; i++)
        {
            Engine.Step();
            if (UIUtility.IsPanelShown("MsgExitGamePanel"))
            {
                opened++;
                UIUtility.HidePanel("MsgExitGamePanel");
            }
        }
        Assert.Equal(1, opened);
        Assert.False(Application.quitRequested);

        Input.SetKey(KeyCode.Escape, false);
        Engine.Step();
        // When the SDK has its own exit dialog, the key quits at once and the game's panel stays
        // hidden.
        s.sdk.hasExitDialog = true;
        Input.SetKey(KeyCode.Escape, true);
        Engine.Run(2);
        Assert.False(UIUtility.IsPanelShown("MsgExitGamePanel"));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ChargeIsAnsweredUnpaid()
    {
        SdkJob.SdkScene s = SignedIn();
        QUICKSDKConnector.DoQUICKCharge("gems", 600, "x");
        Assert.Equal("600", s.sdk.order.goodsID);
        Assert.Equal(600, s.sdk.order.price);
        // The order carries the price as its goods id. Its id is at least 18 digits, followed by a
        // nonzero digit and four more.
        Assert.Matches("^[0-9]{18,}[1-9][0-9]{4}$", s.sdk.order.cpOrderID);
        string answer = Host.Capture(() => Engine.Run(2));
        // The charge is answered with a failure and never with a success.
        Assert.Contains("onPayFailed", answer);
        Assert.DoesNotContain("onPaySuccess", answer);
    }
}
