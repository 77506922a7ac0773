/*
 * Builds a scene of assorted creature kinds from JSON rows plus one loaded player warrior, then
 * walks that warrior through scripted encounters, printing timed outcomes. Setup creates each
 * row's component by type name, fills its public members by reflection through Fill, and applies
 * per-kind extras. Run drives each scene by setting the warrior controller's target or destination
 * and waiting with Until, which turns seconds into a frame limit. Run looks up units by fixed
 * names such as "Warlord", "Captain", "Grunt", "BombA" and "Piggy", so the input must hold rows
 * with those names and kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

// The exp stage's drop script.
public class DropReceiver : MonoBehaviour
{
    /// <summary>
    /// Counts the DropOneItem calls on this object.
    /// </summary>
    public int drops;

    void DropOneItem()
    {
        GameUnit u = GetComponent<GameUnit>();
        // The pre-increment numbers the first drop #1.
        Host.Print("  drop #" + ++drops + " from " + name + ", hp lost before this hit " + (u.maxHp - u.hp));
    }
}

public static class MonstersJob
{
    // The level's monsters by name; the loaded warrior is FightMgr.Instance.activeWarrior.
    public static Dictionary<string, GameUnit> Setup(JsonData input)
    {
        Host.MainCamera(new Vector3(0f, 12f, -16f));
        Host.UIRoot();
        var units = new Dictionary<string, GameUnit>();
        foreach (JsonData row in input["creatures"])
        {
            // Every unit's avatar is a copy of the "Avatars/blank" resource.
            GameObject go = Host.Unit((string)row["name"], Host.Vec(row["at"]), "Avatars/blank");
            go.SetActive(false); // fields are set before the scripts wake, as a scene loads them
            // The kind is a type name looked up in the assembly that defines GameUnit.
            GameUnit unit = (GameUnit)go.AddComponent(typeof(GameUnit).Assembly.GetType((string)row["kind"]));
            Fill(unit, row);
            if (unit is Creature)
                ((Creature)unit).templateData = TemplateDict<int, CreatureTemplate>.GetTemplate((int)row["template"]);
            if (unit is ExpStageCreature)
                go.AddComponent<DropReceiver>();
            // The "init" array is combatPropId, hp, level and icon, in that order, for both pets
            // and friend bosses.
            JsonData a = row.Keys.Contains("init") ? row["init"] : null; // the loader's set-up
            if (unit is CreaturePet)
                ((CreaturePet)unit).InitCreaturePet((int)a[0], Host.F(a[1]), (int)a[2], (string)a[3]);
            if (unit is FriendBossCreature)
                ((FriendBossCreature)unit).InitFriendBoss((int)a[0], Host.F(a[1]), (int)a[2], (string)a[3]);
            // A row with a "wave" key stays inactive; Run activates the Charger this way.
            go.SetActive(!row.Keys.Contains("wave")); // a wave's creature waits for its spawn
            // Units are keyed by object name, so a later row with the same name replaces the
            // earlier one.
            units[go.name] = unit;
        }
        // The load callback binds combat data from the card at factor 1, joins the Player team and
        // becomes the active warrior. Up to 10 frames are waited for this, plus one more step.
        WarriorLoader.LoadWarriorAsync(Host.Read<WarriorCard>(input["warrior"]), Host.Vec(input["warriorAt"]), Quaternion.identity, w =>
        {
            w.BindCombatData(GameUnitCombatData.FromCard(w.warriorCard, 1f));
            w.team = (int)CombatUnitTeams.Player;
            FightMgr.Instance.activeWarrior = w;
        });
        Engine.RunUntil(() => FightMgr.Instance.activeWarrior != null, 10);
        Engine.Step();
        return units;
    }

    // Sets the public fields and properties the row names; an object value becomes a component (a spell).
    static void Fill(Component c, JsonData row)
    {
        // Each key is matched first to a public field, then to a writable property. Unknown keys,
        // such as "kind" when no member has that name, and string-typed members are skipped.
        foreach (string key in row.Keys)
        {
            var f = c.GetType().GetField(key);
            var p = f == null ? c.GetType().GetProperty(key) : null;
            Type t = f != null ? f.FieldType : p != null && p.CanWrite ? p.PropertyType : null;
            if (t == null || t == typeof(string))
                continue;
            // A Component-typed member gets a new component on the same object, filled recursively
            // from the nested object. Enums are set from an int, and other values go through
            // Host.F and Convert.ChangeType, so 3 becomes the int 3.
            object v = typeof(Component).IsAssignableFrom(t) ? c.gameObject.AddComponent(t)
                : t.IsEnum ? Enum.ToObject(t, (int)row[key]) : Convert.ChangeType(Host.F(row[key]), t);
            if (v is Component)
                Fill((Component)v, row[key]);
            if (f != null)
                f.SetValue(c, v);
            else
                p.SetValue(c, v);
        }
    }

    public static bool Until(Func<bool> done, float seconds)
    {
        // The frame limit is truncated: with a frameTime of 0.02, 10 s gives 500 frames. The
        // condition is evaluated again for the result.
        Engine.RunUntil(done, (int)(seconds / Engine.frameTime));
        return done();
    }

    static void Say(string format, params object[] args)
    {
        // The time is padded to six characters, so 3.4 s prints as "  3.40s  ".
        Host.Print(Time.time.ToString("0.00").PadLeft(6) + "s  " + string.Format(format, args));
    }

    static void Stats(GameUnit u)
    {
        GameUnitCombatData d = u.combatData;
        Creature c = u as Creature;
        // Units that are not Creatures show "-" in the template column.
        Host.Print(string.Format("  {0,-9} {1,-18} {2,-10} team {3} hp {4}/{5} dmg {6} armor {7} hit {8} gauge {9} recover {10}", u.name, u.GetType().Name,
            c != null ? c.templateData.name + " r" + c.templateData.rank : "-", u.team, d.hp, d.maxHp, d.damage, d.armor, d.hit, d.maxWeakarmor, u.weakArmorRecover));
    }

    static void Gone(GameUnit u, string name)
    {
        // The u == null check uses Unity's overloaded equality, which turns true once the object
        // is destroyed. Dead reports are counted as Lua calls whose first argument is this exact
        // unit.
        Until(() => u == null, 10);
        Say("{0} destroyed; reported dead {1} time(s)", name, Host.LuaCalls("OnGameUnitDead", u).Count());
    }

    public static void Run(string file)
    {
        Host.NewScene();
        JsonData input = Host.Read(file);
        var units = Setup(input);
        Warrior hero = FightMgr.Instance.activeWarrior;
        WarriorController ctl = hero.GetWarriorController();
        UIScreen battle = UIUtility.GetScreen(ScreenType.SCREEN_BATTLE);
        Host.Print("== monsters (template tables; base defaults where none)");
        foreach (GameUnit u in units.Values.Where(u => u.gameObject.activeSelf))
            Stats(u);
        Host.Print("  icons: Wolf " + ((CreaturePet)units["Wolf"]).icon.path + ", Ogre " + ((FriendBossCreature)units["Ogre"]).icon.path);

        Host.Print("== the boss appears");
        Creature boss = (Creature)units["Warlord"];
        boss.ShowBossEffect((int)input["bossType"]); // as the level does on the boss's spawn
        // Prints twice: once straight after the effect starts, then again after waiting up to 10 s
        // for the battle screen to show.
        for (int i = 0; i < 2; i++, Until(() => battle.visible, 10))
            Say("real {0:0.00}s: battle screen visible {1}, joystick hidden {2}, timeScale {3}", Time.realtimeSinceStartup, battle.visible, KofJoystickEvent.isForceHide, Time.timeScale);

        Host.Print("== weapons onto the elite's bind points");
        GameObject avatar = units["Captain"].transform.Find("Avatar").gameObject;
        ((Creature)units["Captain"]).LoadWeaponForAvatar(avatar); // as the loader does once the avatar is in
        // Three frames run before each bind point's first child is read.
        Engine.Run(3);
        foreach (string bind in new[] { "weapon_R", "weapon_L" })
            Say("{0} holds {1}", bind, avatar.transform.FindRecursively(bind).GetChild(0).name);

        Host.Print("== the hero kills the grunt; its dead spell is cast at the active warrior");
        float hp0 = hero.hp;
        ctl.target = units["Grunt"];
        // The grunt's dead spell is detected by the hero's hp dropping below its value before the
        // fight.
        Until(() => hero.hp < hp0, 10);
        Say("hero hp {0} -> {1}", hp0, hero.hp);

        Host.Print("== the hero breaks the boss's gauge");
        ctl.target = boss;
        Until(() => boss.isWeak, 20);
        Say("weak {0}, gauge {1}, animation {2}, message \"{3}\"", boss.isWeak, boss.weakarmor, boss.animator.currentState, VoiceoverLablePanel.instance.text);
        // Runs while the boss stays weak, for at most 1000 frames. ticks counts the frames in
        // which the gauge changed, and the third change triggers the pause.
        for (int ticks = 0, frames = 0; boss.isWeak && frames < 1000; frames++)
        {
            float before = boss.weakarmor;
            Engine.Step();
            if (!boss.isWeak)
                Say("out of the weak state: gauge {0}, weak {1}", boss.weakarmor, boss.isWeak);
            else if (boss.weakarmor != before)
                Say("recovery +{0} -> {1}{2}", boss.weakarmor - before, boss.weakarmor, boss.stun ? " (stunned: half)" : "");
            if (boss.weakarmor != before && ++ticks == 3)
            {
                FightMgr.pause = true; // the pause menu
                // These are 2.5 s worth of frames with FightMgr.pause set.
                Engine.Run((int)(2.5f / Engine.frameTime));
                FightMgr.pause = false;
                Say("paused 2.5 s: gauge stayed {0}", boss.weakarmor);
                ctl.SetDestPoint(hero.transform.position + Vector3.right * 6f, true); // called off
            }
        }
        Say("weak {0}, animation {1}, stunned while standing up {2}, message shown {3}", boss.isWeak, boss.animator.currentState, boss.stun, UIUtility.IsPanelShown(VoiceoverLablePanel.PanelName));

        foreach (GameUnit bomb in new[] { units["BombA"], units["BombB"] })
        {
            string name = bomb.name;
            Host.Print("== " + name + (bomb.triggerRadius > 0 ? ": the hero walks into its trigger" : ": the hero hits its shield"));
            hp0 = hero.hp;
            // A bomb with a positive triggerRadius is approached; one without is attacked.
            if (bomb.triggerRadius > 0)
                ctl.SetDestPoint(bomb.transform.position, true);
            else
                ctl.target = bomb;
            // The bomb has fired once its current normal spell is set.
            Until(() => bomb.curNormalSpells.current != null, 10);
            Say("fired at {0:0.0} m: its hp {1}/{2}, hero hp {3} -> {4}", Vector3.Distance(hero.transform.position, bomb.transform.position), bomb.hp, bomb.maxHp, hp0, hero.hp);
            Gone(bomb, name);
        }

        Host.Print("== the charged creature's wave spawns");
        GameUnit charger = units["Charger"];
        // The charger's row carried "wave", so it was inactive until now.
        charger.gameObject.SetActive(true);
        Engine.Step();
        Say("spawned, delayTime {0}", ((CreatureCharged)charger).delayTime);
        Stats(charger);
        hp0 = hero.hp;
        Until(() => charger.curNormalSpells.current != null, 10);
        Say("cast: hero hp {0} -> {1}", hp0, hero.hp);
        Gone(charger, "Charger");

        Host.Print("== damage objects");
        DamageObject barricade = (DamageObject)units["Barricade"];
        barricade.onDestroy = () => Say("Barricade dead: onDestroy");
        ctl.target = barricade;
        // The barricade is first flagged as destroyed and then removed as an object, each wait
        // allowing up to 10 s.
        Until(() => barricade.destroyed, 10);
        Until(() => barricade == null, 10);
        Say("Barricade removed");
        DamageObject banner = (DamageObject)units["Banner"];
        ctl.target = banner;
        // The banner is done once it records an attacker in lastGetDmgFrom.
        Until(() => banner.lastGetDmgFrom != null, 10);
        Say("Banner hit by {0}: dead {1}, hp {2}", banner.lastGetDmgFrom.name, banner.isDead, banner.hp);

        Host.Print("== the exp-stage creature rolls a drop once per band of lost hp");
        ExpStageCreature piggy = (ExpStageCreature)units["Piggy"];
        // The band size is maxHp * HpDamagePercent / 100, so 1000 hp at 10 percent gives bands of
        // 100 hp.
        Host.Print("  bands of " + piggy.maxHp * piggy.HpDamagePercent / 100 + " hp, drop rate " + piggy.DropRate + "%");
        ctl.target = piggy;
        Until(() => piggy.isDead, 20);
        Say("drops {0}", piggy.GetComponent<DropReceiver>().drops);
    }
}
