using System;
using UnityEngine;

public static class TimerCallBack
{
    // Calls callBack(timerObject, source, param) every interval seconds until timerObject is destroyed.
    public static void UnitIntCallBack(float interval, GameUnit source, int param, Action<GameObject, GameUnit, int> callBack)
    {
        // Each call makes its own GameObject. Destroying the object passed to callBack is the only
        // way to stop it.
        UnitIntTimer timer = new GameObject("UnitIntTimer").AddComponent<UnitIntTimer>();
        timer.interval = interval;
        timer.source = source;
        timer.param = param;
        timer.callBack = callBack;
    }
}

internal class UnitIntTimer : MonoBehaviour
{
    public float interval;
    public GameUnit source;
    public int param;
    public Action<GameObject, GameUnit, int> callBack;
    private float elapsed;

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= interval)
        {
            // Subtracting keeps the remainder, so ticks don't drift. A long frame catches up one
            // tick per frame. For example, with interval 0.5 and a 1.2 s frame, it fires, leaving
            // 0.7, and fires again next frame.
            elapsed -= interval;
            callBack(gameObject, source, param);
        }
    }
}
