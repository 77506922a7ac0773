using System.Collections.Generic;
using UnityEngine;

// One team of the fight as the game server hands it in.
public class FightTeam
{
    public List<WarriorCard> warriors = new List<WarriorCard>();
}

public class FightMgr
{
    public static FightMgr _Instance;

    // Lazily created; the host sets a new one (or null) to start a fresh fight.
    public static FightMgr Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new FightMgr();
            }
            return _Instance;
        }
        set { _Instance = value; }
    }

    public static bool pause;
    public static bool autoObjectiveWorking;
    public static bool IsGameOver;

    public float leftSecs;
    public Warrior activeWarrior;
    public List<Warrior> listSelfWarriorTeam = new List<Warrior>();
    public List<Warrior> listEnemyWarriorTeam = new List<Warrior>();
    public List<FightTeam> listSelfTeam = new List<FightTeam>();
    public List<FightTeam> listEnemyTeam = new List<FightTeam>();
    public List<NormalSpellBase> ultimateSpells = new List<NormalSpellBase>();
    public GameObject ObjMainHeroEff;

    public Dictionary<int, GameUnit> units = new Dictionary<int, GameUnit>();

    // The callers always pass false as the last argument; its meaning is not visible there.
    public void AddUnit(int pid, GameUnit unit, bool flag)
    {
        units[pid] = unit;
    }

    public void DelUnit(int pid)
    {
        units.Remove(pid);
    }

    // Registers a hero of the player's side with the fight; the caller keeps listSelfWarriorTeam itself
    // (a placeholder per hero, filled when it loads), as the PvP controllers do around AddUnit.
    public void AddSelfWarrior(Warrior warrior)
    {
        AddUnit(warrior.pid, warrior, false);
    }

    // The player's side brings in its next living warrior by ControllerUtility's switch rule; a warrior
    // on switch cooldown is brought in once its cooldown is over (the controller calls this every frame).
    public void AutoSwitchNextWarrior()
    {
        if (activeWarrior == null)
        {
            return;
        }
        List<WarriorCard> cards = new List<WarriorCard>();
        foreach (FightTeam team in listSelfTeam)
        {
            foreach (WarriorCard card in team.warriors)
            {
                if (card != null)
                {
                    cards.Add(card);
                }
            }
        }
        ControllerUtility.TryAutoSwitch(true, activeWarrior, cards.ToArray(), SwitchTo);
    }

    private bool SwitchTo(WarriorCard card)
    {
        Warrior next = null;
        foreach (Warrior warrior in listSelfWarriorTeam)
        {
            if (warrior != null && warrior.warriorCard == card)
            {
                next = warrior;
                break;
            }
        }
        if (next == null || next.isDead || next == activeWarrior)
        {
            return false;
        }
        Warrior prev = activeWarrior;
        Vector3 pos = prev.transform.position;
        Quaternion rot = prev.transform.rotation;
        prev.isControlled = false;
        prev.gameObject.SendMessage("OnStopAI", SendMessageOptions.DontRequireReceiver);
        prev.MoveFarAway();
        ControllerUtility.SetWarriorSwitchCD(prev.warriorCard);

        next.RestoreFormFarAway(pos, rot);
        next.isControlled = true;
        next.gameObject.SendMessage("OnResumeAI", SendMessageOptions.DontRequireReceiver);
        activeWarrior = next;
        KofJoystickEvent.OnWarriorLoaded(next);
        Debug.Log("FightMgr: switched " + prev.name + " -> " + next.name);
        return true;
    }

    // One step of the fight, called by the controller at the end of its Update.
    public void Run()
    {
        List<int> gone = null;
        foreach (KeyValuePair<int, GameUnit> pair in units)
        {
            if (pair.Value == null)
            {
                if (gone == null)
                {
                    gone = new List<int>();
                }
                gone.Add(pair.Key);
            }
        }
        if (gone != null)
        {
            foreach (int pid in gone)
            {
                units.Remove(pid);
            }
        }
    }
}
