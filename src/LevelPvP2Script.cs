/*
 * Start spawns both PvP2 sides, and each warrior is filled into its side's list when its async
 * load returns. SpawnSide puts a side's cards in a row 2 units apart from the spawner, reserves a
 * list slot per card and counts the pending loads in loading. Each load callback binds the level's
 * combat data for the card, sets the team and adds the AI. Update decides the fight only after
 * Start has run and every load has returned.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Card and starting pose of a warrior on the player's side, recorded when it spawns.
/// </summary>
public class LevelPvP2WarriorRespawnData
{
    public WarriorCard card;
    public Vector3 position;
    public Quaternion rotation;
}

// PvP2 level: spawns both sides from FightMgr's teams; finish turns true when a side has no living warrior.
public class LevelPvP2Script : LevelScript
{
    public GameObject selfSpawner;
    public GameObject enemySpawner;
    public List<Warrior> selfWarriors = new List<Warrior>();
    public List<Warrior> enemyWarriors = new List<Warrior>();
    public List<LevelPvP2WarriorRespawnData> selfRespawnData = new List<LevelPvP2WarriorRespawnData>();
    public bool finish;

    private int loading;
    private bool spawned;

    void Start()
    {
        SpawnSide(FightMgr.Instance.listSelfTeam, selfSpawner, selfWarriors, 0);
        SpawnSide(FightMgr.Instance.listEnemyTeam, enemySpawner, enemyWarriors, 1);
        spawned = true;
    }

    void SpawnSide(List<FightTeam> teams, GameObject spawner, List<Warrior> warriors, int team)
    {
        if (teams == null)
        {
            return;
        }
        // Without a spawner, the level's own transform is the anchor.
        Transform at = spawner != null ? spawner.transform : transform;
        foreach (FightTeam fightTeam in teams)
        {
            foreach (WarriorCard card in fightTeam.warriors)
            {
                if (card == null)
                {
                    continue;
                }
                // index counts across all of a side's teams, so its third card stands 4 units from
                // the anchor along world x, whatever the spawner faces.
                int index = warriors.Count;
                Vector3 pos = at.position + new Vector3(2f * index, 0f, 0f);
                Quaternion rot = at.rotation;
                // The slot is reserved now so the loads may finish in any order.
                warriors.Add(null);
                // Only team 0, the player's side, gets respawn data.
                if (team == 0)
                {
                    LevelPvP2WarriorRespawnData data = new LevelPvP2WarriorRespawnData();
                    data.card = card;
                    data.position = pos;
                    data.rotation = rot;
                    selfRespawnData.Add(data);
                }
                // Counted before the load starts; Update waits until every callback has counted it
                // back down.
                loading++;
                WarriorLoader.LoadWarriorAsync(card, pos, rot, (warrior) =>
                {
                    // The level hands out the same data object each time this card loads, so hp
                    // carries over.
                    warrior.BindCombatData(LevelLoader.Instance.CurLevel.GetWarriorCombatData(card));
                    warrior.team = team;
                    warrior.friendlyHpBar = true;
                    warrior.EnablePassiveSpells();
                    // Every warrior's AI runs; ControllerPvP2 pauses the one the player controls.
                    warrior.gameObject.AddMissingComponent<LevelPvP2WarriorAI>();
                    warriors[index] = warrior;
                    loading--;
                    Debug.Log("LevelPvP2Script: " + warrior.name + " loaded, team " + team);
                });
            }
        }
    }

    void Update()
    {
        // Waiting for all loads keeps reserved null slots from being read as a side with no living
        // warriors.
        if (finish || !spawned || loading > 0)
        {
            return;
        }
        bool selfAlive = AnyAlive(selfWarriors);
        // If both sides are down in the same frame, the player's side counts as lost.
        if (!selfAlive || !AnyAlive(enemyWarriors))
        {
            finish = true;
            Debug.Log("LevelPvP2Script: finished, player's side " + (selfAlive ? "won" : "lost"));
        }
    }

    static bool AnyAlive(List<Warrior> warriors)
    {
        foreach (Warrior warrior in warriors)
        {
            // Null slots count as not alive, and an empty side has no one alive, so a side with no
            // cards ends the fight on the first check.
            if (warrior != null && !warrior.isDead)
            {
                return true;
            }
        }
        return false;
    }
}
