using UnityEngine;

// The level's script: the scene's one instance, and the reports of units that go to the Lua side.
public class LevelScript : MonoBehaviour
{
    public static LevelScript Instance;

    public string VibrateOnEnd;

    protected virtual void Awake()
    {
        Instance = this;
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static void ReportGameUnitSwitch(GameUnit from, GameUnit to)
    {
        Debug.Log("LevelScript: unit switch " + NameOf(from) + " -> " + NameOf(to));
        LuaSystem.Instance().CacheCall("OnGameUnitSwitch", from, to);
    }

    public static void ReportGameUnitDead(GameUnit unit)
    {
        Debug.Log("LevelScript: unit dead " + NameOf(unit));
        LuaSystem.Instance().CacheCall("OnGameUnitDead", unit);
    }

    public static void ReportGameUnitSpawn(GameUnit unit)
    {
        Debug.Log("LevelScript: unit spawn " + NameOf(unit));
        LuaSystem.Instance().CacheCall("OnGameUnitSpawn", unit);
    }

    private static string NameOf(GameUnit unit)
    {
        return unit != null ? unit.name : "none";
    }
}
