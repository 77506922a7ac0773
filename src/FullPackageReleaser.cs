using UnityEngine;

// Unpacks the full package's assets; Current is the running one.
public class FullPackageReleaser : MonoBehaviour
{
    public static FullPackageReleaser Current;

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
