using System;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;

public class GuideTests
{
    const string Heroes = "{ \"entry\": 101, \"name\": \"A\", \"finalProperty\": { \"maxHp\": 3000 } }, { \"entry\": 102, \"name\": \"B\" }";

    static JsonData Input(string heroes)
    {
        return JsonMapper.ToObject("{ \"spawnPoint\": [0, 0, 0], \"nextSpawnPoint\": [3, 0, 0], \"teleporter\": [0, 0, 12], "
            + "\"camera\": [0, 10, -12], \"delayDoAction\": 0.5, \"actionTime\": 1, \"heroes\": [" + heroes + "], "
            + "\"creatures\": [ { \"template\": 1001, \"combatProp\": 2005, \"priority\": 0, \"position\": [2, 0, 8] } ], "
            + "\"bossLoader\": { \"template\": 1003, \"combatProp\": 2003, \"priority\": 9, \"position\": [0, 0, 80] } }");
    }

    static ControllerGuideStage ToControl(string heroes)
    {
        ControllerGuideStage stage = GuideJob.Setup(Input(heroes));
        Engine.RunUntil(() => FightMgr.Instance.activeWarrior != null, 200);
        return stage;
    }

    [Fact]
    public void TutorialHandsOverSwitchesAndTeleports()
    {
        Host.NewScene();
        ControllerGuideStage stage = ToControl(Heroes);
        FightMgr fight = FightMgr.Instance;
        Assert.False(GameMode.isActionPlay);
        Assert.Equal("A", fight.activeWarrior.name);
        Assert.Equal(Vector3.zero, fight.activeWarrior.transform.position);
        Assert.False(fight.listSelfWarriorTeam[1].gameObject.activeSelf);

        Engine.RunUntil(() => stage.boss != null, 60);
        Assert.Equal(0, stage.firstCreature.GetComponent<AutoObjective>().priority);
        Assert.True(stage.boss.IsBoss);
        Assert.Equal(5000f, stage.boss.GetComponent<NormalCreatureAI>().agroRadius);

        stage.OnTrigger1Finished();
        Warrior hero = fight.activeWarrior;
        Assert.Equal("B", hero.name);
        Assert.Equal(new Vector3(3, 0, 0), hero.transform.position);
        Assert.True(PveFightBottomPanel.instance.DodgeBtn.locked);

        hero.GetWarriorController().SetDestPoint(stage.teleporter.transform.position, true);
        Engine.RunUntil(() => !LevelGuideStage.current.IsStart, 300);
        Assert.False(LevelGuideStage.current.IsStart);
        Assert.Equal("OnGuideStageTeleport", LuaSystem.Instance().calls[0].name);
        Assert.True(Vector3.Distance(Camera.main.GetComponent<LookTargetCamera>().targetPosition, hero.transform.position) < 0.5f);
    }

    [Fact]
    public void FewerThanTwoHeroesStopsTheStage()
    {
        Host.NewScene();
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            GuideJob.Setup(Input("{ \"entry\": 101, \"name\": \"A\" }"));
            Engine.Run(120);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("[error] GuideJsonData is Error", log.ToString());
        Assert.Empty(FightMgr.Instance.listSelfWarriorTeam);
        Assert.Null(FightMgr.Instance.activeWarrior);
        Assert.False(UIUtility.IsPanelShown("GuideStageFightPanel"));
    }

    [Fact]
    public void SecondSwitchIsRefusedWhileOneIsLoading()
    {
        Host.NewScene();
        ControllerGuideStage stage = ToControl(Heroes);
        WarriorCard a = stage.attendingWarriors[0], b = stage.attendingWarriors[1];

        Assert.True(stage.SwitchNextWarrior(b));
        Assert.False(stage.SwitchNextWarrior(a));
        Assert.False(stage.SwitchWarrior(a));

        Engine.RunUntil(() => FightMgr.Instance.activeWarrior.warriorCard == b, 10);
        Assert.Same(b, FightMgr.Instance.activeWarrior.warriorCard);
        Assert.Equal(new Vector3(3, 0, 0), FightMgr.Instance.activeWarrior.transform.position);
        Assert.True(stage.SwitchWarrior(a));
    }
}
