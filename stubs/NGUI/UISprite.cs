// Stand-in for NGUI's UISprite: a plain widget.
public class UISprite : UIWidget
{
}
