namespace DbComparator.Tests;

public class DatabaseComparatorTests
{
    [Fact]
    public void Compare_GivesNoEntryForIdenticalTables_AndOneChangeLinePerChangedDefinition()
    {
        TestDb.Create("dbcomp_rules_clean",
            "CREATE TABLE same (id INT PRIMARY KEY, v VARCHAR(10) DEFAULT 'x', INDEX ix (v))",
            "CREATE TABLE col_type (v INT)",
            "CREATE TABLE col_null (v INT NOT NULL)",
            "CREATE TABLE col_default (v INT DEFAULT 1)",
            "CREATE TABLE idx_cols (a INT, b INT, INDEX ix (a))",
            "CREATE TABLE idx_unique (a INT, INDEX ix (a))");
        TestDb.Create("dbcomp_rules_custom",
            "CREATE TABLE same (id INT PRIMARY KEY, v VARCHAR(10) DEFAULT 'x', INDEX ix (v))",
            "CREATE TABLE col_type (v BIGINT)",
            "CREATE TABLE col_null (v INT NULL)",
            "CREATE TABLE col_default (v INT DEFAULT 2)",
            "CREATE TABLE idx_cols (a INT, b INT, INDEX ix (a, b))",
            "CREATE TABLE idx_unique (a INT, UNIQUE INDEX ix (a))");
        try
        {
            var result = DatabaseComparator.Compare(TestDb.Config("dbcomp_rules_clean"), TestDb.Config("dbcomp_rules_custom"));

            Assert.Empty(result.TablesAdded);
            Assert.Empty(result.TablesRemoved);
            Assert.Equal(
                new[] { "col_default", "col_null", "col_type", "idx_cols", "idx_unique" },
                result.ModifiedTables.Select(t => t.TableName));
            Assert.All(result.ModifiedTables, t => Assert.StartsWith("~", Assert.Single(t.Diffs).TrimStart()));
        }
        finally
        {
            TestDb.Drop("dbcomp_rules_clean", "dbcomp_rules_custom");
        }
    }
}
