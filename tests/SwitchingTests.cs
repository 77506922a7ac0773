/*
 * Builds a team from switching.json and checks ControllerUtility's switching rules: automatic
 * switch choice, switch cooldowns, hp and rage carried into the next level, and target outlines.
 * SwitchingJob.TryAuto returns a flag and the chosen card. HudFloatingText collects the numbers
 * shown over fighters, and Texts flattens them for comparison.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SwitchingTests
{
    // Cards 0..3 as in example/switching.json: hp 50 %, 100 %, 10 %, 95 %; rage 0, 4, 1, 5.
    static SwitchingScene Start()
    {
        Host.NewScene();
        return SwitchingJob.Setup(Host.Read("switching.json"));
    }

    static string[] Texts()
    {
        // Gives each entry as the target name without its "hud of " prefix, then the text, such as
        // "Guan +200".
        return HudFloatingText.Instance.texts.Select(t => t.target.Replace("hud of ", "") + " " + t.text).ToArray();
    }

    // The active fighter at 10 % hp switches to the card after its own.
    [Fact]
    public void LoadedTeamAutoSwitchesToTheNextFighter()
    {
        SwitchingScene s = Start();
        Assert.Equal((true, s.cards[3]), SwitchingJob.TryAuto(true, s.warriors[2], s.cards));
    }

    [Fact]
    public void TryAutoSwitchPicksTheNextReadyCardWrappingRound()
    {
        SwitchingScene s = Start();
        WarriorCard[] cards = s.cards;
        Warrior active = s.warriors[2];
        var none = (false, (WarriorCard)null);
        // With card 3 cooling down and card 0 at 0 hp, the search wraps past both to card 1.
        ControllerUtility.SetWarriorSwitchCD(cards[3]);
        s.level.GetWarriorCombatData(cards[0]).hp = 0;
        Assert.Equal((true, cards[1]), SwitchingJob.TryAuto(true, active, cards));

        // Nothing is picked when the flag is false. Nothing is picked either when only the first
        // two cards are given, even though card 1 is ready.
        Assert.Equal(none, SwitchingJob.TryAuto(false, active, cards));
        Assert.Equal(none, SwitchingJob.TryAuto(true, active, cards.Take(2).ToArray()));
        // At 25 % hp the active fighter is not switched, and at 10 % it is not switched once it
        // has cast its ultimate.
        active.hp = active.maxHp * 0.25f;
        Assert.Equal(none, SwitchingJob.TryAuto(true, active, cards));
        active.hp = active.maxHp * 0.1f;
        active.spellFilter.ultimateSpell.Cast(null);
        Assert.Equal(none, SwitchingJob.TryAuto(true, active, cards));
    }

    [Fact]
    public void SwitchCooldownFallsWithTimeAndStopsAtZero()
    {
        SwitchingScene s = Start();
        Assert.Equal(0f, ControllerUtility.GetWarriorSwitchCD(s.cards[0]));
        foreach (WarriorCard c in s.cards)
            ControllerUtility.SetWarriorSwitchCD(c);
        Engine.Run(90);
        // After 90 frames the cooldowns differ per card, and card 3's has stopped at 0 rather than
        // going negative.
        Assert.Equal(new[] { 5f, 3f, 7f, 0f }, s.cards.Select(c => Mathf.RoundToInt(ControllerUtility.GetWarriorSwitchCD(c) * 10f) / 10f));
    }

    [Fact]
    public void LevelStateCarriesOnSwitchAndIntoTheNextLevel()
    {
        SwitchingScene s = Start();
        // A fighter switched in gets 30 x its hpRechange back.
        ControllerUtility.ResumeWarriorHpOnSwitch(s.warriors[2]);
        Assert.Equal(320f, s.level.GetWarriorCombatData(s.cards[2]).hp);
        s.warriors[2].hp = 0;
        ControllerUtility.ResumeWarriorHpOnEnterNextLevel(s.warriors, s.cards, 20);
        Engine.Run(2);
        // Entering the next level with 20 heals the living fighters, while the dead one stays at
        // 0. Floating numbers appear for two fighters only, and every warrior, dead or alive, gets
        // exactly one eff_21703701 effect.
        Assert.Equal(new[] { 700f, 1200f, 0f, 600f }, s.warriors.Select(w => w.hp));
        Assert.True(s.warriors[2].isDead);
        Assert.Equal(new[] { "Guan +200", "Zhuge +30" }, Texts());
        Assert.All(s.warriors, w => Assert.Single(w.GetComponentsInChildren<Transform>(true), t => t.name == "eff_21703701"));

        HudFloatingText.Instance.texts.Clear();
        ControllerUtility.AddRagePointOnEnterNextLevel(s.warriors, s.cards);
        // Rage 0, 4, 1, 5 becomes 2, 5, 1, 5. Card 0 gains 2 and card 1 gains 1, while dead card 2
        // and card 3, already at 5, gain nothing.
        Assert.Equal(new[] { 2, 5, 1, 5 }, s.cards.Select(c => s.level.GetWarriorCombatData(c).ragePoint));
        Assert.Equal(new[] { "Guan +2", "Zhang +1" }, Texts());
    }

    [Fact]
    public void UpdateTargetMarkingMovesTheOutline()
    {
        SwitchingScene s = Start();
        Warrior[] w = s.warriors;
        w[0].GetWarriorController().target = w[1];
        GameUnit marked = ControllerUtility.UpdateTargetMarking(w[0], null);
        w[0].GetWarriorController().target = w[3];
        // Passing the previous mark moves the outline from the old target to the new one. The
        // returned unit is the one to pass on the next call.
        marked = ControllerUtility.UpdateTargetMarking(w[0], marked);
        Assert.Equal(w[3], marked);
        Assert.Equal(PPEffectTarget.EffectTypes.None, w[1].GetComponent<PPEffectTarget>().effectType);
        Assert.Equal(PPEffectTarget.EffectTypes.Outline, w[3].GetComponent<PPEffectTarget>().effectType);
    }
}
