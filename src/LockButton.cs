using UnityEngine;

public class LockButton
{
    public bool locked;

    public void SetLock(bool locked)
    {
        this.locked = locked;
        Debug.Log("[ui] dodge button " + (locked ? "locked" : "unlocked"));
    }
}
