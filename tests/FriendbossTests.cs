/*
 * Plays the friend-boss scene from friendboss.json, where three hero slots fight one boss and
 * refill from a queue of cards, and checks spawning, how a fight ends and the damage counted.
 * Fight builds the scene and steps two frames so that all three slots hold a hero. Two tests
 * instead drive a lone WarriorSlot against a list taken from Cards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FriendbossTests
{
    static List<WarriorCard> Cards(int count)
    {
        return Host.Read<List<WarriorCard>>(Host.Read("friendboss.json")["cards"]).GetRange(0, count);
    }

    // Runs until the three slots have their heroes.
    static FriendbossScene Fight()
    {
        Host.NewScene();
        FriendbossScene s = FriendbossJob.Setup(Host.Read("friendboss.json"));
        Engine.Run(2);
        Assert.All(s.controller.GetSelfWarriors(), w => Assert.NotNull(w));
        return s;
    }

    [Fact]
    public void TheHeroesBeatTheBossAndTheControllerStops()
    {
        Host.NewScene();
        FriendbossScene s = FriendbossJob.Setup(Host.Read("friendboss.json"));
        // 30 * 120 only bounds the wait; by the end the boss must have taken its whole 4000 hp.
        Engine.RunUntil(() => !s.controller.enabled, 30 * 120);
        Assert.True(s.boss.isDead && s.controller.finished);
        Assert.Empty(s.controller.selfWarriorsInQueue);
        Assert.Equal(4000f, s.controller.bossOriginHp - s.boss.hp);
    }

    [Fact]
    public void TrySpawnNextTakesTheQueueHeadOnceAndRefillsAtTheDeadHerosSpot()
    {
        Host.NewScene();
        LevelLoader.Instance.CurLevel = new LevelBase();
        List<WarriorCard> queue = Cards(3);
        WarriorSlot slot = new WarriorSlot { defaultPos = new Vector3(1f, 0f, 2f) };
        slot.TrySpawnNext(queue);
        // A second call while the first load is still running takes no card, so the queue drops
        // from 3 to 2 only once.
        slot.TrySpawnNext(queue);
        Assert.Equal(2, queue.Count);
        Engine.Run(2);
        Warrior first = slot.curWarrior;
        Assert.Equal("Ayla", first.name);
        Assert.Equal(new Vector3(1f, 0f, 2f), first.transform.position);
        Assert.False(first.spellFilter.prologueSpell.IsCooling());
        slot.TrySpawnNext(queue);
        Assert.Equal(2, queue.Count);

        first.transform.position = new Vector3(3f, 0f, 4f);
        first.hp = 0f;
        slot.TrySpawnNext(queue);
        Engine.Run(2);
        Warrior next = slot.curWarrior;
        Assert.Equal("Borin", next.name);
        // The refill appears where the dead hero lay, not at defaultPos, and unlike the first
        // spawn it starts with its prologue spell cooling.
        Assert.Equal(new Vector3(3f, 0f, 4f), next.transform.position);
        Assert.True(first.isSilenced);
        Assert.True(next.spellFilter.prologueSpell.IsCooling());
        Engine.Run(55);
        // 57 steps after the refill, slot1 is still cooling; 10 steps later it no longer is.
        Assert.True(next.spellFilter.slot1.IsCooling());
        Engine.Run(10);
        Assert.False(next.spellFilter.slot1.IsCooling());
        Engine.Run(30);
        // By now the dead hero's object has been destroyed, so Unity's == null comparison is true.
        Assert.True(first == null);
    }

    [Fact]
    public void IsDeadSlotOnlyWithNoLivingHeroNoLoadAndAnEmptyQueue()
    {
        Host.NewScene();
        LevelLoader.Instance.CurLevel = new LevelBase();
        List<WarriorCard> empty = new List<WarriorCard>();
        List<WarriorCard> queue = Cards(1);
        WarriorSlot slot = new WarriorSlot();
        Assert.True(slot.IsDeadSlot(empty));
        Assert.False(slot.IsDeadSlot(queue));
        slot.TrySpawnNext(queue);
        // A load in progress already counts as a living slot, even with an empty queue.
        Assert.False(slot.IsDeadSlot(empty));
        Engine.Run(2);
        Assert.False(slot.IsDeadSlot(empty));
        slot.curWarrior.hp = 0f;
        Assert.True(slot.IsDeadSlot(empty));
        Assert.False(slot.IsDeadSlot(Cards(1)));
    }

    [Fact]
    public void ABossDeathIsAWinThatStopsTheLivingHeroesInPlace()
    {
        FriendbossScene s = Fight();
        Engine.Run(10);
        s.boss.hp = 0f;
        Engine.Step();
        Assert.True(s.controller.finished);
        Warrior[] heroes = s.controller.GetSelfWarriors();
        Vector3[] at = heroes.Select(w => w.transform.position).ToArray();
        // The heroes are still more than 3 units from the boss when it dies, so their standing
        // still afterwards is not just having arrived.
        Assert.True(Vector3.Distance(at[0], s.boss.transform.position) > 3f);
        Engine.Run(87);
        Assert.True(s.controller.enabled);
        Assert.Equal(at, heroes.Select(w => w.transform.position).ToArray());
        Engine.Run(3);
        // The controller turns off between 88 and 90 steps after the finishing step, and the
        // heroes stay unmoved until then.
        Assert.False(s.controller.enabled);
    }

    [Fact]
    public void EverySlotDeadWithAnEmptyQueueIsALossMeasuredFromTheStartHp()
    {
        FriendbossScene s = Fight();
        ControllerFriendBoss ctl = s.controller;
        ctl.GetSelfWarriors()[0].hp = 0f;
        Engine.Run(3);
        Assert.False(ctl.finished);
        Assert.Equal("Dara", ctl.GetSelfWarriors()[0].name);
        ctl.selfWarriorsInQueue.Clear();
        foreach (Warrior w in ctl.GetSelfWarriors().Take(2))
            w.hp = 0f;
        Engine.Step();
        Assert.False(ctl.finished);
        ctl.GetSelfWarriors()[2].hp = 0f;
        Engine.Step();
        Assert.True(ctl.finished && !s.boss.isDead);
        Assert.Equal(4000f, ctl.bossOriginHp);
        // bossOriginHp stays at the starting 4000, and the damage counted from it is only partial.
        Assert.InRange(ctl.bossOriginHp - s.boss.hp, 1f, 3999f);
        Engine.Run(90);
        Assert.False(ctl.enabled);
    }
}
