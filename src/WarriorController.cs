using System;
using System.Collections;
using UnityEngine;

// Picks which ready spell a warrior casts next.
public abstract class WarriorSpellCastRule
{
    public abstract NormalSpellBase Pick(SpellFilter spells);

    protected static bool IsReady(NormalSpellBase spell)
    {
        return spell != null && !spell.IsCooling();
    }
}

// Walks the warrior to its target (into spell range) or to its destination, and casts what its rule
// picks. Moving is done on the transform; the nav agent only holds state.
public class WarriorController : MonoBehaviour
{
    public GameUnit target;

    private Warrior warrior;
    private WarriorSpellCastRule rule = new WarriorPvPAutoSpellRule();
    private Vector3 destPoint;
    private bool hasDest;
    private bool moveOnly;
    private NormalSpellBase pendingSpell;
    private GameUnit pendingTarget;

    private WarriorFinalProperty property
    {
        get { return warrior.warriorCard != null ? warrior.warriorCard.finalProperty : null; }
    }

    void Awake()
    {
        warrior = GetComponent<Warrior>();
    }

    public void ReplaceSpellCastRule<T>() where T : WarriorSpellCastRule, new()
    {
        rule = new T();
    }

    // A move order drops the target; while dragging the warrior only runs and casts nothing on the way.
    public void SetDestPoint(Vector3 dest, bool isDragging)
    {
        target = null;
        destPoint = dest;
        hasDest = true;
        moveOnly = isDragging;
    }

    public void SetSpell(NormalSpellBase spell, GameUnit target = null, bool ignoreCooldown = false, bool immediately = false)
    {
        if (spell == null || (!ignoreCooldown && spell.IsCooling()))
            return;
        if (immediately)
        {
            spell.Cast(target);
            return;
        }
        pendingSpell = spell;
        pendingTarget = target;
    }

    // The helper appears beside helpTarget and casts the spell at helpTarget's enemy.
    public void SetHelpSpell(Warrior helpTarget, NormalSpellBase spell, Action<bool> onFinish, Action onStart)
    {
        Transform at = helpTarget.transform;
        warrior.RestoreFormFarAway(at.position + at.right * 1.5f, at.rotation);
        warrior.isCastingHelperSkill = true;
        if (onStart != null)
            onStart();
        WarriorController helped = helpTarget.GetWarriorController();
        Debug.Log("[helper] " + warrior.name + " helps " + helpTarget.name);
        spell.Cast(helped != null ? helped.target : null);
        StartCoroutine(FinishHelp(spell, warrior.curNormalSpells.current == spell, onFinish));
    }

    IEnumerator FinishHelp(NormalSpellBase spell, bool cast, Action<bool> onFinish)
    {
        yield return new WaitForSeconds(spell.castTime);
        warrior.isCastingHelperSkill = false;
        if (onFinish != null)
            onFinish(cast);
    }

    void Update()
    {
        if (FightMgr.pause || warrior == null || warrior.isDead || warrior.isFarAway || warrior.isCastingHelperSkill)
            return;
        if (pendingSpell != null)
        {
            NormalSpellBase spell = pendingSpell;
            pendingSpell = null;
            spell.Cast(pendingTarget);
            return;
        }
        if (warrior.isSpellProcessing)
            return;
        NormalSpellBase next = rule.Pick(warrior.spellFilter);
        if (next != null && next.normalSpellType == NormalSpellType.Buff)
        {
            next.Cast(null);
            return;
        }
        if (target != null && !target.isDead)
        {
            float range = next != null ? next.range : (property != null ? property.attackRange : 2.5f);
            if (!MoveTowards(target.transform.position, range * 0.8f) && next != null)
                next.Cast(target);
            return;
        }
        bool moving = hasDest && MoveTowards(destPoint, 0.1f);
        if (next != null && !(moving && moveOnly))
        {
            GameUnit foe = warrior.FindNearestEnemyWithFilter(next.range, null);
            if (foe != null)
                next.Cast(foe);
        }
    }

    // Steps towards goal until within stopDistance; false once there.
    bool MoveTowards(Vector3 goal, float stopDistance)
    {
        Vector3 delta = goal - transform.position;
        delta.y = 0f;
        float dist = delta.magnitude;
        // The last step lands on stopDistance; the margin keeps float error from making it "still moving".
        if (dist <= stopDistance + 0.01f)
            return false;
        // The network moves a NetNormal warrior: it is not walked here, only waited for.
        if (warrior.movementType == MovementTypes.NetNormal)
            return true;
        warrior.FaceTo(goal);
        float speed = property != null && property.moveSpeed > 0f ? property.moveSpeed : 5f;
        transform.position += delta / dist * Mathf.Min(speed * Time.deltaTime, dist - stopDistance);
        return true;
    }
}
