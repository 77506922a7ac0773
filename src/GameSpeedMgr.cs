using System;
using System.Collections.Generic;
using UnityEngine;

// Time.timeScale is the product of the layer speeds. The state lives on a hidden runner object, so a
// scene reset (which destroys it) starts from all layers at 1.
public static class GameSpeedMgr
{
    private static GameSpeedRunner runner;

    private static GameSpeedRunner Runner
    {
        get
        {
            if (runner == null)
                runner = new GameObject("GameSpeedMgr").AddComponent<GameSpeedRunner>();
            return runner;
        }
    }

    public static void SetSpeed(GameSpeedLayer layer, float speed)
    {
        Runner.speeds[layer] = speed;
        float scale = 1f;
        foreach (float s in Runner.speeds.Values)
            scale *= s;
        Time.timeScale = scale;
    }

    // Sets the Pause layer to speed for duration seconds of unscaled time, then restores it and calls onEnd.
    public static void PauseAWhile(float duration, float speed, Action onEnd)
    {
        GamePause pause = new GamePause();
        pause.timeLeft = duration;
        pause.speed = speed;
        pause.onEnd = onEnd;
        Runner.pauses.Add(pause);
        SetSpeed(GameSpeedLayer.Pause, speed);
    }

    public static bool IsPaused()
    {
        return runner != null && runner.pauses.Count > 0;
    }
}

internal class GamePause
{
    public float timeLeft;
    public float speed;
    public Action onEnd;
}

internal class GameSpeedRunner : MonoBehaviour
{
    public Dictionary<GameSpeedLayer, float> speeds = new Dictionary<GameSpeedLayer, float>();
    public List<GamePause> pauses = new List<GamePause>();

    void Update()
    {
        List<GamePause> ended = new List<GamePause>();
        foreach (GamePause pause in pauses)
        {
            pause.timeLeft -= Time.unscaledDeltaTime;
            if (pause.timeLeft <= 0f)
                ended.Add(pause);
        }
        if (ended.Count == 0)
            return;
        pauses.RemoveAll(ended.Contains);
        GameSpeedMgr.SetSpeed(GameSpeedLayer.Pause, pauses.Count > 0 ? pauses[pauses.Count - 1].speed : 1f);
        foreach (GamePause pause in ended)
        {
            if (pause.onEnd != null)
                pause.onEnd();
        }
    }
}
