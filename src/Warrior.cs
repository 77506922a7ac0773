using UnityEngine;

public enum MovementTypes
{
    Normal,
    // Moved by the network: the local controller does not walk it.
    NetNormal,
}

public class Warrior : GameUnit
{
    private static readonly Vector3 FarAwayPosition = new Vector3(0f, -1000f, 0f);

    public WarriorCard warriorCard;
    public SpellFilter spellFilter;
    public bool isControlled;
    public bool isRevive;
    public bool isCastingHelperSkill;
    public MovementTypes movementType;

    /// <summary>
    /// This is a count, not a flag. Nested silences end only when every AcquireSilence has been
    /// matched by a ReleaseSilence.
    /// </summary>
    private int silenceCount;
    private bool passiveSpellsEnabled;
    private bool weaponSoul;
    private WarriorController controller;
    private HudTarget _hudTarget;

    public bool isSilenced
    {
        get { return silenceCount > 0; }
    }

    public bool isFarAway { get; private set; }

    public bool isSpellProcessing
    {
        get { return curNormalSpells.isProcessing; }
    }

    public bool inUltimateSpeed
    {
        // True only while the ultimate is the spell currently being processed.
        get { return spellFilter != null && spellFilter.ultimateSpell != null && isSpellProcessing && curNormalSpells.current == spellFilter.ultimateSpell; }
    }

    public HudTarget hudTarget
    {
        get
        {
            // Cached after the first lookup. A destroyed component compares equal to null, so it
            // is looked up again.
            if (_hudTarget == null)
                _hudTarget = GetComponent<HudTarget>();
            return _hudTarget;
        }
    }

    public WarriorController GetWarriorController()
    {
        if (controller == null)
            controller = GetComponent<WarriorController>();
        return controller;
    }

    // A warrior of the local player: its card is in the player's teams.
    public bool IsSelf()
    {
        foreach (FightTeam fightTeam in FightMgr.Instance.listSelfTeam)
        {
            // Null team entries are skipped.
            if (fightTeam != null && fightTeam.warriors.Contains(warriorCard))
                return true;
        }
        return false;
    }

    public void SetMovementType(MovementTypes type)
    {
        movementType = type;
    }

    public void EquipWeaponSoul()
    {
        // The effect is created once per warrior, since nothing here clears weaponSoul.
        if (weaponSoul)
            return;
        weaponSoul = true;
        Debug.Log("[weapon soul] " + name);
        specialEffectTarget.CreateEffect(10002201, weaponTransformName1, null);
    }

    // The passive: regain the card's hpRechange every second while alive.
    public void EnablePassiveSpells()
    {
        passiveSpellsEnabled = true;
    }

    protected override void Update()
    {
        base.Update();
        // Adds hpRechange per second, scaled by frame time, e.g. 5 over a 0.02 s frame adds 0.1.
        // Stops while paused or dead.
        if (passiveSpellsEnabled && !isDead && !FightMgr.pause && warriorCard != null && warriorCard.finalProperty != null && hp < maxHp)
            hp += warriorCard.finalProperty.hpRechange * Time.deltaTime;
    }

    public void Stop()
    {
        WarriorController c = GetWarriorController();
        if (c != null)
            c.SetDestPoint(transform.position, false);
    }

    public void AcquireSilence()
    {
        silenceCount++;
    }

    public void ReleaseSilence()
    {
        // Extra releases are ignored, so the count never goes negative.
        if (silenceCount > 0)
            silenceCount--;
    }

    public void StartInvincibleEffect(float duration)
    {
        invincible = true;
        // Invincibility is kept if the warrior was parked far away meanwhile. Each timer clears it
        // on its own, so a short call can end a longer one early.
        ExecuteAfter(() =>
        {
            if (!isFarAway)
                invincible = false;
        }, duration);
    }

    // Parked out of the fight: out of sight, invincible, no nav agent.
    public void MoveFarAway()
    {
        isFarAway = true;
        invincible = true;
        NavAgentEnabled = false;
        transform.position = FarAwayPosition;
        gameObject.SetActive(false);
    }

    public void RestoreFormFarAway(Vector3 position, Quaternion rotation)
    {
        // Reactivated before being moved and having its agent re-enabled. Also drops one silence
        // level, which does nothing at zero.
        gameObject.SetActive(true);
        transform.position = position;
        transform.rotation = rotation;
        isFarAway = false;
        invincible = false;
        NavAgentEnabled = true;
        ReleaseSilence();
    }
}
