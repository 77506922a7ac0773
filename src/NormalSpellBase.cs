using UnityEngine;

public enum NormalSpellType
{
    Attack,
    Buff,
}

// The spell a unit is casting now; it counts as processing for the spell's cast time.
public class NormalSpellQueue
{
    public NormalSpellBase current;
    private float endTime;

    public bool isProcessing
    {
        get { return current != null && Time.time < endTime; }
    }

    public void Begin(NormalSpellBase spell, float duration)
    {
        current = spell;
        endTime = Time.time + duration;
    }

    public void Clear()
    {
        current = null;
    }
}

public class NormalSpellBase : MonoBehaviour
{
    public int spellId;
    public NormalSpellType normalSpellType;
    public float range = 3f;
    public float cooldown = 2f;
    public float ratio = 1f;
    public float castTime = 0.5f;
    public int hurtEffectId;
    // The unit casting it; found in the parents when not set.
    public GameUnit caster;

    private float cooldownEnd;

    public bool IsCooling()
    {
        return Time.time < cooldownEnd;
    }

    public void SetCooldown(float seconds)
    {
        cooldownEnd = Time.time + seconds;
    }

    // A null target means the caster's current target, else the nearest enemy in range. A spell aimed
    // at its own caster hits every enemy in range around it.
    public void Cast(GameUnit target)
    {
        if (caster == null)
            caster = GetComponentInParent<GameUnit>();
        Warrior warrior = caster as Warrior;
        if (caster == null || (warrior != null && warrior.isSilenced))
            return;
        SetCooldown(cooldown);
        caster.curNormalSpells.Begin(this, castTime);
        if (normalSpellType == NormalSpellType.Buff)
        {
            float heal = caster.maxHp * 0.1f * ratio;
            caster.hp += heal;
            Debug.Log(string.Format("[buff] {0} spell {1} +{2:0} ({3:0} hp)", caster.name, spellId, heal, caster.hp));
            return;
        }
        if (target == null && warrior != null && warrior.GetWarriorController() != null)
            target = warrior.GetWarriorController().target;
        if (target == null || target.isDead)
            target = caster.FindNearestEnemyWithFilter(range, null);
        if (target == caster)
        {
            foreach (GameUnit unit in caster.FindEnemiesInRange(range))
                Hit(caster, unit, ratio, hurtEffectId);
        }
        else if (target != null)
        {
            caster.FaceToImmediate(target.transform.position);
            Hit(caster, target, ratio, hurtEffectId);
        }
        else
        {
            Debug.Log(string.Format("[cast] {0} spell {1}: no target", caster.name, spellId));
        }
    }

    // One hit worked out from both units' combat data: it lands with chance hit - dodge, deals damage
    // less half the armour (at least 1), and a crit roll throws the victim back.
    public static void Hit(GameUnit attacker, GameUnit victim, float ratio, int hurtEffectId)
    {
        GameUnitCombatData a = attacker.combatData;
        GameUnitCombatData d = victim.combatData;
        if (a == null || d == null || victim.isDead || victim.invincible)
            return;
        if (Random.value > a.hit - d.dodge)
        {
            Debug.Log("[miss] " + attacker.name + " -> " + victim.name);
            return;
        }
        float dmg = Mathf.Max(1f, a.damage * ratio - d.armor * 0.5f);
        bool crit = Random.value < a.crit;
        if (crit)
            dmg *= a.critDmgRatio > 1f ? a.critDmgRatio : 1.5f;
        victim.GetDamage(attacker, dmg, hurtEffectId);
        if (crit)
            victim.ThrowBack(attacker, 0.5f, 1f);
        else
            victim.HitBack(attacker, 0.2f);
    }
}
