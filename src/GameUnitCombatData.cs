// A unit's live combat stats; a hero's one is kept per card for the whole level.
public class GameUnitCombatData
{
    public float hp;
    public float maxHp;
    public float damage;
    public float armor;
    public float crit;
    public float dodge;
    public float critDmgRatio;
    public float hit;
    public float magicdef;
    public float Resist;
    public float weakarmor;
    public float maxWeakarmor;
    public float physicdef;
    public float StormDefence;
    public float StrategyDefence;
    public float NaturalDefence;
    public float CareerDefDec;
    public int ragePoint;
    // Time.time of the last switch in; long ago by default, so a fresh card has no switch cooldown.
    public float lastAttend = -1000f;

    public static GameUnitCombatData GetDefault()
    {
        GameUnitCombatData data = new GameUnitCombatData();
        data.hp = data.maxHp = 100f;
        data.damage = 10f;
        data.critDmgRatio = 1.5f;
        data.hit = 1f;
        return data;
    }

    // Full health from the card's final property; hp, damage and armour scaled by factor.
    public static GameUnitCombatData FromCard(WarriorCard card, float factor)
    {
        WarriorFinalProperty p = card.finalProperty ?? new WarriorFinalProperty();
        GameUnitCombatData data = new GameUnitCombatData();
        data.hp = data.maxHp = p.maxHp * factor;
        data.damage = p.damage * factor;
        data.armor = p.armor * factor;
        data.physicdef = data.armor;
        data.crit = p.crit;
        data.dodge = p.dodge;
        data.critDmgRatio = p.critDmgRatio;
        data.hit = p.hit;
        data.magicdef = p.magicdef;
        data.Resist = p.resist;
        return data;
    }
}
