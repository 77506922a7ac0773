using UnityEngine;

// A monster's AI: goes for the nearest enemy within agroRadius and attacks it with a ready spell or a
// plain hit from its combat data.
public class NormalCreatureAI : MonoBehaviour
{
    public float agroRadius = 10f;
    public float attackRange = 2.5f;
    public float attackInterval = 1.5f;
    public float moveSpeed = 3f;
    public NormalSpellBase[] spells = new NormalSpellBase[0];

    protected GameUnit unit;
    protected GameUnit target;
    private float nextAttackTime;
    private bool active = true;

    protected virtual bool canMove
    {
        get { return true; }
    }

    // Restarts the AI (the creature came back).
    public void Activate()
    {
        active = true;
        target = null;
        nextAttackTime = Time.time + attackInterval;
    }

    void Update()
    {
        if (unit == null)
            unit = GetComponent<GameUnit>();
        if (unit == null || !active || FightMgr.pause)
            return;
        if (unit.isDead)
        {
            active = false;
            return;
        }
        // A broken (weak) unit is stunned and does nothing.
        if (unit.isWeak)
            return;
        if (target == null || target.isDead || Vector3.Distance(target.transform.position, transform.position) > agroRadius)
            target = unit.FindNearestEnemyWithFilter(agroRadius, null);
        if (target == null)
            return;
        Vector3 delta = target.transform.position - transform.position;
        delta.y = 0f;
        // A small margin: the last step lands on attackRange, give or take float error.
        if (delta.magnitude > attackRange + 0.01f)
        {
            if (canMove)
            {
                unit.FaceTo(target.transform.position);
                transform.position += delta.normalized * Mathf.Min(moveSpeed * Time.deltaTime, delta.magnitude - attackRange);
            }
            return;
        }
        if (Time.time < nextAttackTime || unit.curNormalSpells.isProcessing)
            return;
        nextAttackTime = Time.time + attackInterval;
        unit.FaceTo(target.transform.position);
        Attack();
    }

    protected virtual void Attack()
    {
        foreach (NormalSpellBase spell in spells)
        {
            if (spell != null && !spell.IsCooling())
            {
                spell.Cast(spell.normalSpellType == NormalSpellType.Buff ? unit : target);
                return;
            }
        }
        NormalSpellBase.Hit(unit, target, 1f, 0);
    }
}
