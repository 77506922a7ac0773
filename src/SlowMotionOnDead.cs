using UnityEngine;

// When its unit dies: a moment of slow motion and a camera vibration.
public class SlowMotionOnDead : MonoBehaviour
{
    public string vibrate;
    public float duration = 1f;
    public float speed = 0.2f;

    // GameUnit's death message.
    void OnDeadSpell()
    {
        GameSpeedMgr.PauseAWhile(duration, speed, null);
        if (!string.IsNullOrEmpty(vibrate) && Camera.main != null)
            CameraVibrationHelper.Vibrate(Camera.main, vibrate);
    }
}
