using System;
using UnityEngine;

// Calls onEnter2OtherLevel once when the player's active hero comes within radius.
public class Teleporter : MonoBehaviour
{
    public float radius = 2f;
    public Action onEnter2OtherLevel;

    /// <summary>
    /// Set before the callback runs, so the callback fires at most once. Nothing resets it.
    /// </summary>
    private bool entered;

    void Update()
    {
        if (entered || onEnter2OtherLevel == null)
        {
            return;
        }
        Warrior warrior = FightMgr.Instance.activeWarrior;
        if (warrior == null || warrior.isDead)
        {
            return;
        }
        // The distance test is inclusive: a hero exactly radius away counts as entered.
        if (Vector3.Distance(warrior.transform.position, transform.position) <= radius)
        {
            entered = true;
            Debug.Log("Teleporter: " + warrior.name + " entered");
            onEnter2OtherLevel();
        }
    }
}
