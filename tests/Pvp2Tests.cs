/*
 * Sets up the two-side arena with Pvp2Job and checks AI fighting, warrior switching, and how
 * joystick input pauses the AI. Passing false for load lets a test act before Pvp2Job.Load spawns
 * the fighters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class Pvp2Tests
{
    static Pvp2Scene Start(bool load = true)
    {
        Host.NewScene();
        var s = Pvp2Job.Setup(Host.Read("pvp2.json"));
        if (load)
        {
            Pvp2Job.Load(s);
        }
        return s;
    }

    [Fact]
    public void WithAIOnTheActiveWarriorFightsAndTheLevelFinishes()
    {
        var s = Start();
        var c = s.controller;
        Assert.Equal(s.level.selfSpawner.transform.position, c.activeWarrior.transform.position);
        Assert.Equal(c.activeWarrior.transform.position, s.camera.GetComponent<LookTargetCamera>().targetPosition);
        PveFightBottomPanel.instance.OnAIButton();
        Engine.Run(45);
        var target = c.activeWarrior.GetWarriorController().target;
        Assert.NotNull(target);
        Assert.Equal(PPEffectTarget.EffectTypes.Outline, target.GetComponent<PPEffectTarget>().effectType);
        // With the AI on, the active warrior has an outlined target after 45 frames, and the level
        // finishes within 3000.
        Engine.RunUntil(() => s.level.finish, 3000);
        Assert.True(s.level.finish);
    }

    [Fact]
    public void SwitchWarriorSkipsEmptyAndSameSlotsClampsTheIndexAndLeavesTheOldAIRunning()
    {
        var s = Start(load: false);
        var c = s.controller;
        Engine.Step();
        Assert.Null(s.level.selfWarriors[1]);
        // Before Load, slot 1 is empty, so the switch is ignored and the index stays 0.
        c.SwitchWarrior(1);
        Assert.Equal(0, c.activeIndex);
        Pvp2Job.Load(s);
        var first = c.activeWarrior;
        var calls = LuaSystem.Instance().calls;
        int n = calls.Count;
        // Switching to the slot already active makes no Lua call.
        c.SwitchWarrior(0);
        Assert.Equal(n, calls.Count);

        // Switching raises OnGameUnitSwitch with the old and new warrior. The old warrior's AI
        // keeps running, and the new one's is paused a step later.
        c.SwitchWarrior(1);
        Assert.Same(s.level.selfWarriors[1], c.activeWarrior);
        Assert.False(Pvp2Job.AIPaused(first));
        Assert.Equal("OnGameUnitSwitch", calls.Last().name);
        Assert.Equal(new object[] { first, c.activeWarrior }, calls.Last().args);
        Engine.Step();
        Assert.True(Pvp2Job.AIPaused(c.activeWarrior));

        // Out-of-range indexes clamp to 0 and 2, the last of the three slots.
        c.SwitchWarrior(9);
        Assert.Equal(2, c.activeIndex);
        c.SwitchWarrior(-4);
        Assert.Equal(0, c.activeIndex);
    }

    [Fact]
    public void JoystickInputHoldsTheAIOffFor2Point2Seconds()
    {
        var s = Start();
        var w = s.controller.activeWarrior;
        Assert.True(Pvp2Job.AIPaused(w));
        PveFightBottomPanel.instance.OnAIButton();
        Engine.Step();
        Assert.False(Pvp2Job.AIPaused(w));
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(3);
        // Stick input pauses the AI. After release it stays paused for 63 more frames and resumes
        // within the 5 after.
        Assert.True(Pvp2Job.AIPaused(w));
        Input.SetAxis("Horizontal", 0f);
        Engine.Run(63);
        Assert.True(Pvp2Job.AIPaused(w));
        Engine.Run(5);
        Assert.False(Pvp2Job.AIPaused(w));
    }
}
