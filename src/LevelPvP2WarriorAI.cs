using UnityEngine;

// A PvP2 warrior fighting by itself: it goes for the nearest enemy unless paused.
public class LevelPvP2WarriorAI : MonoBehaviour
{
    public bool pause;
    public float searchRange = 100f;

    private Warrior warrior;
    private bool wasPaused;

    void Update()
    {
        if (warrior == null)
            warrior = GetComponent<Warrior>();
        WarriorController controller = warrior != null ? warrior.GetWarriorController() : null;
        if (controller == null || warrior.isDead)
            return;
        if (pause)
        {
            // The player drives it now: drop the AI's target once.
            if (!wasPaused)
                controller.target = null;
        }
        else if (controller.target == null || controller.target.isDead)
        {
            controller.target = warrior.FindNearestEnemyWithFilter(searchRange, null);
        }
        wasPaused = pause;
    }
}
