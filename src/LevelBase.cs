/*
 * Base for levels: it holds a global multiplayer flag, the time the level's clock stopped and one
 * combat data object per warrior card.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBase
{
    public static bool multiPlayerLevel;

    public bool IsStart = true;

    /// <summary>
    /// -1 while the clock runs; StopCalcTime keeps only the first stop time.
    /// </summary>
    private float stopTime = -1f;
    private Dictionary<WarriorCard, GameUnitCombatData> warriorCombatData = new Dictionary<WarriorCard, GameUnitCombatData>();

    public static bool IsMultiPlayerLevel()
    {
        return multiPlayerLevel;
    }

    public void StopCalcTime()
    {
        if (stopTime < 0f)
        {
            stopTime = Time.time;
        }
    }

    // One combat data per card for the whole level, so hp, rage and lastAttend carry over.
    public GameUnitCombatData GetWarriorCombatData(WarriorCard card, float factor = 1f)
    {
        if (card == null)
        {
            // A null card gets new, empty data on each call, and that data is not stored.
            return new GameUnitCombatData();
        }
        GameUnitCombatData data;
        if (!warriorCombatData.TryGetValue(card, out data))
        {
            // factor counts only on a card's first call; later calls return the stored data
            // whatever factor is passed.
            data = GameUnitCombatData.FromCard(card, factor);
            warriorCombatData[card] = data;
        }
        return data;
    }
}
