using UnityEngine;

public class LoginPanel : MonoBehaviour
{
    public static LoginPanel Instance;

    public UIInput AccountInput;
    // Token the login server handed out for this login.
    public string ServerToken = string.Empty;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
