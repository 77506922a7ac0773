// Stand-in for the TalkingData analytics SDK: each call logs one line and nothing is kept.
using UnityEngine;

public static class TalkingDataGA
{
    public static void SetVerboseLogDisabled() => Debug.Log("TalkingDataGA.SetVerboseLogDisabled");
    public static void OnStart(string appID, string channelId) => Debug.Log("TalkingDataGA.OnStart " + appID + " " + channelId);
}

public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId)
    {
        Debug.Log("TDGAAccount.SetAccount " + accountId);
        return new TDGAAccount();
    }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) => Debug.Log("TDGAMission.OnBegin " + missionId);
    public static void OnCompleted(string missionId) => Debug.Log("TDGAMission.OnCompleted " + missionId);
}
