using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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
        LevelGuideStage.current = null;
        LevelGuideStage.controller = null;
        GameMode.fightMode = Fight_Mode.None;
        QUICKSDKConnector.bLogined = false;
        QUICKSDKConnector.isInited = false;
        QUICKSDKConnector.user = null;
        QUICKSDKConnector.gameRoleInfo = null;
        GameClient.account = new GameAccount();
        GameClient.loggedIn = false;
        GameConfig.Instance = null; // read again from its data file when next asked for
        AndroidUtils.instance = new AndroidUtils();
        IOSUtils.instance = new IOSUtils();
        ClipboardHelper.clipBoard = string.Empty;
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

    // A team of the input's cards.
    public static FightTeam Team(JsonData cards)
    {
        return new FightTeam { warriors = Read<List<WarriorCard>>(cards) };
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

    // ControllerPvP, ControllerPvP3 and ControllerPvP4 hold their points and clock under the same field names: three
    // spawn points a side (SelfSpawn0.., EnemySpawn0.., the enemy's turned as given), the camera's two points, the clock.
    public static void ArenaPoints(MonoBehaviour c, Func<int, Vector3> self, Func<int, Vector3> enemy, Quaternion enemyTurn, Vector3 camStart, Vector3 camStop, float leftSecs)
    {
        var fields = new Dictionary<string, object>
        {
            ["selfSpawnPoints"] = Enumerable.Range(0, 3).Select(i => Point("SelfSpawn" + i, self(i))).ToArray(),
            ["enemySpawnPoints"] = Enumerable.Range(0, 3).Select(i => Point("EnemySpawn" + i, enemy(i))).ToArray(),
            ["cameraStartPoint"] = Point("CameraStart", camStart),
            ["cameraStopPoint"] = Point("CameraStop", camStop),
            ["leftSecs"] = leftSecs,
        };
        foreach (Transform t in (Transform[])fields["enemySpawnPoints"])
            t.rotation = enemyTurn;
        foreach (var field in fields)
            c.GetType().GetField(field.Key).SetValue(c, field.Value);
    }

    // A unit's object at the position with its "Avatar" child: an empty one, or a copy of the prefab named.
    public static GameObject Unit(string name, Vector3 position, string avatarPrefab = null)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        GameObject avatar = avatarPrefab == null ? new GameObject() : (GameObject)UnityEngine.Object.Instantiate(Resources.Load(avatarPrefab));
        avatar.name = "Avatar";
        avatar.transform.AttachTo(go.transform);
        return go;
    }

    // The calls handed to the Lua side by that name (and with that first argument, if one is given), in order.
    public static IEnumerable<LuaCall> LuaCalls(string name, object arg = null)
    {
        return LuaSystem.Instance().calls.Where(c => c.name == name && (arg == null || ReferenceEquals(c.args[0], arg)));
    }

    // Runs the action with the game's log (Console.Out) going to the writer given, else to a new StringWriter, and gives
    // the console back after, also when the action throws; what the writer holds.
    public static string Capture(Action action, TextWriter log = null)
    {
        TextWriter console = Console.Out;
        Console.SetOut(log = log ?? new StringWriter());
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    // Passes the game's log on to the console it found, but counts its hit and miss lines instead of passing them (and
    // drops the lines starting as given); its text is the count.
    public class HitCounter : TextWriter
    {
        readonly TextWriter console = Console.Out;
        readonly string[] dropped;
        public int hits, misses;

        public HitCounter(params string[] dropped)
        {
            this.dropped = dropped;
        }

        public override Encoding Encoding => console.Encoding;

        public override void Write(char c) => console.Write(c);

        public override void WriteLine(string line)
        {
            if (line.StartsWith("[log] [hit]"))
                hits++;
            else if (line.StartsWith("[log] [miss]"))
                misses++;
            else if (!dropped.Any(line.StartsWith))
                console.WriteLine(line);
        }

        public override string ToString() => hits + " hits, " + misses + " misses so far";
    }

    public static void Print(string line)
    {
        Console.WriteLine(line);
    }
}
