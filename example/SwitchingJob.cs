/*
 * Builds a level and one warrior per JSON fighter, then runs ControllerUtility's switch, cooldown,
 * hp-resume, next-level carry and target-marking calls and prints each result. Setup writes the
 * file's hp and rage into the level's combat data before the warriors load and bind it, with the
 * fight paused. Run reads and edits that data through the level by card, and needs at least two
 * fighters.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

public class SwitchingScene
{
    public LevelBase level;
    public WarriorCard[] cards;
    public Warrior[] warriors;
}

// ControllerUtility's switching and level-carry rules on warriors loaded from the file's cards.
public static class SwitchingJob
{
    // The cards' carried hp (fraction) and rage come from the file; the fight is held (FightMgr.pause).
    public static SwitchingScene Setup(JsonData input)
    {
        Host.MainCamera(new Vector3(0, 10, -12));
        Host.UIRoot();
        var s = new SwitchingScene { level = new LevelBase() };
        LevelLoader.Instance.CurLevel = s.level;
        JsonData fighters = input["fighters"];
        s.cards = new WarriorCard[fighters.Count];
        s.warriors = new Warrior[fighters.Count];
        for (int i = 0; i < fighters.Count; i++)
        {
            // Copied per iteration because the load callback runs later; capturing i would see the
            // loop's final value.
            int n = i;
            WarriorCard card = s.cards[i] = Host.Read<WarriorCard>(fighters[i]["card"]);
            GameUnitCombatData data = s.level.GetWarriorCombatData(card);
            // The file gives hp as a fraction of maxHp: maxHp 1200 with hp 0.25 gives 300.
            data.hp = data.maxHp * Host.F(fighters[i]["hp"]);
            data.ragePoint = (int)fighters[i]["rage"];
            WarriorLoader.LoadWarriorAsync(card, new Vector3(2 * i, 0, 0), Quaternion.identity, w =>
            {
                // Binds the level's combat data for this card, given the file's hp and rage above.
                w.BindCombatData(s.level.GetWarriorCombatData(card));
                w.team = 0;
                s.warriors[n] = w;
            });
        }
        FightMgr.pause = true;
        // Waits, with a limit of 30, until every slot holds a warrior whose HUD panel exists.
        Engine.RunUntil(() => s.warriors.All(w => w != null && w.hudTarget.hudPanel != null), 30);
        foreach (Warrior w in s.warriors)
        {
            // Carry matches floating texts to a warrior by this panel name.
            w.hudTarget.hudPanel.name = "hud of " + w.name;
        }
        return s;
    }

    public static void Run(string file)
    {
        Host.NewScene();
        JsonData input = Host.Read(file);
        SwitchingScene s = Setup(input);
        WarriorCard[] cards = s.cards;
        Warrior[] w = s.warriors;
        // Reads the card's combat data through the level each time, so the edits below reach the
        // data Setup filled.
        Func<int, GameUnitCombatData> data = i => s.level.GetWarriorCombatData(cards[i]);
        Host.Print("loaded:");
        for (int i = 0; i < w.Length; i++)
        {
            WarriorFinalProperty p = cards[i].finalProperty;
            Host.Print($"  {i} {w[i].name}: hp {w[i].hp:0}/{w[i].maxHp:0}, rage {data(i).ragePoint}; card: cooldown {p.cooldown}, hpRechange {p.hpRechange}, ragePoint {p.ragePoint}");
        }
        // With three fighters A, B and C, B is active and C's card counts as switched out.
        Warrior active = w[w.Length - 2];
        WarriorCard switchedOut = cards[cards.Length - 1];
        Action<string, bool, WarriorCard[]> tryAuto = (what, on, list) =>
        {
            var (r, picked) = TryAuto(on, active, list);
            Host.Print($"  {what}: {r}, picked {picked?.name ?? "nothing"}");
        };
        Host.Print($"TryAutoSwitch, active {active.name} (index {w.Length - 2}):");
        // C's card goes on switch cooldown before the first try, so every try runs with one card
        // on cooldown.
        ControllerUtility.SetWarriorSwitchCD(switchedOut);
        Host.Print($"  ({switchedOut.name} switched out just now: switch cooldown {ControllerUtility.GetWarriorSwitchCD(switchedOut):0.0}s)");
        tryAuto($"{active.name} at {active.hp / active.maxHp * 100:0}% hp", true, cards);
        // The first card's hp is saved and put back, so the no-hp case does not carry into the
        // later tries.
        float keep = data(0).hp;
        data(0).hp = 0;
        tryAuto($"{cards[0].name} with no hp left", true, cards);
        data(0).hp = keep;
        // The active hp is set directly: maxHp 2000 gives 600 here and 200 for the switching-off
        // try.
        active.hp = active.maxHp * 0.3f;
        tryAuto($"{active.name} at 30% hp", true, cards);
        active.hp = active.maxHp * 0.1f;
        tryAuto("switching off", false, cards);
        tryAuto($"{active.name}'s card not in the list", true, cards.Where(c => c != active.warriorCard).ToArray());
        active.spellFilter.ultimateSpell.Cast(null);
        tryAuto($"{active.name} in ultimate speed ({active.inUltimateSpeed})", true, cards);

        Host.Print("switch cooldown (10 - 0.004 x cooldown, less the time since SetWarriorSwitchCD):");
        // All cooldowns are set in one frame, so each printed value is measured from the same
        // moment.
        foreach (WarriorCard c in cards)
        {
            ControllerUtility.SetWarriorSwitchCD(c);
        }
        foreach (float secs in new[] { 0f, 3f, 7f })
        {
            // The waits add up: 0, then 3 s, then 7 s more, so the readings come at about 0, 3 and
            // 10 s; with a 0.02 s frame, 3 s is 150 frames.
            Engine.Run((int)Math.Round(secs / Engine.frameTime));
            Host.Print($"  after {Time.time - data(0).lastAttend,4:0.0}s: " + string.Join(", ", cards.Select(c => $"{c.name} {ControllerUtility.GetWarriorSwitchCD(c):0.0}")));
        }

        float before = w[0].hp;
        ControllerUtility.ResumeWarriorHpOnSwitch(w[0]);
        Host.Print($"ResumeWarriorHpOnSwitch {w[0].name}: {before:0} -> {w[0].hp:0}");

        active.hp = 0;
        Host.Print($"{active.name} falls (hp 0, dead {active.isDead})");
        float k = Host.F(input["resumeCoefficient"]);
        Carry($"ResumeWarriorHpOnEnterNextLevel(coefficient {k}):", s, true, i => $"hp {w[i].hp:0}/{w[i].maxHp:0}", () => ControllerUtility.ResumeWarriorHpOnEnterNextLevel(w, cards, k));
        Carry("AddRagePointOnEnterNextLevel:", s, false, i => $"rage {data(i).ragePoint}", () => ControllerUtility.AddRagePointOnEnterNextLevel(w, cards));

        Host.Print($"UpdateTargetMarking, active {w[0].name}:");
        // Each call gets the previous return back, so the second target's call is passed the first
        // one's result.
        GameUnit marked = null;
        foreach (Warrior target in new[] { w[1], w[w.Length - 1] })
        {
            w[0].GetWarriorController().target = target;
            marked = ControllerUtility.UpdateTargetMarking(w[0], marked);
            Host.Print($"  target {target.name}: returns {marked?.name ?? "nothing"}; " + string.Join(", ", w.Select(x => x.name + " " + (x.GetComponent<PPEffectTarget>()?.effectType.ToString() ?? "-"))));
        }
    }

    // ControllerUtility.TryAutoSwitch with a switch call that takes the card it is given: its answer, and that card (or null).
    public static (bool, WarriorCard) TryAuto(bool on, Warrior active, WarriorCard[] list)
    {
        // Stays null when TryAutoSwitch never calls the delegate, which accepts any card by
        // returning true.
        WarriorCard picked = null;
        return (ControllerUtility.TryAutoSwitch(on, active, list, c => { picked = c; return true; }), picked);
    }

    // Runs a carry-over call and prints each fighter before and after, its floating texts (and heal effects).
    static void Carry(string title, SwitchingScene s, bool heal, Func<int, string> state, Action call)
    {
        Host.Print(title);
        string[] before = Enumerable.Range(0, s.warriors.Length).Select(state).ToArray();
        // Texts already present are skipped below, so only those added by the call and the two
        // frames are listed.
        int texts = HudFloatingText.Instance.texts.Count;
        call();
        Engine.Run(2);
        for (int i = 0; i < s.warriors.Length; i++)
        {
            Warrior w = s.warriors[i];
            var shown = HudFloatingText.Instance.texts.Skip(texts).Where(t => t.target == w.hudTarget.hudPanel.name).Select(t => $"\"{t.text}\"");
            int effects = w.GetComponentsInChildren<Transform>(true).Count(t => t.name == "eff_21703701");
            Host.Print($"  {w.name}: {before[i]} -> {state(i)}, text {string.Join(" ", shown.DefaultIfEmpty("none"))}" + (heal ? $", heal effects {effects}" : ""));
        }
    }
}
