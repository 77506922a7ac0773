/*
 * Builds a one-versus-one arena fight from a JSON input, runs it frame by frame and prints a
 * digest of it. Load merges an input file over the base file it names. Setup builds the camera, UI
 * root, tournament level, both teams and a ControllerPvP with its points and clock. Run starts
 * from a fresh scene and waits for the fight to begin. It then steps the engine while capturing
 * each frame's log, summing hits per attacker and target and watching enemy slot 0, the player's
 * active warrior and bench helper casts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// Setup's result: the level is kept so that Run can read the tournament's result after the
/// controller's object is destroyed.
/// </summary>
public class ArenaScene
{
    public ControllerPvP controller;
    public LevelTournament level;
}

// The arena scene: a main camera, ControllerPvP with its points, a LevelTournament and both teams from the file.
public static class ArenaJob
{
    public static ArenaScene Setup(JsonData input)
    {
        Host.MainCamera(new Vector3(0, 10, -12));
        Host.UIRoot();
        new GameObject("LevelScript").AddComponent<LevelScript>().VibrateOnEnd = "vibrate_10";
        var scene = new ArenaScene { level = new LevelTournament() };
        // The level is registered as LevelLoader's current level before the teams and the
        // controller are created.
        LevelLoader.Instance.CurLevel = scene.level;
        // Each side gets one FightTeam built from the card list under "self" or "enemy".
        FightMgr.Instance.listSelfTeam.Add(Host.Team(input["self"]));
        FightMgr.Instance.listEnemyTeam.Add(Host.Team(input["enemy"]));
        // Both flags are required keys in the input and are set before the controller component is
        // added.
        GameMode.IsInNewCJYX = (bool)input["IsInNewCJYX"];
        GameMode.IsHeroJoinSeq = (bool)input["IsHeroJoinSeq"];
        var c = new GameObject("ControllerPvP").AddComponent<ControllerPvP>();
        // The self spawn points are at x = -6 and the enemy's at x = 6, with z = 0, 2 and 4 for i
        // = 0..2. The camera moves from (0,10,-12), where the main camera stands, to (0,8,-8).
        Host.ArenaPoints(c, i => new Vector3(-6, 0, 2 * i), i => new Vector3(6, 0, 2 * i), Quaternion.identity, new Vector3(0, 10, -12), new Vector3(0, 8, -8), Host.F(input["leftSecs"]));
        scene.controller = c;
        return scene;
    }

    // Frames until the fight has begun: the controller is up, not paused, and the player has an active warrior.
    public static void WaitForFight()
    {
        // 300 is the frame limit handed to Engine.RunUntil.
        Engine.RunUntil(() => ControllerPvP.Instance != null && !FightMgr.pause && FightMgr.Instance.activeWarrior != null, 300);
    }

    // An input file may name a base file and change some of its keys (the extra runs).
    public static JsonData Load(string file)
    {
        JsonData input = Host.Read(file);
        if (!input.ContainsKey("base"))
        {
            return input;
        }
        // The base name is resolved next to the overriding file. Each top-level key of the
        // override replaces the base's value whole, so nested objects are not merged: a base with
        // leftSecs 90 and an override holding base and leftSecs 30 gives leftSecs 30 and
        // everything else from the base.
        JsonData full = Host.Read(Path.Combine(Path.GetDirectoryName(file), (string)input["base"]));
        foreach (string key in input.Keys)
        {
            full[key] = input[key];
        }
        return full;
    }

    public static void Run(string file)
    {
        Host.NewScene();
        ArenaScene s = Setup(Load(file));
        ControllerPvP c = s.controller;
        Host.Print($"arena: leftSecs {c.leftSecs}, IsInNewCJYX {GameMode.IsInNewCJYX}, IsHeroJoinSeq {GameMode.IsHeroJoinSeq}");
        // The game's log is read here: the loading's is left out; then hits are summed; deaths, the result and problems shown.
        Host.Capture(WaitForFight);
        // Times printed by say are measured from the moment the fight began, not from the scene's
        // start.
        float t0 = Time.time;
        // The elapsed time is padded to six characters with one decimal, so 3.25 s prints as "
        // 3.3s".
        Action<string> say = text => Host.Print($"  {Time.time - t0,6:0.0}s {text}");
        Func<Warrior, string> hp = w => $"{w.name} {w.hp:0}/{w.maxHp:0}";
        Host.Print("loaded:");
        foreach (Warrior w in FightMgr.Instance.listSelfWarriorTeam.Concat(c.enemyWarriors))
        {
            Host.Print($"  team {w.team} {w.warriorCard.entry} {hp(w)}" + (w.warriorCard.isCaptain ? " captain" : "") + (w.isFarAway ? " (bench)" : $" at {w.transform.position}"));
        }
        Host.Print("fight (hits summed at the end):");
        // Sorted, so the hits report lists its attacker -> target keys alphabetically. Slot 0 of
        // the value holds the hit count and slot 1 the damage total.
        var hits = new SortedDictionary<string, float[]>();
        var helpers = new HashSet<Warrior>();
        // These are the last seen occupant of enemy slot 0 and the player's active warrior. Each
        // frame compares against them to report switches.
        Warrior enemy0 = c.enemyWarriors[0], active = FightMgr.Instance.activeWarrior;
        // Ends when the controller disables itself or after 20000 frames, whichever comes first.
        for (int frame = 0; frame < 20000 && c.enabled; frame++)
        {
            foreach (string line in Host.Capture(Engine.Step).Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("[log] [hit] "))
                {
                    // After the 12-character prefix, word 0 is the attacker, word 2 the target and
                    // word 3 the damage. For example, "A x B 12.5" adds one hit and 12.5 damage
                    // under "A -> B".
                    string[] p = line.Substring(12).Split(' ');
                    // The first hit of a pair stores a zeroed array through the assignment
                    // expression, so the later increments land in the dictionary.
                    float[] sum = hits.TryGetValue(p[0] + " -> " + p[2], out sum) ? sum : (hits[p[0] + " -> " + p[2]] = new float[2]);
                    sum[0]++;
                    sum[1] += float.Parse(p[3]);
                }
                else if (line.Contains("LevelTournament") || line.Contains("[dead]") || line.Contains("[ui] KO") || !line.StartsWith("[log]"))
                {
                    // Any other log line is dropped.
                    say(line.Replace("[log] ", ""));
                }
            }
            Warrior was0 = enemy0; // slot 0 before this frame
            if (c.enemyWarriors[0] != enemy0)
            {
                // The cause is labelled "death" only when the old occupant isDead, and "low hp"
                // otherwise.
                say($"enemy switch ({(enemy0.isDead ? "death" : "low hp")}) {hp(enemy0)} -> {hp(c.enemyWarriors[0])}");
                enemy0 = c.enemyWarriors[0];
            }
            if (FightMgr.Instance.activeWarrior != active)
            {
                say($"player brings in {hp(FightMgr.Instance.activeWarrior)} after {active.name}{(active.isDead ? " died" : "")}");
                active = FightMgr.Instance.activeWarrior;
            }
            foreach (Warrior w in c.enemyWarriors)
            {
                // The helpers set turns the flag into edges. Add succeeds only on the first frame
                // the flag is seen set, and Remove only on the first frame it is seen cleared.
                if (w.isCastingHelperSkill && helpers.Add(w))
                {
                    say($"bench {w.name} casts ultimate {w.spellFilter.ultimateSpell.spellId} as helper of {enemy0.name}");
                }
                else if (!w.isCastingHelperSkill && helpers.Remove(w))
                {
                    // When w equals enemy0, the bench warrior now holds slot 0.
                    say($"{w.name}'s helper callback: slot 0 {(was0.isDead ? "had died" : "alive")} ({hp(was0)}), {w.name} " + (w == enemy0 ? "switched in" : $"far away {w.isFarAway}"));
                }
            }
        }
        Host.Print("hits:");
        foreach (var pair in hits)
        {
            Host.Print($"  {pair.Key}: {pair.Value[0]} hits, {pair.Value[1]:0} damage");
        }
        Host.Print("Lua calls (SetPvPFinishState: isWinner, self entries, their hp, enemy entries, their hp, drawn):");
        foreach (LuaCall call in LuaSystem.Instance().calls.Where(k => !k.name.StartsWith("OnGameUnit")))
        {
            Host.Print("  " + call);
        }
        // The destroy runs under Capture, so the log lines it produces are not printed.
        Host.Capture(() => UnityEngine.Object.DestroyImmediate(c.gameObject)); // the scene closes
        // DefaultIfEmpty makes an empty panel list print as "none".
        Host.Print($"tournament: result {s.level.hasResult}, isWinner {s.level.isWinner}, combatTime {s.level.combatTime:0.0}, ended {s.level.ended}; panels open: {string.Join(", ", UIUtility.OpenPanels.DefaultIfEmpty("none"))}");
    }
}
