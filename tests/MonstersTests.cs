/*
 * Builds monsters from JSON with MonstersJob and checks their stats, weak state, experience drops
 * and bomb behaviour. Setup returns the units by name and places a hero as the active warrior.
 * Input wraps creature rows with a spell-less hero, so only the creatures act. MonstersJob.Until
 * runs the engine until a condition holds within the given limit and reports whether it did.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class MonstersTests
{
    // A hero with no spells (it casts nothing by itself) and the given creature rows.
    static JsonData Input(string creatures)
    {
        return JsonMapper.ToObject("{'warrior': {'name': 'Hero', 'finalProperty': {'maxHp': 3000, 'damage': 300, 'armor': 10}}, 'warriorAt': [0, 0, 0], 'creatures': [" + creatures + "]}");
    }

    [Fact]
    public void JobStatsFromTemplatesAndDeadSpellAtTheActiveWarrior()
    {
        Host.NewScene();
        var units = MonstersJob.Setup(Host.Read("monsters.json"));
        Warrior hero = FightMgr.Instance.activeWarrior;
        Assert.Equal(9000f, units["Warlord"].maxHp);
        Assert.Equal(40, units["Warlord"].weakArmorRecover);
        Assert.Equal(100f, units["Grunt"].maxHp);
        Assert.Equal(float.MaxValue, units["Banner"].hp);
        Assert.Equal(200f, units["Wolf"].hp);
        ((CreaturePet)units["Wolf"]).InitCreaturePet(2003, 500f, 4, "Icons/pet_wolf");
        Assert.Equal(9000f, units["Wolf"].maxHp);
        Assert.Equal(40, units["Wolf"].weakArmorRecover);

        hero.GetWarriorController().target = units["Grunt"];
        Assert.True(MonstersJob.Until(() => units["Grunt"].isDead, 5));
        Assert.True(MonstersJob.Until(() => hero.hp < hero.maxHp, 2));
        // Killing the Grunt makes its death spell hit the active hero for 25.
        Assert.Equal(3000f - 25f, hero.hp);
    }

    [Fact]
    public void WeakStateOnlyForEliteOrBossEntersAtZeroAndLeavesPastTheMaximum()
    {
        Host.NewScene();
        var units = MonstersJob.Setup(Input(
            "{'kind': 'Creature', 'name': 'Normal', 'template': 1001, 'combatPropId': 2003, 'at': [20, 0, 0]}," +
            "{'kind': 'Creature', 'name': 'Elite', 'template': 1002, 'combatPropId': 2002, 'at': [0, 0, 20]}," +
            "{'kind': 'Creature', 'name': 'Boss', 'template': 1003, 'combatPropId': 2003, 'at': [-20, 0, 0]}"));
        GameUnit normal = units["Normal"], elite = units["Elite"], boss = units["Boss"];

        // A normal creature never turns weak, and a negative value is reset to the maximum of 300.
        normal.weakarmor = -10f;
        Assert.False(normal.isWeak);
        Assert.Equal(300f, normal.weakarmor);

        elite.weakarmor = 0f;
        Assert.True(elite.isWeak);

        boss.weakarmor = 1f;
        Assert.False(boss.isWeak);
        // The boss enters weak at or below zero, is clamped to 0 and plays Palsy. Setting a
        // negative value again does not fire GLOnWeakBegin a second time. The count of 2 is the
        // elite's first entry plus the boss's.
        boss.weakarmor = -20f;
        Assert.True(boss.isWeak);
        Assert.Equal(0f, boss.weakarmor);
        Assert.Equal("Palsy", boss.animator.currentState);
        boss.weakarmor = -5f;
        Assert.Equal(2, Host.LuaCalls("GLOnWeakBegin").Count());
        // A value of 300 keeps the boss weak. Only 301, past the maximum, ends it, clamping to 300
        // and playing Standup.
        boss.weakarmor = 300f;
        Assert.True(boss.isWeak);
        boss.weakarmor = 301f;
        Assert.False(boss.isWeak);
        Assert.Equal(300f, boss.weakarmor);
        Assert.Equal("Standup", boss.animator.currentState);
    }

    [Fact]
    public void ExpStageRollsOncePerBandOfHpLostBeforeTheHit()
    {
        Host.NewScene();
        var units = MonstersJob.Setup(Input(
            "{'kind': 'ExpStageCreature', 'name': 'Small', 'template': 1001, 'combatPropId': 2004, 'at': [20, 0, 0], 'HpDamagePercent': 20, 'DropRate': 100}," +
            "{'kind': 'ExpStageCreature', 'name': 'Big', 'template': 1001, 'combatPropId': 2003, 'at': [-20, 0, 0], 'HpDamagePercent': 5, 'DropRate': 100}"));
        // Bands of 600: a roll once the hp lost before a hit is past 600, 1200, 1800, 2400.
        GameUnit small = units["Small"];
        // Small loses 270 per hit. Before hits 4, 6, 8 and 10 it has lost 810, 1350, 1890 and
        // 2430, and each of these is the first past a new band.
        int[] expected = { 0, 0, 0, 1, 1, 2, 2, 3, 3, 4 };
        foreach (int drops in expected)
        {
            small.GetDamage(null, 270f, 0);
            Assert.Equal(drops, small.GetComponent<DropReceiver>().drops);
        }
        // Bands of 450: a hit that passes several bands still rolls only once.
        GameUnit big = units["Big"];
        for (int i = 0; i < 3; i++)
            big.GetDamage(null, 2000f, 0);
        // Big's hits start with 0, 2000 and 4000 lost. The second and third hits each pass several
        // bands of 450, yet each rolls once, giving 2.
        Assert.Equal(2, big.GetComponent<DropReceiver>().drops);
    }

    [Fact]
    public void BombFiresOnceThroughShieldOrTriggerAndIsReportedDeadAfterItsDelay()
    {
        Host.NewScene();
        var units = MonstersJob.Setup(Input(
            "{'kind': 'CreatureBomb', 'name': 'Bomb', 'template': 1001, 'combatPropId': 2007, 'at': [2, 0, 0], 'triggerRadius': 1, 'eTeam': 2, 'deaddelay': 3," +
            " 'SpellCast': {'ratio': 2, 'range': 4}}"));
        Warrior hero = FightMgr.Instance.activeWarrior;
        GameUnit bomb = units["Bomb"];
        bomb.GetDamage(hero, 100f, 0);
        bomb.GetDamage(hero, 100f, 0);
        // The two hits cost the hero 115 in all. Walking into the trigger afterwards costs nothing
        // more, so the bomb fires only once.
        Assert.Equal(300f, bomb.hp);
        Assert.Equal(3000f - 115f, hero.hp);
        hero.transform.position = bomb.transform.position; // then walks into its trigger
        Engine.Step();
        Assert.Equal(3000f - 115f, hero.hp);

        Engine.Run(80);
        // After 80 frames the bomb still exists. Within one more Until limit it is destroyed, and
        // OnGameUnitDead is reported exactly once for it.
        Assert.False(bomb == null);
        Assert.True(MonstersJob.Until(() => bomb == null, 1));
        Assert.Single(Host.LuaCalls("OnGameUnitDead", bomb));
    }
}
