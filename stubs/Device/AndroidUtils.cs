// Stand-in for the Android native bridge: a plain device holding what it is told (see NativeDevice).
using System.Collections.Generic;
using UnityEngine;

public class AndroidUtils : NativeDevice
{
    public static AndroidUtils instance = new AndroidUtils();
    public Dictionary<string, string> appMeta = new Dictionary<string, string>();

    public string GetDeviceModel() => deviceModel;
    public string GetBundleId() => bundleId;
    public int GetFreeSpace() => freeSpace;
    public int GetNetworkStatus() => networkStatus;
    public string _GetAppMeta(string key) => appMeta.TryGetValue(key, out string value) ? value : string.Empty;
    public void Charge(int nMoney, string itemID, string itemName, string itemDesc) => Note("Charge", nMoney, itemID, itemName);
    public void UpgradeApplication(string url) => Note("UpgradeApplication", url);
    public void InitBaiduSDK(string channel, string version, string account) => Note("InitBaiduSDK", channel, version, account);
    public void SetXGTag(string name, bool flag) => Note("SetXGTag", name, flag);

    public static void ClearAcountName() => instance.account = string.Empty;
    public static string GetYJChannelName() => instance.channelName;
    public static void StartSetup() => instance.Note("StartSetup");
    public static void StartLogin() => instance.Note("StartLogin");
    public static void SetTalkingAdChargeEvent(string roleId, string orderId, int num, string currencyType, string payType) => instance.Note("SetTalkingAdChargeEvent", roleId, orderId, num, currencyType, payType);
    public static void SetTalkingAdEvent(int tag, string ex) => instance.Note("SetTalkingAdEvent", tag, ex);
    public static void SetOldPlayer() => instance.Note("SetOldPlayer");
    public static void OnAppicationStart() => instance.Note("OnAppicationStart");
    public static void QuitApplication() => Application.Quit();
}
