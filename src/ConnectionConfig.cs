namespace DbComparator;

/// <summary>
/// One side's connection settings, kept as the text boxes give them; the port is parsed only when
/// a connection is made.
/// </summary>
public class ConnectionConfig
{
    public string Host { get; set; } = "";
    public string Port { get; set; } = "";
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string Database { get; set; } = "";
}
