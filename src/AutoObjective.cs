using UnityEngine;

// Marks a unit as an auto-play objective; the lowest priority is taken first.
public class AutoObjective : MonoBehaviour
{
    public int priority;
}
