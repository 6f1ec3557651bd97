namespace DbComparator;

public class CompareResult
{
    public string Db1Name { get; set; } = "";
    public string Db2Name { get; set; } = "";
    public DateTime Timestamp { get; set; }
    public List<string> TablesAdded { get; } = new();
    public List<string> TablesRemoved { get; } = new();

    /// <summary>
    /// Only the tables in both schemas that differ, in table order. A list of tuples rather than a
    /// dictionary, because net48 has no KeyValuePair.Deconstruct for RenderResult's foreach.
    /// </summary>
    public List<(string TableName, List<string> Diffs)> ModifiedTables { get; } = new();
}
