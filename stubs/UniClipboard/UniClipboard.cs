// Stand-in for UniClipboard: the device clipboard, here a text the process holds.
public static class UniClipboard
{
    private static string _text = string.Empty;

    /// <summary>Puts the text on the clipboard.</summary>
    public static void SetText(string text)
    {
        _text = text ?? string.Empty;
    }
}
