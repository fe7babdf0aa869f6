/// <summary>
/// The game's texts. They are keyed by their English wording, which is the text shown here; "##"
/// in a key stands for a line break.
/// </summary>
public static class TextManager
{
    public static string GetString(string key)
    {
        return key == null ? string.Empty : key.Replace("##", "\n");
    }
}
