// A card's final computed stats.
public class WarriorFinalProperty
{
    public float maxHp = 100f;
    public float damage = 10f;
    public float armor;
    public float crit;
    public float dodge;
    public float critDmgRatio = 1.5f;
    public float hit = 1f;
    public float magicdef;
    public float resist;
    /// <summary>
    /// WarriorController walks at this speed per second only when it is above zero, otherwise at 5.
    /// </summary>
    public float moveSpeed = 5f;
    /// <summary>
    /// WarriorController uses this approach range only when its rule picks no spell, and stops at
    /// 80% of it.
    /// </summary>
    public float attackRange = 2.5f;
    public float cooldown;
    public float hpRechange;
    public float ragePoint;
}
