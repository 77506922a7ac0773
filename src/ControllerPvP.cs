/*
 * Runs a PvP fight between the player's team and an enemy team. At Start it collects warrior cards
 * from FightMgr's team lists, loads each warrior asynchronously into an index-aligned slot list,
 * and waits until every slot is filled before showing the fight UI and letting Update drive the
 * fight. Each frame it counts down the time limit, switches out a dead or badly hurt front enemy
 * (slot 0), lets one benched enemy cast its ultimate as a helper, points every living warrior at
 * the first living foe, and checks for a finish. Enemy switching swaps entries in
 * enemyWarriorsAll, FightMgr.listEnemyTeam[0].warriors, enemyWarriors and enemySwitchTimes
 * together, so these lists must stay index-aligned. On a finish, results go to Lua first; a win
 * then plays a slowed KO sequence and a loss or timeout goes through OnGameOver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerPvP : MonoBehaviour
{
    /// <summary>
    /// Assigned only at the end of Start and cleared in OnDestroy, so it is null during Awake and
    /// after this component is destroyed.
    /// </summary>
    public static ControllerPvP Instance { get; protected set; }
    [HideInInspector]
    public List<WarriorCard> selfWarriorsInQueue = new List<WarriorCard>();
    [HideInInspector]
    public List<WarriorCard> enemyWarriorsInQueue = new List<WarriorCard>();

    /// <summary>
    /// Same cards as selfWarriorsInQueue but unsorted. Index i here matches selfSpawnPoints[i] and
    /// slot i of FightMgr.listSelfWarriorTeam.
    /// </summary>
    [HideInInspector]
    public List<WarriorCard> selfWarriorsAll = new List<WarriorCard>();
    /// <summary>
    /// Index-aligned with enemyWarriors and enemySwitchTimes. SwitchEnemyWarrior swaps entries so
    /// that index 0 holds the card of the current front enemy.
    /// </summary>
    [HideInInspector]
    public List<WarriorCard> enemyWarriorsAll = new List<WarriorCard>();

    /// <summary>
    /// Each array needs at least as many points as its side has cards, because PlaySpawnWarrior
    /// indexes it with every card index. selfSpawnPoints[0] also seeds the camera target in Start.
    /// </summary>
    public Transform[] selfSpawnPoints;
    public Transform[] enemySpawnPoints;
    public Transform cameraStartPoint;
    public Transform cameraStopPoint;
    public LookTargetCamera cameraController
    {
        get
        {
            return _cameraController;
        }
    }
    public bool manualUltimateSpell;

    /// <summary>
    /// Time limit in seconds, copied to FightMgr in Start. Update counts it down only after started
    /// is set; reaching 0 ends the fight as a loss, and SetFinishState reports that case as drawn.
    /// </summary>
    [HideInInspector]
    public float leftSecs = 120;
    private Camera gameCamera;
    /// <summary>
    /// Seconds that Update keeps running after the finish before it disables this component.
    /// </summary>
    private float finishDelay = 2f;
    private float startTime;

    //For update;
    private bool started = false;
    /// <summary>
    /// finished is set by CheckFinish or by the timeout. finishNotified makes the end handling run
    /// once, and isWinner and combatTime hold the result that gets reported.
    /// </summary>
    private bool finished = false;
    private bool finishNotified = false;
    private bool isWinner = false;
    /// <summary>
    /// Seconds from startTime to the frame in which the finish was detected.
    /// </summary>
    private float combatTime = 0;
    /// <summary>
    /// Wait after all warriors have loaded and before the UI is shown and the fight starts.
    /// </summary>
    private float startDelay = 1.5f;
    private LookTargetCamera _cameraController;
    //end of update

    static private WarriorCardActionValueComparer actionValueComparer = new WarriorCardActionValueComparer();
    /// <summary>
    /// Enemy scene warriors, one slot per enemyWarriorsAll entry. Each slot holds null until its
    /// async load callback fills it, and slot 0 is the controlled enemy.
    /// </summary>
    public List<Warrior> enemyWarriors = new List<Warrior>();
    /// <summary>
    /// Per-slot flag for the low-health switch roll. Once it is set to 1 the roll is not repeated
    /// for that warrior, and it moves with its warrior when slots are swapped.
    /// </summary>
    public List<int> enemySwitchTimes = new List<int>();
    /// <summary>
    /// Started in Start and polled with ToNextTime by CheckEnemyHelperSkill.
    /// </summary>
    private CTimer tEnemyHelperSkillCheck = new CTimer();

    /// <summary>
    /// Disables the main camera's LookTargetCamera so it follows nothing until Start places the
    /// camera at cameraStartPoint and enables it again.
    /// </summary>
    void Awake()
    {
        gameCamera = Camera.main;
        _cameraController = gameCamera.GetComponent<LookTargetCamera>();
        if (_cameraController != null)
        {
            _cameraController.enabled = false;
        }
    }

    private void Start()
    {
        GameMode.fightMode = Fight_Mode.PVP;
        FightMgr.Instance.leftSecs = leftSecs;
        gameCamera.transform.position = cameraStartPoint.position;
        gameCamera.transform.rotation = cameraStartPoint.rotation;

        // Fetches the controller again and adds one if the camera has none, so _cameraController
        // is non-null from here on.
        _cameraController = gameCamera.GetComponent<LookTargetCamera>();
        if (_cameraController == null)
        {
            _cameraController = gameCamera.gameObject.AddComponent<LookTargetCamera>();
        }
        else
        {
            _cameraController.enabled = true;
        }
        _cameraController.UpdateTargetPosImmediate(selfSpawnPoints[0].position);

        FightMgr.pause = false;
        // Cards must be collected before the coroutine below spawns them from selfWarriorsAll and
        // enemyWarriorsAll.
        BuildWarriorAttending();
        StartCoroutine(PlaySpawnWarrior());
        tEnemyHelperSkillCheck.StartUp(8);
        Instance = this;
    }

    /// <summary>
    /// Pauses the fight and requests an async load for every card, then polls once per frame until
    /// activeWarrior is set and no slot on either side is still null. After the start delay it
    /// shows the matching PvP panel and the bottom panel, and unpauses.
    /// </summary>
    IEnumerator PlaySpawnWarrior()
    {
        FightMgr.pause = true;


        for (int i = 0; i < selfWarriorsAll.Count; i++)
        {
            // A null placeholder is added first so that the load callback can assign
            // vecWarrior[nIndex] at the same index, whatever order the loads finish in.
            FightMgr.Instance.listSelfWarriorTeam.Add(null);
            Spawn(selfWarriorsAll[i], i, FightMgr.Instance.listSelfWarriorTeam, selfSpawnPoints[i], true);
        }

        for (int i = 0; i < enemyWarriorsAll.Count; i++)
        {
            enemyWarriors.Add(null);
            enemySwitchTimes.Add(0);
            Spawn(enemyWarriorsAll[i], i, enemyWarriors, enemySpawnPoints[i], false);
        }

        // activeWarrior is assigned only by the callback of the player's slot 0, and AllReady
        // checks that every placeholder has been replaced.
        while (FightMgr.Instance.activeWarrior == null || (AllReady() == false))
        {
            yield return null;
        }

        EffectCreator.CreateEffectAt(10000011, Vector3.zero, Vector3.zero);

        yield return new WaitForSeconds(startDelay);

        if (GameMode.IsInNewCJYX)
        {
            UIUtility.ShowPanel("CJYX2_PvpFightPanel");
            PvpFightPanel3.controllerPVP = this;
        }
        else
        {
            PvpFightPanel.controllerPVP = this;
            UIUtility.ShowPanel("PvpFightPanel");
        }
        // The lambdas passed here read this component's enabled flag, the active warrior and
        // autoObjectiveWorking each time they are invoked, so the panel sees live values.
        PveFightBottomPanel.Show(() => this.enabled, () => FightMgr.Instance.activeWarrior, v => FightMgr.autoObjectiveWorking = v, () => FightMgr.autoObjectiveWorking, true, true);
        // Set after loading and the start delay, so combatTime does not include them.
        startTime = Time.time;
        started = true;
        FightMgr.pause = false;

    }

    /// <summary>
    /// Returns at once for a null card and leaves the slot as it is. Otherwise it loads the warrior
    /// and, in the callback, binds combat data, registers the warrior with FightMgr, sets its team
    /// and join state, and stores it in vecWarrior[nIndex].
    /// </summary>
    public void Spawn(WarriorCard card, int nIndex, List<Warrior> vecWarrior, Transform spawnTransform, bool bSelf)
    {
        if (card == null)
        {
            return;
        }

        WarriorLoader.LoadWarriorAsync(card, spawnTransform.position, spawnTransform.localRotation, delegate (Warrior warrior)
        {
            warrior.BindCombatData(LevelLoader.Instance.CurLevel.GetWarriorCombatData(card));
            warrior.EnablePassiveSpells();
            // Slot 0 is the front, controlled warrior on either side. Only the player's slot 0
            // also becomes FightMgr's activeWarrior and gets the joystick hookup and the
            // slow-motion-on-death component.
            if (nIndex == 0)
            {
                warrior.isControlled = true;
                if (bSelf)
                {
                    SlowMotionOnDead sm = warrior.gameObject.AddMissingComponent<SlowMotionOnDead>();
                    sm.vibrate = "vibrate_09";
                    KofJoystickEvent.OnWarriorLoaded(warrior);
                    FightMgr.Instance.activeWarrior = warrior;
                    EffectCreator.CreateEffectAt(10002101, warrior.transform.position, Vector3.zero, (eff) =>
                    {
                        eff.transform.AttachTo(warrior.transform, true);
                        eff.transform.localScale = Vector3.one;
                        FightMgr.Instance.ObjMainHeroEff = eff;
                    });
                }
            }
            if (bSelf)
            {
                EffectCreator.CreateEffectAt(10000003, warrior.transform.position, Vector3.zero, (eff) =>
                {
                    eff.transform.AttachTo(warrior.transform, true);
                    eff.transform.localScale = Vector3.one;
                });
                // Only player ultimates are added to FightMgr.ultimateSpells.
                if (warrior.spellFilter != null && (warrior.spellFilter.ultimateSpell) && FightMgr.Instance.ultimateSpells != null)
                {
                    FightMgr.Instance.ultimateSpells.Add(warrior.spellFilter.ultimateSpell);
                }
            }

            // Runs for both teams, so every ultimate starts on the cooldown read from the Lua
            // constant "UltimateCDInArena".
            if (warrior.spellFilter != null && (warrior.spellFilter.ultimateSpell))
            {
                warrior.spellFilter.ultimateSpell.SetCooldown(TemplateLuaData.GetConstFromLua("UltimateCDInArena"));
            }

            FightMgr.Instance.AddUnit(warrior.pid, warrior, false);
            // In a multiplayer level, warriors that are not the local player's use the network
            // movement type.
            if (LevelBase.IsMultiPlayerLevel() && !warrior.IsSelf())
            {
                warrior.SetMovementType(MovementTypes.NetNormal);
            }

            if (card.isCaptain)
            {
                warrior.EquipWeaponSoul();
            }
            
            warrior.EnablePassiveSpells();
            warrior.friendlyHpBar = true;
            // Team 0 is the player and team 1 the enemy. Enemies are also appended to
            // listEnemyWarriorTeam in the order their loads complete, which can differ from slot
            // order.
            if (bSelf)
            {
                warrior.team = 0;
            }
            else
            {
                warrior.team = 1;
                FightMgr.Instance.listEnemyWarriorTeam.Add(warrior);
            }
            // Fetched or added before the branch so its pause flag can be set for benched
            // warriors.
            var handler = GetWarriorAutoPvpHandler(warrior);
            // In join-sequence mode only slot 0 fights at first: every other warrior is moved far
            // away and its auto handler is paused. In the other mode all warriors are made
            // vulnerable and given navigation at once.
            if (GameMode.IsHeroJoinSeq)
            {
                if (nIndex != 0)
                {
                    warrior.MoveFarAway();
                    handler.pause = true;
                }
            }
            else
            {
                warrior.invincible = false;
                warrior.navAgent.enabled = true;
            }
            // If the slot already holds a warrior, it is destroyed before being replaced, so a
            // second load for the same index leaves only one warrior in the scene.
            if (vecWarrior[nIndex] != null)
            {
                DestroyImmediate(vecWarrior[nIndex].gameObject);
            }
            vecWarrior[nIndex] = warrior;
        });
    }

    private void OnDestroy()
    {
        // All three panels are hidden whichever one PlaySpawnWarrior showed.
        UIUtility.HidePanel("PvpFightPanel");
        UIUtility.HidePanel("PveFightBottomPanel");
        UIUtility.HidePanel("CJYX2_PvpFightPanel");

        Instance = null;
    }

    /// <summary>
    /// Every living warrior on each side targets the first living warrior in the opposing slot
    /// list, scanning from slot 0. For example, enemy slots [dead, A, B] give every living player
    /// warrior the target A, and a side with no living warrior gives null.
    /// </summary>
    private void UpdatePvpTargets()
    {
        var FindFirstTarget = new Func<List<Warrior>, Warrior>(slots =>
        {
            foreach (var warrior in slots)
            {
                if (warrior != null && warrior.isDead == false)
                {
                    return warrior;
                }
            }
            return null;
        });

        var applyFirstEnemy = new Action<List<Warrior>, List<Warrior>>((sourceTeam, targetTeam) =>
        {
            foreach (var warrior in sourceTeam)
            {
                if (warrior != null && warrior.isDead == false)
                {
                    var handler = GetWarriorAutoPvpHandler(warrior);
                    handler.target = FindFirstTarget(targetTeam);
                }
            }
        });

        applyFirstEnemy(FightMgr.Instance.listSelfWarriorTeam, enemyWarriors);
        applyFirstEnemy(enemyWarriors, FightMgr.Instance.listSelfWarriorTeam);
    }

    /// <summary>
    /// 让战斗结束
    /// </summary>
    /// <param name="IsCouldRevive"></param>
    /// <param name="Waiting">等待多少秒</param>
    public virtual void OnGameOver(bool IsCouldRevive, float Waiting = 1f)
    {
        // Hides the joystick and pauses before the coroutine starts, so no further input or fight
        // ticks happen during the wait.
        KofJoystickEvent.SetVisible(false);
        FightMgr.pause = true;
        StartCoroutine(OnGameOverCoroutine(IsCouldRevive, Waiting));
    }

    /// <summary>
    /// Reports the result to a tournament level at once, then greys the screen, waits Waiting
    /// seconds and pauses the tournament. Other levels get only the grey effect.
    /// </summary>
    IEnumerator OnGameOverCoroutine(bool IsCouldRevive, float Waiting)
    {
        LevelTournament tournament = LevelLoader.Instance.CurLevel as LevelTournament;
        if (tournament != null)
        {
            tournament.OnFinishCombat(isWinner, combatTime);
            tournament.End();
        }

        GrayEffect.SetEnable(true);
        yield return new WaitForSeconds(Waiting);
        if (tournament != null)
        {
            tournament.Pause();
        }
    }

    /// <summary>
    /// 切换AI武将
    /// </summary>
    /// <param name="warriorCard"></param>
    /// <param name="initPosition"></param>
    /// <param name="ignoreCD"></param>
    public bool SwitchEnemyWarrior(WarriorCard warriorCard, bool initPosition = false, bool ignoreCD = false, bool CastprologueSpell = true)
    {
        if (canSwitchNow == false)
            return false;

        if (warriorCard == null)
        {
            Debug.Log("Cant find warrior.");
            return false;
        }

        if (ignoreCD == false && ControllerUtility.GetWarriorSwitchCD(warriorCard) > 0)
        {
            return false;
        }

        // Position of the card in enemyWarriorsAll, which is also its slot in enemyWarriors and
        // enemySwitchTimes.
        int index = enemyWarriorsAll.IndexOf(warriorCard);

        if (enemyWarriors[index].isDead)
        {
            return false;
        }

        if (enemyWarriors[index].isSpellProcessing || enemyWarriors[index].isCastingHelperSkill)
        {
            return true;
        }

        // Unity's bool conversion skips the swap block when slot 0 is empty or destroyed. The
        // newcomer setup after the block still runs on enemyWarriors[0].
        Warrior prevWarrior = enemyWarriors[0];
        if (prevWarrior)
        {
            ControllerUtility.SetWarriorSwitchCD(prevWarrior.warriorCard);

            if (index < enemyWarriorsAll.Count)
            {
                //交换了位置
                enemyWarriorsAll[0] = warriorCard;
                enemyWarriorsAll[index] = prevWarrior.warriorCard;
                FightMgr.Instance.listEnemyTeam[0].warriors[0] = warriorCard;
                FightMgr.Instance.listEnemyTeam[0].warriors[index] = prevWarrior.warriorCard;
                // Warriors and switch flags are swapped together with the cards so all four lists
                // stay aligned. For example, switching to index 2 in [A, B, C] gives [C, B, A] in
                // each list.
                enemyWarriors[0] = enemyWarriors[index];
                enemyWarriors[index] = prevWarrior;
                var temp = enemySwitchTimes[0];
                enemySwitchTimes[0] = enemySwitchTimes[index];
                enemySwitchTimes[index] = temp;
            }

            prevWarrior.isControlled = false;

            // 布置新的AI
            if (!prevWarrior.isDead)
            {
                prevWarrior.Stop();
                prevWarrior.gameObject.SendMessage("OnStopAI", SendMessageOptions.DontRequireReceiver);
            }

            // Captured before MoveFarAway so the incoming warrior can appear where the outgoing
            // one stood.
            Vector3 prevPosition = prevWarrior.transform.position;
            Quaternion prevRotation = prevWarrior.transform.rotation;

            prevWarrior.AcquireSilence();
            prevWarrior.MoveFarAway();

            // With a prologue, RestoreFormFarAway places the newcomer at the old position. Without
            // one, it is only released from silence, made vulnerable and given navigation, and it
            // is not moved here.
            if (CastprologueSpell)
            {
                enemyWarriors[0].RestoreFormFarAway(prevPosition, prevRotation);
            } else
            {
                enemyWarriors[0].ReleaseSilence();
                enemyWarriors[0].invincible = false;
                enemyWarriors[0].navAgent.enabled = true;
            }
        }

        enemyWarriors[0].isControlled = true;
        enemyWarriors[0].StartInvincibleEffect(1);
        if (enemyWarriors[0].spellFilter != null)
        {
            if (CastprologueSpell && enemyWarriors[0].spellFilter.prologueSpell != null)
            {
                enemyWarriors[0].spellFilter.prologueSpell.Cast(null);
            }
        }

        enemyWarriors[0].gameObject.SendMessage("OnResumeAI", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Scans the cards starting from index 1 and wrapping around, using combat-data hp rather than
    /// the scene warrior. For three cards it checks indexes 1, 2, then 0, and index 0 is skipped by
    /// the comparison with the front card. It returns true once a switch is requested, even if
    /// SwitchEnemyWarrior refuses it, and returns false when no other card has hp left.
    /// </summary>
    public bool AutoSwitchNextEnemy(bool ignoreCD = true)
    {
        int nActiveIdx = 0;
        for (int i = 0; i < enemyWarriorsAll.Count; ++i)
        {
            int idx = (nActiveIdx + i + 1) % enemyWarriorsAll.Count;
            GameUnitCombatData combatData = LevelLoader.Instance.CurLevel.GetWarriorCombatData(enemyWarriorsAll[idx]);

            if (combatData.hp <= 0)
            {
                continue;
            }

            if (enemyWarriorsAll[idx] != enemyWarriorsAll[0])
            {
                SwitchEnemyWarrior(enemyWarriorsAll[idx], false, ignoreCD);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The player's side is checked first, so if both sides meet the end condition in the same
    /// frame the result is a loss. In the new mode only slot 0 counts, and it ends the fight when
    /// dead and not reviving. Otherwise a side loses when none of its non-null slots is alive or
    /// reviving, and a list holding only nulls also counts as lost.
    /// </summary>
    void CheckFinish()
    {
        if (GameMode.IsInNewCJYX)
        {
            var func = new Func<List<Warrior>, List<WarriorCard>, bool>((slots, warriorQueue) =>
            {
                if (slots[0] != null)
                {
                    if (slots[0].isDead && !slots[0].isRevive)
                        return true;
                }
                return false;
            });
            if (func(FightMgr.Instance.listSelfWarriorTeam, selfWarriorsInQueue))
            {
                finished = true;
                isWinner = false;
                combatTime = Time.time - startTime;
            }
            else if (func(enemyWarriors, enemyWarriorsInQueue))
            {
                finished = true;
                isWinner = true;
                combatTime = Time.time - startTime;
            }
        }
        else
        {
            var func = new Func<List<Warrior>, List<WarriorCard>, bool>((slots, warriorQueue) =>
            {
                bool noAlive = true;
                foreach (var warrior in slots)
                {
                    if (warrior != null)
                    {
                        if (warrior.isDead == false || warrior.isRevive)
                        {
                            noAlive = false;
                            break;
                        }
                    }
                }

                if (noAlive)
                {
                    return true;
                }
                return false;
            });

            if (func(FightMgr.Instance.listSelfWarriorTeam, selfWarriorsInQueue))
            {
                finished = true;
                isWinner = false;
                combatTime = Time.time - startTime;
            }
            else if (func(enemyWarriors, enemyWarriorsInQueue))
            {
                finished = true;
                isWinner = true;
                combatTime = Time.time - startTime;
            }
        }
    }

    /// <summary>
    /// Runs only after a win. It stops the level timer, waits for any action play to finish, marks
    /// the game over, then focuses the camera on the active warrior, shows the KO and briefly drops
    /// system speed to 0.2 before reporting to the tournament.
    /// </summary>
    IEnumerator FinishStage()
    {
        if (LevelLoader.Instance.CurLevel != null)
        {
            LevelLoader.Instance.CurLevel.StopCalcTime();
        }

        while (GameMode.isActionPlay)
        {
            yield return null;
        }

        FightMgr.IsGameOver = true;
        KofJoystickEvent.SetVisible(false);

        // The camera limit is lifted before the jump so that the immediate move to the warrior is
        // not clamped.
        _cameraController.IsBreakLimit = true;
        _cameraController.UpdateTargetPosImmediate(FightMgr.Instance.activeWarrior.transform.position);

        PveFightBottomPanel.instance.OnKO();

        if (LevelScript.Instance != null)
        {
            CameraVibrationHelper.Vibrate(Camera.main, LevelScript.Instance.VibrateOnEnd, false, false);
        }

        GameSpeedMgr.SetSpeed(GameSpeedLayer.System, 0.2f);
        yield return new WaitForSeconds(0.6f);
        GameSpeedMgr.SetSpeed(GameSpeedLayer.System, 1);

        yield return new WaitForSeconds(1f);

        LevelTournament tournament = LevelLoader.Instance.CurLevel as LevelTournament;
        if (tournament != null)
        {
            tournament.OnFinishCombat(isWinner, combatTime);
            tournament.End();
        }
    }

    public bool canSwitchNow
    {
        get
        {
            // A null active warrior allows switching. Only the player's warrior being in ultimate
            // speed blocks it.
            if (FightMgr.Instance.activeWarrior != null)
            {
                if (FightMgr.Instance.activeWarrior.inUltimateSpeed)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// On each timer tick it finds the first benched enemy (index above 0) that is alive and has an
    /// ultimate off cooldown, and asks its controller to cast that ultimate in support of the front
    /// enemy. The break lets at most one helper start per tick.
    /// </summary>
    void CheckEnemyHelperSkill()
    {
        if (tEnemyHelperSkillCheck.IsActive() && tEnemyHelperSkillCheck.ToNextTime())
        {
            for (int i = 0; i < enemyWarriors.Count; i += 1)
            {
                if (i > 0)
                {
                    Warrior w = enemyWarriors[i];
                    if (w == null || w.spellFilter == null || w.spellFilter.ultimateSpell == null || w.spellFilter.ultimateSpell.IsCooling())
                        continue;
                    if (w.isDead)
                        continue;
                    w.GetWarriorController().SetHelpSpell(enemyWarriors[0], w.spellFilter.ultimateSpell,
                        (success) =>
                        {
                            // If the front enemy died during the helper cast, the helper takes
                            // over through a switch that ignores cooldown and skips the prologue.
                            // Otherwise the helper is sent far away again.
                            if(enemyWarriors[0].isDead)
                            {
                                w.isCastingHelperSkill = false;
                                // i is the captured loop variable. The loop breaks right after
                                // this call is set up, so i keeps this helper's index.
                                SwitchEnemyWarrior(enemyWarriorsAll[i], false, true, false);
                            }
                            else
                            {
                                w.MoveFarAway();
                            }
                        }
                        , null);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// True once no slot in either list is null. Empty lists count as ready.
    /// </summary>
    private bool AllReady()
    {
        foreach (var w in FightMgr.Instance.listSelfWarriorTeam)
        {
            if (w == null)
            {
                return false;
            }
        }

        foreach (var w in enemyWarriors)
        {
            if (w == null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Does nothing until PlaySpawnWarrior sets started. For example, with 0.01 s left and a 0.016
    /// s frame, the time is clamped to 0 and the next frame declares a loss.
    /// </summary>
    private void Update()
    {
        if (started == false)
        {
            return;
        }

        if (leftSecs > 0)
        {
            leftSecs -= Time.deltaTime;
            leftSecs = Mathf.Max(0, leftSecs);
        }
        else if (leftSecs <= 0 && finished == false)
        {
            finished = true;
            isWinner = false;
            combatTime = Time.time - startTime;
        }

        // After the finish it pauses every frame and runs the end handling once. It keeps
        // returning early for finishDelay seconds and then disables this component, which stops
        // Update.
        if (finished)
        {
            FightMgr.pause = true;
            if (!finishNotified)
            {
                SetFinishState();

                if (isWinner == false)
                {
                    OnGameOver(false);
                }
                else
                {
                    LevelLoader.Instance.CurLevel.IsStart = false;
                    StartCoroutine(FinishStage());
                }
                finishNotified = true;
            }

            if (finishDelay > 0)
            {
                finishDelay -= Time.deltaTime;
            }
            else
            {
                enabled = false;
            }
            return;
        }

        // A dead player front warrior is replaced through FightMgr, except in the new mode, where
        // CheckFinish ends the fight instead.
        if (FightMgr.Instance.activeWarrior.isDead && FightMgr.Instance.activeWarrior.isRevive == false && GameMode.IsInNewCJYX == false)
        {
            FightMgr.Instance.AutoSwitchNextWarrior();
        }

        if (enemyWarriors[0].isDead && enemyWarriors[0].isRevive == false)
        {
            AutoSwitchNextEnemy(true);
        }
        else if (enemyWarriors[0].hp / enemyWarriors[0].maxHp < 0.5f && enemySwitchTimes[0] <= 0)
        {
            if (UnityEngine.Random.Range(0, 100) < 80)
            {
                enemySwitchTimes[0] = 1;
                AutoSwitchNextEnemy(false);
            }
            else
            {
                enemySwitchTimes[0] = 1;
            }
        }

        // Helper skills and switches run first, then targeting and the finish check. After that
        // the camera follows the active warrior and FightMgr.Run ticks the fight.
        CheckEnemyHelperSkill();
        UpdatePvpTargets();
        CheckFinish();

        if (_cameraController != null)
        {
            _cameraController.targetPosition = FightMgr.Instance.activeWarrior.transform.position;
        }

        FightMgr.Instance.Run();
    }

    /// <summary>
    /// Collects each non-null warrior's card entry and health fraction. The player's team always
    /// fills the winner arrays and the enemy the loser arrays, whatever the outcome; isWinner is
    /// passed separately, and drawn is true only when time ran out.
    /// </summary>
    public void SetFinishState()
    {
        List<int> winnerID = new List<int>();
        List<float> winnerHealths = new List<float>();

        for (int i = 0; i < FightMgr.Instance.listSelfWarriorTeam.Count; i++)
        {
            Warrior warrior = FightMgr.Instance.listSelfWarriorTeam[i];
            if (warrior != null)
            {
                winnerID.Add(warrior.warriorCard.entry);
                winnerHealths.Add(warrior.hp / warrior.maxHp);
            }
        }

        List<int> loserID = new List<int>();
        List<float> loserHealths = new List<float>();

        for (int i = 0; i < enemyWarriors.Count; i++)
        {
            Warrior warrior = enemyWarriors[i];
            if (warrior != null)
            {
                loserID.Add(warrior.warriorCard.entry);
                loserHealths.Add(warrior.hp / warrior.maxHp);
            }
        }

        bool drawn = (leftSecs <= 0);

        LuaSystem.Instance().CacheCall("SetPvPFinishState", isWinner, winnerID.ToArray(), winnerHealths.ToArray(), loserID.ToArray(), loserHealths.ToArray(), drawn);
    }

    /// <summary>
    /// Clears the player lists, then returns early for non-tournament levels, which leaves the
    /// enemy lists uncleared. Null cards are skipped. GetWarriorCombatData is called for each card
    /// with its result discarded, and Spawn calls it again later.
    /// </summary>
    private void BuildWarriorAttending()
    {
        selfWarriorsInQueue.Clear();
        selfWarriorsAll.Clear();
        LevelTournament tournament = LevelLoader.Instance.CurLevel as LevelTournament;
        if (tournament == null)
        {
            return;
        }

        if (FightMgr.Instance.listSelfTeam != null)
        {
            for (int i = 0; i < FightMgr.Instance.listSelfTeam.Count; ++i)
            {
                foreach (var card in FightMgr.Instance.listSelfTeam[i].warriors)
                {
                    if (card == null)
                        continue;
                    selfWarriorsInQueue.Add(card);
                    selfWarriorsAll.Add(card);
                    LevelLoader.Instance.CurLevel.GetWarriorCombatData(card);
                }
            }
        }
        // Only the first three entries are sorted. With five cards, indexes 0 to 2 are reordered
        // and 3 and 4 keep team order.
        selfWarriorsInQueue.Sort(0, Mathf.Min(3, selfWarriorsInQueue.Count), actionValueComparer);

        enemyWarriorsInQueue.Clear();
        enemyWarriorsAll.Clear();

        if (FightMgr.Instance.listEnemyTeam != null)
        {
            for (int i = 0; i < FightMgr.Instance.listEnemyTeam.Count; ++i)
            {
                foreach (var card in FightMgr.Instance.listEnemyTeam[i].warriors)
                {
                    if (card == null)
                        continue;
                    enemyWarriorsInQueue.Add(card);
                    enemyWarriorsAll.Add(card);
                    LevelLoader.Instance.CurLevel.GetWarriorCombatData(card);
                }
            }
        }
        enemyWarriorsInQueue.Sort(0, Mathf.Min(3, enemyWarriorsInQueue.Count), actionValueComparer);
    }

    protected WarriorAutoPvpHandler GetWarriorAutoPvpHandler(Warrior warrior)
    {
        // Adds the handler the first time a warrior needs it, so later calls return the same
        // component.
        WarriorAutoPvpHandler handler = warrior.gameObject.GetComponent<WarriorAutoPvpHandler>();
        if (handler == null)
        {
            handler = warrior.gameObject.AddComponent<WarriorAutoPvpHandler>();
        }
        return handler;
    }

    /// <summary>
    /// Linear search by card reference over the slots; returns null when the card is in no filled
    /// slot.
    /// </summary>
    public Warrior FindSelfWarriorInScene(WarriorCard card)
    {
        foreach (var warrior in FightMgr.Instance.listSelfWarriorTeam)
        {
            if (warrior != null && warrior.warriorCard == card)
            {
                return warrior;
            }
        }
        return null;
    }

    public Warrior FindEnemyWarriorInScene(WarriorCard card)
    {
        foreach (var warrior in enemyWarriors)
        {
            if (warrior != null && warrior.warriorCard == card)
            {
                return warrior;
            }
        }
        return null;
    }

    /// <summary>
    /// Copies the slots into a new array that keeps null entries at their indexes.
    /// </summary>
    public Warrior[] GetSelfWarriors()
    {
        Warrior[] result = new Warrior[FightMgr.Instance.listSelfWarriorTeam.Count];
        for (int i = 0; i < FightMgr.Instance.listSelfWarriorTeam.Count; ++i)
        {
            result[i] = FightMgr.Instance.listSelfWarriorTeam[i];
        }
        return result;
    }

    public Warrior[] GetEnemyWarriors()
    {
        Warrior[] result = new Warrior[enemyWarriors.Count];
        for (int i = 0; i < enemyWarriors.Count; ++i)
        {
            result[i] = enemyWarriors[i];
        }
        return result;
    }

    public WarriorCard GetSelfNextWarrior()
    {
        // Returns the head of the queue, or null when the queue is empty.
        if (selfWarriorsInQueue.Count > 0)
        {
            return selfWarriorsInQueue[0];
        }
        return null;
    }

    public WarriorCard GetEnemyNextWarrior()
    {
        if (enemyWarriorsInQueue.Count > 0)
        {
            return enemyWarriorsInQueue[0];
        }
        return null;
    }


    /// <summary>
    /// 单位所在队伍是否有武将血量低于百分比
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="percent"></param>
    /// <returns></returns>
    public bool AnyUnitInTeamHealthBelow(GameUnit unit, float percent)
    {
        // Checks the player's team first. If the unit is found there, it returns whether any
        // warrior on that team is below percent; otherwise it checks the enemy slots, and a unit
        // on neither side gives false. For example, with percent 0.3 and team health fractions 0.5
        // and 0.2, the result is true.
        bool isBelowPercent = false;
        bool scanedTeam = false;

        foreach (Warrior w in FightMgr.Instance.listSelfWarriorTeam)
        {
            if (w != null)
            {
                if (unit == w)
                    scanedTeam = true;

                if (w.hp / w.maxHp < percent)
                    isBelowPercent = true;
            }
        }

        if (scanedTeam) return isBelowPercent;

        // Reset so a low-health player warrior does not affect the enemy-side result.
        isBelowPercent = false;

        foreach (Warrior w in enemyWarriors)
        {
            if (w != null)
            {
                if (unit == w)
                    scanedTeam = true;

                if (w.hp / w.maxHp < percent)
                    isBelowPercent = true;
            }
        }

        if (scanedTeam) return isBelowPercent;

        return false;
    }
}
