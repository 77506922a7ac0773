using UnityEngine;

// The game's main loop object (made on demand, on its own GameObject); static code runs its coroutines on it.
public class GameProcedure : MonoBehaviour
{
    static GameProcedure instance;

    public static GameProcedure Instance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("GameProcedure");
            instance = go.AddComponent<GameProcedure>();
        }
        return instance;
    }

    void Awake()
    {
        if (instance == null)
            instance = this;
    }
}
