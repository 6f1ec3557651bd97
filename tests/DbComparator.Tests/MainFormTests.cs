using System.Reflection;

namespace DbComparator.Tests;

/// <summary>
/// The jobs as a user runs them: through the shown MainForm, its buttons and its fields.
/// </summary>
public class MainFormTests
{
    private static T Field<T>(MainForm form, string name) =>
        (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form);

    private static void Fill(MainForm form, int side, ConnectionConfig config)
    {
        Field<TextBox>(form, $"txtHost{side}").Text = config.Host;
        Field<TextBox>(form, $"txtPort{side}").Text = config.Port;
        Field<TextBox>(form, $"txtUser{side}").Text = config.Username;
        Field<TextBox>(form, $"txtPass{side}").Text = config.Password;
        Field<TextBox>(form, $"txtDb{side}").Text = config.Database;
    }

    private static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));

    // The handlers are async: pumping messages until the button is on again lets them finish.
    private static void ClickAndWait(Button button)
    {
        button.PerformClick();
        var deadline = DateTime.Now.AddSeconds(30);
        while (!button.Enabled && DateTime.Now < deadline)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void TestConnection_ShowsSuccessOrTheServersError_OnEachSide()
    {
        using var form = new MainForm();
        form.Show();
        Fill(form, 1, TestDb.Config(""));
        Fill(form, 2, TestDb.Config(""));
        Field<TextBox>(form, "txtPass2").Text = "wrong";

        var buttons = All(form).OfType<Button>().Where(b => b.Text == "Test Connection").ToList();
        Assert.Equal(2, buttons.Count);
        foreach (var button in buttons) ClickAndWait(button);

        // Each side's status label follows its button in the group's layout.
        Label StatusOf(Button b) => (Label)b.Parent.Controls[b.Parent.Controls.IndexOf(b) + 1];
        Assert.Equal("Connected successfully.", StatusOf(buttons[0]).Text);
        Assert.Contains("Access denied", StatusOf(buttons[1]).Text);
    }

    [Fact]
    public void Compare_ReportsEachDifference_ThenAFailedRunLeavesSaveOff()
    {
        TestDb.Create("dbcomp_clean",
            "CREATE TABLE kept (id INT PRIMARY KEY, name VARCHAR(50), old_col INT, code CHAR(3), INDEX idx_old (old_col))",
            "CREATE TABLE gone (id INT)");
        TestDb.Create("dbcomp_custom",
            "CREATE TABLE kept (id INT PRIMARY KEY, name VARCHAR(100), code CHAR(3), new_col INT, INDEX idx_new (code))",
            "CREATE TABLE fresh (id INT)");
        try
        {
            using var form = new MainForm();
            form.Show();
            Fill(form, 1, TestDb.Config("dbcomp_clean"));
            Fill(form, 2, TestDb.Config("dbcomp_custom"));
            var compare = Field<Button>(form, "btnCompare");
            ClickAndWait(compare);

            var lines = Field<RichTextBox>(form, "rtbResults").Text.Split('\n').Select(l => l.Trim()).ToList();
            Assert.Contains("+ fresh", lines);
            Assert.Contains("- gone", lines);
            Assert.Contains("Table: kept", lines);
            Assert.Contains(lines, l => l.StartsWith("+ column new_col"));
            Assert.Contains(lines, l => l.StartsWith("- column old_col"));
            Assert.Contains(lines, l => l.StartsWith("~ column name: varchar(50)") && l.Contains("varchar(100)"));
            Assert.Contains(lines, l => l.StartsWith("+ index idx_new"));
            Assert.Contains(lines, l => l.StartsWith("- index idx_old"));
            Assert.Equal("Done — 1 added, 1 removed, 1 modified.", Field<ToolStripStatusLabel>(form, "statusLabel").Text);
            Assert.True(Field<Button>(form, "btnSave").Enabled);

            Field<TextBox>(form, "txtPort2").Text = "1";
            ClickAndWait(compare);
            Assert.StartsWith("ERROR:", Field<RichTextBox>(form, "rtbResults").Text);
            Assert.False(Field<Button>(form, "btnSave").Enabled);
        }
        finally
        {
            TestDb.Drop("dbcomp_clean", "dbcomp_custom");
        }
    }

    [Fact]
    public void Settings_StartWithDefaults_AndComeBackAfterClose()
    {
        var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DbComparator", "settings.xml");
        File.Delete(file);
        using (var first = new MainForm())
        {
            Assert.Equal("localhost", Field<TextBox>(first, "txtHost2").Text);
            Assert.Equal("3306", Field<TextBox>(first, "txtPort2").Text);
            first.Show();
            Fill(first, 1, new ConnectionConfig { Host = "db1.test", Port = "3307", Username = "u1", Password = "p1", Database = "d1" });
            Field<TextBox>(first, "txtDb2").Text = "d2";
            first.Close();
        }

        using var second = new MainForm();
        Assert.Equal("db1.test", Field<TextBox>(second, "txtHost1").Text);
        Assert.Equal("3307", Field<TextBox>(second, "txtPort1").Text);
        Assert.Equal("u1", Field<TextBox>(second, "txtUser1").Text);
        Assert.Equal("p1", Field<TextBox>(second, "txtPass1").Text);
        Assert.Equal("d1", Field<TextBox>(second, "txtDb1").Text);
        Assert.Equal("d2", Field<TextBox>(second, "txtDb2").Text);
    }
}
