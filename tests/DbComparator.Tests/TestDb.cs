using MySqlConnector;

// Forms share one UI thread's message loop under Mono, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DbComparator.Tests;

/// <summary>
/// The MariaDB server and test user that .ci/run creates, and the small schemas each test makes
/// and drops.
/// </summary>
internal static class TestDb
{
    public const string User = "dbcomp";
    public const string Password = "dbcomp";

    public static ConnectionConfig Config(string database) => new()
    {
        Host = "localhost",
        Port = "3306",
        Username = User,
        Password = Password,
        Database = database,
    };

    /// <summary>
    /// Creates the schema afresh and runs the given statements in it.
    /// </summary>
    public static void Create(string schema, params string[] statements) =>
        Run(new[] { $"DROP DATABASE IF EXISTS `{schema}`", $"CREATE DATABASE `{schema}`", $"USE `{schema}`" }
            .Concat(statements).ToArray());

    public static void Drop(params string[] schemas) =>
        Run(schemas.Select(s => $"DROP DATABASE IF EXISTS `{s}`").ToArray());

    private static void Run(params string[] statements)
    {
        using var conn = new MySqlConnection($"Server=localhost;Port=3306;User ID={User};Password={Password}");
        conn.Open();
        foreach (var sql in statements)
            new MySqlCommand(sql, conn).ExecuteNonQuery();
    }
}
