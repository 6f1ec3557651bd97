namespace DbComparator;

internal static class StringExtensions
{
    // net48's string has no StartsWith(char), which RenderResult uses.
    public static bool StartsWith(this string text, char value) => text.Length > 0 && text[0] == value;
}
