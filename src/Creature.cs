/*
 * Defines the battle monster unit and several variants built on the shared GameUnit base. Creature
 * turns a combat property id into bound combat data through a cached template lookup. It reads its
 * rank flags from templateData and runs the weak-armor cycle: elite and boss units become weak
 * when weak armor reaches zero, regain it on each timer tick, and stand up once it passes its
 * maximum. Boss entrance effects, delayed death spells and weapon attachment run through
 * coroutines and asynchronous asset callbacks. CreatureBomb and CreatureCharged are one-shot units
 * that cast a configured spell and then destroy their game object; CreaturePet, ExpStageCreature
 * and FriendBossCreature are re-initialised from an id and a starting HP, and DamageObject is a
 * separate GameUnit target with its own stat loading and attacker tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Combat stats come from combatPropId through ResetCombatProperties, and the elite, boss, building
/// and invincible flags come from templateData.rank, so templateData must be assigned before any of
/// those rank getters are read.
/// </summary>
public class Creature : GameUnit
{
    [System.NonSerialized, HideInInspector]
    public float lootWeight;
    [HideInInspector]
    public bool ExclusiveDrop = false;
    /// <summary>
    /// Id of the CreatureCombatPropTemplate that ResetCombatProperties loads; a value of zero or
    /// below skips the lookup.
    /// </summary>
    public int combatPropId;
    [HideInInspector]
    public CreatureTemplate templateData = null;
    [System.NonSerialized, HideInInspector]
    public CreatureCombatPropTemplate combatPropTemplate = null;
    /// <summary>
    /// Id that the cached combatPropTemplate was loaded for; when it differs from combatPropId, the
    /// template is looked up again.
    /// </summary>
    private int combatPropTemplateId;
    public int bossPriority;
    /// <summary>
    /// AI组件
    /// </summary>
    [HideInInspector]
    public NormalCreatureAI cmpAI;

    /// <summary>
    /// While this is set, NavAgentEnabled will not turn the nav agent back on, and OnWeakBegin
    /// switches its carving off.
    /// </summary>
    private NavMeshObstacle bossObstacle;
    private bool _isInPreLoader = false;

    /// <summary>
    /// 用来实现预加载时，隐藏怪物时你不能访问Animator组件
    /// </summary>
    public bool isInPreLoader
    {
        get { return _isInPreLoader; }
        set { _isInPreLoader = value; }
    }

    public bool isUseTurn = false;

    /// <summary>
    /// 表明是否暂停转身，用于特殊情况，使效果朝固定方向播放.
    /// </summary>
    [HideInInspector]
    public bool isPauseTurn = false;

    /// <summary>
    /// 死亡效果缓冲时间
    /// </summary>
    public float deadDisappearTime = 2f;

    /// <summary>
    /// 创建entry 多用对话配表
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public int creatureEntry = -1;

    /// <summary>
    /// 是自动给出任务目标么
    /// </summary>
    public bool isAutoObjective = true;

    public bool canRotate = true;

    public bool canBeCheckObstacle = true;

    /// <summary>
    /// 怪物死亡时调用的一个特效
    /// </summary>
    public NormalSpellBase deadSpell;

    /// <summary>
    /// 特效prefab的名称key，如果非空的话，就动态创建怪物特效
    /// </summary>
    public string eventPrefabName = string.Empty;

    // 转身速度参数，角度/秒
    public float turnSpeed = 1.2f;
    // 转身速度参数，角度
    public float minBeginAngle = 10f;
    public float minEndAngle = 5f;
    
    public bool isEliteEnablPalsy = false;

    /// <summary>
    /// Each call binds a fresh GameUnitCombatData, so hp is reset to maxHp; callers that want a
    /// different starting hp, such as InitCreaturePet, must assign it after this call.
    /// </summary>
    protected override void ResetCombatProperties()
    {
        // The template is looked up once per combat property id and then cached. A failed lookup is
        // logged and falls through to the base defaults.
        if ((combatPropTemplate == null || combatPropTemplateId != combatPropId) && combatPropId > 0)
        {
            // The id is recorded before the lookup, so a later call with the same id and a loaded
            // template skips the dictionary.
            combatPropTemplateId = combatPropId;
            try
            {
                combatPropTemplate = TemplateDict<int, CreatureCombatPropTemplate>.GetTemplate(combatPropId);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
        // A non-positive id skips the lookup, so a template cached for an earlier id stays in use
        // here.
        if (combatPropTemplate != null)
        {
            GameUnitCombatData newCombatData = new GameUnitCombatData();
            newCombatData.hp = combatPropTemplate.maxHp;
            newCombatData.maxHp = combatPropTemplate.maxHp;
            newCombatData.damage = combatPropTemplate.damage;
            newCombatData.armor = combatPropTemplate.armor;
            newCombatData.crit = combatPropTemplate.crit;
            newCombatData.dodge = combatPropTemplate.dodge;
            newCombatData.critDmgRatio = combatPropTemplate.critDmgRatio;
            newCombatData.hit = combatPropTemplate.hit;
            newCombatData.magicdef = combatPropTemplate.magicdef;
            newCombatData.Resist = combatPropTemplate.resist;
            // Weak armor starts full: the current value and the maximum both take the template's
            // weakarmor.
            newCombatData.weakarmor = combatPropTemplate.weakarmor;
            newCombatData.maxWeakarmor = combatPropTemplate.weakarmor;

            //物理防御
            newCombatData.physicdef = combatPropTemplate.armor;

            //四系防御
            newCombatData.StormDefence = combatPropTemplate.StormDefence;
            newCombatData.StrategyDefence = combatPropTemplate.StrategyDefence;
            newCombatData.NaturalDefence = combatPropTemplate.NaturalDefence;
            newCombatData.CareerDefDec = combatPropTemplate.CareerDefDec;

            BindCombatData(newCombatData);
        }
        else
        {
            base.ResetCombatProperties();
        }
    }

    /// <summary>
    /// Amount added to weak armor on each recovery tick while weak; without a template it is 0, so
    /// recovery never raises weak armor.
    /// </summary>
    public override int weakArmorRecover
    {
        get
        {
            if (combatPropTemplate == null)
                return 0;

            return combatPropTemplate.weakarmorrecover;
        }
    }

    public override int job
    {
        get
        {
            // Without templateData the job is 0.
            if (templateData != null)
                return templateData.job;
            return 0;
        }
    }

    public override bool NavAgentEnabled
    {
        get
        {
            return navAgent != null && navAgent.enabled;
        }
        set
        {
            // Disabling always goes through; enabling is ignored while a boss obstacle exists, so
            // this setter never switches the agent on alongside the obstacle.
            if (value)
            {
                if (bossObstacle == null)
                {
                    navAgent.enabled = value;
                }
            }
            else
            {
                navAgent.enabled = value;
            }
        }

    }

    public override void ReActivate()
    {
        base.ReActivate();
        // Combat data is re-bound before the AI restarts, so the AI resumes on full hp and freshly
        // loaded stats.
        ResetCombatProperties();
        if (cmpAI != null)
        {
            cmpAI.Activate();
        }
    }

    protected override void DelaySetAvatarPos()
    {
        // Shifts the avatar 1000 units along local x and moves it back by the same amount 0.2
        // seconds later; y and z are set to 0 in both steps.
        avatarNode.localPosition = new Vector3(avatarNode.localPosition.x + 1000, 0, 0);

        ExecuteAfter(() =>
            {
                avatarNode.localPosition = new Vector3(avatarNode.localPosition.x - 1000, 0, 0);
            }, 0.2f);
    }

    protected override void Start()
    {

        base.Start();

        // Medium-quality avoidance at priority 50; bombs, pets and other variants lower this to 40
        // in their own Start.
        navAgent.avoidancePriority = 50;
        navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.MedQualityObstacleAvoidance;

        // A unit spawned without a team (-1) joins team 2.
        if (team == -1)
        {
            team = 2;
        }

        // A large boss, with a controller radius of 4 or more, keeps its HP bar hidden.
        if (IsBoss && characterController != null && characterController.radius >= 4.0f)
            alwaysHideHpBar = true;

        //俱乐部关卡中，读取保存的Boss血值
        if (LevelClubStage.current != null)
            hp = LevelClubStage.current.bossCurHp;
    }

    /// <summary>
    /// 清除缓存组件
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // With the cached template cleared, any later ResetCombatProperties call looks it up
        // again.
        combatPropTemplate = null;
    }
    #region 方法

    /// <summary>
    /// 朝向目标，只朝向Y轴方向.
    /// </summary>
    /// <param name="targetPos"></param>
    public override void FaceTo(Vector3 targetPos)
    {
        // The call is ignored when canRotate is false, which CreatureBomb, CreaturePet,
        // ExpStageCreature and FriendBossCreature set in Start.
        if (canRotate)
        {
            base.FaceTo(targetPos);
        }
    }

    /// <summary>
    /// 直接朝向目标（只朝向Y轴）.
    /// </summary>
    /// <param name="targetPos"></param>
    public override void FaceToImmediate(Vector3 targetPos)
    {
        if (canRotate)
        {
            base.FaceToImmediate(targetPos);
        }

    }

    /// <summary>
    /// Coroutine form of the weak-begin sequence: it waits for the current spell to finish instead
    /// of interrupting it, and plays the palsy animation only for bosses or for elites with
    /// isEliteEnablPalsy set.
    /// </summary>
    private IEnumerator WeakBeginCoroutine()
    {
        // wait for AI spell end
        while (curNormalSpells.isProcessing)
            yield return null;

        UIEffect.PlayAt(23103127, 0, 0);
        GameSpeedMgr.PauseAWhile(2f, 0.2f, null);

        // 僵直期间的自动恢复过程
        TimerCallBack.UnitIntCallBack(1f, this, weakArmorRecover, delegate(GameObject objTimer, GameUnit source, int param)
        {
            if (GameSpeedMgr.IsPaused() || FightMgr.pause)
                return;

            // The timer ends once the unit is gone or dead, and the weakness voiceover panel is
            // hidden with it.
            if (source.isDead || source == null) //当僵直恢复过程中，因为强制僵直或boss死亡可能单位已经消失
            {
                UIUtility.HidePanel("VoiceoverLablePanel");
                GameObject.Destroy(objTimer);
                return;
            }


            // A stunned unit recovers at half rate: with a recover value of 10, each tick adds 5
            // instead of 10.
            if (source.stun)
                source.weakarmor += param * 0.5f;
            else
                source.weakarmor += param;

            // The timer destroys its own object as soon as the unit has left the weak state.
            if (!source.isWeak)
                GameObject.Destroy(objTimer);
        });

        if (IsBoss || (IsElite && isEliteEnablPalsy))
        {
            VoiceoverLablePanel.ShowForSeconds(TemplateLuaData.GetMessageFromLua("BossInWeak"));
            if (isMirrored)//怒水的Boss有这里分目录了用这个
                animator.CrossFade("Palsy_Mirror", 0);
            else
                animator.CrossFade("Palsy", 0);
        }
    }

    /// <summary>
    /// Entered from SetWeakArmorInternal when weak armor first reaches zero. It interrupts the
    /// running spell, pauses game speed briefly, stops obstacle carving and starts the recovery
    /// timer that raises weak armor until weakness ends.
    /// </summary>
    private void OnWeakBegin()
    {
        InterruptCurrentSpell();

        UIEffect.PlayAt(23103127, 0, 0);
        GameSpeedMgr.PauseAWhile(2f, 0.2f, null);

        if (bossObstacle != null)
            bossObstacle.carving = false;

        // 僵直期间的自动恢复过程
        TimerCallBack.UnitIntCallBack(1f, this, weakArmorRecover, delegate(GameObject objTimer, GameUnit source, int param)
        {
            // A tick that fires while the game or the fight is paused adds nothing, so paused time
            // gives no weak armor.
            if (GameSpeedMgr.IsPaused() || FightMgr.pause)
                return;

            if (source == null || source.isDead) //当僵直恢复过程中，因为强制僵直或boss死亡可能单位已经消失
            {
                UIUtility.HidePanel("VoiceoverLablePanel");
                GameObject.Destroy(objTimer);
                return;
            }


            // Same rate rule as the coroutine: half of param while stunned, the full param
            // otherwise.
            if (source.stun)
                source.weakarmor += param * 0.5f;
            else
                source.weakarmor += param;

            if (!source.isWeak)
                GameObject.Destroy(objTimer);
        });

        // Unlike the coroutine, this path shows the voiceover and palsy animation for every elite,
        // whatever isEliteEnablPalsy holds.
        if (IsBoss || IsElite)
        {
            VoiceoverLablePanel.ShowForSeconds(TemplateLuaData.GetMessageFromLua("BossInWeak"));

            if (isMirrored)//怒水的Boss有这里分目录了用这个
                animator.CrossFade("Palsy_Mirror", 0.0f);
            else
                animator.CrossFade("Palsy", 0);
        }
    }

    /// <summary>
    /// Called when weak armor passes its maximum. For elites and bosses it hides the weakness
    /// voiceover, starts BehitTimer for 1.7 seconds and plays the stand-up animation.
    /// </summary>
    private void OnWeakEnd()
    {
        if (IsBoss || IsElite)
        {
            UIUtility.HidePanel("VoiceoverLablePanel");

            BehitTimer.StartUp(1.7f);

            if (isMirrored)//怒水的Boss有这里分目录了用这个
                animator.CrossFade("Standup_Mirror", 0.0f);
            else
                animator.CrossFade("Standup", 0);
        }
    }

    /// <summary>
    /// Only elites and bosses track weak armor; for any other rank the value is dropped. Example
    /// with maxWeakarmor 100: setting -5 while not weak stores 0 and begins weakness; setting 100
    /// keeps the unit weak; setting 110 clears weakness, stores 100 and runs OnWeakEnd.
    /// </summary>
    protected override void SetWeakArmorInternal(float value)
    {
        if (this.IsElite || this.IsBoss)
        {
            // The state is read before writing, so a unit that is already weak does not restart
            // the weakness sequence while the value stays at or below zero.
            bool isWeakState = this.isWeak;

            this.bindingData.weakarmor = value;

            if (!isWeakState)
            {
                if (this.bindingData.weakarmor <= 0.0f)
                {
                    this.bindingData.weakarmor = 0.0f;
                    this.isWeak = true;
                    OnWeakBegin();

                    // The Lua hook runs after OnWeakBegin, so by then the unit is already marked
                    // weak with weak armor at 0.
                    LuaSystem.Instance().CacheCall("GLOnWeakBegin");
                }
            }

            // This check runs whatever the weak state, so an over-maximum value on a unit that is
            // not weak is still clamped and still triggers OnWeakEnd.
            if (this.bindingData.weakarmor > this.bindingData.maxWeakarmor)
            {
                this.isWeak = false;
                this.bindingData.weakarmor = this.bindingData.maxWeakarmor;
                OnWeakEnd();
            }
        }
    }


    /// <summary>
    /// Rank values read from templateData: 1 is elite, 2 is boss, 3 is invincible type and 4 is
    /// building; any other rank matches none of the four getters.
    /// </summary>
    public override bool IsBuilding
    {
        get { return templateData.rank == 4; }
    }

    public override bool IsInvincibleType
    {
        get { return templateData.rank == 3; }
    }

    public override bool IsElite
    {
        get { return templateData.rank == 1; }
    }

    public override bool IsBoss
    {
        get { return templateData.rank == 2; }
    }

    /// <summary>
    /// Pauses game speed for the Lua constant BossShowTime. When the pause ends, the boss info
    /// panel is hidden and, unless HideBossApearUI is in effect, the battle screen and joystick
    /// come back.
    /// </summary>
    IEnumerator ShowBossEffectCoroutine(int bossType)
    {
        float tShowEffect =  TemplateLuaData.GetConstFromLua("BossShowTime");

        GameSpeedMgr.PauseAWhile(tShowEffect, 0.0f, delegate()
        {
            UIUtility.HidePanel(2, "BossInfoPanel");

            if (!isHideBossApearUI)
            {
                UIUtility.GetScreen(ScreenType.SCREEN_BATTLE).SetVisible(true);
                KofJoystickEvent.isForceHide = false;
            }
        });

        LuaSystem.Instance().CacheCall("ShowBossEffect", bossType);

        // The battle screen is hidden here at once and restored by the pause callback; each step
        // checks isHideBossApearUI at the moment it runs.
        if (!isHideBossApearUI)
        {
            UIUtility.GetScreen(ScreenType.SCREEN_BATTLE).SetVisible(false);
            KofJoystickEvent.isForceHide = true;
        }

        yield return null;

    }

    public void ShowBossEffect(int bossType)
    {
        StartCoroutine(ShowBossEffectCoroutine(bossType));
    }

    /// <summary>
    /// True while HideBossApearUI is in effect; it stops ShowBossEffectCoroutine from hiding or
    /// showing the battle screen itself.
    /// </summary>
    bool isHideBossApearUI = false;
    public void HideBossApearUI()
    {
        UIUtility.SetScreenSizeVisible(ScreenType.SCREEN_BATTLE, false);

        KofJoystickEvent.isForceHide = true;

        isHideBossApearUI = true;
    }

    public void ShowBossApearUI()
    {
        UIUtility.SetScreenSizeVisible(ScreenType.SCREEN_BATTLE, true);

        KofJoystickEvent.isForceHide = false;

        isHideBossApearUI = false;
    }
    protected override void OnDead()
    {

        // In PK battles the unit is removed from FightMgr by its pid before the base death
        // handling runs.
        if (ControllerPKBattle.Instance != null)
        {
            FightMgr._Instance.DelUnit(this.pid);
        }

        base.OnDead();
    }

    /// <summary>
    /// Casts deadSpell only when one is set and FightMgr has an active warrior to target.
    /// </summary>
    public void OnDeadSpell()
    {
        if (deadSpell == null)
            return;

        if (FightMgr.Instance != null && FightMgr.Instance.activeWarrior != null)
        {
            StartCoroutine(DelayCastDeadSpell());
        }
    }

    private IEnumerator DelayCastDeadSpell()
    {
        // The wait runs in stages: 0.5 seconds, then until the body has stopped flying or
        // floating, then about 0.2 more seconds of frame time before the cast.
        yield return new WaitForSeconds(0.5f);

        while (this.IsFlying() || this.IsFloating())
            yield return null;

        float delay = 0.2f;

        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        deadSpell.Cast(FightMgr.Instance.activeWarrior);

        // If the delayed-death timer is already running, it starts again with DELAYDEAD_TIME,
        // counted from the cast.
        if (tDelayDead.IsActive())
            tDelayDead.StartUp(DELAYDEAD_TIME);
    }

    public int rightWeaponAvatarEntry { get; set; }

    public int leftWeaponAvatarEntry { get; set; }

    /// <summary>
    /// An entry of zero or below means that hand has no weapon.
    /// </summary>
    public void LoadWeaponForAvatar(GameObject avatar)
    {
        if (rightWeaponAvatarEntry > 0)
        {
            LoadWeaponAt(rightWeaponAvatarEntry, avatar, weaponTransformName1);
        }

        if (leftWeaponAvatarEntry > 0)
        {
            LoadWeaponAt(leftWeaponAvatarEntry, avatar, weaponTransformName2);
        }
    }

    /// <summary>
    /// Loads the weapon asynchronously; the callback discards the result if the asset failed to
    /// load or the avatar was destroyed meanwhile.
    /// </summary>
    private void LoadWeaponAt(int weaponAvatarEntry, GameObject avatar, string bindPoint)
    {
        AvatarTemplate weaponAvatar = TemplateDict<int, AvatarTemplate>.GetTemplate(weaponAvatarEntry);
        if (weaponAvatar == null)
            return;
        // If the bind point is missing, nothing is loaded and a warning names the missing
        // transform.
        Transform targetTrans = GetCachedTransform(avatar.transform, bindPoint);
        if (targetTrans != null)
        {
            AssetLoader.Load(weaponAvatar.avatarPath, delegate(UnityEngine.Object weaponAsset)
            {
                if (weaponAsset == null)
                    return;
                if (avatar == null)
                    return;
                var weaponAvatarInstance = UnityEngine.Object.Instantiate(weaponAsset) as GameObject;
                weaponAvatarInstance.SetLayerRecursively(avatar.layer);
                weaponAvatarInstance.transform.AttachTo(targetTrans);
                // The bind point decides which hand's animation slot gets the weapon's Animation,
                // and that slot's state name is cleared.
                if (bindPoint == weaponTransformName1)
                {
                    weaponAnimation1 = weaponAvatarInstance.GetComponentInChildren<Animation>();
                    weaponAnimationState1 = string.Empty;
                }
                else if (bindPoint == weaponTransformName2)
                {
                    weaponAnimation2 = weaponAvatarInstance.GetComponentInChildren<Animation>();
                    weaponAnimationState2 = string.Empty;
                }
            }, GameAsset.AssetLoadPriority.Middle);
        }
        else
        {
            Debug.LogWarning(string.Format("Can not find Transform named{0} for attach {1}", bindPoint, avatar.name));
        }
    }

    #endregion

}
/// <summary>
/// 拥有CreatureBomb组件的bomb，当有英雄进入时做某种技能
/// </summary>
public class CreatureBomb : Creature
{
    public NormalSpellBase SpellCast;
    /// <summary>
    /// Set by the first trigger entry or shield hit; every later one returns early.
    /// </summary>
    private bool isCalled = false;

    /// <summary>
    /// Team the bomb switches to once it detonates.
    /// </summary>
    public CombatUnitTeams eTeam = CombatUnitTeams.Undefined;
    public float deaddelay = 3f;

    protected override void Start()
    {
        base.Start();


        // Creature 怪物 是被怪物攻击的目标 所以不用这样设置
        // GameUnit 人物是会攻击怪物的 所以要设置
        this.canRotate = false;
        // The bomb sits on team 2 with its HP bar always hidden until it detonates.
        this.navAgent.avoidancePriority = 40;
        this.team = 2;
        this.alwaysHideHpBar = true;
        // Removed again in OnDestroy so the handler does not outlive the bomb.
        onShieldTrigger += OnShieldTrigger;
    }

    /// <summary>
    /// 进入Trigger区域,进行技能引爆，只做这一件事！
    /// </summary>
    /// <param name="warrior"></param>
    public override void OnEnterTrigger(Warrior warrior)
    {
        // As on the shield path, only the first trigger entry or shield hit sets the bomb off.
        if (isCalled)
            return;

        isCalled = true;
        if (SpellCast != null)
        {
            SpellCast.Cast(this);
        }

        // The team changes only after Cast has been called.
        team = (int)eTeam;

        StartCoroutine(DelayDestory());
    }
    
    protected override  void OnDestroy()
    {
        onShieldTrigger -= OnShieldTrigger;
        base.OnDestroy();
    }

    /// <summary>
    /// These empty overrides make the bomb ignore knockback and hit-back.
    /// </summary>
    public override void ThrowBack(GameUnit source, float time, float dist)
    {
    }

    public override void HitBack(GameUnit source, float v)
    {
    }

    /// <summary>
    /// 添加怪物受伤时的特效
    /// </summary>
    public override void PlayHurt(int hurtEffectId)
    {
        // An effect id of zero means no hurt effect.
        if (hurtEffectId != 0)
        {
            specialEffectTarget.CreateEffect(hurtEffectId, "eff_hurt", null);
        }
    }
    public void OnShieldTrigger(ShieldTriggerEventParam eventParam)
    {
        // Every shield hit is reduced to zero damage, including hits that come after detonation.
        eventParam.dmgAmount = 0;

        if (isCalled)
            return;

        isCalled = true;

        if (SpellCast != null)
        {         
            SpellCast.Cast(this);
        }

        team = (int)eTeam;

        StartCoroutine(DelayDestory());
    }

    /// <summary>
    /// After deaddelay seconds, 3 by default, the bomb is destroyed unless it has already died. Its
    /// death is reported to LevelScript only for ranks other than invincible type and building.
    /// </summary>
    public IEnumerator DelayDestory()
    {
        yield return new WaitForSeconds(deaddelay);

        if (isDead)
            yield break;

        // 通知汇报怪物死亡
        if (!IsInvincibleType && !IsBuilding)
        {
            LevelScript.ReportGameUnitDead(this);
        }

        GameObject.DestroyObject(this.gameObject);
    }
}

/// <summary>
/// 待机等待一段时间后自爆（自爆后死亡）
/// </summary>
public class CreatureCharged : Creature
{
    public NormalSpellBase SpellCast;

    public CombatUnitTeams eTeam = CombatUnitTeams.Undefined;

    /// <summary>
    /// 延迟控制，从使用技能到死亡的时间
    /// </summary>
    public float delayTime = 3.0f;

    /// <summary>
    /// 自身技能持续时间
    /// </summary>
    public float spellingTime = 0.1f;


    protected override void Start()
    {
        base.Start();

        // The team comes from eTeam at spawn and is not changed later.
        team = (int)eTeam;

        // Timeline with the defaults: Start, 3 seconds of delayTime, Cast, 0.1 seconds of
        // spellingTime, then DestorySelf, so about 3.1 seconds in all.
        StartCoroutine(StartDoSpell());
    }

    /// <summary>
    /// 开始计时，并在计时结束后调用DoSpell
    /// </summary>
    /// <returns></returns>
    IEnumerator StartDoSpell()
    {
        yield return new WaitForSeconds(delayTime);
        DoSpell();
    }

    /// <summary>
    /// 使用技能并销毁自身的
    /// </summary>
    protected void DoSpell()
    {
        // With no SpellCast nothing is cast, and this path never destroys the unit.
        if (SpellCast != null)
        {
            SpellCast.Cast(this);
            ExecuteAfter(() => { DestorySelf(); }, spellingTime);
        }
    }


    /// <summary>
    /// 销毁自身
    /// </summary>
    public void DestorySelf()
    {
        // Does nothing for a unit that is already dead; otherwise it reports the death, except for
        // invincible and building ranks, and destroys the game object.
        if (isDead)
            return;

        //通知死亡
        if (!IsInvincibleType && !IsBuilding)
        {
            LevelScript.ReportGameUnitDead(this);
        }

        GameObject.DestroyObject(this.gameObject);
    }
}

/// <summary>
/// 宠物单位：不可移动、不可被选中、不显示三色条，其他属性与普通怪物类似
/// </summary>
[RequireComponent(typeof(CreaturePetAI))]
public class CreaturePet : Creature
{
    /// <summary>
    /// 波及成功时展示的图片
    /// </summary>
    public TextureEx icon;

    /// <summary>
    /// 此宠物在策划给出的表格里的等级
    /// </summary>
    public int displayLevel;


    /// <summary>
    /// Fetched in Start, so GetCreaturePetAI returns null before then.
    /// </summary>
    private CreaturePetAI petAI;

    protected override void Start()
    {
        base.Start();

        this.canRotate = false;
        // The pet cannot turn, uses avoidance priority 40 and keeps its HP bar hidden.
        this.navAgent.avoidancePriority = 40;

        if (petAI == null)
            petAI = this.GetComponent<CreaturePetAI>();

        alwaysHideHpBar = true;
    }

    /// <summary>
    /// 释放图片
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        icon = null;
    }

    /// <summary>
    /// 获取Pet的AI类型
    /// </summary>
    /// <returns></returns>
    public CreaturePetAI GetCreaturePetAI()
    {
        return petAI;
    }

    /// <summary>
    /// 重写GameUnit的初始化属性方法，增加展示Icon和等级
    /// </summary>
    /// <param name="combatPropId"></param>
    /// <param name="initHp"></param>
    /// <param name="level"></param>
    /// <param name="iconPath"></param>
    public void InitCreaturePet(int combatPropId, float initHp, int level, string iconPath)
    {
        this.combatPropId = combatPropId;
        // Order matters: ResetCombatProperties binds fresh data with hp equal to maxHp, so initHp
        // is assigned afterwards to replace it.
        ResetCombatProperties();
        this.hp = initHp;
        // The texture built from the icon path is released in OnDestroy.
        this.icon = new TextureEx(iconPath);
        this.displayLevel = level;
    }

    public override void ThrowBack(GameUnit source, float time, float dist)
    {
    }

    public override void HitBack(GameUnit source, float v)
    {
    }

    /// <summary>
    /// 添加怪物受伤时的特效
    /// </summary>
    public override void PlayHurt(int hurtEffectId)
    {
        if (hurtEffectId != 0)
        {
            specialEffectTarget.CreateEffect(hurtEffectId, "eff_hurt", null);
        }
    }

}

/// <summary>
/// damage object that can be served as boss defence objectives
/// </summary>
public class DamageObject : GameUnit
{
    public int combatPropId;

    public Action onDestroy;

    public float lastGetDmgTime;

    /// <summary>
    /// The attacker is stored as a getter produced by MakeSafeRef, and lastGetDmgFrom reads it back
    /// through that getter.
    /// </summary>
    Func<GameUnit> lastGetDmgFromGetter;
    /// <summary>
    /// the unit this object recently get damaged from
    /// </summary>
    public GameUnit lastGetDmgFrom
    {
        get { return lastGetDmgFromGetter == null ? null : lastGetDmgFromGetter(); }
        set { lastGetDmgFromGetter = value == null ? null : value.MakeSafeRef(); }
    }

    public override int team
    {
        get { return _team; }
        set
        {
            _team = value;
            // Team 2 shows an unfriendly HP bar; any other team, -1 included, marks the bar
            // friendly.
            friendlyHpBar = value != 2;
        }
    }

    public bool destroyed { get { return isDead; } }

    protected override void Start()
    {
        base.Start();

        this.navAgent.avoidancePriority = 0;
        this.navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        this.autoHideHpBar = true;
        this.alwaysHideHpBar = false;

        // Goes through the team setter, so the default team 2 also sets friendlyHpBar to false.
        if (team == -1)
            team = 2;

        LevelScript.ReportGameUnitSpawn(this);

        GameUnitMessageProxy messageProxy = gameObject.AddMissingComponent<GameUnitMessageProxy>();
        // After death, the proxy destroys the game object 3 seconds later.
        messageProxy.onDeadEvent += delegate()
        {
            messageProxy.ExecuteAfter(delegate()
            {
                GameObject.Destroy(gameObject);
            }, 3f);
        };

    }

    /// <summary>
    /// 临时使用的函数，因为目前所有要使用牵制功能的建筑物必须是怪物队伍，不能一开始就初始化属性。
    /// 所以，只能用这种方法重新初始化属性。
    /// </summary>
    /// <param name="combatPropId"></param>
    public void ResetBuildingCombatProperties(int combatPropId)
    {
        this.combatPropId = combatPropId;
        ResetCombatProperties();
    }

    /// <summary>
    /// This override has no cache and looks up the template on every call. It copies only hp,
    /// damage, armor, crit, dodge, crit ratio and the four defences; all other fields keep the
    /// values a new GameUnitCombatData has.
    /// </summary>
    protected override void ResetCombatProperties()
    {
        CreatureCombatPropTemplate tOneDefenceCombatProp = null;
        try
        {
            tOneDefenceCombatProp = TemplateDict<int, CreatureCombatPropTemplate>.GetTemplate(combatPropId);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
        if (tOneDefenceCombatProp != null)
        {
            GameUnitCombatData newCombatData = new GameUnitCombatData();
            newCombatData.hp = tOneDefenceCombatProp.maxHp;
            newCombatData.maxHp = tOneDefenceCombatProp.maxHp;
            newCombatData.damage = tOneDefenceCombatProp.damage;
            newCombatData.armor = tOneDefenceCombatProp.armor;
            newCombatData.crit = tOneDefenceCombatProp.crit;
            newCombatData.dodge = tOneDefenceCombatProp.dodge;
            newCombatData.critDmgRatio = tOneDefenceCombatProp.critDmgRatio;

            //四系防御
            newCombatData.StormDefence = tOneDefenceCombatProp.StormDefence;
            newCombatData.StrategyDefence = tOneDefenceCombatProp.StrategyDefence;
            newCombatData.NaturalDefence = tOneDefenceCombatProp.NaturalDefence;
            newCombatData.CareerDefDec = tOneDefenceCombatProp.CareerDefDec;

            BindCombatData(newCombatData);
        }
        else
        {
            // Without a template, default data is bound with hp and maxHp both set to
            // float.MaxValue.
            GameUnitCombatData newCombatData = GameUnitCombatData.GetDefault();
            if (newCombatData != null)
            {
                newCombatData.maxHp = float.MaxValue;
                newCombatData.hp = newCombatData.maxHp;
            }

            BindCombatData(newCombatData);
        }
    }

    /// <summary>
    /// Empty overrides: the object ignores knockback, hit-back, hurt effects and turning.
    /// </summary>
    public override void ThrowBack(GameUnit source, float time, float dist)
    {
    }
    public override void HitBack(GameUnit source, float v)
    {
    }
    public override void PlayHurt(int hurtEffectId)
    {
    }
    public override void FaceTo(Vector3 targetPos)
    {
    }
    public override void FaceToImmediate(Vector3 targetPos)
    {
    }
    protected override void OnDead()
    {
        base.OnDead();
        // onDestroy is invoked after the base death handling has run.
        if (onDestroy != null)
            onDestroy();
    }

    /// <summary>
    /// Tracks one attacker at a time, ignoring invincible sources. Example: A hits at t=10; B at
    /// t=12 does not take over (2 is not more than 3) and does not refresh the time; B at t=14 does
    /// (4 &gt; 3), and the time becomes 14.
    /// </summary>
    protected virtual void OnHostileSpell(GameUnit source)
    {
        if (!source.invincible)
        {
            if (this.lastGetDmgFrom == null || Time.time - lastGetDmgTime > 3)
                this.lastGetDmgFrom = source;

            if (source == this.lastGetDmgFrom)
                this.lastGetDmgTime = Time.time;
        }
    }
}

/// <summary>
/// 经验关卡怪物，血量每下降一定比例时按概率掉宝
/// </summary>
public class ExpStageCreature : Creature
{
    //小怪血量每下降5%，触发掉宝
    int HappenTimes = 0;
    /// <summary>
    /// HP that must be lost for each drop step: maxHp × HpDamagePercent / 100.
    /// </summary>
    float HpPerTimes = 0;

    /// <summary>
    /// Percent chance, out of 100, of a drop at each step.
    /// </summary>
    public int DropRate = 5;
    public int HpDamagePercent = 5;

    protected override void Start()
    {
        base.Start();

        // Creature 怪物 是被怪物攻击的目标 所以不用这样设置
        // GameUnit 人物是会攻击怪物的 所以要设置
        this.canRotate = false;
        this.navAgent.avoidancePriority = 40;
        this.alwaysHideHpBar = false;
        // Example: maxHp 2000 with HpDamagePercent 5 gives 100 HP per step.
        HpPerTimes = maxHp * HpDamagePercent / 100.0f;

        onGetDamage += OnGetDamage;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        onGetDamage -= OnGetDamage;
    }

    /// <summary>
    /// 初始化属性
    /// </summary>
    /// <param name="combatPropId"></param>
    /// <param name="initHp"></param>
    /// <param name="level"></param>
    /// <param name="iconPath"></param>
    public void InitFriendBoss(int combatPropId, float initHp, int level, string iconPath)
    {
        this.combatPropId = combatPropId;
        ResetCombatProperties();
        this.hp = initHp;

        // Recomputed because ResetCombatProperties can change maxHp; HappenTimes is not reset.
        HpPerTimes = maxHp * HpDamagePercent / 100.0f;
    }

    public override void ThrowBack(GameUnit source, float time, float dist)
    {
    }

    public override void HitBack(GameUnit source, float v)
    {
    }

    /// <summary>
    /// Uses the HP lost so far when the event fires. The next step is reached when that loss
    /// exceeds HpPerTimes × (HappenTimes + 1). With 100 per step: a loss of 150 passes 100, rolls
    /// once and sets HappenTimes to 1; the next roll needs more than 200. Each event advances at
    /// most one step, so a hit that crosses several thresholds is caught up by later hits.
    /// </summary>
    protected void OnGetDamage(GetDamageEventParam getDmgEventParam)
    {
        //获取受伤前，不应该受伤后
        float hpBeforeDmged = this.maxHp - this.hp;
        float hpShouldMeet = HpPerTimes * (HappenTimes + 1);
        if (hpBeforeDmged > hpShouldMeet)
        {
            // The integer Random.Range excludes 100, so the value runs from 0 to 99: DropRate 5
            // gives a 5% chance, and 100 or more always drops.
            int value = UnityEngine.Random.Range(0, 100);
            if (value < DropRate)
            {
                // Sent to the components on this object; if none handles DropOneItem, nothing
                // happens.
                SendMessage("DropOneItem", SendMessageOptions.DontRequireReceiver);
            }

            HappenTimes++;
        }
    }


}

/// <summary>
/// 杀死队友得挑战币FriendBoss怪物类
/// </summary>
[RequireComponent(typeof(FriendBossAI))]
public class FriendBossCreature : Creature
{
    /// <summary>
    /// 波及成功时展示的图片
    /// </summary>
    public TextureEx icon;

    /// <summary>
    /// 此宠物在策划给出的表格里的等级
    /// </summary>
    public int displayLevel;

    /// <summary>
    /// Fetched in Start, so GetFriendBossAI returns null before then.
    /// </summary>
    private FriendBossAI bossAI;

    protected override void Start()
    {
        base.Start();
        this.navAgent.avoidancePriority = 40;
        this.canRotate = false;
        if (bossAI == null)
            bossAI = this.GetComponent<FriendBossAI>();
        alwaysHideHpBar = true;
    }

    /// <summary>
    /// 释放图片
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        icon = null;
    }

    /// <summary>
    /// 获取Pet的AI类型
    /// </summary>
    /// <returns></returns>
    public FriendBossAI GetFriendBossAI()
    {
        return bossAI;
    }

    /// <summary>
    /// 重写GameUnit的初始化属性方法，增加展示Icon和等级
    /// </summary>
    /// <param name="combatPropId"></param>
    /// <param name="initHp"></param>
    /// <param name="level"></param>
    /// <param name="iconPath"></param>
    public void InitFriendBoss(int combatPropId, float initHp, int level, string iconPath)
    {
        this.combatPropId = combatPropId;
        // As with the pet, the fresh bind sets hp to maxHp, so initHp is assigned after it.
        ResetCombatProperties();
        this.hp = initHp;
        this.icon = new TextureEx(iconPath);
        this.displayLevel = level;
    }

    public override void ThrowBack(GameUnit source, float time, float dist)
    {
    }

    public override void HitBack(GameUnit source, float v)
    {
    }

    /// <summary>
    /// 添加受伤时的特效
    /// </summary>
    public override void PlayHurt(int hurtEffectId)
    {
        // An effect id of zero means no hurt effect.
        if (hurtEffectId != 0)
        {
            specialEffectTarget.CreateEffect(hurtEffectId, "eff_hurt", null);
        }
    }

}
