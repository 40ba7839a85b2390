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
    readonly string dir = Path.Combine(Path.GetTempPath(), "pipdebug-" + Guid.NewGuid().ToString("N"));

    public DebugTests()
    {
        Directory.CreateDirectory(dir);
    }

    string File_(string file) => Path.Combine(dir, file);

    Debug_to_file Make(string file, int level, bool dated = false, bool newFile = false)
        => new Debug_to_file(Db.Form, File_(file).Replace('/', '\\'), level, dated, newFile);

    string Text(string file) => File.Exists(File_(file)) ? File.ReadAllText(File_(file)) : "";

    [Fact]
    public void The_level_filters_what_is_written()
    {
        string[] expected = { "", "SE", "SI", "SEI", "SEIO" };
        for (int level = 0; level <= 4; level++)
        {
            Debug_to_file d = Make("level" + level + ".log", level);
            d.Add_text("ERROR: e");
            d.Add_text("INFO: i");
            d.Add_text("other");
            string t = Text("level" + level + ".log");
            string got = (t.Contains("Program started, ver ") ? "S" : "") + (t.Contains("ERROR: e") ? "E" : "")
                + (t.Contains("INFO: i") ? "I" : "") + (t.Contains("other") ? "O" : "");
            Assert.Equal(expected[level], got);
        }
    }

    [Fact]
    public void On_Off_debug_turns_the_log_on_and_off()
    {
        Debug_to_file d = Make("onoff.log", 0);
        d.On_Off_debug(2);
        d.Add_text("INFO: on");
        d.On_Off_debug(0);
        d.Add_text("INFO: off");
        d.Exit();
        string[] lines = Text("onoff.log").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(3, lines.Length);
        Assert.EndsWith("Debug level set to: 2", lines[0]);
        Assert.EndsWith("INFO: on", lines[1]);
        Assert.EndsWith("Debug Exit", lines[2]);
    }

    [Fact]
    public void A_dated_name_is_used_and_new_file_deletes_only_todays()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            string today = "pip " + DateTime.Now.ToShortDateString() + ".debug";
            string yesterday = "pip " + DateTime.Now.AddDays(-1).ToShortDateString() + ".debug";
            File.WriteAllText(File_(today), "old\n");
            File.WriteAllText(File_(yesterday), "old\n");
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
    public void Old_files_of_the_name_are_swept()
    {
        Debug_to_file d = Make("sweep.log", 0);
        foreach (string f in new[] { "sweep.old", "sweep.new", "other.old" })
            File.WriteAllText(File_(f), "");
        // A file's creation time under Mono is the earlier of its change and write times.
        File.SetLastWriteTime(File_("sweep.old"), DateTime.Now.AddDays(-20));
        File.SetLastWriteTime(File_("other.old"), DateTime.Now.AddDays(-20));
        d.remove_old_debug_files(10);
        Assert.False(File.Exists(File_("sweep.old")));
        Assert.True(File.Exists(File_("sweep.new")));
        Assert.True(File.Exists(File_("other.old")));
    }
}
