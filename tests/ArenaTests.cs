/*
 * Runs the arena PvP scene from arena.json and checks how fights end, how enemy fighters are
 * switched and what result reaches Lua. Each test builds a fresh scene with Start, then steers the
 * fight by writing hp and switch counts straight into the controller and FightMgr and stepping
 * frames. Results are read from the first recorded SetPvPFinishState call, whose index 0 is the
 * win flag.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class ArenaTests
{
    /// <summary>
    /// The change callback runs after the input is loaded and before Setup, so a test can set keys
    /// such as leftSecs or IsInNewCJYX; null leaves the input as read.
    /// </summary>
    static ArenaScene Start(Action<JsonData> change = null)
    {
        Host.NewScene();
        JsonData input = ArenaJob.Load("arena.json");
        change?.Invoke(input);
        ArenaScene s = ArenaJob.Setup(input);
        ArenaJob.WaitForFight();
        return s;
    }

    static object[] Finish()
    {
        // Null while no SetPvPFinishState call has been recorded, which the tests use to assert
        // that no finish has happened yet.
        return Host.LuaCalls("SetPvPFinishState").FirstOrDefault()?.args;
    }

    [Fact]
    public void FightEndsWithTheResultAtLuaAndTheTournament()
    {
        ArenaScene s = Start();
        Engine.RunUntil(() => !s.controller.enabled, 6000);
        object[] r = Finish();
        Assert.Equal(new[] { 101, 102, 103 }, (int[])r[1]);
        Assert.All((float[])r[4], hp => Assert.Equal(0f, hp));
        Assert.True((bool)r[0]);
        Assert.False((bool)r[5]);
        Assert.True(s.level.hasResult && s.level.isWinner && s.level.ended);
        // The scene closes: its panels go.
        UnityEngine.Object.DestroyImmediate(s.controller.gameObject);
        Assert.Empty(UIUtility.OpenPanels);
    }

    [Fact]
    public void CheckFinishInBothModes()
    {
        // Normal mode: a fallen active fighter is replaced; a side with none living loses, the player's checked first.
        ControllerPvP c = Start().controller;
        Warrior first = FightMgr.Instance.activeWarrior;
        first.hp = 0;
        Engine.Run(2);
        Assert.Null(Finish());
        Assert.NotEqual(first, FightMgr.Instance.activeWarrior);
        foreach (Warrior w in FightMgr.Instance.listSelfWarriorTeam.Concat(c.enemyWarriors))
            w.hp = 0;
        Engine.Run(2);
        // With every fighter on both sides at zero hp the result is a loss, because the player's
        // side is checked first.
        Assert.False((bool)Finish()[0]);

        // New mode: slot 0's death ends it with the bench alive.
        Start(i => i["IsInNewCJYX"] = true);
        FightMgr.Instance.activeWarrior.hp = 0;
        Engine.Run(2);
        Assert.False((bool)Finish()[0]);
        Assert.Equal(new[] { 0f, 1f, 1f }, (float[])Finish()[2]);
    }

    [Fact]
    public void SwitchEnemyWarriorSwapsSlotZeroInAllFourLists()
    {
        ControllerPvP c = Start().controller;
        WarriorCard[] cards = c.enemyWarriorsAll.ToArray();
        Warrior[] warriors = c.enemyWarriors.ToArray();
        // The count set at slot 0 moves with cards[0] to slot 2, giving 0, 0, 1, and that count
        // keeps cards[0] from being switched back in.
        c.enemySwitchTimes[0] = 1;
        Assert.True(c.SwitchEnemyWarrior(cards[2]));
        Assert.Equal(new[] { cards[2], cards[1], cards[0] }, c.enemyWarriorsAll);
        Assert.Equal(new[] { cards[2], cards[1], cards[0] }, FightMgr.Instance.listEnemyTeam[0].warriors);
        Assert.Equal(new[] { warriors[2], warriors[1], warriors[0] }, c.enemyWarriors);
        Assert.Equal(new[] { 0, 0, 1 }, c.enemySwitchTimes);
        Assert.True(warriors[0].isFarAway && !warriors[2].isFarAway);
        // The one switched out is on switch cooldown.
        Assert.False(c.SwitchEnemyWarrior(cards[0]));
    }

    // Slot 0 below half its hp brings in the next bench fighter (80 % of rolls; the seeded roll switches), once a slot.
    [Fact]
    public void EnemyBelowHalfHpIsSwitchedOut()
    {
        ControllerPvP c = Start().controller;
        Warrior[] warriors = c.enemyWarriors.ToArray();
        warriors[0].hp = warriors[0].maxHp * 0.55f;
        Engine.Step();
        // At 55 % of maxHp the fighter stays; at 45 % the next step swaps it with bench slot 1,
        // giving w1, w0, w2.
        Assert.Same(warriors[0], c.enemyWarriors[0]);
        warriors[0].hp = warriors[0].maxHp * 0.45f;
        Engine.Step();
        Assert.Equal(new[] { warriors[1], warriors[0], warriors[2] }, c.enemyWarriors);
        Assert.True(warriors[0].isFarAway);
    }

    [Fact]
    public void AutoSwitchNextEnemyTakesTheNextLivingAfterSlotZero()
    {
        ControllerPvP c = Start().controller;
        WarriorCard[] cards = c.enemyWarriorsAll.ToArray();
        Assert.True(c.AutoSwitchNextEnemy());
        Assert.Equal(new[] { cards[1], cards[0], cards[2] }, c.enemyWarriorsAll);
        // Slot 1 now holds the first card's fighter; with it dead, the next living fighter after
        // slot 0 is in slot 2, so the result is c2, c0, c1.
        c.enemyWarriors[1].hp = 0;
        Assert.True(c.AutoSwitchNextEnemy());
        Assert.Equal(new[] { cards[2], cards[0], cards[1] }, c.enemyWarriorsAll);
        c.enemyWarriors[2].hp = 0;
        Assert.False(c.AutoSwitchNextEnemy());
    }

    [Fact]
    public void RunningOutOfTimeIsADrawnLoss()
    {
        ArenaScene s = Start(i => i["leftSecs"] = 2);
        float t = Time.time;
        // With leftSecs set to 2, the result arrives about two seconds of game time later; 300
        // only bounds the wait.
        Engine.RunUntil(() => Finish() != null, 300);
        Assert.InRange(Time.time - t, 1.9f, 2.2f);
        Assert.False((bool)Finish()[0]);
        Assert.True((bool)Finish()[5]);
        Assert.True(s.level.hasResult && !s.level.isWinner && s.level.ended);
    }
}
