using UnityEngine;

// A timer on scaled game time (Time.time).
public class CTimer
{
    private float startTime;
    private float period;
    private bool active;

    public void StartUp(float seconds)
    {
        period = seconds;
        startTime = Time.time;
        active = true;
    }

    public bool IsActive()
    {
        return active;
    }

    public bool IsTimeOut()
    {
        return active && Time.time - startTime >= period;
    }

    // True once per elapsed period: a timed-out timer starts its next period (from now if it fell behind).
    public bool ToNextTime()
    {
        if (!IsTimeOut())
            return false;
        startTime += period;
        if (IsTimeOut())
            startTime = Time.time;
        return true;
    }

    public void Stop()
    {
        active = false;
    }
}
