using System;
using System.IO;
using LitJson;
using UnityEngine;

// What every job's host part shares: a fresh scene, the input file, scene objects and printing.
public static class Host
{
    // Starts from an empty scene with the game's statics as a new run of the game has them.
    public static void NewScene()
    {
        Engine.Reset();
        FightMgr.Instance = null;
        FightMgr.pause = false;
        FightMgr.autoObjectiveWorking = false;
        FightMgr.IsGameOver = false;
        GameMode.IsInNewCJYX = false;
        GameMode.IsHeroJoinSeq = false;
        GameMode.isActionPlay = false;
        LevelLoader.Instance = null;
        LevelBase.multiPlayerLevel = false;
        LuaSystem.Instance().calls.Clear();
        UIUtility.Reset();
        HudFloatingText.Instance = null;
        KofJoystickEvent.warrior = null;
        KofJoystickEvent.visible = true;
        KofJoystickEvent.isActionHide = false;
        KofJoystickEvent.isForceHide = false;
        GrayEffect.isEnabled = false;
        Player.mainPlayer = null;
        ControllerPvP2.enableAIControl = false;
    }

    // The job's input file; a name alone is also found among the input files copied beside the program.
    public static JsonData Read(string file)
    {
        if (!File.Exists(file))
        {
            file = Path.Combine(AppContext.BaseDirectory, Path.GetFileName(file));
        }
        return JsonMapper.ToObject(File.ReadAllText(file));
    }

    public static T Read<T>(JsonData data)
    {
        return JsonMapper.ToObject<T>(data.ToJson());
    }

    public static Vector3 Vec(JsonData v)
    {
        return new Vector3(F(v[0]), F(v[1]), F(v[2]));
    }

    public static float F(JsonData v)
    {
        return v.IsInt ? (int)v : v.IsLong ? (long)v : (float)(double)v;
    }

    public static Camera MainCamera(Vector3 position)
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = position;
        return go.AddComponent<Camera>();
    }

    // NGUI's UI root of a 1080 high design screen (one local unit under it is one pixel of 1920x1080) with
    // its orthographic UI camera; the HudPanelRoot on it serves the units' HUD panels.
    public static HudPanelRoot UIRoot()
    {
        var uiRoot = new GameObject("UI Root");
        uiRoot.layer = LayerMask.NameToLayer("UI");
        uiRoot.transform.localScale = Vector3.one * (2f / 1080f);
        var camera = new GameObject("Camera");
        camera.layer = uiRoot.layer;
        camera.transform.SetParent(uiRoot.transform, false);
        Camera uiCamera = camera.AddComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 1f;
        return uiRoot.AddComponent<HudPanelRoot>();
    }

    public static Transform Point(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go.transform;
    }

    public static void Print(string line)
    {
        Console.WriteLine(line);
    }
}
