/*
 * Checks how the guided tutorial stage hands control to heroes, swaps to the second hero and ends
 * at the teleporter. Each test loads a JSON setup through GuideJob and steps Engine until a
 * condition holds, bounded by a frame count. Other setups cover a stage with no opening action,
 * one with too few heroes, and a switch request made while another is pending.
 */
using UnityEngine;
using Xunit;

public class GuideTests
{
    /// <summary>
    /// Steps at most 200 frames until the fight manager has an active warrior, so each caller
    /// starts with a hero under control.
    /// </summary>
    static ControllerGuideStage ToControl(string file = "guide.json")
    {
        ControllerGuideStage stage = GuideJob.Setup(Host.Read(file));
        Engine.RunUntil(() => FightMgr.Instance.activeWarrior != null, 200);
        return stage;
    }

    [Fact]
    public void TutorialHandsOverSwitchesAndTeleports()
    {
        Host.NewScene();
        ControllerGuideStage stage = ToControl();
        FightMgr fight = FightMgr.Instance;
        Assert.False(GameMode.isActionPlay);
        Assert.Equal("Guan Yu", fight.activeWarrior.name);
        Assert.Equal(Vector3.zero, fight.activeWarrior.transform.position);
        Assert.False(fight.listSelfWarriorTeam[1].gameObject.activeSelf);

        Engine.RunUntil(() => stage.boss != null, 60);
        Assert.Equal(0, stage.firstCreature.GetComponent<AutoObjective>().priority);
        Assert.True(stage.boss.IsBoss);
        Assert.Equal(5000f, stage.boss.GetComponent<NormalCreatureAI>().agroRadius);

        // Ending the first trigger swaps to the second hero, places it at (3, 0, 0) and locks the
        // dodge button.
        stage.OnTrigger1Finished();
        Warrior hero = fight.activeWarrior;
        Assert.Equal("Zhang Fei", hero.name);
        Assert.Equal(new Vector3(3, 0, 0), hero.transform.position);
        Assert.True(PveFightBottomPanel.instance.DodgeBtn.locked);

        hero.GetWarriorController().SetDestPoint(stage.teleporter.transform.position, true);
        // Walking onto the teleporter ends the stage. The first recorded Lua call must be the
        // teleport hook, and the camera target must end within 0.5 of the hero.
        Engine.RunUntil(() => !LevelGuideStage.current.IsStart, 300);
        Assert.False(LevelGuideStage.current.IsStart);
        Assert.Equal("OnGuideStageTeleport", LuaSystem.Instance().calls[0].name);
        Assert.True(Vector3.Distance(Camera.main.GetComponent<LookTargetCamera>().targetPosition, hero.transform.position) < 0.5f);
    }

    [Fact]
    public void WithNoOpeningActionControlWaitsForHeroZeroToLoad()
    {
        Host.NewScene();
        string log = Host.Capture(() => ToControl("guide-no-trigger.json"));
        Assert.DoesNotContain("[error]", log);
        Assert.Equal("Guan Yu", FightMgr.Instance.activeWarrior.name);
        Assert.True(FightMgr.Instance.activeWarrior.isControlled);
    }

    [Fact]
    public void FewerThanTwoHeroesStopsTheStage()
    {
        Host.NewScene();
        string log = Host.Capture(() =>
        {
            // With one hero the stage stops: an error is logged, there is no team or active
            // warrior, and the fight panel is never shown.
            GuideJob.Setup(Host.Read("guide-one-hero.json"));
            Engine.Run(120);
        });
        Assert.Contains("[error] GuideJsonData is Error", log);
        Assert.Empty(FightMgr.Instance.listSelfWarriorTeam);
        Assert.Null(FightMgr.Instance.activeWarrior);
        Assert.False(UIUtility.IsPanelShown("GuideStageFightPanel"));
    }

    [Fact]
    public void SecondSwitchIsRefusedWhileOneIsLoading()
    {
        Host.NewScene();
        ControllerGuideStage stage = ToControl();
        WarriorCard a = stage.attendingWarriors[0], b = stage.attendingWarriors[1];

        // The first switch is accepted. While it is still loading, both switch methods refuse.
        // Once b is active, a switch back is accepted again.
        Assert.True(stage.SwitchNextWarrior(b));
        Assert.False(stage.SwitchNextWarrior(a));
        Assert.False(stage.SwitchWarrior(a));

        Engine.RunUntil(() => FightMgr.Instance.activeWarrior.warriorCard == b, 10);
        Assert.Same(b, FightMgr.Instance.activeWarrior.warriorCard);
        Assert.Equal(new Vector3(3, 0, 0), FightMgr.Instance.activeWarrior.transform.position);
        Assert.True(stage.SwitchWarrior(a));
    }
}
