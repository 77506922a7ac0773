/*
 * Builds a PvP2 fight from JSON input (camera, UI root, one team per side, spawner points, and a
 * ControllerPvP2 linked to its LevelPvP2Script), then plays it and prints its state. Run builds
 * the scene and then runs Play under Host.Capture, with a counter for the game's hit and miss
 * lines. Play first waits in Load for both sides to spawn. It then taps the AI button, holds the
 * joystick, taps three switch buttons, and runs until the level finishes. After each step, Show
 * prints the active warrior, its target, the outlined objects and where the camera looks.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// The objects of one built fight: Setup fills them, and Load, Play and Show read them.
/// </summary>
public class Pvp2Scene
{
    public ControllerPvP2 controller;
    public LevelPvP2Script level;
    public Camera camera;
}

// The PvP2 fight: ControllerPvP2 drives one of the player's warriors (switchable, AI-assisted) of its LevelPvP2Script.
public static class Pvp2Job
{
    // The scene as Unity loads it, before its first frame.
    public static Pvp2Scene Setup(JsonData input)
    {
        var s = new Pvp2Scene();
        // The camera is made first because the controller is given it further down.
        s.camera = Host.MainCamera(Host.Vec(input["camera"]));
        Host.UIRoot();
        // A bare LevelBase is set as current before any level script exists.
        LevelLoader.Instance.CurLevel = new LevelBase();
        // Each side gets a single team, read from the input.
        FightMgr.Instance.listSelfTeam.Add(Host.Team(input["self"]));
        FightMgr.Instance.listEnemyTeam.Add(Host.Team(input["enemy"]));
        s.level = new GameObject("LevelPvP2").AddComponent<LevelPvP2Script>();
        s.level.selfSpawner = Host.Point("SelfSpawner", Host.Vec(input["selfSpawner"])).gameObject;
        s.level.enemySpawner = Host.Point("EnemySpawner", Host.Vec(input["enemySpawner"])).gameObject;
        // The controller is set up with the camera, the distance and yAngle from the input, and
        // the level script whose warriors it drives.
        s.controller = new GameObject("ControllerPvP2").AddComponent<ControllerPvP2>();
        s.controller.gameCamera = s.camera;
        s.controller.distance = Host.F(input["controller"]["distance"]);
        s.controller.yAngle = Host.F(input["controller"]["yAngle"]);
        s.controller.levelScript = s.level;
        return s;
    }

    // Runs frames until every warrior of both sides is in the scene, and one more for the controller to see them.
    public static void Load(Pvp2Scene s)
    {
        var l = s.level;
        // Waits until both lists are non-empty and hold no null entry, for at most 100 frames.
        Engine.RunUntil(() => l.selfWarriors.Count > 0 && l.enemyWarriors.Count > 0 && !l.selfWarriors.Concat(l.enemyWarriors).Contains(null), 100);
        // One extra frame so the controller picks up the spawned warriors.
        Engine.Step();
    }

    /// <summary>
    /// Reads the pause flag on the warrior's LevelPvP2WarriorAI component.
    /// </summary>
    public static bool AIPaused(Warrior w) => w.GetComponent<LevelPvP2WarriorAI>().pause;

    public static void Run(string file)
    {
        Host.NewScene();
        var input = Host.Read(file);
        var s = Setup(input);
        // The game's log goes on to the console, its hit and miss lines counted, its cast and load lines left out.
        var hits = new Host.HitCounter("[log] [cast]", "[log] [load]");
        Host.Capture(() => Play(s, input, hits), hits);
    }

    static void Play(Pvp2Scene s, JsonData input, Host.HitCounter hits)
    {
        var c = s.controller;
        Load(s);
        Host.Print($"== loaded at t={Time.time:0.00}; self spawner at {s.level.selfSpawner.transform.position}");
        for (int i = 0; i < s.level.selfWarriors.Count; i++)
        {
            var w = s.level.selfWarriors[i];
            // The respawn point is looked up by the same slot index the warrior has in
            // selfWarriors.
            Host.Print($"  self {i}: {w.name} at {w.transform.position} (respawn point {c.GetRespawnData(i).position}), hp {w.hp}, AI paused {AIPaused(w)}");
        }
        Host.Print("  enemies: " + string.Join(", ", s.level.enemyWarriors.Select(w => w.name + " at " + w.transform.position)));
        Show(c, "active");

        Host.Print("== tap AI button, 1.5 s");
        PveFightBottomPanel.instance.OnAIButton();
        Engine.Run(45);
        // The hit count covers every hit or miss line logged since the capture began.
        Host.Print($"  {c.activeWarrior.name} AI paused {AIPaused(c.activeWarrior)}, {hits.hits} hits so far");
        Show(c, "active");

        var joy = input["joystick"];
        Host.Print($"== joystick ({Host.F(joy[0])}, {Host.F(joy[1])}) for {Host.F(joy[2])} s");
        Input.SetAxis("Horizontal", Host.F(joy[0]));
        Input.SetAxis("Vertical", Host.F(joy[1]));
        // Frames are the hold time divided by the frame time, rounded; with a 1/30 s frame, a 2 s
        // hold gives 60 frames.
        int paused = 0, frames = Mathf.RoundToInt(Host.F(joy[2]) / Engine.frameTime);
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
            // Counts the frames in which the active warrior's AI is paused while the stick is
            // held.
            paused += AIPaused(c.activeWarrior) ? 1 : 0;
        }
        Host.Print($"  AI paused in {paused} of {frames} frames");
        Show(c, "released");
        // Both axes go back to zero to release the stick, and the time is noted to measure how
        // long the AI stays paused afterwards.
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 0f);
        float released = Time.time;
        // Waits for the AI to resume, for at most 150 frames.
        Engine.RunUntil(() => !AIPaused(c.activeWarrior), 150);
        Host.Print($"  AI back on {Time.time - released:0.00} s after the stick was released");
        Engine.Step();
        Show(c, "AI back");

        // Slots 0 and 1, then 7; the slot count printed alongside shows when a tap goes past the
        // last slot.
        foreach (int slot in new[] { 0, 1, 7 })
        {
            var old = c.activeWarrior;
            // The Lua call count is taken before the tap, so only calls made by the switch are
            // reported.
            int calls = LuaSystem.Instance().calls.Count;
            Host.Print($"== switch button {slot} ({s.level.selfWarriors.Count} slots, active {c.activeIndex})");
            Pvp2FightPanel.OnSwitchButton(slot);
            string reported = string.Join("; ", LuaSystem.Instance().calls.Skip(calls));
            // "(unchanged)" is printed when the tap left the same warrior active; otherwise the
            // line shows whether the warrior that left has its AI paused.
            Host.Print($"  active slot {c.activeIndex} {c.activeWarrior.name}" + (old == c.activeWarrior ? " (unchanged)" : $", {old.name} left with AI paused {AIPaused(old)}")
                + "; reported: " + (reported.Length > 0 ? reported : "nothing"));
            Engine.Run(30);
            Show(c, "1 s later");
        }

        Host.Print("== fight on");
        // RunUntil returns the number of frames it ran; the cap is 3000.
        int n = Engine.RunUntil(() => s.level.finish, 3000);
        Host.Print($"  finish {s.level.finish} at t={Time.time:0.00} ({n} frames), {hits.hits} hits, {LuaSystem.Instance().calls.Count} calls to Lua");
        foreach (var w in s.level.selfWarriors.Concat(s.level.enemyWarriors))
        {
            Host.Print($"  team {w.team} {w.name}: hp {w.hp:0}/{w.maxHp}" + (w.isDead ? " dead" : ""));
        }
    }

    static void Show(ControllerPvP2 c, string what)
    {
        var w = c.activeWarrior;
        var target = w.GetWarriorController().target;
        var cam = c.gameCamera.GetComponent<LookTargetCamera>();
        var marked = UnityEngine.Object.FindObjectsOfType<PPEffectTarget>().Where(p => p.effectType == PPEffectTarget.EffectTypes.Outline).Select(p => p.name);
        Host.Print($"  {what}: {w.name} at {w.transform.position} hp {w.hp:0}, target {(target != null ? target.name : "none")}, outlined [{string.Join(", ", marked)}], camera looks at {cam.targetPosition} from {cam.transform.position}");
    }
}
