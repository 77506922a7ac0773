/*
 * Sets up the tutorial stage from JSON and drives it through its milestones, printing the state at
 * each one. Setup builds the level, the main player, the hero team, creatures with objective
 * priorities and AI, an inactive boss loader, and the stage controller with its points and
 * teleporter. It also adds an optional start trigger. Run advances with fixed frame runs and
 * RunUntil waits, and calls OnTrigger1Finished itself instead of waiting for the trigger. It then
 * sends the active hero to the teleporter. An empty team, or no first creature, ends the run early
 * with a "stage stopped" line.
 */
using LitJson;
using UnityEngine;

// The tutorial stage: the team loads, the opening action plays, hero 0 takes control, the first target and
// the boss are found, the first trigger brings hero 1 in, and the hero walks into the teleporter.
public static class GuideJob
{
    public static ControllerGuideStage Setup(JsonData input)
    {
        Host.MainCamera(Host.Vec(input["camera"]));
        Host.UIRoot();
        // LevelGuideStage.current and LevelLoader's level are the same object; Run later polls its
        // IsStart.
        LevelGuideStage.current = new LevelGuideStage();
        LevelLoader.Instance.CurLevel = LevelGuideStage.current;
        // NewScene leaves mainPlayer null, so a new Player is set here.
        Player.mainPlayer = new Player();
        FightMgr.Instance.listSelfTeam.Add(Host.Team(input["heroes"]));
        foreach (JsonData c in input["creatures"])
        {
            NewCreature(c);
        }

        JsonData b = input["bossLoader"];
        var loader = Host.Point("BossLoader", Host.Vec(b["position"])).gameObject;
        // The object is inactive before the CreatureLoader is added, so the loader's Awake and
        // Start do not run while it stays inactive.
        loader.SetActive(false);
        var bossLoader = loader.AddComponent<CreatureLoader>();
        bossLoader.creatureTemplateId = (int)b["template"];
        bossLoader.combatPropId = (int)b["combatProp"];
        bossLoader.autoObjectivePri = (int)b["priority"];

        // Built inactive and activated once its fields are set, as a scene load would.
        var go = new GameObject("GuideStage");
        go.SetActive(false);
        var stage = go.AddComponent<ControllerGuideStage>();
        stage.warriorSpawnPoint = Host.Point("SpawnPoint", Host.Vec(input["spawnPoint"]));
        stage.warriorNextSpawnPoint = Host.Point("NextSpawnPoint", Host.Vec(input["nextSpawnPoint"]));
        stage.teleporter = Host.Point("Teleporter", Host.Vec(input["teleporter"])).gameObject.AddComponent<Teleporter>();
        stage.bossLoader = bossLoader;
        // actionTime is read only when delayDoAction is present, and is then required.
        if (input.Keys.Contains("delayDoAction")) // a stage with no opening action has no start trigger
        {
            var trigger = go.AddComponent<TriggerOnLevelStart>();
            trigger.delayDoAction = Host.F(input["delayDoAction"]);
            trigger.actionTime = Host.F(input["actionTime"]);
        }
        go.SetActive(true);
        return stage;
    }

    /// <summary>
    /// The object is named from the template and priority, so template 101 with priority 0 gives
    /// "Creature_101_0".
    /// </summary>
    static void NewCreature(JsonData c)
    {
        int templateId = (int)c["template"];
        var go = Host.Unit("Creature_" + templateId + "_" + (int)c["priority"], Host.Vec(c["position"]));
        var creature = go.AddComponent<Creature>();
        creature.templateData = TemplateDict<int, CreatureTemplate>.GetTemplate(templateId);
        creature.combatPropId = (int)c["combatProp"];
        // Run's stop message expects the first creature to be the one with objective priority 0.
        go.AddComponent<AutoObjective>().priority = (int)c["priority"];
        creature.cmpAI = go.AddComponent<NormalCreatureAI>();
    }

    static string Where(Warrior w)
    {
        // A parked hero is an inactive object, reported as such after its position.
        return w.name + " at " + w.transform.position + (w.gameObject.activeSelf ? "" : " (parked, inactive)");
    }

    public static void Run(string file)
    {
        Host.NewScene();
        JsonData input = Host.Read(file);
        ControllerGuideStage stage = Setup(input);
        FightMgr fight = FightMgr.Instance;

        // Two frames: Start spawns the team, the loads land a frame later.
        Engine.Run(2);
        Host.Print("== start: " + stage.attendingWarriors.Count + " hero(es) attending, " + fight.listSelfWarriorTeam.Count + " in the team list, " + fight.units.Count + " units registered");
        // An empty team after the two frames means the stage did not load its heroes. Sixty more
        // frames run to show whether any hero became active, and then Run returns.
        if (fight.listSelfWarriorTeam.Count == 0)
        {
            Engine.Run(60);
            Host.Print("stage stopped: active hero " + (fight.activeWarrior != null ? fight.activeWarrior.name : "none"));
            return;
        }
        foreach (Warrior w in fight.listSelfWarriorTeam)
        {
            Host.Print("loaded " + Where(w) + ", hp " + w.combatData.hp);
        }
        Host.Print("opening action playing: " + GameMode.isActionPlay);

        Engine.RunUntil(() => fight.activeWarrior != null, 300);
        Host.Print("== control at t=" + Time.time.ToString("0.00") + ", opening action playing: " + GameMode.isActionPlay);
        Host.Print("active " + Where(fight.activeWarrior) + ", spawn point " + stage.warriorSpawnPoint.position);
        Host.Print("joystick warrior " + KofJoystickEvent.warrior.name + ", panels: " + string.Join(", ", UIUtility.OpenPanels));

        Engine.RunUntil(() => stage.firstCreature != null && stage.boss != null, 60);
        Creature first = stage.firstCreature, boss = stage.boss;
        // Only the first creature is checked here, although the wait also asked for the boss.
        if (first == null)
        {
            Host.Print("stage stopped: no first creature (objective priority 0) came within 60 frames");
            return;
        }
        Host.Print("== first creature " + first.name + " priority " + first.GetComponent<AutoObjective>().priority + "; boss " + boss.name + " priority " + boss.GetComponent<AutoObjective>().priority + " (loader " + stage.bossLoader.autoObjectivePri + "), IsBoss " + boss.IsBoss + ", agro radius " + boss.GetComponent<NormalCreatureAI>().agroRadius);

        // Called directly, as the end of trigger 1 would call it.
        stage.OnTrigger1Finished();
        Host.Print("== trigger 1 finished: active " + Where(fight.activeWarrior) + ", next spawn point " + stage.warriorNextSpawnPoint.position);
        Host.Print("hero 0 " + Where(fight.listSelfWarriorTeam[0]) + ", dodge locked " + PveFightBottomPanel.instance.DodgeBtn.locked);

        // Thirty frames pass before the camera's target and position are read.
        Engine.Run(30);
        var camTarget = Camera.main.GetComponent<LookTargetCamera>();
        Host.Print("== camera target " + camTarget.targetPosition + ", active hero " + fight.activeWarrior.transform.position + ", camera " + Camera.main.transform.position);

        Warrior hero = fight.activeWarrior;
        // The hero heads for the teleporter. The stage is then given up to 600 frames for the
        // level's IsStart to turn false.
        hero.GetWarriorController().SetDestPoint(stage.teleporter.transform.position, true);
        Engine.RunUntil(() => !LevelGuideStage.current.IsStart, 600);
        Host.Print("== walked to t=" + Time.time.ToString("0.00") + ": " + Where(hero) + ", hp " + hero.combatData.hp + ", camera target " + camTarget.targetPosition);
        Host.Print("level started " + LevelGuideStage.current.IsStart + ", Lua calls: " + string.Join(", ", LuaSystem.Instance().calls));
    }
}
