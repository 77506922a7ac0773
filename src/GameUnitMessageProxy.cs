using System;
using UnityEngine;

// Relays its unit's messages as C# events.
public class GameUnitMessageProxy : MonoBehaviour
{
    public event Action onDeadEvent;

    // GameUnit's death message.
    void OnDeadSpell()
    {
        if (onDeadEvent != null)
            onDeadEvent();
    }
}
