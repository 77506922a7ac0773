// A hero card as the game server hands it in (read from JSON, so public fields only).
public class WarriorCard
{
    public int entry;
    public string name;
    public bool isCaptain;
    public int actionValue;
    public WarriorFinalProperty finalProperty;
    public WarriorSpellData slot0;
    public WarriorSpellData slot1;
    public WarriorSpellData slot2;
    public WarriorSpellData prologue;
    public WarriorSpellData ultimate;
}

// type is "Attack" or "Buff".
public class WarriorSpellData
{
    public int id;
    public string type;
    public float ratio = 1f;
    public float range = 3f;
    public float cooldown = 2f;
    public int hurtEffect;
}
