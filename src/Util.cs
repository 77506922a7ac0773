using System.IO;

public static class Util
{
    public static void DirectoryDelete(string path)
    {
        if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            Directory.Delete(path, true);
    }
}
