using MySqlConnector;

namespace DbComparator;

/// <summary>
/// Reads two schemas from information_schema and reports how the custom one differs from the
/// clean one.
/// </summary>
public static class DatabaseComparator
{
    // Columns and indexes of one table, by name, each with a one-line definition that two schemas
    // compare by.
    private sealed class Table
    {
        public Dictionary<string, string> Columns { get; } = new();
        public Dictionary<string, string> Indexes { get; } = new();
    }

    /// <summary>
    /// Opens a connection to the configured database, so a bad login, port or database name throws.
    /// </summary>
    public static void TestConnection(ConnectionConfig config)
    {
        using var conn = Open(config);
    }

    public static CompareResult Compare(ConnectionConfig clean, ConnectionConfig custom)
    {
        var cleanTables = ReadSchema(clean);
        var customTables = ReadSchema(custom);
        var result = new CompareResult
        {
            Db1Name = clean.Database,
            Db2Name = custom.Database,
            Timestamp = DateTime.Now,
        };

        result.TablesAdded.AddRange(customTables.Keys.Where(t => !cleanTables.ContainsKey(t)));
        result.TablesRemoved.AddRange(cleanTables.Keys.Where(t => !customTables.ContainsKey(t)));

        foreach (var table in cleanTables)
        {
            if (!customTables.TryGetValue(table.Key, out var other)) continue;
            var diffs = Diff("column", table.Value.Columns, other.Columns)
                .Concat(Diff("index", table.Value.Indexes, other.Indexes))
                .ToList();
            if (diffs.Count > 0) result.ModifiedTables.Add((table.Key, diffs));
        }
        return result;
    }

    // One line per item added, removed or changed, indented under RenderResult's "Table:" line and
    // starting with the marker that colours it.
    private static IEnumerable<string> Diff(string kind, Dictionary<string, string> clean, Dictionary<string, string> custom)
    {
        foreach (var item in custom)
            if (!clean.ContainsKey(item.Key))
                yield return $"    + {kind} {item.Key}: {item.Value}";
        foreach (var item in clean)
        {
            if (!custom.TryGetValue(item.Key, out var now))
                yield return $"    - {kind} {item.Key}: {item.Value}";
            else if (now != item.Value)
                yield return $"    ~ {kind} {item.Key}: {item.Value}  ->  {now}";
        }
    }

    private static SortedDictionary<string, Table> ReadSchema(ConnectionConfig config)
    {
        using var conn = Open(config);
        var tables = new SortedDictionary<string, Table>(StringComparer.Ordinal);

        Query(conn, config.Database,
            "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = @schema",
            r => tables[r.GetString(0)] = new Table());

        Query(conn, config.Database,
            "SELECT TABLE_NAME, COLUMN_NAME, COLUMN_TYPE, IS_NULLABLE, COLUMN_DEFAULT, EXTRA " +
            "FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @schema ORDER BY TABLE_NAME, ORDINAL_POSITION",
            r =>
            {
                var definition = r.GetString(2) + (r.GetString(3) == "YES" ? " NULL" : " NOT NULL");
                if (!r.IsDBNull(4)) definition += " DEFAULT " + r.GetString(4);
                if (r.GetString(5).Length > 0) definition += " " + r.GetString(5);
                tables[r.GetString(0)].Columns[r.GetString(1)] = definition;
            });

        Query(conn, config.Database,
            "SELECT TABLE_NAME, INDEX_NAME, NON_UNIQUE, GROUP_CONCAT(COLUMN_NAME ORDER BY SEQ_IN_INDEX SEPARATOR ', ') " +
            "FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = @schema " +
            "GROUP BY TABLE_NAME, INDEX_NAME, NON_UNIQUE ORDER BY TABLE_NAME, INDEX_NAME",
            r => tables[r.GetString(0)].Indexes[r.GetString(1)] =
                (Convert.ToInt64(r.GetValue(2)) == 0 ? "UNIQUE " : "") + $"({r.GetString(3)})");

        return tables;
    }

    private static void Query(MySqlConnection conn, string schema, string sql, Action<MySqlDataReader> readRow)
    {
        using var cmd = new MySqlCommand(sql, conn);
        cmd.Parameters.AddWithValue("@schema", schema);
        using var reader = cmd.ExecuteReader();
        while (reader.Read()) readRow(reader);
    }

    private static MySqlConnection Open(ConnectionConfig config)
    {
        var builder = new MySqlConnectionStringBuilder
        {
            Server = config.Host,
            Port = uint.Parse(config.Port),
            UserID = config.Username,
            Password = config.Password,
            Database = config.Database,
        };
        var conn = new MySqlConnection(builder.ConnectionString);
        conn.Open();
        return conn;
    }
}
