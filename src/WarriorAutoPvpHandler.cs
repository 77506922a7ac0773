using UnityEngine;

// The arena's auto fight: hands its target to the warrior's controller each frame; paused, the
// warrior gets no target and stands.
public class WarriorAutoPvpHandler : MonoBehaviour
{
    public GameUnit target;
    public bool pause;

    private WarriorController controller;
    private bool wasPaused;

    void Update()
    {
        if (controller == null)
            controller = GetComponent<WarriorController>();
        if (controller == null)
            return;
        if (!pause)
            controller.target = target;
        else if (!wasPaused)
            controller.SetDestPoint(transform.position, false);
        wasPaused = pause;
    }

    // The switch messages: a fighter sent to the bench stops, one brought in fights again.
    void OnStopAI()
    {
        pause = true;
    }

    void OnResumeAI()
    {
        pause = false;
    }
}
