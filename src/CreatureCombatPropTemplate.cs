/// <summary>
/// Plain data of a creature's combat numbers, set from outside; nothing here reads, checks or
/// limits them.
/// </summary>
public class CreatureCombatPropTemplate
{
    public float maxHp;
    public float damage;
    public float armor;
    public float crit;
    public float dodge;
    public float critDmgRatio;
    public float hit;
    public float magicdef;
    public float resist;
    public float weakarmor;
    public int weakarmorrecover;
    public float StormDefence;
    public float StrategyDefence;
    public float NaturalDefence;
    public float CareerDefDec;
}
