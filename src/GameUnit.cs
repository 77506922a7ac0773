/*
 * A combat unit on a GameObject: it holds bound combat stats, takes damage, dies, disappears after
 * a delay and looks for hostile units nearby. Awake gives it a pid and adds a NavMeshAgent and
 * SpecialEffectTarget if missing. Start finds the avatar and Animator, and binds default stats if
 * none were bound yet. Hits go through GetDamage, which lets shield handlers change the amount and
 * lowers hp through the hp setter; that setter calls OnDead the first time hp reaches 0. Update
 * deactivates a dead unit once its death timer ends and, while the unit is alive, calls
 * OnEnterTrigger for a Warrior coming within triggerRadius.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named team ids; GameUnit.team itself is a plain int compared through IsHostile.
/// </summary>
public enum CombatUnitTeams
{
    Undefined = -1,
    Player = 0,
    Enemy = 1,
    Monster = 2,
}

/// <summary>
/// Given to shield handlers before the hit lands; GetDamage uses whatever dmgAmount a handler
/// leaves.
/// </summary>
public class ShieldTriggerEventParam
{
    public GameUnit source;
    public float dmgAmount;
}

/// <summary>
/// Sent after shields with the amount about to be taken; changing it has no effect.
/// </summary>
public class GetDamageEventParam
{
    public GameUnit source;
    public float dmgAmount;
}

public class GameUnit : MonoBehaviour
{
    public enum MountStatus
    {
        None,
        Mounted,
    }

    /// <summary>
    /// Seconds a dead body stays visible before Update deactivates it.
    /// </summary>
    protected const float DELAYDEAD_TIME = 2f;
    /// <summary>
    /// Shared counter; each unit's Awake takes the next value, so pid stays 0 until Awake runs.
    /// </summary>
    private static int nextPid = 1;

    public MountStatus mountStatus;
    /// <summary>
    /// While set, GetDamage ignores every hit.
    /// </summary>
    public bool invincible;
    public bool friendlyHpBar;
    // Plays the *_Mirror animation states.
    public bool isMirrored;
    // A hostile Warrior coming this close calls OnEnterTrigger once per entry; 0 turns it off.
    public float triggerRadius;
    public NavMeshAgent navAgent;
    public SpecialEffectTarget specialEffectTarget;

    /// <summary>
    /// The object bound by BindCombatData, not a copy, so a level that keeps one per card sees
    /// every change.
    /// </summary>
    protected GameUnitCombatData bindingData;
    /// <summary>
    /// -1 until set; with IsHostile, -1 is hostile to every other id.
    /// </summary>
    protected int _team = -1;
    protected bool alwaysHideHpBar;
    protected bool autoHideHpBar;
    protected Transform avatarNode;
    protected string weaponTransformName1 = "weapon_R";
    protected string weaponTransformName2 = "weapon_L";
    protected Animation weaponAnimation1;
    protected Animation weaponAnimation2;
    protected string weaponAnimationState1;
    protected string weaponAnimationState2;
    /// <summary>
    /// Started by OnDead; stopped by Update on timeout or by ReActivate.
    /// </summary>
    protected CTimer tDelayDead = new CTimer();
    /// <summary>
    /// Restarted for 0.3 s on each hit that does not kill; read by stun.
    /// </summary>
    protected CTimer BehitTimer = new CTimer();

    protected event Action<ShieldTriggerEventParam> onShieldTrigger;
    protected event Action<GetDamageEventParam> onGetDamage;

    /// <summary>
    /// Keyed by root and child name; an entry whose Transform was destroyed compares equal to null
    /// and is searched again.
    /// </summary>
    private Dictionary<(Transform, string), Transform> cachedTransforms = new Dictionary<(Transform, string), Transform>();
    /// <summary>
    /// Time.time window of the last ThrowBack; both stay 0 before any throw, so IsFlying and
    /// IsFloating are false.
    /// </summary>
    private float airStart;
    private float airEnd;
    /// <summary>
    /// The nearest hostile Warrior in triggerRadius on the previous frame, so OnEnterTrigger fires
    /// only when it changes.
    /// </summary>
    private Warrior triggerWarrior;

    public int pid { get; private set; }
    public bool isDead { get; protected set; }
    public bool isWeak { get; set; }
    public Animator animator { get; protected set; }
    public NormalSpellQueue curNormalSpells { get; private set; }
    protected CharacterController characterController { get; private set; }

    // The unit is staggered while its hit timer (or the stand-up after a break) runs.
    public bool stun
    {
        get { return BehitTimer.IsActive() && !BehitTimer.IsTimeOut(); }
    }

    public GameUnitCombatData combatData
    {
        get { return bindingData; }
    }

    public float hp
    {
        get { return bindingData != null ? bindingData.hp : 0f; }
        set
        {
            if (bindingData == null)
                return;
            // Clamped to 0..maxHp; with maxHp 100, a value of -20 stores 0 and 130 stores 100.
            bindingData.hp = Mathf.Clamp(value, 0f, bindingData.maxHp);
            // isDead makes OnDead run only on the first drop to 0; further sets while dead just
            // store the value.
            if (bindingData.hp <= 0f && !isDead)
            {
                isDead = true;
                OnDead();
            }
        }
    }

    public float maxHp
    {
        get { return bindingData != null ? bindingData.maxHp : 0f; }
    }

    public float weakarmor
    {
        get { return bindingData != null ? bindingData.weakarmor : 0f; }
        // Routed through the virtual SetWeakArmorInternal, which a subclass may override.
        set { SetWeakArmorInternal(value); }
    }

    // Refill per 1 s tick of a broken gauge: a tenth of the gauge.
    public virtual int weakArmorRecover
    {
        // Rounded up: maxWeakarmor 35 gives 4.
        get { return bindingData != null ? Mathf.CeilToInt(bindingData.maxWeakarmor / 10f) : 0; }
    }

    public virtual int job
    {
        get { return 0; }
    }

    public virtual int team
    {
        get { return _team; }
        set { _team = value; }
    }

    public virtual bool IsBuilding
    {
        get { return false; }
    }

    public virtual bool IsInvincibleType
    {
        get { return false; }
    }

    public virtual bool IsElite
    {
        get { return false; }
    }

    public virtual bool IsBoss
    {
        get { return false; }
    }

    public virtual bool NavAgentEnabled
    {
        get { return navAgent != null && navAgent.enabled; }
        set
        {
            if (navAgent != null)
                navAgent.enabled = value;
        }
    }

    // Teams 11..19 and 21..29 are the two sides of the 3 v 3 arenas; other ids are a side each.
    public static bool IsHostile(int teamA, int teamB)
    {
        // Ids of 10 and up are divided by 10 (integer), so 11 and 19 both give 1 and are friends,
        // while 11 and 21 are hostile; lower ids are used as they are, so team 1 is on the same
        // side as 11..19.
        return (teamA >= 10 ? teamA / 10 : teamA) != (teamB >= 10 ? teamB / 10 : teamB);
    }

    protected virtual void Awake()
    {
        pid = nextPid++;
        curNormalSpells = new NormalSpellQueue();
        navAgent = GetComponent<NavMeshAgent>();
        // Missing components are added, so later code uses navAgent and specialEffectTarget
        // without null checks.
        if (navAgent == null)
            navAgent = gameObject.AddComponent<NavMeshAgent>();
        specialEffectTarget = GetComponent<SpecialEffectTarget>();
        if (specialEffectTarget == null)
            specialEffectTarget = gameObject.AddComponent<SpecialEffectTarget>();
    }

    protected virtual void Start()
    {
        characterController = GetComponent<CharacterController>();
        // Falls back to the root when no child is named Avatar; DelaySetAvatarPos then skips
        // hiding.
        avatarNode = transform.FindRecursively("Avatar");
        if (avatarNode == null)
            avatarNode = transform;
        animator = GetComponentInChildren<Animator>();
        if (animator == null)
            animator = avatarNode.gameObject.AddComponent<Animator>();
        // Stats bound earlier are kept; only a unit that is still unbound gets the defaults.
        if (bindingData == null)
            ResetCombatProperties();
        DelaySetAvatarPos();
    }

    protected virtual void Update()
    {
        if (isDead)
        {
            if (tDelayDead.IsTimeOut())
            {
                // The body leaves the scene; the object stays so its stats can still be read.
                tDelayDead.Stop();
                gameObject.SetActive(false);
            }
            return;
        }
        // Zero or less turns the scan off; otherwise every frame searches all units through
        // FindEnemiesInRange.
        if (triggerRadius > 0f)
        {
            Warrior warrior = FindNearestEnemyWithFilter(triggerRadius, u => u is Warrior) as Warrior;
            // Fires for a new nearest Warrior, including one replacing another; leaving and coming
            // back fires again.
            if (warrior != null && warrior != triggerWarrior)
                OnEnterTrigger(warrior);
            triggerWarrior = warrior;
        }
    }

    protected virtual void OnDestroy()
    {
        onShieldTrigger = null;
        onGetDamage = null;
        cachedTransforms.Clear();
    }

    public void BindCombatData(GameUnitCombatData data)
    {
        bindingData = data;
        // Binding stats with hp at or below 0 marks the unit dead without calling OnDead; null
        // leaves it alive.
        isDead = data != null && data.hp <= 0f;
    }

    protected virtual void ResetCombatProperties()
    {
        BindCombatData(GameUnitCombatData.GetDefault());
    }

    protected virtual void SetWeakArmorInternal(float value)
    {
        if (bindingData != null)
            bindingData.weakarmor = value;
    }

    // The one way spells and plain hits take hp off a unit.
    public void GetDamage(GameUnit source, float amount, int hurtEffectId)
    {
        // Dead, invincible or unbound units take nothing and raise no events.
        if (isDead || invincible || bindingData == null)
            return;
        ShieldTriggerEventParam shield = new ShieldTriggerEventParam { source = source, dmgAmount = amount };
        if (onShieldTrigger != null)
            onShieldTrigger(shield);
        // The amount left by the shield handlers is used from here on: 50 damage with a handler
        // setting 20 takes 20 hp.
        amount = shield.dmgAmount;
        if (onGetDamage != null)
            onGetDamage(new GetDamageEventParam { source = source, dmgAmount = amount });
        // Sent even for zero damage, so receivers learn who hit the unit.
        if (source != null)
            SendMessage("OnHostileSpell", source, SendMessageOptions.DontRequireReceiver);
        // The remaining hp logged is floored at 0 and does not apply the clamp to maxHp.
        Debug.Log(string.Format("[hit] {0} -> {1} {2:0} ({3:0} left)", source != null ? source.name : "?", name, amount, Mathf.Max(0f, hp - amount)));
        // Zero or negative amounts leave hp and the gauge alone but still play the hurt effect and
        // start the stagger.
        if (amount > 0f)
        {
            hp -= amount;
            // The gauge drops only if the unit has one, is not already broken and survived the hp
            // loss above.
            if (bindingData.maxWeakarmor > 0f && !isWeak && !isDead)
                weakarmor -= amount;
        }
        // A killing blow skips the hurt effect and the stagger.
        if (isDead)
            return;
        PlayHurt(hurtEffectId);
        BehitTimer.StartUp(0.3f);
    }

    protected virtual void OnDead()
    {
        InterruptCurrentSpell();
        Debug.Log("[dead] " + name);
        // Units of an invincible type and buildings are not reported to LevelScript.
        if (!IsInvincibleType && !IsBuilding)
            LevelScript.ReportGameUnitDead(this);
        // The death message: Creature casts its dead spell, GameUnitMessageProxy raises onDeadEvent.
        SendMessage("OnDeadSpell", SendMessageOptions.DontRequireReceiver);
        tDelayDead.StartUp(DELAYDEAD_TIME);
    }

    public virtual void ReActivate()
    {
        // hp is left as it is; if it is still 0, the next positive hit runs OnDead again.
        isDead = false;
        isWeak = false;
        tDelayDead.Stop();
        curNormalSpells.Clear();
        gameObject.SetActive(true);
    }

    // Hides the avatar for a moment when the unit appears, so its first pose is not seen.
    protected virtual void DelaySetAvatarPos()
    {
        if (avatarNode == transform)
            return;
        avatarNode.gameObject.SetActive(false);
        // Shown again after 0.2 s of scaled time, unless this unit is destroyed first.
        ExecuteAfter(() => avatarNode.gameObject.SetActive(true), 0.2f);
    }

    public void InterruptCurrentSpell()
    {
        curNormalSpells.Clear();
    }

    public virtual void PlayHurt(int hurtEffectId)
    {
        // An id of 0 means no hurt effect.
        if (hurtEffectId != 0)
            specialEffectTarget.CreateEffect(hurtEffectId, "eff_hurt", null);
    }

    public virtual void OnEnterTrigger(Warrior warrior)
    {
        // FaceTo turns at most 720 degrees per second, so this single call turns about 24 degrees
        // at 30 fps.
        FaceTo(warrior.transform.position);
    }

    public virtual void FaceTo(Vector3 targetPos)
    {
        Vector3 dir = targetPos - transform.position;
        dir.y = 0f;
        // Skips targets at or straight above or below the unit, which give no flat direction.
        if (dir.sqrMagnitude > 0.0001f)
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), 720f * Time.deltaTime);
    }

    public virtual void FaceToImmediate(Vector3 targetPos)
    {
        Vector3 dir = targetPos - transform.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 0.0001f)
            transform.rotation = Quaternion.LookRotation(dir);
    }

    // Knocked up for time seconds (rising, then falling) and pushed dist away from the source.
    public virtual void ThrowBack(GameUnit source, float time, float dist)
    {
        // Only records the air window; the push itself is done by HitBack.
        airStart = Time.time;
        airEnd = Time.time + time;
        HitBack(source, dist);
    }

    public virtual void HitBack(GameUnit source, float v)
    {
        // Moves the transform at once by v along the flat line from the source; a dead unit or a
        // missing source is not moved.
        if (source == null || isDead)
            return;
        Vector3 dir = transform.position - source.transform.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 0.0001f)
            transform.position += dir.normalized * v;
    }

    protected bool IsFlying()
    {
        // With airStart 10 and airEnd 12, the unit flies until 11 and floats from 11 until 12.
        return Time.time < (airStart + airEnd) * 0.5f;
    }

    protected bool IsFloating()
    {
        return !IsFlying() && Time.time < airEnd;
    }

    protected Transform GetCachedTransform(Transform root, string name)
    {
        Transform found;
        // A failed search stores null, so the same name is searched again on the next call.
        if (!cachedTransforms.TryGetValue((root, name), out found) || found == null)
        {
            found = root.FindRecursively(name);
            cachedTransforms[(root, name)] = found;
        }
        return found;
    }

    public void ExecuteAfter(Action action, float delay)
    {
        GameObjectExtensions.ExecuteAfter(this, action, delay);
    }

    // Living units of the other side within range, in the scene's order.
    public List<GameUnit> FindEnemiesInRange(float range)
    {
        List<GameUnit> result = new List<GameUnit>();
        foreach (GameUnit unit in FindObjectsOfType<GameUnit>())
        {
            // Uses this unit's team at call time; a unit exactly at range is included.
            if (unit != this && !unit.isDead && IsHostile(team, unit.team)
                && Vector3.Distance(unit.transform.position, transform.position) <= range)
                result.Add(unit);
        }
        return result;
    }

    public GameUnit FindNearestEnemyWithFilter(float range, Func<GameUnit, bool> filter)
    {
        GameUnit nearest = null;
        float best = float.MaxValue;
        foreach (GameUnit unit in FindEnemiesInRange(range))
        {
            float dist = Vector3.Distance(unit.transform.position, transform.position);
            // A null filter accepts any unit; on a tie the earlier unit is kept.
            if (dist < best && (filter == null || filter(unit)))
            {
                nearest = unit;
                best = dist;
            }
        }
        return nearest;
    }
}
