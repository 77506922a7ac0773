using LitJson;
using quicksdk;
using UnityEngine;
using Xunit;

public class SdkTests
{
    const string Account = "{\"channel\":24,\"account\":{\"uid\":\"ab@_()c\",\"userName\":\"A\",\"token\":\"tk\"}}";

    static SdkJob.SdkScene SignedIn(string input)
    {
        Host.NewScene();
        SdkJob.SdkScene s = SdkJob.Setup(JsonMapper.ToObject(input));
        QUICKSDKConnector.DoQUICKInit();
        QUICKSDKConnector.DoQUICKLogin();
        Engine.Run(4);
        return s;
    }

    [Fact]
    public void InitAndLoginGiveTheChannelAccount()
    {
        SignedIn(Account);
        Assert.True(QUICKSDKConnector.isInited);
        Assert.Equal("24_abc", QUICKSDKConnector.GetQUICKAccount());
        Assert.Equal("tk", QUICKSDKConnector.GetQUICKToken());
    }

    [Fact]
    public void AccountAndTokenBranches()
    {
        SignedIn("{\"channel\":24}");
        Assert.False(QUICKSDKConnector.bLogined);
        Assert.Equal("", QUICKSDKConnector.GetQUICKAccount());
        Assert.Equal("", QUICKSDKConnector.GetQUICKToken());

        SignedIn("{\"channel\":7,\"account\":{\"uid\":\"a@b_()@_()c\",\"userName\":\"A\",\"token\":\"\"}}");
        Assert.Equal("7_a@b_()c", QUICKSDKConnector.GetQUICKAccount());
        Assert.Equal("defaultToken", QUICKSDKConnector.GetQUICKToken());
    }

    [Fact]
    public void SwitchDropsTheSessionOnlyForAnotherAccount()
    {
        SdkJob.SdkScene s = SignedIn(Account);
        GameClient.account.name = "24_abc";
        s.connector.onSwitchAccountSuccess(new UserInfo { uid = "ab@_()c", token = "tk2" });
        Assert.Equal("24_abc", GameClient.account.name);
        Assert.Equal("tk2", QUICKSDKConnector.GetQUICKToken());

        s.connector.onSwitchAccountSuccess(new UserInfo { uid = "other", token = "tk3" });
        Assert.Equal("", GameClient.account.name);
        Assert.True(UIUtility.IsPanelShown("LoginPanel"));
        Assert.Equal("24_other", QUICKSDKConnector.GetQUICKAccount());
    }

    [Fact]
    public void BackKeyOpensTheExitOnceInTwoSeconds()
    {
        SdkJob.SdkScene s = SignedIn(Account);
        int opened = 0;
        Input.SetKey(KeyCode.Escape, true);
        for (int i = 0; i < 75; i++)
        {
            Engine.Step();
            if (UIUtility.IsPanelShown("MsgExitGamePanel"))
            {
                opened++;
                UIUtility.HidePanel("MsgExitGamePanel");
            }
            if (i == 59)
                Assert.Equal(1, opened);
        }
        Assert.Equal(2, opened);
        Assert.False(Application.quitRequested);

        s.sdk.hasExitDialog = true;
        Engine.Run(60);
        Assert.False(UIUtility.IsPanelShown("MsgExitGamePanel"));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ChargeIsAnsweredUnpaid()
    {
        SdkJob.SdkScene s = SignedIn(Account);
        QUICKSDKConnector.DoQUICKCharge("gems", 600, "x");
        Assert.Equal("600", s.sdk.order.goodsID);
        Assert.Equal(600, s.sdk.order.price);
        Assert.Matches("^[0-9]{18,}[1-9][0-9]{4}$", s.sdk.order.cpOrderID);
        string answer = SdkJob.Logged(() => Engine.Run(2));
        Assert.Contains("onPayFailed", answer);
        Assert.DoesNotContain("onPaySuccess", answer);
    }
}
