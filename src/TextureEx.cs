// A texture by its path; the UI that shows it loads it.
public class TextureEx
{
    public string path;

    public TextureEx(string path)
    {
        this.path = path;
    }
}
