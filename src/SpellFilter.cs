// A warrior's spell set: three slots, the entrance spell and the ultimate (any may be null).
public class SpellFilter
{
    public NormalSpellBase slot0;
    public NormalSpellBase slot1;
    public NormalSpellBase slot2;
    public NormalSpellBase prologueSpell;
    public NormalSpellBase ultimateSpell;
}
