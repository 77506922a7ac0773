// Stand-in for NGUI's UISprite: a widget that only holds its sprite name.
public class UISprite : UIWidget
{
    public string spriteName;
}
