/*
 * Builds the main window with two connection panels whose text boxes are filled from the saved
 * AppConfig at startup and written back on compare and on close. Compare copies both panels into
 * the config, runs DatabaseComparator.Compare on a worker thread, and renders the returned result
 * as colored sections in a read-only rich text box. Each panel's Test Connection button checks its
 * own inputs off the UI thread in the same way. Save Report writes the box's plain text to a
 * chosen file and is enabled only after a successful comparison.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DbComparator;

public class MainForm : Form
{
    /// <summary>
    /// Computed once when the type initializes and assigned as the window icon in BuildUI.
    /// </summary>
    public static Icon AppIcon { get; } = LoadAppIcon();

    private static Icon LoadAppIcon()
    {
        // Extracts the icon embedded in the running executable; if that throws, the generic system
        // application icon is used, so an unreadable icon doesn't stop the form from opening.
        try { return Icon.ExtractAssociatedIcon(Application.ExecutablePath)!; }
        catch { return SystemIcons.Application; }
    }

    /// <summary>
    /// Initialized with null! to satisfy nullable checks; each text box is assigned through the out
    /// parameters of CreateDbGroup during BuildUI, before LoadConfig or any handler reads it.
    /// </summary>
    private TextBox txtHost1 = null!;
    private TextBox txtPort1 = null!;
    private TextBox txtUser1 = null!;
    private TextBox txtPass1 = null!;
    private TextBox txtDb1 = null!;

    private TextBox txtHost2 = null!;
    private TextBox txtPort2 = null!;
    private TextBox txtUser2 = null!;
    private TextBox txtPass2 = null!;
    private TextBox txtDb2 = null!;

    private Button btnCompare = null!;
    private Button btnSave = null!;
    private RichTextBox rtbResults = null!;
    private ToolStripStatusLabel statusLabel = null!;

    /// <summary>
    /// Holds both connection settings; SaveConfig replaces them from the text boxes, and the
    /// comparison reads them from here.
    /// </summary>
    private AppConfig config = null!;

    public MainForm()
    {
        // Order matters: the config must be loaded before LoadConfig runs, and BuildUI must create
        // the text boxes first, otherwise LoadConfig would write through null fields.
        config = AppConfig.Load();
        BuildUI();
        LoadConfig();
    }

    // ── UI construction ────────────────────────────────────────────────

    private void BuildUI()
    {
        Text = $"{AppInfo.Name} {AppInfo.DisplayVersion}";
        Size = new Size(960, 720);
        MinimumSize = new Size(800, 600);
        StartPosition = FormStartPosition.CenterScreen;
        Font = new Font("Segoe UI", 9.5f);
        BackColor = Color.FromArgb(245, 245, 245);
        Icon = AppIcon;

        // ── Main layout ────────────────────────────────────────────────
        var root = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            RowCount = 3,
            Padding = new Padding(12),
        };
        // Rows 0 and 1 size to their content, so row 2, the results box, gets all remaining height
        // when the window is resized.
        root.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // row 0: connection panels
        root.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // row 1: buttons
        root.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // row 2: results

        // ── Connection panels ──────────────────────────────────────────
        var connLayout = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 2,
            RowCount = 1,
            AutoSize = true,
        };
        connLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
        connLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));

        // Each call stores the created text boxes in this form's fields through out, and passes
        // the matching ReadConfig method so that panel's test button reads only its own inputs.
        connLayout.Controls.Add(CreateDbGroup("Database 1  (Clean)", out txtHost1, out txtPort1, out txtUser1, out txtPass1, out txtDb1, ReadConfig1), 0, 0);
        connLayout.Controls.Add(CreateDbGroup("Database 2  (Custom)", out txtHost2, out txtPort2, out txtUser2, out txtPass2, out txtDb2, ReadConfig2), 1, 0);

        // ── Action buttons ─────────────────────────────────────────────
        var btnLayout = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.RightToLeft,
            AutoSize = true,
            Padding = new Padding(0, 8, 0, 4),
        };

        // Starts disabled; only a successful comparison enables it, so nothing can be saved before
        // a report exists.
        btnSave = new Button
        {
            Text = "Save Report",
            Width = 110,
            Height = 32,
            Enabled = false,
            Margin = new Padding(6, 0, 0, 0),
        };
        btnSave.Click += BtnSave_Click;

        btnCompare = new Button
        {
            Text = "Compare Databases",
            Width = 160,
            Height = 32,
            BackColor = Color.FromArgb(0, 120, 215),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat,
        };
        btnCompare.FlatAppearance.BorderSize = 0;
        btnCompare.Click += BtnCompare_Click;

        // With right-to-left flow, the first control added sits at the right edge, so Save Report
        // appears to the right of Compare Databases.
        btnLayout.Controls.Add(btnSave);
        btnLayout.Controls.Add(btnCompare);

        // ── Results box ────────────────────────────────────────────────
        rtbResults = new RichTextBox
        {
            Dock = DockStyle.Fill,
            Font = new Font("Consolas", 9.5f),
            ReadOnly = true,
            BackColor = Color.FromArgb(28, 28, 28),
            ForeColor = Color.White,
            BorderStyle = BorderStyle.None,
            ScrollBars = RichTextBoxScrollBars.Vertical,
        };

        root.Controls.Add(connLayout, 0, 0);
        root.Controls.Add(btnLayout, 0, 1);
        root.Controls.Add(rtbResults, 0, 2);

        // ── Status bar ─────────────────────────────────────────────────
        var statusStrip = new StatusStrip { BackColor = Color.FromArgb(235, 235, 235) };
        statusLabel = new ToolStripStatusLabel("Ready")
        {
            Spring = true,
            TextAlign = ContentAlignment.MiddleLeft,
        };
        statusStrip.Items.Add(statusLabel);

        var aboutLabel = new ToolStripStatusLabel("ℹ  About")
        {
            ForeColor = Color.FromArgb(0, 120, 215),
            IsLink = true,
            ToolTipText = $"About {AppInfo.Name}",
        };
        // The About dialog is modal to this form and is disposed when the handler exits.
        aboutLabel.Click += (_, _) =>
        {
            using var dlg = new AboutForm();
            dlg.ShowDialog(this);
        };
        statusStrip.Items.Add(aboutLabel);

        // Assemble
        Controls.Add(root);
        // Docked controls are laid out starting from the last one added, so the status strip
        // claims the bottom edge first and the filled root takes what remains; reversing the order
        // would let the root cover the strip.
        Controls.Add(statusStrip);

        // Persists whatever is in the text boxes when the window closes, even if no comparison
        // ran.
        FormClosing += (_, _) => SaveConfig();
    }

    /// <summary>
    /// Builds one connection panel and returns its group box; the five text boxes are handed back
    /// through the out parameters, and getConfig is called only when the test button is clicked, so
    /// it reads the values typed at that moment.
    /// </summary>
    private GroupBox CreateDbGroup(
        string title,
        out TextBox host, out TextBox port, out TextBox user,
        out TextBox pass, out TextBox db,
        Func<ConnectionConfig> getConfig)
    {
        var group = new GroupBox
        {
            Text = title,
            Dock = DockStyle.Fill,
            Margin = new Padding(0, 0, 6, 6),
            Padding = new Padding(8, 4, 8, 8),
            AutoSize = true,
            Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
        };

        // Docked to the top, not filled: under Mono a filled panel makes the auto-sized group box
        // grow into the results box's room.
        var layout = new TableLayoutPanel
        {
            Dock = DockStyle.Top,
            ColumnCount = 2,
            RowCount = 8,
            AutoSize = true,
            Font = new Font("Segoe UI", 9.5f, FontStyle.Regular),
        };
        // Fixed 78-pixel caption column; the text box column takes the rest of the width.
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 78));
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

        // AddField fills the next two free cells, so the order of these calls sets the
        // top-to-bottom order of the fields.
        host = AddField(layout, "Host:");
        port = AddField(layout, "Port:");
        user = AddField(layout, "Username:");
        pass = AddField(layout, "Password:");
        // Masks the typed characters on screen; Text still returns the real value for ReadConfig.
        pass.UseSystemPasswordChar = true;
        db = AddField(layout, "Database:");

        var btnTest = new Button
        {
            Text = "Test Connection",
            Dock = DockStyle.Fill,
            Height = 28,
            FlatStyle = FlatStyle.Flat,
            Margin = new Padding(0, 6, 0, 0),
        };
        layout.SetColumnSpan(btnTest, 2);

        var statusLbl = new Label
        {
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter,
            Font = new Font("Segoe UI", 8.5f),
            ForeColor = Color.DimGray,
            Text = "",
            Margin = new Padding(0, 2, 0, 0),
        };
        layout.SetColumnSpan(statusLbl, 2);

        // The button is disabled while a test is in flight so repeated clicks can't start
        // overlapping tests; finally re-enables it after success and failure alike.
        btnTest.Click += async (_, _) =>
        {
            btnTest.Enabled = false;
            statusLbl.ForeColor = Color.DimGray;
            statusLbl.Text = "Connecting…";
            try
            {
                var cfg = getConfig();
                // TestConnection runs on a thread-pool thread so the window stays responsive; the
                // await resumes on the UI thread, which is why the label can be updated directly
                // afterwards.
                await Task.Run(() => DatabaseComparator.TestConnection(cfg));
                statusLbl.ForeColor = Color.Green;
                statusLbl.Text = "Connected successfully.";
            }
            catch (Exception ex)
            {
                statusLbl.ForeColor = Color.Crimson;
                // Any exception, including one thrown while reading the config, is shown as its
                // message in this panel's label instead of propagating.
                statusLbl.Text = ex.Message;
            }
            finally
            {
                btnTest.Enabled = true;
            }
        };

        layout.Controls.Add(new Label(), 0, 5);
        layout.Controls.Add(btnTest);
        layout.Controls.Add(statusLbl);

        group.Controls.Add(layout);
        return group;
    }

    /// <summary>
    /// Adds a right-aligned caption and then a text box into the next free cells of the two-column
    /// layout, producing one row per call, and returns the text box.
    /// </summary>
    private static TextBox AddField(TableLayoutPanel layout, string label)
    {
        layout.Controls.Add(new Label
        {
            Text = label,
            TextAlign = ContentAlignment.MiddleRight,
            Dock = DockStyle.Fill,
            Margin = new Padding(0, 4, 4, 4),
        });
        var txt = new TextBox { Dock = DockStyle.Fill, Margin = new Padding(0, 4, 0, 4) };
        layout.Controls.Add(txt);
        return txt;
    }

    // ── Config helpers ─────────────────────────────────────────────────

    private ConnectionConfig ReadConfig1() => new()
    {
        Host = txtHost1.Text,
        Port = txtPort1.Text,
        Username = txtUser1.Text,
        Password = txtPass1.Text,
        Database = txtDb1.Text,
    };

    /// <summary>
    /// Both readers take a fresh snapshot of the current text, with the port kept as the raw typed
    /// string.
    /// </summary>
    private ConnectionConfig ReadConfig2() => new()
    {
        Host = txtHost2.Text,
        Port = txtPort2.Text,
        Username = txtUser2.Text,
        Password = txtPass2.Text,
        Database = txtDb2.Text,
    };

    /// <summary>
    /// Copies the loaded settings into the text boxes; it must run after BuildUI, which creates
    /// them.
    /// </summary>
    private void LoadConfig()
    {
        txtHost1.Text = config.Db1.Host;
        txtPort1.Text = config.Db1.Port;
        txtUser1.Text = config.Db1.Username;
        txtPass1.Text = config.Db1.Password;
        txtDb1.Text = config.Db1.Database;

        txtHost2.Text = config.Db2.Host;
        txtPort2.Text = config.Db2.Port;
        txtUser2.Text = config.Db2.Username;
        txtPass2.Text = config.Db2.Password;
        txtDb2.Text = config.Db2.Database;
    }

    /// <summary>
    /// Replaces both connection entries with snapshots of the text boxes before writing the config
    /// out.
    /// </summary>
    private void SaveConfig()
    {
        config.Db1 = ReadConfig1();
        config.Db2 = ReadConfig2();
        config.Save();
    }

    // ── Compare ────────────────────────────────────────────────────────

    private async void BtnCompare_Click(object? sender, EventArgs e)
    {
        // Saving first also updates config.Db1 and config.Db2, which are what the comparison below
        // reads, so the run uses the values currently on screen.
        SaveConfig();
        btnCompare.Enabled = false;
        // Save stays disabled unless this run succeeds, so after a failure the error text can't be
        // saved as a report.
        btnSave.Enabled = false;
        rtbResults.Clear();
        statusLabel.Text = "Connecting and comparing…";

        try
        {
            // The comparison runs off the UI thread; the continuation returns to the UI thread to
            // render the result.
            var result = await Task.Run(() =>
                DatabaseComparator.Compare(config.Db1, config.Db2));

            RenderResult(result);
            btnSave.Enabled = true;
            // For example, 2 added, 1 removed and 3 modified tables produce "Done — 2 added, 1
            // removed, 3 modified."
            statusLabel.Text = $"Done — {result.TablesAdded.Count} added, {result.TablesRemoved.Count} removed, {result.ModifiedTables.Count} modified.";
        }
        catch (Exception ex)
        {
            // Errors are printed into the cleared results box in orange-red; because the handler
            // is async void, catching here keeps exceptions from escaping into the message loop.
            AppendLine($"ERROR: {ex.Message}", Color.OrangeRed);
            statusLabel.Text = "Failed.";
        }
        finally
        {
            // Re-enabled whether the comparison succeeded or failed.
            btnCompare.Enabled = true;
        }
    }

    // ── Render ─────────────────────────────────────────────────────────

    private void RenderResult(CompareResult r)
    {
        // Writes a header, then the added, removed and modified sections, each printing (none)
        // when empty; the colors exist only on screen.
        AppendLine("=== Database Comparison Report ===", Color.Cyan);
        AppendLine($"  Clean  DB : {r.Db1Name}", Color.DarkGray);
        AppendLine($"  Custom DB : {r.Db2Name}", Color.DarkGray);
        AppendLine($"  Run at    : {r.Timestamp:yyyy-MM-dd HH:mm:ss}", Color.DarkGray);
        AppendLine("", Color.White);

        AppendLine("== Tables Added in Custom ==", Color.Gold);
        if (r.TablesAdded.Count == 0) AppendLine("  (none)", Color.DimGray);
        foreach (var t in r.TablesAdded)
            AppendLine($"  + {t}", Color.LightGreen);

        AppendLine("", Color.White);
        AppendLine("== Tables Removed in Custom ==", Color.Gold);
        if (r.TablesRemoved.Count == 0) AppendLine("  (none)", Color.DimGray);
        foreach (var t in r.TablesRemoved)
            AppendLine($"  - {t}", Color.Salmon);

        AppendLine("", Color.White);
        AppendLine("== Modified Tables ==", Color.Gold);
        if (r.ModifiedTables.Count == 0) AppendLine("  (none)", Color.DimGray);
        foreach (var (tableName, diffs) in r.ModifiedTables)
        {
            AppendLine($"  Table: {tableName}", Color.Orange);
            foreach (var d in diffs)
            {
                // Colors each diff line by its first non-blank character: '+' is green, '-' is
                // salmon, and anything else is khaki; for example, "    - idx_name" is shown in
                // salmon, since trimming makes the indent irrelevant.
                var col = d.TrimStart().StartsWith('+') ? Color.LightGreen
                        : d.TrimStart().StartsWith('-') ? Color.Salmon
                        : Color.Khaki;
                AppendLine(d, col);
            }
            AppendLine("", Color.White);
        }

        AppendLine("== End of Report ==", Color.Cyan);
    }

    /// <summary>
    /// Moving the caret to the end with an empty selection makes SelectionColor apply only to the
    /// text appended next; without it, the color would land wherever the caret last was.
    /// </summary>
    private void AppendLine(string text, Color color)
    {
        rtbResults.SelectionStart = rtbResults.TextLength;
        rtbResults.SelectionLength = 0;
        rtbResults.SelectionColor = color;
        rtbResults.AppendText(text + "\n");
    }

    // ── Save ───────────────────────────────────────────────────────────

    private void BtnSave_Click(object? sender, EventArgs e)
    {
        // The suggested name embeds the local time to the second, so repeated saves get distinct
        // default names.
        using var dlg = new SaveFileDialog
        {
            Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*",
            FileName = $"db_diff_{DateTime.Now:yyyyMMdd_HHmmss}.txt",
        };
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            // Writes only the box's plain text, so the colors are dropped; an existing file at
            // that path is replaced.
            File.WriteAllText(dlg.FileName, rtbResults.Text);
            statusLabel.Text = $"Saved to {dlg.FileName}";
        }
    }
}
