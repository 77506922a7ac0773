/*
 * Publishes the last awakened instance; OnDestroy clears it only if it is still that one.
 */
using UnityEngine;

public class ControllerPKBattle : MonoBehaviour
{
    public static ControllerPKBattle Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
