// Stand-in for NGUI's UIPanel: holds its clip region (centre x, y, size x, y).
using UnityEngine;

public class UIPanel : UIRect
{
    public Vector4 baseClipRegion;
}
