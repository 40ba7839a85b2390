/*
 * These tests start the real main window against the database named in the saved settings. They
 * read back only what each start adds to the log beside the exe. Run records the log length before
 * Form1 opens and seeks past that point after closing it, so lines from earlier runs cannot
 * satisfy or fail a check.
 */
using System.IO;
using System.Windows.Forms;
using PIP;
using PIP.Properties;
using Xunit;

/// <summary>
/// The start of the program: Form1 against the database of the settings, and its log beside the exe.
/// </summary>
public class StartTests
{
    static readonly string Log = Path.Combine(Application.StartupPath, "PIPdebug.log");

    /// <summary>What a Form1 opened and closed here adds to the log.</summary>
    static string Run()
    {
        // A missing log counts as length 0, so the whole new file is read.
        long from = File.Exists(Log) ? new FileInfo(Log).Length : 0;
        Form1 form = new Form1();
        Assert.True(form.Visible);
        form.Close();
        using (FileStream f = File.OpenRead(Log))
        {
            f.Seek(from, SeekOrigin.Begin);
            return new StreamReader(f).ReadToEnd();
        }
    }

    [Fact]
    public void Start_opens_the_window_and_logs_the_start_and_the_exit()
    {
        string log = Run();
        Assert.Contains("Program started, ver ", log);
        Assert.DoesNotContain("ERROR:", log);
        // Closing the form must leave the exit line as the very last text.
        Assert.EndsWith("Debug Exit\n", log);
    }

    [Fact]
    public void Start_logs_an_error_when_the_database_refuses()
    {
        // The password is put back in finally, so later tests still connect.
        object password = Settings.Default["Password"];
        Settings.Default["Password"] = "wrong";
        try
        {
            Assert.Contains("ERROR: No connection to database", Run());
        }
        finally
        {
            Settings.Default["Password"] = password;
        }
    }

    [Fact]
    public void Test_Database_Connection_is_true_only_on_the_right_settings()
    {
        Settings s = Settings.Default;
        SQL sql = Db.Form.sql;
        // A wrong password or an unknown database name must each give false; only the exact
        // settings give true.
        Assert.False(sql.Test_Database_Connection(s.Server, s.Database, s.Port, s.User, "wrong"));
        Assert.False(sql.Test_Database_Connection(s.Server, s.Database + ".none", s.Port, s.User, s.Password));
        Assert.True(sql.Test_Database_Connection(s.Server, s.Database, s.Port, s.User, s.Password));
    }
}
