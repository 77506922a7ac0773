using UnityEngine;

// A texture by path, loaded from Resources on first use.
public class TextureEx
{
    public string path;
    private Object asset;

    public TextureEx(string path)
    {
        this.path = path;
    }

    public Object texture
    {
        get
        {
            if (asset == null)
                asset = Resources.Load(path);
            return asset;
        }
    }
}
