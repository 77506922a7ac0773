// Stand-in for the iOS native bridge: a plain device holding what it is told (see NativeDevice).
using UnityEngine;

public class IOSUtils : NativeDevice
{
    public static IOSUtils instance = new IOSUtils();
    public string deviceId = "ios-device-0001";
    public string idfa = "00000000-0000-0000-0000-000000000000";

    public void LoginTencentSDK() => Note("LoginTencentSDK");
    public void LoginWeChatSDK() => Note("LoginWeChatSDK");
    public void LoginZJHYSDK(bool signOut) => Note("LoginZJHYSDK", signOut);
    public void LoginGuestSDK() => Note("LoginGuestSDK");

    public static void ClearAcountName() => instance.account = string.Empty;
    public static string GetDeviceModel() => instance.deviceModel;
    public static string GetDeviceID() => instance.deviceId;
    public static string GetDeviceIDFA() => instance.idfa;
    public static string GetBundleId() => instance.bundleId;
    public static string GetYJChannelName() => instance.channelName;
    public static int GetFreeSpace() => instance.freeSpace;
    public static int GetNetworkStatus() => instance.networkStatus;
    public static void StartSetup() => instance.Note("StartSetup");
    public static void StartLogin() => instance.Note("StartLogin");
    public static void InitBaiduSDK(string channel, string version, string account) => instance.Note("InitBaiduSDK", channel, version, account);
    public static void SetAccountName(string name) => instance.Note("SetAccountName", name);
    public static void SetLevel(int level) => instance.Note("SetLevel", level);
    public static void StartTaskLog(string name) => instance.Note("StartTaskLog", name);
    public static void EndTaskLog(string name) => instance.Note("EndTaskLog", name);
    public static void SetXGTag(string name, bool flag) => instance.Note("SetXGTag", name, flag);
    public static void SetTalkingAdChargeEvent(string roleId, string orderId, int num, string currencyType, string payType) => instance.Note("SetTalkingAdChargeEvent", roleId, orderId, num, currencyType, payType);
    public static void SetTalkingAdEvent(int tag, string ex) => instance.Note("SetTalkingAdEvent", tag, ex);
    public static void SetOldPlayer() => instance.Note("SetOldPlayer");
    public static void AddLocalNotiByDayTime(int day, int hour, int minute, string text) => instance.Note("AddLocalNotiByDayTime", day, hour + ":" + minute, text);
    public static void AddLocalNotiByDelayTime(int delayTime, string text) => instance.Note("AddLocalNotiByDelayTime", delayTime, text);
    public static void ClearLocalNoti() => instance.Note("ClearLocalNoti");
    public static void OnAppicationStart() => instance.Note("OnAppicationStart");
    public static void QuitApplication() => Application.Quit();
}
