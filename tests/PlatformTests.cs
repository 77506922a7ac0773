/*
 * Runs PlatformUtils as Android against the scene's local server and checks requests, cached
 * values, key bytes and account URL parameters. The scene from Android is disposable, so each test
 * ends it with a using declaration.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    static PlatformJob.PlatformScene Android()
    {
        Host.NewScene();
        var s = PlatformJob.Setup(Host.Read("platform.json"));
        Application.platform = RuntimePlatform.Android;
        return s;
    }

    [Fact]
    public void RequestsAndStatisticsReachTheLocalServer()
    {
        using var s = Android();
        // A known path returns the server's body, while a failing one returns an empty string.
        Assert.Equal("{\"servers\":[1,7,101]}", PlatformJob.Request("http://gameserver.calladex.example/list.php"));
        Assert.Equal("", PlatformJob.Request("http://gameserver.calladex.example/fail"));
        PlatformUtils.AddTalkingLog("enter game");
        Engine.RunUntil(() => s.requests.Count > 2, 100);
        // The two requests above plus the statistics log make three. The log goes out url-encoded,
        // with channel, game type and version added.
        Assert.Equal("/lanleno/record.php?index=enter+game&channel=24&gametype=1&version=1.2.0", s.requests.Last());
    }

    [Fact]
    public void CacheServesTheOldValueFor30Seconds()
    {
        using var s = Android();
        Assert.Equal("com.calladex.game", PlatformUtils.GetBundleId());
        AndroidUtils.instance.bundleId = "b2";
        // The cached bundle id is still served 29 seconds after the change and is replaced after
        // 31.
        PlatformJob.PassCache(29f);
        Assert.Equal("com.calladex.game", PlatformUtils.GetBundleId());
        PlatformJob.PassCache(2f);
        Assert.Equal("b2", PlatformUtils.GetBundleId());
    }

    [Fact]
    public void PKBytesKeyCycle()
    {
        var data = new byte[9];
        PlatformUtils.GetPKBytes(ref data, "abc");
        // As PlatformUtils has it: after each pass over the key, s[0] is used twice (period length + 1).
        Assert.Equal("abcaabcaa", new string(data.Select(b => (char)b).ToArray()));
        // A second call on the filled buffer gives all zeros, so the result depends on what the
        // buffer already held.
        PlatformUtils.GetPKBytes(ref data, "abc");
        Assert.All(data, b => Assert.Equal(0, b));
    }

    [Fact]
    public void AccountUrlParamIsEscapedAndTakesTheNormalAccount()
    {
        using var s = Android();
        Assert.Equal("", PlatformUtils.GetServerConfig("NoSuchName", "k", "v"));
        PlatformUtils.SetOldAccountInfo("oldrolename", "Li & Lei");
        PlatformUtils.SetOldAccountInfo("oldsid", "7");
        // Values are url-escaped with lowercase hex. The old account stays empty, and the old role
        // name and sid come from SetOldAccountInfo.
        Assert.Equal("account=qk_10086&token=t%2bk%2f1%3d&serverToken=srv-42&oldaccount=&oldsid=7&oldrolename=Li+%26+Lei", PlatformUtils.GetAccountUrlParam());
        GameConfig.Instance.isNormalAccountLogin = true;
        // Normal account login takes the typed account and a serverToken of Normal. With no input
        // field, another account value is used.
        Assert.StartsWith("account=tester+one&token=t%2bk%2f1%3d&serverToken=Normal&", PlatformUtils.GetAccountUrlParam());
        s.login.AccountInput = null;
        Assert.StartsWith("account=hero%40mail&", PlatformUtils.GetAccountUrlParam());
    }
}
