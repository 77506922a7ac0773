using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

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
        LevelLoader.Instance.CurLevel = scene.level;
        foreach (string side in new[] { "self", "enemy" })
        {
            var team = new FightTeam();
            foreach (JsonData card in input[side])
            {
                team.warriors.Add(Host.Read<WarriorCard>(card));
            }
            (side == "self" ? FightMgr.Instance.listSelfTeam : FightMgr.Instance.listEnemyTeam).Add(team);
        }
        GameMode.IsInNewCJYX = (bool)input["IsInNewCJYX"];
        GameMode.IsHeroJoinSeq = (bool)input["IsHeroJoinSeq"];
        var c = new GameObject("ControllerPvP").AddComponent<ControllerPvP>();
        c.selfSpawnPoints = new Transform[3];
        c.enemySpawnPoints = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            c.selfSpawnPoints[i] = Host.Point("SelfSpawn" + i, new Vector3(-6, 0, 2 * i));
            c.enemySpawnPoints[i] = Host.Point("EnemySpawn" + i, new Vector3(6, 0, 2 * i));
        }
        c.cameraStartPoint = Host.Point("CameraStart", new Vector3(0, 10, -12));
        c.cameraStopPoint = Host.Point("CameraStop", new Vector3(0, 8, -8));
        c.leftSecs = Host.F(input["leftSecs"]);
        scene.controller = c;
        return scene;
    }

    // An input file may name a base file and change some of its keys (the extra runs).
    public static JsonData Load(string file)
    {
        JsonData input = Host.Read(file);
        if (!input.ContainsKey("base"))
        {
            return input;
        }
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
        // The game's log is read here: hits are summed; deaths, the result and problems shown.
        TextWriter stdout = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Engine.RunUntil(() => ControllerPvP.Instance != null && !FightMgr.pause && FightMgr.Instance.activeWarrior != null, 300);
        float t0 = Time.time;
        Action<string> say = text => stdout.WriteLine($"  {Time.time - t0,6:0.0}s {text}");
        Func<Warrior, string> hp = w => $"{w.name} {w.hp:0}/{w.maxHp:0}";
        stdout.WriteLine("loaded:");
        foreach (Warrior w in FightMgr.Instance.listSelfWarriorTeam.Concat(c.enemyWarriors))
        {
            stdout.WriteLine($"  team {w.team} {w.warriorCard.entry} {hp(w)}" + (w.warriorCard.isCaptain ? " captain" : "") + (w.isFarAway ? " (bench)" : $" at {w.transform.position}"));
        }
        stdout.WriteLine("fight (hits summed at the end):");
        var hits = new SortedDictionary<string, float[]>();
        var helpers = new HashSet<Warrior>();
        Warrior enemy0 = c.enemyWarriors[0], active = FightMgr.Instance.activeWarrior;
        for (int frame = 0; frame < 20000 && c.enabled; frame++)
        {
            log.GetStringBuilder().Clear();
            Engine.Step();
            foreach (string line in log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("[log] [hit] "))
                {
                    string[] p = line.Substring(12).Split(' ');
                    float[] sum = hits.TryGetValue(p[0] + " -> " + p[2], out sum) ? sum : (hits[p[0] + " -> " + p[2]] = new float[2]);
                    sum[0]++;
                    sum[1] += float.Parse(p[3]);
                }
                else if (line.Contains("LevelTournament") || line.Contains("[dead]") || line.Contains("[ui] KO") || !line.StartsWith("[log]"))
                {
                    say(line.Replace("[log] ", ""));
                }
            }
            if (c.enemyWarriors[0] != enemy0)
            {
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
                if (w.isCastingHelperSkill && helpers.Add(w))
                {
                    say($"bench {w.name} casts ultimate {w.spellFilter.ultimateSpell.spellId} as helper of {enemy0.name}");
                }
                else if (!w.isCastingHelperSkill && helpers.Remove(w))
                {
                    say($"{w.name}'s helper callback: " + (w == enemy0 ? "slot 0 had died, switched in" : $"slot 0 alive ({hp(enemy0)}), {w.name} far away {w.isFarAway}"));
                }
            }
        }
        Console.SetOut(stdout);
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
        Host.Print($"tournament: result {s.level.hasResult}, isWinner {s.level.isWinner}, combatTime {s.level.combatTime:0.0}, ended {s.level.ended}; panels open: {string.Join(", ", UIUtility.OpenPanels)}");
    }
}
