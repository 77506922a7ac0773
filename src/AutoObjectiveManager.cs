/*
 * Sets a warrior's controller target to the living AutoObjective unit with the lowest priority,
 * and logs when that pick changes.
 */
using UnityEngine;

public class AutoObjectiveManager
{
    /// <summary>
    /// The last logged pick, shared by every warrior this manager handles, so each change is logged
    /// once.
    /// </summary>
    private GameUnit current;

    // With auto on and not interrupted, the warrior is sent at the living objective of the lowest priority.
    public void UpdateWarriorAutoObjective(Warrior warrior, bool autoWorking, bool interrupted)
    {
        if (warrior == null || warrior.isDead || !autoWorking || interrupted)
        {
            return;
        }
        GameUnit best = null;
        int bestPriority = int.MaxValue;
        foreach (AutoObjective objective in Object.FindObjectsOfType<AutoObjective>())
        {
            GameUnit unit = objective.GetComponent<GameUnit>();
            // Strict < keeps the first unit found on a tie; objectives without a GameUnit, or with
            // a dead one, are skipped.
            if (unit != null && !unit.isDead && objective.priority < bestPriority)
            {
                best = unit;
                bestPriority = objective.priority;
            }
        }
        if (best == null)
        {
            return;
        }
        WarriorController controller = warrior.GetWarriorController();
        if (controller.target != best)
        {
            controller.target = best;
        }
        if (best != current)
        {
            current = best;
            Debug.Log("AutoObjective: " + warrior.name + " -> " + best.name + " (priority " + bestPriority + ")");
        }
    }
}
