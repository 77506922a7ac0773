// A ready buff first, then the first ready attack (slots, then the ultimate).
public class WarriorFriendBossAutoSpellRule : WarriorSpellCastRule
{
    public override NormalSpellBase Pick(SpellFilter spells)
    {
        if (spells == null)
            return null;
        NormalSpellBase[] all = { spells.slot0, spells.slot1, spells.slot2, spells.ultimateSpell };
        foreach (NormalSpellBase spell in all)
        {
            if (IsReady(spell) && spell.normalSpellType == NormalSpellType.Buff)
                return spell;
        }
        foreach (NormalSpellBase spell in all)
        {
            if (IsReady(spell))
                return spell;
        }
        return null;
    }
}
