/*
 * Builds a 3 v 3 tournament for ControllerPvP3 or ControllerPvP4 and watches it frame by frame,
 * printing each warrior's target changes, deaths and who is under control. Pvp3Scene keeps the
 * controller, the LevelTournament and the controller's enemy list, and reads the self side live
 * from FightMgr. Play builds the scene with Setup and runs Fight under Host.Capture with a hit
 * counter; Pvp4Job calls it with pvp4 true. Fight waits for spawn, then steps until the controller
 * disables itself or a frame cap is reached. It then prints the final state, the Lua calls and the
 * tournament's result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

// What a 3 v 3 arena scene holds once it is built (ControllerPvP3's or ControllerPvP4's).
public class Pvp3Scene
{
    /// <summary>
    /// Typed as MonoBehaviour because it holds either controller; Fight reads its enabled flag as
    /// the end of the fight.
    /// </summary>
    public MonoBehaviour controller;
    public LevelTournament level;
    /// <summary>
    /// The controller's own list, so warriors it spawns show up here.
    /// </summary>
    public List<Warrior> enemies;

    public List<Warrior> selves
    {
        // Read from FightMgr on every access, so a replaced list is seen.
        get { return FightMgr.Instance.listSelfWarriorTeam; }
    }

    public IEnumerable<Warrior> all
    {
        get { return selves.Concat(enemies); }
    }

    public static GameUnit TargetOf(Warrior w)
    {
        WarriorAutoPvpHandler h = w.GetComponent<WarriorAutoPvpHandler>();
        // Null for a warrior without a WarriorAutoPvpHandler, which Fight treats as having no
        // target.
        return h != null ? h.target : null;
    }
}

// Host part of the 3 v 3 arena (ControllerPvP3); Pvp4Job plays ControllerPvP4 on the same scene.
public static class Pvp3Job
{
    public static void Run(string file)
    {
        Play(file, false);
    }

    public static Pvp3Scene Setup(JsonData input, bool pvp4)
    {
        Host.MainCamera(new Vector3(0f, 12f, -16f));
        Host.UIRoot();
        Pvp3Scene scene = new Pvp3Scene();
        scene.level = new LevelTournament();
        LevelLoader.Instance.CurLevel = scene.level;
        FightMgr.Instance.listSelfTeam = Host.Read<List<FightTeam>>(input["self"]);
        FightMgr.Instance.listEnemyTeam = Host.Read<List<FightTeam>>(input["enemy"]);
        GameObject go = new GameObject(pvp4 ? "ControllerPvP4" : "ControllerPvP3");
        // Only the chosen controller is added. ArenaPoints below is given point functions for it,
        // e.g. self slot 1 at (-4,0,0) and enemy slot 1 at (4,0,0), plus the fight length from
        // LeftSecs.
        MonoBehaviour c = pvp4 ? go.AddComponent<ControllerPvP4>() : go.AddComponent<ControllerPvP3>();
        // Slot k stands on point k: self on the left, enemies on the right facing them, enemy slot 0 across from self slot 2.
        Host.ArenaPoints(c, i => new Vector3(-4f, 0f, 6f * i - 6f), i => new Vector3(4f, 0f, 6f - 6f * i), Quaternion.Euler(0f, 180f, 0f),
            new Vector3(0f, 12f, -16f), new Vector3(0f, 10f, -12f), LeftSecs(input));
        scene.controller = c;
        scene.enemies = pvp4 ? ((ControllerPvP4)c).enemyWarriors : ((ControllerPvP3)c).enemyWarriors;
        return scene;
    }

    static float LeftSecs(JsonData input)
    {
        // A missing "leftSecs" key means 120 seconds.
        return input.Keys.Contains("leftSecs") ? Host.F(input["leftSecs"]) : 120f;
    }

    // Frames until both sides stand in their slots (loading is a frame or two).
    public static void RunUntilSpawned(Pvp3Scene s)
    {
        // Waits until the enemy list is non-empty and neither side has a null entry, for at most
        // 300 frames.
        Engine.RunUntil(() => s.enemies.Count > 0 && s.all.All(w => w != null), 300);
    }

    public static void Play(string file, bool pvp4)
    {
        Host.NewScene();
        JsonData input = Host.Read(file);
        Pvp3Scene s = Setup(input, pvp4);
        Host.Print("== " + (pvp4 ? "pvp4 (ControllerPvP4: nearest foe within 150, kept while it lives)" : "pvp3 (ControllerPvP3: first living foe in slot order, team mirrored)") + " on " + Path.GetFileName(file));
        // The game's log goes on to the console, its hit and miss lines counted.
        var hits = new Host.HitCounter();
        Host.Capture(() => Fight(s, input, pvp4, hits), hits);
    }

    static void Fight(Pvp3Scene s, JsonData input, bool pvp4, Host.HitCounter hits)
    {
        RunUntilSpawned(s);
        Host.Print("-- teams as spawned");
        foreach (Warrior w in s.all)
            Host.Print(string.Format("  {0,-6} slot {1} team {2} hp {3:0} at {4}", w.name, Slot(s, w), w.team, w.hp, w.transform.position));
        Host.Print("-- fight: targets as [own team] -> foe [its team], deaths, control (hits are counted, not listed)");
        Dictionary<Warrior, string> last = new Dictionary<Warrior, string>();
        Warrior active = FightMgr.Instance.activeWarrior;
        Host.Print("  control: " + active.name);
        // Cap is (seconds left + 10) divided by the frame time, truncated; with the default 120 s
        // and a 1/30 s frame, that is 3900 frames.
        int cap = (int)((LeftSecs(input) + 10f) / Engine.frameTime);
        for (int frame = 0; frame < cap && s.controller.enabled; frame++)
        {
            Engine.Step();
            foreach (Warrior w in s.all)
            {
                GameUnit t = Pvp3Scene.TargetOf(w);
                // The state is "dead", a "[team] -> foe [team]" string, or null when the warrior
                // lives without a target. Null is never printed but is still stored, so a later
                // target counts as a change.
                string state = w.isDead ? "dead" : (t != null ? "[" + w.team + "] -> " + t.name + " [" + t.team + "]" : null);
                string was;
                last.TryGetValue(w, out was);
                // Only changes are printed; on a warrior's first frame the missing entry reads as
                // null, so its first state prints too.
                if (state != null && state != was)
                    Host.Print(string.Format("  t={0,5:0.0} {1,-6} {2}", Time.time, w.name, w.isDead ? "dies (" + hits + ")" : state));
                last[w] = state;
            }
            // A change in FightMgr's active warrior is printed once, and the new one becomes the
            // reference.
            if (FightMgr.Instance.activeWarrior != active)
            {
                Host.Print(string.Format("  t={0,5:0.0} control: {1} -> {2}", Time.time, active.name, FightMgr.Instance.activeWarrior.name));
                active = FightMgr.Instance.activeWarrior;
            }
        }
        Host.Print(string.Format("-- end at t={0:0.0}, controller enabled {1}, {2}, control: {3}{4}", Time.time, s.controller.enabled, hits, active.name, active.isDead ? " (dead)" : ""));
        // ControllerPvP4 is checked against PvpFightPanel3, ControllerPvP3 against
        // PvpMercenaryFightPanel.
        bool panel = pvp4 ? PvpFightPanel3.controller == s.controller : PvpMercenaryFightPanel.controller == s.controller;
        Host.Print("  fight panel's controller set " + panel + ", joystick action-hide " + KofJoystickEvent.isActionHide);
        foreach (Warrior w in s.all)
            Host.Print(string.Format("  {0,-6} team {1} hp {2:0}/{3:0}{4}", w.name, w.team, w.hp, w.maxHp, w.isDead ? " dead" : ""));
        foreach (LuaCall call in LuaSystem.Instance().calls)
            Host.Print("  lua: " + call);
        Host.Print(string.Format("  tournament: OnFinishCombat {0} (winner {1}, combat time {2:0.0}), End {3}, paused {4}", s.level.hasResult, s.level.isWinner, s.level.combatTime, s.level.ended, s.level.paused));
    }

    /// <summary>
    /// The index in the self list, else the index in the enemy list, and -1 if the warrior is in
    /// neither.
    /// </summary>
    static int Slot(Pvp3Scene s, Warrior w)
    {
        int i = s.selves.IndexOf(w);
        return i >= 0 ? i : s.enemies.IndexOf(w);
    }
}
