// The friend boss stands its ground and its plain attack sweeps every hero in reach.
public class FriendBossAI : NormalCreatureAI
{
    protected override bool canMove
    {
        get { return false; }
    }

    protected override void Attack()
    {
        foreach (GameUnit hero in unit.FindEnemiesInRange(attackRange))
            NormalSpellBase.Hit(unit, hero, 1f, 0);
    }
}
