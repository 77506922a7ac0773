/*
 * Builds a friend-boss fight from JSON and prints a timeline of what happens in it. The boss gets
 * its template and InitFriendBoss stats. A ControllerFriendBoss gets a camera start point, three
 * self spawn points and one card list for both its queue and its full roster. Play steps the
 * engine while the controller is enabled, for at most 9000 frames, and tracks which warrior fills
 * each of the three slots. It parses each frame's captured log into first-time events, then
 * snapshots the living heroes' positions when ctl.finished first turns true. After the loop it
 * prints how far each has moved since, and the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class FriendbossScene
{
    public ControllerFriendBoss controller;
    public FriendBossCreature boss;
}

// The friend-boss fight: three hero slots fed from the file's queue against one boss.
public static class FriendbossJob
{
    public static FriendbossScene Setup(JsonData input)
    {
        Host.MainCamera(Host.Vec(input["camera"]));
        Host.UIRoot();
        // The camera start point takes both its position and its Euler rotation from the input.
        Transform camStart = Host.Point("CameraStartPos", Host.Vec(input["cameraStart"]["position"]));
        camStart.rotation = Quaternion.Euler(Host.Vec(input["cameraStart"]["euler"]));
        LevelLoader.Instance.CurLevel = new LevelBase();

        JsonData b = input["boss"];
        GameObject bossGo = Host.Unit("Boss", Host.Vec(b["position"]));
        FriendBossCreature boss = bossGo.AddComponent<FriendBossCreature>();
        boss.templateData = TemplateDict<int, CreatureTemplate>.GetTemplate((int)b["entry"]);
        // Play compares log words against boss.name, which is this object's name and is therefore
        // the template's name.
        bossGo.name = boss.templateData.name;
        boss.InitFriendBoss((int)b["combatPropId"], Host.F(b["hp"]), (int)b["level"], (string)b["icon"]);

        ControllerFriendBoss controller = new GameObject("ControllerFriendBoss").AddComponent<ControllerFriendBoss>();
        controller.boss = boss;
        controller.cameraStartPos = camStart;
        // There are exactly three slots, so "spawnPoints" must have at least three entries.
        controller.selfSpawnPoints = new Transform[3];
        for (int i = 0; i < 3; i++)
            controller.selfSpawnPoints[i] = Host.Point("SelfSpawn" + i, Host.Vec(input["spawnPoints"][i]));
        List<WarriorCard> cards = Host.Read<List<WarriorCard>>(input["cards"]);
        // The same card objects fill both the queue and the full roster.
        controller.selfWarriorsInQueue.AddRange(cards);
        controller.selfWarriorsAll.AddRange(cards);
        return new FriendbossScene { controller = controller, boss = boss };
    }

    public static void Run(string file)
    {
        Host.NewScene();
        Play(Setup(Host.Read(file)));
    }

    // The game's log lines of each frame are read back to tell spawns, hits, buffs and deaths.
    static void Play(FriendbossScene s)
    {
        ControllerFriendBoss ctl = s.controller;
        FriendBossCreature boss = s.boss;
        Host.Print(string.Format("boss {0}: combatProp {1}, hp {2:0}/{3:0}, level {4}, icon {5}; queue: {6}", boss.name, boss.combatPropId,
            boss.hp, boss.maxHp, boss.displayLevel, boss.icon.path, string.Join(", ", ctl.selfWarriorsInQueue.Select(c => c.name))));
        // seen[i] is the last warrior seen in slot i. A change means a first spawn when the entry
        // was null, and a refill otherwise.
        Warrior[] seen = new Warrior[3];
        // Maps a warrior's name to the time it entered a slot, so buff lines can show the delay
        // since spawning. Warriors with the same name share one entry.
        Dictionary<string, float> spawned = new Dictionary<string, float>();
        // Event keys already printed, so that each such event prints only once.
        HashSet<string> shown = new HashSet<string>();
        Dictionary<Warrior, Vector3> endPos = null;
        float endTime = 0f;
        int frames = 0;
        // The post-increment allows at most 30 * 300 = 9000 steps.
        while (ctl.enabled && frames++ < 30 * 300)
        {
            string[] lines = Host.Capture(Engine.Step).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            string t = string.Format("t={0,5:0.00}", Time.time);
            for (int i = 0; i < 3; i++)
            {
                Warrior w = ctl.selfWarriors[i].curWarrior;
                if (w == null || w == seen[i])
                    continue;
                Host.Print(string.Format("{0} slot {1}: {2} {3} {4}, {5:0.0} from the boss; queue left {6}", t, i, w.name, seen[i] == null
                    ? "spawns at" : "refills the slot of " + seen[i].name + " at its spot", w.transform.position, Dist(w, boss),
                    ctl.selfWarriorsInQueue.Count));
                seen[i] = w;
                spawned[w.name] = Time.time;
            }
            // A prologue cast is detected when the warrior's current normal spell is its prologue
            // spell. It is printed once per warrior name.
            foreach (Warrior w in seen.Where(w => w != null && w.spellFilter.prologueSpell != null && w.curNormalSpells.current == w.spellFilter.prologueSpell))
            {
                if (shown.Add("prologue " + w.name))
                    Host.Print(string.Format("{0} {1} casts its prologue spell {2}", t, w.name, w.spellFilter.prologueSpell.spellId));
            }
            foreach (string line in lines)
            {
                // Padding with six dashes keeps indexes 2 and 4 inside the array for any non-empty
                // line, and index 7 for any [hit] line of two or more words.
                string[] word = (line + " - - - - - -").Split(' ');
                // by is the slotted hero whose name is word 2, or null.
                Warrior by = seen.FirstOrDefault(w => w != null && w.name == word[2]);
                // A hero's hit on the boss counts as "walked to the boss" only within 3 units, and
                // only the first such hit per hero is printed.
                if (word[1] == "[hit]" && word[4] == boss.name && by != null && Dist(by, boss) <= 3f && shown.Add("hit " + by.name))
                    Host.Print(string.Format("{0} {1} walked to the boss and hits it: {2} {3} {4}", t, by.name, word[5], word[6], word[7]));
                else if (word[1] == "[hit]" && word[2] == boss.name && shown.Add("boss hits " + word[4]))
                    Host.Print(string.Format("{0} the boss hits {1}: {2} {3} {4}", t, word[4], word[5], word[6], word[7]));
                else if (word[1] == "[buff]" && by != null)
                    Host.Print(string.Format("{0} {1} casts its buff spell {2}, {3:0.00} s after spawning", t, by.name, word[4],
                        Time.time - spawned[by.name]));
                else if (word[1] == "[dead]")
                    Host.Print(string.Format("{0} {1} dies", t, word[2]));
                else if (word[0] != "[log]" && shown.Add(line))
                    Host.Print(t + " " + line);
            }
            // endPos stays null until the first frame with finished set, so the snapshot and end
            // line happen once.
            if (ctl.finished && endPos == null)
            {
                endTime = Time.time;
                endPos = seen.Where(w => w != null && !w.isDead).ToDictionary(w => w, w => w.transform.position);
                Host.Print(string.Format("{0} the end: boss.isDead {1}, living heroes {2}, queue {3}", t, boss.isDead, endPos.Count,
                    ctl.selfWarriorsInQueue.Count));
            }
        }
        // When the controller never finished, the empty dictionary prints no lines.
        foreach (var pair in endPos ?? new Dictionary<Warrior, Vector3>())
            Host.Print(string.Format("  {0} stopped: moved {1:0.00} since the end", pair.Key.name, Vector3.Distance(pair.Key.transform.position, pair.Value)));
        Host.Print(string.Format("t={0,5:0.00} controller enabled {1}, {2:0.00} s after the end ({3} frames); FriendBossFightPanel shown {4}",
            Time.time, ctl.enabled, Time.time - endTime, frames, UIUtility.IsPanelShown("FriendBossFightPanel")));
        // WIN requires boss.isDead. Damage is the controller's starting hp minus the boss's
        // current hp, for example 5000 - 3200 = 1800.
        Host.Print(string.Format("result: {0}, damage dealt {1:0} (bossOriginHp {2:0} - boss.hp {3:0}), finished {4}",
            boss.isDead ? "WIN" : "LOSS", ctl.bossOriginHp - boss.hp, ctl.bossOriginHp, boss.hp, ctl.finished));
    }

    static float Dist(GameUnit a, GameUnit b)
    {
        return Vector3.Distance(a.transform.position, b.transform.position);
    }
}
