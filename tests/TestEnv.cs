/*
 * Prepares a temporary folder holding a model file with one SQLite connection named DB and a db2
 * install folder, and points process environment variables at them. This happens once, in the
 * static constructor, which runs before any member is first used; test constructors reach it
 * through the empty Init. Query reads the database directly, apart from the code under test, and
 * Answer fills in and closes the next dialog by timer. Parallel test runs are turned off because
 * these variables, the database and the current directory are shared by the whole process.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A model file with one SQLite connection, DB, and an install folder, in a temporary folder.</summary>
public static class TestEnv
{
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each run gets its own folder.
    /// </summary>
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "db2vc2cs-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly string DbFile = Path.Combine(Dir, "test.db");
    /// <summary>
    /// A single transparent proxy, passed to NewScriptWizard.Execute as its application object.
    /// </summary>
    public static readonly object Ide = new Host.IdeProxy().GetTransparentProxy();

    static TestEnv()
    {
        Directory.CreateDirectory(Path.Combine(Dir, "db2"));
        // The connection string targets DbFile, the same file Query opens, so tests can check what
        // the helpers wrote.
        File.WriteAllText(Path.Combine(Dir, "model.xml"), "<model><connection name=\"DB\" provider=\"Mono.Data.Sqlite\" connectionString=\"Data Source="
            + DbFile + "\" database=\"test.db\" schema=\"MAIN\" /></model>");
        // Process-wide settings: the model path, the db2 root used for installs, and a config
        // folder, all inside Dir.
        Environment.SetEnvironmentVariable("DB2VC2CS_MODEL", Path.Combine(Dir, "model.xml"));
        Environment.SetEnvironmentVariable("DB2PATH", Path.Combine(Dir, "db2"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
    }

    public static void Init() { }

    /// <summary>Runs a query on the test database and returns the first column of each row.</summary>
    public static string[] Query(string sql)
    {
        // A new connection per call, disposed on return, so reads never share state with the
        // helper's connections.
        using (DbConnection c = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
        {
            c.ConnectionString = "Data Source=" + DbFile;
            c.Open();
            DbCommand cmd = c.CreateCommand();
            cmd.CommandText = sql;
            using (DbDataReader r = cmd.ExecuteReader())
            {
                var rows = new System.Collections.Generic.List<string>();
                while (r.Read()) rows.Add(Convert.ToString(r[0]));
                return rows.ToArray();
            }
        }
    }

    /// <summary>Starts a timer that types the values into the next dialog's boxes and presses OK (or Cancel).</summary>
    public static void Answer(bool ok, params string[] values)
    {
        // A Windows Forms timer ticks on the UI message loop, so it still fires while a modal
        // dialog pumps messages; call Answer before the call that opens the dialog.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // The dialog is the last visible form with an AcceptButton; if none is open yet, the
            // tick returns and tries again 100 ms later.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.AcceptButton != null);
            if (form == null) return;
            // Stopping first means each Answer call handles exactly one dialog.
            timer.Stop();
            // Only direct children of the form are taken, in tab order; values map to them by
            // position, so there must be no more values than boxes.
            var boxes = form.Controls.Cast<Control>().Where(c => c is TextBox || c is ComboBox).OrderBy(c => c.TabIndex).ToList();
            for (int n = 0; n < values.Length; n++)
            {
                // A null value leaves that box's current text untouched.
                if (values[n] != null) boxes[n].Text = values[n];
            }
            ((Button)(ok ? form.AcceptButton : form.CancelButton)).PerformClick();
        };
        timer.Start();
    }
}
