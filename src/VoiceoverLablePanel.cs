using UnityEngine;

// A voice-over caption; it hides itself after its time (real time, so a game pause does not hold it).
public class VoiceoverLablePanel : MonoBehaviour
{
    public const string PanelName = "VoiceoverLablePanel";

    public static VoiceoverLablePanel instance;

    public string text;
    public float hideAt;

    public static void ShowForSeconds(string text, float seconds = 3f)
    {
        if (instance == null)
        {
            instance = new GameObject(PanelName).AddComponent<VoiceoverLablePanel>();
        }
        instance.text = text;
        instance.hideAt = Time.realtimeSinceStartup + seconds;
        UIUtility.ShowPanel(PanelName);
        Debug.Log("[ui] voiceover " + text);
    }

    void Update()
    {
        if (Time.realtimeSinceStartup >= hideAt && UIUtility.IsPanelShown(PanelName))
        {
            UIUtility.HidePanel(PanelName);
        }
    }
}
