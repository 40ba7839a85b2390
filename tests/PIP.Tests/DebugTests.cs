/*
 * These tests check the debug log writer against a fresh temporary folder for each test instance,
 * since xUnit builds a new instance per test. The checks cover filtering by level, switching the
 * log on and off at run time, dated file names with the new-file option, and the sweep of old logs
 * by age. Each writer is built through Make, and its output is read back through Text. Text
 * returns empty text when no file was written, so an unwritten log compares as empty rather than
 * throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using DEBUG;
using Xunit;

/// <summary>
/// The rules of the debug log, on files in a folder of their own named as the program names them.
/// </summary>
public class DebugTests
{
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so every instance gets a folder of its
    /// own.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "pipdebug-" + Guid.NewGuid().ToString("N"));

    public DebugTests()
    {
        Directory.CreateDirectory(dir);
    }

    string File_(string file) => Path.Combine(dir, file);

    /// <summary>
    /// Every '/' in the full path is turned into '\' before it reaches the constructor.
    /// </summary>
    Debug_to_file Make(string file, int level, bool dated = false, bool newFile = false)
        => new Debug_to_file(Db.Form, File_(file).Replace('/', '\\'), level, dated, newFile);

    string Text(string file) => File.Exists(File_(file)) ? File.ReadAllText(File_(file)) : "";

    [Fact]
    public void The_level_filters_what_is_written()
    {
        // The index is the level. Level 0 writes nothing, not even the start line. Level 1 adds
        // the start line and errors, level 2 adds INFO, level 3 writes the same as 2, and level 4
        // writes all lines.
        string[] expected = { "", "SE", "SI", "SEI", "SEIO" };
        for (int level = 0; level <= 4; level++)
        {
            Debug_to_file d = Make("level" + level + ".log", level);
            d.Add_text("ERROR: e");
            d.Add_text("INFO: i");
            d.Add_text("other");
            string t = Text("level" + level + ".log");
            // Letters are added in a fixed order S, E, I, O, so one Equal checks all four at once.
            // For example, level 3 gives "SEI".
            string got = (t.Contains("Program started, ver ") ? "S" : "") + (t.Contains("ERROR: e") ? "E" : "")
                + (t.Contains("INFO: i") ? "I" : "") + (t.Contains("other") ? "O" : "");
            Assert.Equal(expected[level], got);
        }
    }

    [Fact]
    public void On_Off_debug_turns_the_log_on_and_off()
    {
        // At level 0 no start line is written, so the level message is the first line.
        Debug_to_file d = Make("onoff.log", 0);
        d.On_Off_debug(2);
        d.Add_text("INFO: on");
        d.On_Off_debug(0);
        d.Add_text("INFO: off");
        d.Exit();
        // Empty entries are dropped so the trailing newline does not count as a line.
        string[] lines = Text("onoff.log").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        // "INFO: off" is dropped at level 0, yet Exit still writes its line.
        Assert.Equal(3, lines.Length);
        Assert.EndsWith("Debug level set to: 2", lines[0]);
        Assert.EndsWith("INFO: on", lines[1]);
        Assert.EndsWith("Debug Exit", lines[2]);
    }

    [Theory]
    [InlineData("de-DE")]
    [InlineData("en-US")]
    public void A_dated_name_is_used_and_new_file_deletes_only_todays(string name)
    {
        // The culture is restored in finally so later code on this thread sees the usual date
        // format.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
        try
        {
            // A "/" of the short date stands as "-" in the name.
            string today = "pip " + DateTime.Now.ToShortDateString().Replace('/', '-') + ".debug";
            string yesterday = "pip " + DateTime.Now.AddDays(-1).ToShortDateString().Replace('/', '-') + ".debug";
            File.WriteAllText(File_(today), "old\n");
            File.WriteAllText(File_(yesterday), "old\n");
            // With dated set, the file written is named from today's date, not from the name
            // given. With newFile set, only today's file is emptied.
            Make("pip.debug.log", 3, true, true).Add_text("INFO: new");
            Assert.DoesNotContain("old", Text(today));
            Assert.Contains("INFO: new", Text(today));
            Assert.Equal("old\n", Text(yesterday));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Old_logs_of_the_name_are_swept_and_other_files_kept()
    {
        foreach (string f in new[] { "PIP.log", "PIP.exe", "PIP old.log", "PIP new.log", "other.log" })
            File.WriteAllText(File_(f), "");
        // A file's creation time under Mono is the earlier of its change and write times.
        foreach (string f in new[] { "PIP.log", "PIP.exe", "PIP old.log", "other.log" })
            File.SetLastWriteTime(File_(f), DateTime.Now.AddDays(-20));
        // Undated sweep removes PIP.log, which is 20 days old against a limit of 10. It keeps the
        // dated-style "PIP old.log".
        Make("PIP.log", 0).remove_old_debug_files(10);
        Assert.False(File.Exists(File_("PIP.log")));
        Assert.True(File.Exists(File_("PIP old.log")));
        // Dated sweep removes aged "PIP <word>.log" files and keeps the fresh one. It also keeps
        // the aged PIP.exe and other.log, which do not match.
        Make("PIP.log", 0, true).remove_old_debug_files(10);
        Assert.False(File.Exists(File_("PIP old.log")));
        Assert.True(File.Exists(File_("PIP new.log")));
        Assert.True(File.Exists(File_("PIP.exe")));
        Assert.True(File.Exists(File_("other.log")));
    }
}
