namespace DbComparator;

/// <summary>
/// Newer .NET generates this class from the project settings; net48 has none, so it does the same
/// start-up by hand.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
