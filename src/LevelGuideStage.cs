/*
 * Tutorial level that stops its clock and asks Lua to teleport.
 */
using System;
using UnityEngine;

// The tutorial level.
public class LevelGuideStage : LevelBase
{
    public static LevelGuideStage current;
    public static ControllerGuideStage controller;

    public Action onEndEvent;

    public void TeleportNextLevel()
    {
        // IsStart doubles as a run-once guard; later calls return at once.
        if (!IsStart)
        {
            return;
        }
        IsStart = false;
        StopCalcTime();
        Debug.Log("LevelGuideStage: teleport to the next level");
        LuaSystem.Instance().CacheCall("OnGuideStageTeleport");
    }
}
