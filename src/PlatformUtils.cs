/*
 * Routes platform-specific work to the Android or iOS native bridges by checking
 * Application.platform, and falls back on other platforms to empty strings, fixed values or
 * Unity's own APIs. Device identifiers and the bundle id go through a small time-stamped cache
 * held in two static dictionaries, so repeated queries within a short window skip the native call.
 * Account data from the bridges, PlayerPrefs and the login panel is assembled into a URL query
 * string. GetServerConfig exposes many of these values, and several GameConfig actions, through
 * one string-keyed entry point. HTTP requests are coroutines that poll a WWW object once per frame
 * until it finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class PlatformUtils
{
    /// <summary>
    /// Cached values and their timestamps are kept in two parallel dictionaries sharing the same
    /// keys; SetCache writes both together, and GetCache only reports a hit when both hold the key.
    /// </summary>
    static Dictionary<string, string> cache = new Dictionary<string, string>();
    /// <summary>
    /// Time.realtimeSinceStartup at the moment each key was stored, in seconds; this keeps counting
    /// while timeScale is zero, so a paused game still ages entries.
    /// </summary>
    static Dictionary<string, float> cacheT = new Dictionary<string, float>();
    
    public static string GetPlatformName()
    {
        return GameConfig.Instance.channelType.ToString();
    }

    /// <summary>
    /// Yields the account held by the active native bridge, and an empty string in the editor or on
    /// desktop.
    /// </summary>
    public static string GetAcountName()
    {
        if (Application.platform == RuntimePlatform.Android)
            return AndroidUtils.instance.account;
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            return IOSUtils.instance.account;
        return string.Empty;
    }

    /// <summary>
    /// With normal-account login the game client's account name is used unchanged; otherwise the
    /// channel name and the platform account are joined with an underscore, so channel "Foo" and
    /// account "123" give "Foo_123", and a desktop build gives "Foo_".
    /// </summary>
    public static string GetFullPlatformAccountName()
    {
		if (GameConfig.Instance && GameConfig.Instance.isNormalAccountLogin)
			return GameClient.account.name;
        return GetPlatformName() + "_" + GetAcountName();
    }

    /// <summary>
    /// Builds the query string sent with account requests; each value is URL-escaped so an '&amp;'
    /// or '=' inside a value cannot split or add parameters.
    /// </summary>
    public static string GetAccountUrlParam()
    {
        string account = GetAcountName();
        string token = GetToken();
        string serverToken = string.Empty;
        // The server token is read only once the login panel and its account input exist; before
        // that it stays empty.
        if (LoginPanel.Instance != null && LoginPanel.Instance.AccountInput != null)
        {
            serverToken = LoginPanel.Instance.ServerToken;
        }

	    //test account
		if (GameConfig.Instance && GameConfig.Instance.isNormalAccountLogin)
		{
			// In normal-account login the typed account wins over the client account, and the
			// server token is replaced by the fixed marker "Normal" whatever was read above.
			if (LoginPanel.Instance != null && LoginPanel.Instance.AccountInput != null)
				account = LoginPanel.Instance.AccountInput.value;
			else
				account = GameClient.account.name;
			serverToken = "Normal";
		}

		return string.Format("account={0}&token={1}&serverToken={2}&oldaccount={3}&oldsid={4}&oldrolename={5}",
		                     WWW.EscapeURL(account),
		                     WWW.EscapeURL(token),
		                     WWW.EscapeURL(serverToken),
		                     WWW.EscapeURL(GetOldAccountInfo("oldaccount")),
		                     WWW.EscapeURL(GetOldAccountInfo("oldsid")),
		                     WWW.EscapeURL(GetOldAccountInfo("oldrolename")));
    }

	//老帐号信息
	public static string GetOldAccountInfo(string key)
	{
		// Values live in PlayerPrefs under the prefix "OldAccountInfo" joined directly to the key,
		// so key "oldsid" is stored as "OldAccountInfooldsid"; a missing entry reads back as an
		// empty string.
		return PlayerPrefs.GetString("OldAccountInfo" + key, 
		                             string.Empty);
	}
	/// <summary>
	/// Only writes to PlayerPrefs; Unity saves these on a clean quit or an explicit
	/// PlayerPrefs.Save, so a crash can lose the value.
	/// </summary>
	public static void SetOldAccountInfo(string key, string data)
	{
		PlayerPrefs.SetString("OldAccountInfo" + key, 
		                      data);
	}

    public static void ClearAcountName()
    {
        if (Application.platform == RuntimePlatform.Android)
            AndroidUtils.ClearAcountName();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            IOSUtils.ClearAcountName();
    }

	/// <summary>
	/// Returns an empty string off mobile, which GetAccountUrlParam then escapes and sends as an
	/// empty token.
	/// </summary>
	public static string GetToken()
	{
		if (Application.platform == RuntimePlatform.Android)
			return AndroidUtils.instance.token;
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
			return IOSUtils.instance.token;
		return string.Empty;
	}
	/// <summary>
	/// Does nothing on non-mobile platforms, so a token set there is not kept anywhere.
	/// </summary>
	public static void SetToken(string token)
	{
		if (Application.platform == RuntimePlatform.Android)
			AndroidUtils.instance.token = token;
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
			IOSUtils.instance.token = token;
	}

    public static string GetDeviceModel()
    {
        if (Application.platform == RuntimePlatform.Android)
            return AndroidUtils.instance.GetDeviceModel();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            return IOSUtils.GetDeviceModel();
        return string.Empty;
    }

    /// <summary>
    /// Overwrites any earlier entry and restarts its age at the current real time; empty strings
    /// are cached like any other value.
    /// </summary>
    static public void SetCache(string key, string value)
    {
        cache[key] = value;
        cacheT[key] = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// An entry is a hit while its age is under delay seconds, 30 by default: stored at 100 s, a
    /// call at 125 s returns it (25 &lt; 30), but a call at 131 s misses. On a miss value is set to
    /// an empty string and the caller is expected to refetch and call SetCache.
    /// </summary>
    static public bool GetCache(string key, out string value, float delay = 30f)
    {
        if (cache.ContainsKey(key) && cacheT.ContainsKey(key))
        {
            var nowT = Time.realtimeSinceStartup;
            // Math.Abs makes the age comparison ignore which timestamp is larger.
            if (Math.Abs(cacheT[key] - nowT) < delay)
            {
                value = cache[key];
                return true;
            }
        }
        
        value = string.Empty;
        return false;
    }
    
    /// <summary>
    /// Cached for the default 30 seconds; iOS asks the native bridge, while Android, editor and
    /// desktop use Unity's SystemInfo.deviceUniqueIdentifier.
    /// </summary>
    public static string GetDeviceID()
    {
        var key = "GetDeviceID";
        var result = string.Empty;

        if (GetCache(key, out result))
            return result;
        
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            result = IOSUtils.GetDeviceID();
        else
            result = SystemInfo.deviceUniqueIdentifier;
        
        SetCache(key, result);
        return result;
    }
    
    /// <summary>
    /// On Android the identifier is prefixed with "Android-" so it cannot be confused with an iOS
    /// value; other platforms cache and return an empty string.
    /// </summary>
    public static string GetDeviceIDFA()
    {
        var key = "GetDeviceIDFA";
        var result = string.Empty;
        
        if (GetCache(key, out result))
            return result;
        
        if (Application.platform == RuntimePlatform.Android)
            result = "Android-" + SystemInfo.deviceUniqueIdentifier;
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            result = IOSUtils.GetDeviceIDFA();
        
        SetCache(key, result);
        return result;
    }

    /// <summary>
    /// Same cache-then-bridge pattern as GetDeviceID; non-mobile builds cache an empty string, so
    /// for 30 seconds nothing is re-queried.
    /// </summary>
    public static string GetBundleId()
    {
        var key = "GetBundleId";
        var result = string.Empty;
        if (GetCache(key, out result))
            return result;
        
        if (Application.platform == RuntimePlatform.Android)
            result = AndroidUtils.instance.GetBundleId();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            result = IOSUtils.GetBundleId();

        SetCache(key, result);
        return result;
    }
    public static string GetYJChannelName()
    {
        if (Application.platform == RuntimePlatform.Android)
            return AndroidUtils.GetYJChannelName();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            return IOSUtils.GetYJChannelName();
        return string.Empty;
    }
    /// <summary>
    /// Single string-keyed dispatcher: each name maps to a value from GameConfig, a device query or
    /// an action. The action branches (DoCheckConfigVersion, SetCurrentServer, SetServerList,
    /// SetOldAccountInfo) fall through and return an empty string, as does any unknown name.
    /// </summary>
    public static string GetServerConfig(string name, string key = "", string value = "")
    {
        if (name == "itunesFlag")
        {
            return GameConfig.Instance.gameConfigData.itunesFlag;
        }
        else if (name == "areaFlag")
        {
            return GameConfig.Instance.currentServer.areaFlag;
        }
        else if (name == "currentServerName")
        {
            return GameConfig.Instance.currentServer.name;
        }
        else if (name == "currentServerId")
        {
            return GameConfig.Instance.currentServer.id;
        }
        else if (name == "BundleId")
        {
            return GetBundleId();
        }
        else if (name == "sAppVersion")
        {
            return GameConfig.Instance.sAppVersion;
        }
        else if (name == "ConfigGameType")
        {
            return GameConfig.Instance.gameType.ToString();
        }
        else if (name == "ConfigChannelType")
        {
            return GameConfig.Instance.channelType.ToString();
        }
        else if (name == "YJChannelName")
        {
            return GetYJChannelName();
        }
        else if (name == "APlatform")
        {
            return Application.platform.ToString();
        }
        else if (name == "DoCheckConfigVersion")
        {
            GameConfig.StartReCheckConfigVersion();
        }
        else if (name == "SetCurrentServer")
        {
            // The flag is true only for the exact lower-case string "true"; "True" or "1" give
            // false.
            GameConfig.SetCurrentServer(key, value == "true");
        }
        else if (name == "SetServerList")
        {
            GameConfig.SetServerList(key);
        }
        else if (name == "GetCurrentServerText")
        {
            return GameConfig.Instance.GetCurrentServerText();
        }
        else if (name == "GetGameConfigText")
        {
            return GameConfig.Instance.GetGameConfigText();
        }
        else if (name == "chargeConfigParam")
        {
            return GameConfig.Instance.chargeConfigParam;
        }
        else if (name == "urlConfigParam")
        {
            return GameConfig.Instance.urlConfigParam;
        }
        else if (name == "GetAccountUrlParam")
        {
            return GetAccountUrlParam();
        }
		else if (name == "GetOldAccountInfo")
		{
			return GetOldAccountInfo(key);
		}
		else if (name == "SetOldAccountInfo")
		{
            SetOldAccountInfo(key, value);
		}
		else if (name == "DateTimeTicks")
		{
			// Returns local DateTime ticks, 100-nanosecond units since year 1, as a decimal
			// string.
			return System.DateTime.Now.Ticks.ToString();
		}
		else if (name == "TrimJson")
		{
			return JsonHelper.TrimJson(key);
		}
        return string.Empty;
    }

    /// <summary>
    /// Must be run with StartCoroutine; it waits a frame at a time until the request finishes, then
    /// invokes onResult exactly once, with an empty string on any transport error or with the
    /// trimmed JSON text on success.
    /// </summary>
    public static IEnumerator DoRequestServer(string target, System.Action<string> onResult)
    {
        WWW www = new WWW(target);
        while (!www.isDone)
            yield return null;
        if (!string.IsNullOrEmpty(www.error))
        {
            // The callback runs before Dispose, so it must copy what it needs and not hold on to
            // the request.
            onResult(string.Empty);
            www.Dispose();
            yield break;
        }

        onResult(JsonHelper.TrimJson(www.text));
        www.Dispose();
    }

    /// <summary>
    /// Off mobile a constant 1 GiB (1073741824, which still fits in an int) is reported so size
    /// checks pass in the editor.
    /// </summary>
    public static int GetFreeSpace()
    {
        if (Application.platform == RuntimePlatform.Android)
            return AndroidUtils.instance.GetFreeSpace();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            return IOSUtils.GetFreeSpace();
        // The units of the native results follow the bridges; only this fallback is known to be a
        // byte count.
        return 1024 * 1024 * 1024;
    }

    public static string GetPersistentPath()
    {
        if (Application.platform == RuntimePlatform.Android)
            return AndroidUtils.instance.GetPersistentPath();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            return IOSUtils.instance.GetPersistentPath();
        return string.Empty;
    }

    public static void StartSetupPlugins()
    {
        if (Application.platform == RuntimePlatform.Android)
            AndroidUtils.StartSetup();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            IOSUtils.StartSetup();
    }

    public static void StartLogin()
    {
        if (Application.platform == RuntimePlatform.Android)
            AndroidUtils.StartLogin();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            IOSUtils.StartLogin();
    }

    public static void OnUserUpdate()
    {
        if (Application.platform == RuntimePlatform.Android)
            AndroidUtils.instance.OnUserUpdate();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            IOSUtils.instance.OnUserUpdate();

        // The native bridges are notified before this check on the main player's level.
        if (Player.mainPlayer != null && Player.mainPlayer.level == 1)
        {
        }
    }

    /// <summary>
    /// Marks the player as an old player once their level reaches a threshold read from Lua, then
    /// notifies the native bridge; with a constant of 0 the threshold becomes 15, so a level 20
    /// player is marked.
    /// </summary>
    public static void OnUserEnterServer()
    {
        if (Player.mainPlayer != null)
        {
            try
            {
                // Any failure reading the constant or casting it is only logged, so entering the
                // server still reaches the native notification below.
                int level = (int)TemplateLuaData.GetConstFromLua("Old_Player_Level");
                if (level < 1)
                    level = 15;
                if (Player.mainPlayer.level >= level)
                    SetOldPlayer();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        if (Application.platform == RuntimePlatform.Android)
            AndroidUtils.instance.OnUserEnterServer();
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            IOSUtils.instance.OnUserEnterServer();
    }

    /// <summary>
    /// Only Android forwards the purchase; on iOS and other platforms the call does nothing.
    /// </summary>
    public static void Charge(int nMoney, string itemID, string itemName, string itemDesc)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.instance.Charge(nMoney,
                itemID, itemName, itemDesc);
        }
    }

    /// <summary>
    /// Off mobile this is always true so startup code that waits on plugin readiness does not block
    /// in the editor.
    /// </summary>
    public static bool isAllPluginReadied
    {
        get 
        {
            if (Application.platform == RuntimePlatform.Android)
                return AndroidUtils.instance.isAllPluginReadied;
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                return IOSUtils.instance.isAllPluginReadied;
            return true;
        }
    }

    public static bool isLoginPluginReadied
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
                return AndroidUtils.instance.isLoginPluginReadied;
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                return IOSUtils.instance.isLoginPluginReadied;
            return true;
        }
    }

    /// <summary>
    /// False in the editor whatever platform is reported; true only for Android and iOS player
    /// builds.
    /// </summary>
    public static bool IsMobilePlatform
    {
        get
        {
            return !Application.isEditor && (
                Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer);
        }
    }

    /// <summary>
    /// The explicit numbers are the integer codes the native bridges return, which GetNetworkStatus
    /// casts straight to this enum.
    /// </summary>
    public enum NetworkStatus
    {
        NotReachable = 0,
        ReachableViaWiFi = 1,
        ReachableViaWWAN = 2
    }

    /// <summary>
    /// Only mobile players can upgrade the app.
    /// </summary>
    public static bool CanUpgradeApp
    {
        get
        {
            return IsMobilePlatform;
        }
    }

    /// <summary>
    /// Mobile opens links through the native bridge; every other platform uses Application.OpenURL.
    /// </summary>
    public static void OpenUrl(string url)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.OpenUrl(url);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.instance.OpenUrl(url);
        }
        else
            Application.OpenURL(url);
    }

    /// <summary>
    /// Null button labels become empty strings before reaching the native side; on platforms other
    /// than iOS and Android nothing is shown and onCallback is never called.
    /// </summary>
    public static void ShowAlert(string title, string msg, string ok, string cancel, System.Action<int> onCallback)
    {
        Debug.Log("ShowAlert>> " + title + " >> " + msg);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.ShowAlert(title, msg,
                !string.IsNullOrEmpty(ok) ? ok : string.Empty,
                !string.IsNullOrEmpty(cancel) ? cancel : string.Empty, onCallback);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.instance.ShowAlert(title, msg,
                !string.IsNullOrEmpty(ok) ? ok : string.Empty,
                !string.IsNullOrEmpty(cancel) ? cancel : string.Empty, onCallback);
        }
    }

    /// <summary>
    /// The button index passed to the callback is ignored: on Android a URL ending in ".apk" goes
    /// to the native installer, and anything else is opened as a link. On desktop the alert is not
    /// shown, so neither branch runs.
    /// </summary>
    public static void UpgradeApplication(string alertText, string url)
    {
        Debug.Log("Plugin >> UpgradeApplication>> url :" + url);

        ShowAlert("App Update", alertText, "OK", string.Empty, (res) =>
        {
            if (Application.platform == RuntimePlatform.Android &&
                url.EndsWith(".apk"))
                AndroidUtils.instance.UpgradeApplication(url);
            else
                OpenUrl(url);
        });
    }

    public static void PlayVideo(string videoPathInStreamingAssets)
    {
    }

    public static void ShowShareMenu()
    {
    }

    /// <summary>
    /// Non-mobile platforms report NotReachable.
    /// </summary>
    public static NetworkStatus GetNetworkStatus()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return (NetworkStatus)IOSUtils.GetNetworkStatus();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            return (NetworkStatus)AndroidUtils.instance.GetNetworkStatus();
        }
        return NetworkStatus.NotReachable;
    }

    public static void LoginTo37Wan(System.Action<string> onLogon)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
    }

    public static void LogoutFrom37Wan()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
    }

    public static void OnMainPlayerLogin()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    public static void OnMainPlayerLogout()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    public static void LoginTencentSDK()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.LoginTencentSDK();
        }
    }

    public static void LoginWeChatSDK()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.LoginWeChatSDK();
        }
    }

    public static void LoginZJHYSDK(bool signOut = true)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.LoginZJHYSDK(signOut);
        }
    }

    public static void LoginGuestSDK()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.LoginGuestSDK();
        }
    }

    public static void LogoutSDK()
    {
        Debug.LogWarning("LogoutSDK");
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.instance.LogoutSDK();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.LogoutSDK();
        }
    }

    public static void InitBaiduSDK(string channel, string version, string account)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.instance.InitBaiduSDK(channel, version, account);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.InitBaiduSDK(channel, version, account);
        }
    }

    /// <summary>
    /// Starts TalkingData on mobile: the development app id is the default, but an app meta value
    /// "TKDataAppId" replaces it, with "hualu2" mapped to the channel constant.
    /// </summary>
    public static void InitTalkingData(string account)
    {
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            const string appId_hg = "YOUR_TALKINGDATA_APP_ID_MAIN";
            const string appId_dev = "YOUR_TALKINGDATA_APP_ID_DEV";
            //hualu2
            const string appId_ch = "YOUR_TALKINGDATA_APP_ID_CHANNEL";

            var appId = appId_hg;
            // The channel id starts as the platform name, gains "_" and the YJ channel name when
            // one exists, and is replaced outright by a "TKDataAppChId" meta value when present.
            var channelID = GetPlatformName();

            appId = appId_dev;

            //local test android
            string innerValue = AndroidUtils.instance._GetAppMeta("TKDataAppId");
            if (!string.IsNullOrEmpty(innerValue))
            {
                if (innerValue == "hualu2")
                    innerValue = appId_ch;
                appId = innerValue;
            }
            innerValue = GetYJChannelName();
            if (!string.IsNullOrEmpty(innerValue))
            {
                channelID = channelID + "_" + innerValue;
            }
            innerValue = AndroidUtils.instance._GetAppMeta("TKDataAppChId");
            if (!string.IsNullOrEmpty(innerValue))
            {
                channelID = innerValue;
            }

            // The SDK is started and the account set only when an app id is present.
            if (!string.IsNullOrEmpty(appId))
            {
                TalkingDataGA.SetVerboseLogDisabled();

                TalkingDataGA.OnStart(appId, channelID);
                TDGAAccount.SetAccount(account);
            }
        }
    }

    /// <summary>
    /// Sends a stat event by name as a GET request that carries the game's URL configuration
    /// parameters; the request runs as a coroutine hosted on GameProcedure, which must exist.
    /// </summary>
    public static void AddServerTalkingLog(string name)
    {
        string serverPath = string.Empty;
        serverPath = "http://autoandroid.stats.example";

        string uri = serverPath + "/lanleno/record.php?index=" + WWW.EscapeURL(name.ToString())
            + "&" + GameConfig.Instance.urlConfigParam;
        GameProcedure.Instance().StartCoroutine(AddServerLog(uri));
    }
    /// <summary>
    /// Retries the same request until one completes with no error; each attempt is disposed by the
    /// using block, and there is no wait between attempts.
    /// </summary>
    static IEnumerator AddServerLog(string url)
    {
        while (true)
        {
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                    yield return null;
                if (string.IsNullOrEmpty(www.error))
                    break;
            }
        }
    }
    /// <summary>
    /// Reports to the stats server on every platform, then to TalkingData on mobile; the mission is
    /// begun and completed at once, so it is recorded as a single instant event.
    /// </summary>
    public static void AddTalkingLog(string name)
    {
        AddServerTalkingLog(name);

        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            TDGAMission.OnBegin(name);
            TDGAMission.OnCompleted(name);
        }
    }

    public static void SetAccountName(string name)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.SetAccountName(name);
        }
    }

    public static void SetLevel(int level)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.SetLevel(level);
        }
    }

    public static void StartTaskLog(string name)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.StartTaskLog(name);
        }
    }

    public static void EndTaskLog(string name)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.EndTaskLog(name);
        }
    }

    public static void SetXGTag(string name, bool flag)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.instance.SetXGTag(name, flag);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.SetXGTag(name, flag);
        }
    }

    public static void SetTalkingAdChargeEvent(string roleId, string orderId, int num, string currencyType, string payType)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.SetTalkingAdChargeEvent(roleId,
                orderId, num, currencyType, payType);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.SetTalkingAdChargeEvent(roleId,
                orderId, num, currencyType, payType);
        }
    }

    public static void SetTalkingAdEvent(int tag, string ex)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.SetTalkingAdEvent(tag, ex);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.SetTalkingAdEvent(tag, ex);
        }
    }

    /// <summary>
    /// Logs a warning each time so flagging can be traced, then notifies the native side; other
    /// platforms only log.
    /// </summary>
    public static void SetOldPlayer()
    {
        Debug.LogWarning("SetOldPlayer");
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.SetOldPlayer();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.SetOldPlayer();
        }
    }

    public static void OnMainPlayerLogout(string account)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    /// <summary>
    /// Local notifications are only scheduled on iOS; Android and desktop ignore these calls.
    /// </summary>
    public static void AddLocalNotiByDayTime(int day, int hour, int minute, string text)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.AddLocalNotiByDayTime(day, hour, minute, text);
        }
    }

    public static void AddLocalNotiByDelayTime(int delayTime, string text)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.AddLocalNotiByDelayTime(delayTime, text);
        }
    }

    public static void ClearLocalNoti()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.ClearLocalNoti();
        }
    }

    public static void OnAppicationStart()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.OnAppicationStart();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.OnAppicationStart();
        }
    }

    /// <summary>
    /// Mobile builds quit through the native bridge; Application.Quit is used elsewhere, which has
    /// no effect in the editor.
    /// </summary>
    public static void QuitApplication()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.QuitApplication();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.QuitApplication();
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Off mobile the clipboard is the shared ClipboardHelper.clipBoard field, so text set here is
    /// read back only inside the game.
    /// </summary>
    public static string GetClipboardText()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return AndroidUtils.instance.GetClipboardText();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return IOSUtils.instance.GetClipboardText();
        }
        return ClipboardHelper.clipBoard;
    }

    public static void SetClipboardText(string text)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidUtils.instance.SetClipboardText(text);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.instance.SetClipboardText(text);
        }
        else
        {
            ClipboardHelper.clipBoard = text;
        }
    }

    /// <summary>
    /// Shows a repair confirmation; button 0 repairs, then a second alert tells the player to
    /// restart and quits on any button. Without a GameProcedure instance nothing is shown, because
    /// the alerts run as its coroutines.
    /// </summary>
    public static void ShowRepairApplication()
    {
        if (GameProcedure.Instance() == null)
            return;

        GameProcedure.Instance().StartCoroutine(GameLaunch.ShowMobileAlert(delegate(int result1)
        {
            if (result1 == 0)
            {
                //修复资源
                RepairApplication();

                GameProcedure.Instance().StartCoroutine(GameLaunch.ShowMobileAlert(delegate(int result2)
                {
                    Application.Quit();
                }, string.Empty, GameLaunch.GetErrorText("RepairResourceRestart"), GameLaunch.GetErrorText("OK"), string.Empty));
            }
        }, GameLaunch.GetErrorText("RepairResourceConfirmTitle"), GameLaunch.GetErrorText("RepairResourceConfirmMsg"), GameLaunch.GetErrorText("OK"), GameLaunch.GetErrorText("Cancel")));
    }

    /// <summary>
    /// Stops every loader and updater coroutine before deleting the asset bundle root, so no
    /// running download keeps writing into the directory while it is removed; afterwards the
    /// bundles must be fetched again.
    /// </summary>
    public static void RepairApplication()
    {
        if (FullPackageReleaser.Current != null)
            FullPackageReleaser.Current.StopAllCoroutines();
        if (AssetsUpdaterLater.Current != null)
            AssetsUpdaterLater.Current.StopAllCoroutines();
        if (GameAssetConfig.CatalogInServer != null)
            GameAssetConfig.CatalogInServer.StopAllCoroutines();
        if (GameAssetConfig.CatalogInLocal != null)
            GameAssetConfig.CatalogInLocal.StopAllCoroutines();
        GameAsset.StopLoaders();
        Util.DirectoryDelete(GameAssetConfig.assetBundleRoot);
    }

    /// <summary>
    /// XORs data in place with the characters of s, truncated to bytes. The key index runs up to
    /// s.Length, then its first character is used twice: for "ab" the pattern is a, b, a, a, b, a,
    /// a, b. s must be non-empty, since index 0 is read even when s is empty.
    /// </summary>
    public static void GetPKBytes(ref byte[] data, string s)
    {
        for (int i = 0, k = 0; i < data.Length; ++i)
        {
            int index = k >= s.Length ? 0 : k;
            k = k >= s.Length ? 0 : k + 1;
            data[i] = (byte)(data[i] ^ s[index]);
        }
    }
}
