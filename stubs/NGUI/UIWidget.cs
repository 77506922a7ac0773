// Stand-in for NGUI's UIRect and UIWidget: plain holders of a widget's size and depth.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
}

public class UIWidget : UIRect
{
    public int depth;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    public virtual int width { get => mWidth; set => mWidth = value; }
    public virtual int height { get => mHeight; set => mHeight = value; }
}
