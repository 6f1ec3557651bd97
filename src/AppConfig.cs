using System.Xml.Serialization;

namespace DbComparator;

/// <summary>
/// The saved settings of both sides, in one XML file in the user's application-data folder. The
/// password is kept in plain text.
/// </summary>
public class AppConfig
{
    private static readonly string FilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DbComparator", "settings.xml");

    private static readonly XmlSerializer Serializer = new(typeof(AppConfig));

    public ConnectionConfig Db1 { get; set; } = new() { Host = "localhost", Port = "3306" };
    public ConnectionConfig Db2 { get; set; } = new() { Host = "localhost", Port = "3306" };

    /// <summary>
    /// Reads the settings file, or gives the first-run defaults when there is none yet.
    /// </summary>
    public static AppConfig Load()
    {
        if (!File.Exists(FilePath)) return new AppConfig();
        using var stream = File.OpenRead(FilePath);
        return (AppConfig)Serializer.Deserialize(stream);
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        using var stream = File.Create(FilePath);
        Serializer.Serialize(stream, this);
    }
}
