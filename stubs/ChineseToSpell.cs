// Stand-in for a Chinese-to-pinyin converter: no registry serves a pinyin table, and its only callers
// are pages whose text lives in the hidden string pool. Without a table, the text is returned as given.
public static class ChineseToSpell
{
    public static string ConvertToAllSpell(string text)
    {
        return text ?? string.Empty;
    }
}
