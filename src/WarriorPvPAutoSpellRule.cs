// The ultimate when it is ready, else the first ready slot.
public class WarriorPvPAutoSpellRule : WarriorSpellCastRule
{
    public override NormalSpellBase Pick(SpellFilter spells)
    {
        if (spells == null)
            return null;
        foreach (NormalSpellBase spell in new[] { spells.ultimateSpell, spells.slot0, spells.slot1, spells.slot2 })
        {
            if (IsReady(spell))
                return spell;
        }
        return null;
    }
}
