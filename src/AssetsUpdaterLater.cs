using UnityEngine;

// Downloads the assets left for later; Current is the running one.
public class AssetsUpdaterLater : MonoBehaviour
{
    public static AssetsUpdaterLater Current;

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        if (Current == this)
            Current = null;
    }
}
