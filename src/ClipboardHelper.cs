// The clipboard off the phones (phones use their native one through AndroidUtils / IOSUtils).
public static class ClipboardHelper
{
    public static string clipBoard { get; set; } = string.Empty;
}
