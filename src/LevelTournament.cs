using UnityEngine;

public class LevelTournament : LevelBase
{
    public bool hasResult;
    public bool isWinner;
    public float combatTime;
    public bool ended;
    public bool paused;

    public void OnFinishCombat(bool isWinner, float combatTime)
    {
        hasResult = true;
        this.isWinner = isWinner;
        this.combatTime = combatTime;
        Debug.Log("LevelTournament: OnFinishCombat(" + isWinner + ", " + combatTime.ToString("0.00") + ")");
    }

    public void End()
    {
        if (ended)
        {
            return;
        }
        ended = true;
        IsStart = false;
        StopCalcTime();
        Debug.Log("LevelTournament: end, winner " + isWinner + ", combat time " + combatTime.ToString("0.00"));
        LuaSystem.Instance().CacheCall("OnTournamentEnd", isWinner, combatTime);
    }

    public void Pause()
    {
        paused = true;
    }
}
