/*
 * Runs a three-a-side arena fight. Start builds both sides' card lists from FightMgr's teams and
 * loads each warrior asynchronously into an indexed slot. The fight waits until every slot is
 * filled, then starts a countdown. After that, each Update re-targets every living warrior, checks
 * whether a side is wiped out or time ran out, hands control to a surviving ally when the player's
 * warrior dies, and ticks FightMgr. When the fight ends, SetFinishState reports the result to Lua,
 * then a loss goes through OnGameOver and a win through the FinishStage KO sequence. Both paths
 * report to the current LevelTournament. The shared state is FightMgr.Instance's team lists, the
 * static FightMgr.pause flag and the static Instance.
 */
using UnityEngine;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 斗剑/演武场 控制器(3人竞技, 无复活, 无公会战双向复活)
/// </summary>
public class ControllerPvP3 : MonoBehaviour
{
    /// <summary>
    /// Spawn points are picked by slot index on each side. A slot past the end of the array reuses
    /// the last point, so the array needs at least one entry.
    /// </summary>
    public Transform[] selfSpawnPoints;
    public Transform[] enemySpawnPoints;
    public Transform cameraStartPoint;
    public Transform cameraStopPoint;
    public bool manualUltimateSpell;    
    private Camera gameCamera;    
    [HideInInspector]
    public List<WarriorCard> selfWarriorsInQueue = new List<WarriorCard>();
    [HideInInspector]
    public List<WarriorCard> enemyWarriorsInQueue = new List<WarriorCard>();

    [HideInInspector]
    public List<WarriorCard> selfWarriorsAll = new List<WarriorCard>();
    [HideInInspector]
    public List<WarriorCard> enemyWarriorsAll = new List<WarriorCard>();

    [HideInInspector]
    public float leftSecs = 120f;
    /// <summary>
    /// Once finished, Update keeps pausing the fight for this many seconds, then disables the
    /// component.
    /// </summary>
    private float finishDelay = 2f;
    /// <summary>
    /// Wait between all warriors being loaded and the UI and clock starting.
    /// </summary>
    private float startDelay = 1.5f;
    /// <summary>
    /// Time.time when the clock started; combatTime is the finish time minus this value.
    /// </summary>
    private float startTime;    
    private bool started;
    private bool finished;
    /// <summary>
    /// Makes the result report and the end flow run once, even though Update keeps entering the
    /// finished branch.
    /// </summary>
    private bool finishNotified;
    private bool isWinner;    
    private float combatTime;
    /// <summary>
    /// Assigned at the end of Start and cleared in OnDestroy, so it is null before Start finishes.
    /// </summary>
    public static ControllerPvP3 Instance { get; protected set; }
    LookTargetCamera _cameraController;
    public LookTargetCamera cameraController
    {
        get { return _cameraController; }
    }
    /// <summary>
    /// The camera controller stays disabled until Start has moved the camera to cameraStartPoint
    /// and re-enables it or adds one.
    /// </summary>
    void Awake()
    {
        gameCamera = Camera.main;
        _cameraController = gameCamera.GetComponent<LookTargetCamera>();
        if (_cameraController != null)
            _cameraController.enabled = false;
    }

    /// <summary>
    /// Slot list parallel to enemyWarriorsAll: index i holds null until that enemy's load callback
    /// fills it.
    /// </summary>
    public List<Warrior> enemyWarriors = new List<Warrior>();
    public List<int> enemySwitchTimes = new List<int>();
    private CTimer tEnemyHelperSkillCheck = new CTimer();
    
    /// <summary>
    /// BuildWarriorAttending must run before PlaySpawnWarrior, because that coroutine's first loop
    /// reads selfWarriorsAll and enemyWarriorsAll.
    /// </summary>
    void Start()
    {
        GameMode.fightMode = Fight_Mode.PVP;
        gameCamera.transform.position = cameraStartPoint.position;
        gameCamera.transform.rotation = cameraStartPoint.rotation;
        _cameraController = gameCamera.GetComponent<LookTargetCamera>();
        if (_cameraController == null)
        {
            _cameraController = gameCamera.gameObject.AddComponent<LookTargetCamera>();
        }
        else
        {
            _cameraController.enabled = true;
        }
        // Reads selfSpawnPoints[0], so at least one self spawn point is required.
        _cameraController.UpdateTargetPosImmediate(selfSpawnPoints[0].position);
        // PlaySpawnWarrior sets pause back to true on its first step, which runs inside the
        // StartCoroutine call below.
        FightMgr.pause = false;
        BuildWarriorAttending();       
        StartCoroutine(PlaySpawnWarrior());
        tEnemyHelperSkillCheck.StartUp(8f);
        Instance = this;
        KofJoystickEvent.isActionHide = true;
    }

    IEnumerator PlaySpawnWarrior()
    {
        FightMgr.pause = true;
        for (int i = 0; i < selfWarriorsAll.Count; i++)
        {
            // A null placeholder reserves slot i so the async Spawn callback can write into
            // vecWarrior[i]. AllReady treats null as still loading.
            FightMgr.Instance.listSelfWarriorTeam.Add(null);
            // Example: with 3 spawn points and 4 cards, i = 3 spawns at selfSpawnPoints[2].
            if (i >= selfSpawnPoints.Length)
            {
                Spawn(selfWarriorsAll[i], i, FightMgr.Instance.listSelfWarriorTeam, selfSpawnPoints[selfSpawnPoints.Length - 1], true);
            }
            else
            {
                Spawn(selfWarriorsAll[i], i, FightMgr.Instance.listSelfWarriorTeam, selfSpawnPoints[i], true);
            }
        }

        for (int i = 0; i < enemyWarriorsAll.Count; i++)
        {
            // Same placeholder scheme as the self side, plus a zero switch count per enemy slot.
            enemyWarriors.Add(null);
            enemySwitchTimes.Add(0);
            if (i >= enemySpawnPoints.Length)
            {
                Spawn(enemyWarriorsAll[i], i, enemyWarriors, enemySpawnPoints[enemySpawnPoints.Length - 1], false);
            }
            else
            {
                Spawn(enemyWarriorsAll[i], i, enemyWarriors, enemySpawnPoints[i], false);
            }            
        }

        // activeWarrior is set only by the callback for self slot 0, and AllReady needs every slot
        // filled on both sides.
        while (FightMgr.Instance.activeWarrior == null || !AllReady())
        {
            yield return null;
        }

        //field people/
         EffectCreator.CreateEffectAt(10000011, Vector3.zero, Vector3.zero);

        yield return new WaitForSeconds(startDelay);

        // The panel is given live callbacks: this component's enabled state, the current active
        // warrior and a setter for FightMgr.autoObjectiveWorking.
        PveFightBottomPanel.Show(() => this.enabled, () => FightMgr.Instance.activeWarrior, (v) => FightMgr.autoObjectiveWorking = v, () => true, false, true);
        UIUtility.ShowPanel("CJYX2_PvpMercenaryFightPanel");
        PvpMercenaryFightPanel.controller = this;

        // Update returns early until started is true, so the countdown and targeting begin only
        // here.
        startTime = Time.time;        
        started = true;
        FightMgr.pause = false;
    }

    /// <summary>
    /// Returns at once for a null card, which leaves that slot null. Otherwise the load callback
    /// configures the warrior and writes it into vecWarrior[nIndex], so the list must already hold
    /// that index.
    /// </summary>
    public void Spawn(WarriorCard card, int nIndex, List<Warrior> vecWarrior, Transform spawnTransform, bool bSelf)
    {
        if (card == null)
            return;
        WarriorLoader.LoadWarriorAsync(card, spawnTransform.position, spawnTransform.localRotation, delegate(Warrior warrior)
        {
            warrior.BindCombatData(LevelLoader.Instance.CurLevel.GetWarriorCombatData(card, 1f));
            warrior.EnablePassiveSpells();
            // Self slot 0 becomes the controlled warrior, with slow motion on death and the
            // main-hero effect, whose object FightMgr keeps in ObjMainHeroEff.
            if (nIndex == 0)
            {
                if (bSelf)
                {
                    SlowMotionOnDead slowMotion = NGUITools.AddMissingComponent<SlowMotionOnDead>(warrior.gameObject);
                    slowMotion.vibrate = "vibrate_09";
                    FightMgr.Instance.activeWarrior = warrior;
                    EffectCreator.CreateEffectAt(10002101, warrior.transform.position, Vector3.zero, eff =>
                    {
                        eff.transform.AttachTo(warrior.transform, true);
                        eff.transform.localScale = Vector3.one;

                        FightMgr.Instance.ObjMainHeroEff = eff;
                    });
                }
            }
            //点击头部增加选中效果
            if (bSelf)
            {
                EffectCreator.CreateEffectAt(10000003, warrior.transform.position, Vector3.zero, eff =>
                {
                    eff.transform.AttachTo(warrior.transform, true);
                    eff.transform.localScale = Vector3.one;
                });
                // Self ultimates are collected into FightMgr.ultimateSpells only when that list
                // already exists.
                if (warrior.spellFilter != null && warrior.spellFilter.ultimateSpell != null)
                {
                    if (FightMgr.Instance.ultimateSpells != null)
                    {
                        FightMgr.Instance.ultimateSpells.Add(warrior.spellFilter.ultimateSpell);
                    }
                }
            }

            if (warrior.spellFilter != null && warrior.spellFilter.ultimateSpell != null)
            {
                // Every warrior on both sides gets its ultimate cooldown from the Lua constant
                // "UltimateCDInArena".
                warrior.spellFilter.ultimateSpell.SetCooldown(TemplateLuaData.GetConstFromLua("UltimateCDInArena"));
            }

            FightMgr.Instance.AddUnit(warrior.pid, warrior, false);
            // In multiplayer levels, warriors that are not the local one use network movement.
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
            if (bSelf)
            {
                // Team numbers encode side and slot: self slot i gets 11 + i and enemy slot i gets
                // 21 + i, so enemy slot 2 is team 23.
                warrior.team = 11 + nIndex;
            }
            else
            {
                warrior.team = 21 + nIndex;
                // Only enemies are added here, because self warriors reach listSelfWarriorTeam as
                // vecWarrior.
                FightMgr.Instance.listEnemyWarriorTeam.Add(warrior);
            }

            warrior.invincible = false;
            warrior.navAgent.enabled = true;

            // A warrior already in the slot is destroyed before the new one takes its place.
            if (vecWarrior[nIndex] != null)
            {
                GameObject.DestroyImmediate(vecWarrior[nIndex].gameObject);
            }

            vecWarrior[nIndex] = warrior;
        });
    }

    void OnDestroy()
    {
        UIUtility.HidePanel("PveFightBottomPanel");
        UIUtility.HidePanel("CJYX2_PvpMercenaryFightPanel");

        Instance = null; 
    }

    //update每次执行之后才改变targetteam, 为了能够在相同的时机改变team, 将targetteam存储
    private int GetTargetTeam(int targetteam)
    {
        if (targetteam == 21) return 11;
        if (targetteam == 22) return 12;
        if (targetteam == 23) return 13;
        if (targetteam == 11) return 21;
        if (targetteam == 12) return 22;
        if (targetteam == 13) return 23;

        Debug.LogWarning("GetTeamErr");
        return 0;
    }

    /// <summary>
    /// Lane-based targeting, run self-to-enemy and then enemy-to-self. Slot 0 tries opponents 0, 2,
    /// 1; slot 1 tries 1, 0, 2; slot 2 tries 2, 0, 1. Index 0 of both lists is read without a count
    /// check, so neither list may be empty.
    /// </summary>
    private void UpdatePvpTargets()
    {
        Action<List<Warrior>, List<Warrior>> calc = (List<Warrior> sourceTeam, List<Warrior> targetTeam) => {
            
            if (sourceTeam[0] != null && !sourceTeam[0].isDead)
            {
                if (targetTeam[0] != null && !targetTeam[0].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[0]);
                    wah.target = targetTeam[0];
                    var targetTeamValue = targetTeam[0].team;
                    // The attacker's team becomes the mirror of its target's team.
                    sourceTeam[0].team = GetTargetTeam(targetTeamValue);
                }
                else if (targetTeam.Count >= 3 && targetTeam[2] != null && !targetTeam[2].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[0]);
                    wah.target = targetTeam[2];
                    var targetTeamValue = targetTeam[2].team;
                    sourceTeam[0].team = GetTargetTeam(targetTeamValue);
                }
                else if (targetTeam.Count >= 2 && targetTeam[1] != null && !targetTeam[1].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[0]);
                    wah.target = targetTeam[1];
                    var targetTeamValue = targetTeam[1].team;
                    sourceTeam[0].team = GetTargetTeam(targetTeamValue);
                }
            }

            if (sourceTeam.Count >= 2 && sourceTeam[1] != null && !sourceTeam[1].isDead)
            {
                if (targetTeam.Count >= 2 && targetTeam[1] != null && !targetTeam[1].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[1]);
                    wah.target = targetTeam[1];
                    var targetTeamValue = targetTeam[1].team;
                    sourceTeam[1].team = GetTargetTeam(targetTeamValue);
                }
                else if (targetTeam[0] != null && !targetTeam[0].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[1]);
                    wah.target = targetTeam[0];
                    var targetTeamValue = targetTeam[0].team;
                    sourceTeam[1].team = GetTargetTeam(targetTeamValue);
                }
                else if (targetTeam.Count >= 3 && targetTeam[2] != null && !targetTeam[2].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[1]);
                    wah.target = targetTeam[2];
                    var targetTeamValue = targetTeam[2].team;
                    sourceTeam[1].team = GetTargetTeam(targetTeamValue);
                }
            }

            if (sourceTeam.Count >= 3 && sourceTeam[2] != null && !sourceTeam[2].isDead)
            {
                if (targetTeam.Count >= 3 && targetTeam[2] != null && !targetTeam[2].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[2]);
                    wah.target = targetTeam[2];
                    var targetTeamValue = targetTeam[2].team; 
                    sourceTeam[2].team = GetTargetTeam(targetTeamValue);
                }
                else if (targetTeam[0] != null && !targetTeam[0].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[2]);
                    wah.target = targetTeam[0];
                    var targetTeamValue = targetTeam[0].team;
                    sourceTeam[2].team = GetTargetTeam(targetTeamValue);
                }
                else if (targetTeam.Count >= 2 && targetTeam[1] != null && !targetTeam[1].isDead)
                {
                    var wah = GetWarriorAutoPvpHandler(sourceTeam[2]);
                    wah.target = targetTeam[1];
                    var targetTeamValue = targetTeam[1].team;
                    sourceTeam[2].team = GetTargetTeam(targetTeamValue);
                }
            }     
        };

        calc(FightMgr.Instance.listSelfWarriorTeam, enemyWarriors);
        calc(enemyWarriors, FightMgr.Instance.listSelfWarriorTeam);

    }

    /// <summary>
    /// Every living warrior targets the first living warrior in the opposing list, so a whole side
    /// focuses on the lowest living slot. Example: if enemy slot 0 is dead, every self warrior
    /// targets enemy slot 1.
    /// </summary>
    private void UpdatePvpTargetsInConfusion()
    {
        Action<List<Warrior>, List<Warrior>> calc = (List<Warrior> sourceTeam, List<Warrior> targetTeam) => {

            foreach (var sourceWarrior in sourceTeam)
            {
                if (sourceWarrior != null && !sourceWarrior.isDead)
                {
                    foreach (var warrior in targetTeam)
                    {
                        if (warrior != null && !warrior.isDead)
                        {
                            var wah = GetWarriorAutoPvpHandler(sourceWarrior);
                            wah.target = warrior;
                            var targetTeamValue = warrior.team;
                            sourceWarrior.team = GetTargetTeam(targetTeamValue);
                            // Stops at the first living opponent, so list order decides the
                            // target.
                            break;
                        }
                    }

                }
            }
        };

        // The enemy pass reads self teams that the first pass has just changed. With enemy slot 0
        // alive on the first pass, every living self warrior ends on team 11 and every living
        // enemy on 21, and the mirror mapping keeps those values on later passes.
        calc(FightMgr.Instance.listSelfWarriorTeam, enemyWarriors);
        calc(enemyWarriors, FightMgr.Instance.listSelfWarriorTeam);

    }

    /// <summary>
    /// Pauses the fight at once. Waiting is the delay before the level is paused.
    /// </summary>
    public virtual void OnGameOver(bool IsCouldRevive, float Waiting = 1f)
    {
        FightMgr.pause = true;
        StartCoroutine(OnGameOverCoroutine(IsCouldRevive, Waiting));
    }

    private IEnumerator OnGameOverCoroutine(bool IsCouldRevive, float Waiting)
    {
        // Without a LevelTournament level, the coroutine only turns on the gray effect and waits.
        LevelTournament arenaLevel = LevelLoader.Instance.CurLevel as LevelTournament;
        if (arenaLevel != null)
        {
            arenaLevel.OnFinishCombat(isWinner, combatTime);
            arenaLevel.End();
        }

        GrayEffect.SetEnable(true);
        yield return new WaitForSeconds(Waiting);

        if (arenaLevel != null)
        {
            arenaLevel.Pause();
        }
    }

    /// <summary>
    /// Static and built on first use, so all instances share it. A team counts as wiped out when
    /// every non-null slot is dead and not reviving, which means an empty or all-null list also
    /// counts as wiped out.
    /// </summary>
    static Func<List<Warrior>, List<WarriorCard>, bool> isTeamWipedOut;
    private void CheckFinish()
    {
        if (isTeamWipedOut == null)
        {
            isTeamWipedOut = (List<Warrior> slots, List<WarriorCard> warriorQueue) =>
            {
                var bAllDead = true;

                foreach (Warrior slot in slots)
                {
                    if (slot != null)
                    {
                        if (!slot.isDead || slot.isRevive)
                        {
                            bAllDead = false;
                            break;
                        }
                    }
                }

                if (bAllDead)
                {
                    return true;
                }

                return false;
            };
        }

        // The self side is checked first, so if both sides are wiped out in the same frame, the
        // fight is a loss.
        if (isTeamWipedOut(FightMgr.Instance.listSelfWarriorTeam, selfWarriorsInQueue))
        {
            finished = true;
            isWinner = false;            
            combatTime = Time.time - startTime;
            return;
        }
        if (isTeamWipedOut(enemyWarriors,enemyWarriorsInQueue))
        {
            finished = true;
            isWinner = true;            
            combatTime = Time.time - startTime;
            return;
        }
    }

    /// <summary>
    /// Waits until no action is playing, then focuses the camera on the active warrior and plays
    /// the KO. It runs game speed at 0.2 for 0.6 seconds, restores it to 1, waits another second
    /// and reports the win to the tournament level.
    /// </summary>
    private IEnumerator FinishStage()
    {
        while (GameMode.isActionPlay)
        {
            yield return null;
        }

        FightMgr.IsGameOver = true;
        KofJoystickEvent.SetVisible(false);
        _cameraController.IsBreakLimit = true;
        _cameraController.UpdateTargetPosImmediate(FightMgr.Instance.activeWarrior.transform.position);
        PveFightBottomPanel.instance.OnKO();
        if (LevelScript.Instance != null)
        {
            CameraVibrationHelper.Vibrate(Camera.main, LevelScript.Instance.VibrateOnEnd);
        }
        GameSpeedMgr.SetSpeed(GameSpeedLayer.System, 0.2f);
        yield return new WaitForSeconds(0.6f);
        GameSpeedMgr.SetSpeed(GameSpeedLayer.System, 1f);
        yield return new WaitForSeconds(1f);
        LevelTournament arenaLevel = LevelLoader.Instance.CurLevel as LevelTournament;
        if (arenaLevel != null)
        {
            arenaLevel.OnFinishCombat(isWinner, combatTime);
            arenaLevel.End();
        }
    }

    /// <summary>
    /// True only when no slot on either side is null; empty lists count as ready.
    /// </summary>
    private bool AllReady()
    {
        foreach (var warrior in FightMgr.Instance.listSelfWarriorTeam)
        {
            if (warrior == null)
                return false;
        }
        foreach (var warrior in enemyWarriors)
        {
            if (warrior == null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Per frame: countdown, then the finish handling, then switching the controlled warrior,
    /// targeting, the finish check, the camera follow and finally FightMgr.Run.
    /// </summary>
    void Update()
    {
        if (!started)
            return;
        //倒计时
        if (leftSecs > 0)
        {
            leftSecs -= Time.deltaTime;
            leftSecs = Mathf.Max(0, leftSecs);
        }
        else if (leftSecs <= 0 && !finished)
        {
            finished = true;
            isWinner = false;
            combatTime = Time.time - startTime;
        }

        if (finished)  //战斗结束
        {
            // Pause is set again on every finished frame, not just the first.
            FightMgr.pause = true; //暂停战斗
            if (!finishNotified)
            {
                SetFinishState();
                // A loss goes through OnGameOver, while a win stops the level's IsStart and plays
                // the KO sequence.
                if (!isWinner)
                {
                    OnGameOver(false, 1f);
                }
                else
                {
                    LevelLoader.Instance.CurLevel.IsStart = false;
                    StartCoroutine(FinishStage());
                }
                finishNotified = true;
            }
            // Disabling the component also makes the bottom panel's enabled callback return false.
            if (finishDelay > 0)
                finishDelay -= Time.deltaTime;
            else
                this.enabled = false;

            return;
        }

        // The controlled warrior passes to self slot 1, or else slot 2; slot 0 is never chosen
        // again. If neither is alive, activeWarrior stays the dead warrior.
        if (FightMgr.Instance != null && FightMgr.Instance.activeWarrior != null && FightMgr.Instance.activeWarrior.isDead && !FightMgr.Instance.activeWarrior.isRevive)
        {
            var bFind = false;
            if (FightMgr.Instance.listSelfWarriorTeam.Count >= 2 && FightMgr.Instance.listSelfWarriorTeam[1] != null && !FightMgr.Instance.listSelfWarriorTeam[1].isDead)
            {
                FightMgr.Instance.activeWarrior = FightMgr.Instance.listSelfWarriorTeam[1];
                bFind = true;
            }

            if (!bFind && FightMgr.Instance.listSelfWarriorTeam.Count >= 3 && FightMgr.Instance.listSelfWarriorTeam[2] != null && !FightMgr.Instance.listSelfWarriorTeam[2].isDead)
            {
                FightMgr.Instance.activeWarrior = FightMgr.Instance.listSelfWarriorTeam[2];
                bFind = true;
            }
        }

        // Targets are recomputed before CheckFinish, so a finish is only detected on the next
        // frame's early branch.
        UpdatePvpTargetsInConfusion();
        CheckFinish();

        if (_cameraController != null)
        {
            // activeWarrior must be non-null here, which PlaySpawnWarrior ensured before setting
            // started.
            _cameraController.targetPosition = FightMgr.Instance.activeWarrior.transform.position;
        }

        FightMgr.Instance.Run();
    }

    /// <summary>
    /// Sends the result to Lua: szIDs holds card entries and szHpPers hp fractions (for example
    /// 300 / 1000 gives 0.3), passed in that order, then the same for the enemy. The last argument is
    /// true only when the clock ran out.
    /// </summary>
    public void SetFinishState()
    {
        //SetPvPFinishState, isWin, szIDs, szHpPers, enemyIDs, enemyhpPers, bTimeup
        var szIDs = new List<int>();
        var szHpPers = new List<float>();
        for (int i = 0; i < FightMgr.Instance.listSelfWarriorTeam.Count; i++)
        {
            var szWarrior = FightMgr.Instance.listSelfWarriorTeam[i];
            if (szWarrior != null)
            {
                szIDs.Add(szWarrior.warriorCard.entry);
                // Null slots are skipped, so the arrays can be shorter than the team. The hp
                // fraction here is hp divided by maxHp.
                szHpPers.Add(szWarrior.hp / szWarrior.maxHp);
            }
        }
        var enemyIDs = new List<int>();
        var enemyHpPers = new List<float>();
        for (int i = 0; i < enemyWarriors.Count; i++)
        {
            var enemyWarrior = enemyWarriors[i];
            if (enemyWarrior != null)
            {
                enemyIDs.Add(enemyWarrior.warriorCard.entry);
                enemyHpPers.Add(enemyWarrior.hp / enemyWarrior.maxHp);
            }
        }
        // The last argument is the timeout flag, true when leftSecs is 0.
        LuaSystem.Instance().CacheCall("SetPvPFinishState", isWinner, szIDs.ToArray(), szHpPers.ToArray(), enemyIDs.ToArray(), enemyHpPers.ToArray(), leftSecs <= 0f);
    }

    /// <summary>
    /// Flattens the card lists of every self and enemy team entry, skipping null cards, and fetches
    /// combat data for each one before spawning. When the level is not a LevelTournament, it
    /// returns after clearing only the self lists.
    /// </summary>
    void BuildWarriorAttending()
    {
        selfWarriorsInQueue.Clear();
        selfWarriorsAll.Clear();
        LevelTournament arenaLevel = LevelLoader.Instance.CurLevel as LevelTournament;
        if (arenaLevel == null)
            return;
        
        //己方
        if (FightMgr.Instance.listSelfTeam != null)
        {
            for (int i = 0; i < FightMgr.Instance.listSelfTeam.Count; i++)
            {
                foreach (var card in FightMgr.Instance.listSelfTeam[i].warriors)
                {
                    if (card == null)
                        continue;
                    selfWarriorsInQueue.Add(card);
                    selfWarriorsAll.Add(card);
                    LevelLoader.Instance.CurLevel.GetWarriorCombatData(card, 1);
                }
            }
        }

        // Only the first three entries at most are sorted: with 5 cards, indexes 0–2 are ordered
        // by the comparer and indexes 3–4 keep their order. The All lists stay unsorted, and they
        // decide the spawn slots.
        selfWarriorsInQueue.Sort(0, Mathf.Min(3, selfWarriorsInQueue.Count), actionValueComparer);

        //敌方
        enemyWarriorsInQueue.Clear();
        enemyWarriorsAll.Clear();

        if (FightMgr.Instance.listEnemyTeam != null)
        {
            for (int i = 0; i < FightMgr.Instance.listEnemyTeam.Count; i++)
            {
                foreach (var card in FightMgr.Instance.listEnemyTeam[i].warriors)
                {
                    if (card == null)
                        continue;
                    enemyWarriorsInQueue.Add(card);
                    enemyWarriorsAll.Add(card);
                    LevelLoader.Instance.CurLevel.GetWarriorCombatData(card, 1);
                }
            }
        }
        enemyWarriorsInQueue.Sort(0, Mathf.Min(3, enemyWarriorsInQueue.Count), actionValueComparer);
    }

    static readonly WarriorCardActionValueComparer actionValueComparer = new WarriorCardActionValueComparer();

    /// <summary>
    /// Reuses the warrior's WarriorAutoPvpHandler, or adds one the first time, so targeting can run
    /// every frame without duplicating components.
    /// </summary>
    protected WarriorAutoPvpHandler GetWarriorAutoPvpHandler(Warrior warrior)
    {
        var warriorAutoPvpHandler = warrior.gameObject.GetComponent<WarriorAutoPvpHandler>();
        if (warriorAutoPvpHandler == null)
        {
            warriorAutoPvpHandler = warrior.gameObject.AddComponent<WarriorAutoPvpHandler>();
        }

        return warriorAutoPvpHandler;
    }
    
    /// <summary>
    /// Finds the side that contains unit. It returns true if any non-null warrior on that side,
    /// dead ones and unit itself included, has hp / maxHp below percent; example: percent 0.5 and
    /// an ally at 300 / 1000 = 0.3 gives true. If unit is on neither side, it returns false.
    /// </summary>
    public bool AnyUnitInTeamHealthBelow(GameUnit unit, float percent)
    {
        var result = false;
        var unitFind = false;
        foreach (var warrior in FightMgr.Instance.listSelfWarriorTeam)
        {
            if (warrior != null)
            {
                if (unit == warrior)
                    unitFind = true;

                if (warrior.hp / warrior.maxHp < percent)
                    result = true;
            }
        }
        if (unitFind)
            return result;

        result = false;
        unitFind = false;
        foreach (var warrior in enemyWarriors)
        {
            if (warrior != null)
            {
                if (unit == warrior)
                    unitFind = true;

                if (warrior.hp / warrior.maxHp < percent)
                    result = true;
            }
        }
        if (unitFind)
            return result;

        return false;
    }
}
