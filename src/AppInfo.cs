/*
 * Constant metadata for the application; the name and display version are combined into the main
 * window's title, and the other constants describe the release and its authorship.
 */
namespace DbComparator;

public static class AppInfo
{
    public const string Name = "DB Comparator";
    public const string VersionString = "1.2.0";
    public const string DisplayVersion = "v1.2.0";   // shown in title bar
    public const string ReleaseDate = "20/09/2026";
    public const string Author = "ObveNex";
    public const string Copyright = "© 2026 ObveNex";
    public const string Description = "Compares two MySQL database schemas (clean vs. custom) and reports added, removed, and modified tables, columns, and indexes.";
}
