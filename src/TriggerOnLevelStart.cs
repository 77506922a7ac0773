using System.Collections;
using UnityEngine;

// The level's opening action: GameMode.isActionPlay stays true while it plays.
public class TriggerOnLevelStart : MonoBehaviour
{
    public float delayDoAction;
    public float actionTime = 2f;

    public void OnLevelStart()
    {
        // The coroutine stops if this object is disabled or destroyed. If that happens mid-action,
        // isActionPlay stays true.
        StartCoroutine(PlayAction());
    }

    IEnumerator PlayAction()
    {
        GameMode.isActionPlay = true;
        Debug.Log("TriggerOnLevelStart: opening action starts");
        yield return new WaitForSeconds(actionTime);
        GameMode.isActionPlay = false;
        Debug.Log("TriggerOnLevelStart: opening action ends");
    }
}
