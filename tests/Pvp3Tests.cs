using System.Linq;
using UnityEngine;
using Xunit;

public class Pvp3Tests
{
    // A scene whose fight has begun: both sides stand and have their first targets.
    static Pvp3Scene Fight(string file, bool pvp4)
    {
        Host.NewScene();
        Pvp3Scene s = Pvp3Job.Setup(Host.Read(file), pvp4);
        Pvp3Job.RunUntilSpawned(s);
        Engine.RunUntil(() => Pvp3Scene.TargetOf(s.selves[0]) != null, 200);
        return s;
    }

    static object[] FinishState()
    {
        return Host.LuaCalls("SetPvPFinishState").Single().args;
    }

    // The job of each controller: pvp3 (false) and pvp4 (true).
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FightsToAWinAndReportsIt(bool pvp4)
    {
        Pvp3Scene s = Fight("pvp3.json", pvp4);
        Engine.RunUntil(() => !s.controller.enabled, 1500);
        Assert.True(s.enemies.All(w => w.isDead));
        Assert.Equal(new object[] { true, new[] { 101, 102, 103 } }, FinishState().Take(2));
        Assert.False((bool)FinishState()[5]);
        Assert.True(s.level.hasResult && s.level.isWinner && s.level.ended && !s.level.paused);
    }

    // A self wipe-out loses, the clock's end is a drawn loss, in both controllers (the enemy wipe-out's win is the job test above).
    [Theory]
    [InlineData("pvp3-loss.json", false, false)]
    [InlineData("pvp3-timeout.json", false, true)]
    public void FinishRuleInBothControllers(string file, bool isWinner, bool drawn)
    {
        foreach (bool pvp4 in new[] { false, true })
        {
            Pvp3Scene s = Fight(file, pvp4);
            Engine.RunUntil(() => !s.controller.enabled, 1500);
            Assert.Equal(new[] { isWinner, drawn }, new[] { (bool)FinishState()[0], (bool)FinishState()[5] });
            Assert.True(s.level.ended && s.level.isWinner == isWinner && s.level.paused != isWinner);
        }
    }

    // Every fighter takes the first living foe in slot order and the team mirrored from it.
    [Fact]
    public void Pvp3TargetsTheFirstLivingFoeAndMirrorsItsTeam()
    {
        Pvp3Scene s = Fight("pvp3.json", false);
        Assert.All(s.selves, w => Assert.Same(s.enemies[0], Pvp3Scene.TargetOf(w)));
        Assert.All(s.enemies, w => Assert.Same(s.selves[0], Pvp3Scene.TargetOf(w)));
        Assert.All(s.selves, w => Assert.Equal(11, w.team));
        Assert.All(s.enemies, w => Assert.Equal(21, w.team));
        s.enemies[0].hp = 0f;
        s.selves[0].hp = 0f;
        Engine.Step();
        Assert.All(s.selves.Skip(1), w => Assert.Same(s.enemies[1], Pvp3Scene.TargetOf(w)));
        Assert.All(s.enemies.Skip(1), w => Assert.Same(s.selves[1], Pvp3Scene.TargetOf(w)));
    }

    // The nearest foe within 150 (teammates are not foes), kept while it lives even when another comes nearer.
    [Fact]
    public void Pvp4TargetsTheNearestFoeWithin150AndKeepsIt()
    {
        Pvp3Scene s = Fight("pvp3.json", true);
        Assert.Same(s.enemies[2], Pvp3Scene.TargetOf(s.selves[0]));
        Assert.Same(s.enemies[1], Pvp3Scene.TargetOf(s.selves[1]));
        Assert.Same(s.enemies[0], Pvp3Scene.TargetOf(s.selves[2]));
        Assert.Same(s.selves[0], Pvp3Scene.TargetOf(s.enemies[2]));
        Warrior self = s.selves[0];
        s.enemies[1].transform.position = self.transform.position + Vector3.right;
        s.enemies[0].transform.position = self.transform.position + new Vector3(160f, 0f, 0f);
        Engine.Step();
        Assert.Same(s.enemies[2], Pvp3Scene.TargetOf(self));
        s.enemies[2].hp = 0f;
        Engine.Step();
        Assert.Same(s.enemies[1], Pvp3Scene.TargetOf(self));
        s.enemies[1].hp = 0f;
        Engine.Step();
        Assert.Null(Pvp3Scene.TargetOf(self));
    }

    // Control passes to the next living fighter; ControllerPvP3 looks at slots 1 and 2 only.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ControlPassesToTheNextLivingFighter(bool pvp4)
    {
        Pvp3Scene s = Fight("pvp3-four.json", pvp4);
        Assert.Same(s.selves[0], FightMgr.Instance.activeWarrior);
        s.selves[1].hp = 0f;
        s.selves[0].hp = 0f;
        Engine.Step();
        Assert.Same(s.selves[2], FightMgr.Instance.activeWarrior);
        s.selves[2].hp = 0f;
        Engine.Step();
        Assert.Same(s.selves[pvp4 ? 3 : 2], FightMgr.Instance.activeWarrior);
    }
}
