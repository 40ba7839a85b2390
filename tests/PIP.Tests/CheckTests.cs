using System;
using System.Threading;
using Xunit;

/// <summary>
/// The periodic check through Form1's timer. Data lie in minutes from yesterday's midnight (b is now),
/// taken from the database clock, so that they hold at any hour.
/// </summary>
public class CheckTests
{
    readonly DateTime now;
    readonly DateTime y;
    readonly int b;

    public CheckTests()
    {
        // The data and the check then read the same minute's day, even at midnight.
        if (DateTime.Now.Second > 50)
            Thread.Sleep((61 - DateTime.Now.Second) * 1000);
        Db.Clear();
        now = Db.Now();
        y = now.Date.AddDays(-1);
        b = (int)(now - y).TotalMinutes;
    }

    [Fact]
    public void Tick_sets_a_punched_in_employee_present_and_queues_the_check_at_the_scheduled_out()
    {
        Db.Emp(1);
        Db.Shift(1, 1, y, b - 60, b + 60, 180);
        Db.Punch(1, y, b - 30, 1, 7, 1, b - 60, b + 60);
        Db.Tick();
        Assert.Equal("0/7", Db.Pip(1));
        Assert.Equal(Db.At(now.AddMinutes(60)), Db.Queue(1));
        Assert.Equal(60000, Db.Timer.Interval);
    }

    [Fact]
    public void Punch_types_decide_presence_during_the_shift()
    {
        Db.Row("insert into TCLS (ID, ABSENCE) values (11, 1)");
        Db.Row("insert into TCLS (ID, ABSENCE) values (12, 0)");
        // employee, punch type, TCLS, expected PIP/TCLS
        object[][] cases = {
            new object[] { 2, 2, 12, "2/12" },
            new object[] { 3, 4, 11, "2/11" },
            new object[] { 4, 4, 12, "0/12" },
            new object[] { 5, 5, 11, "2/11" },
            new object[] { 6, 5, 12, "0/12" },
        };
        foreach (object[] c in cases)
        {
            Db.Emp((int)c[0]);
            Db.Punch((int)c[0], y, b - 30, (int)c[1], (int)c[2], 1, b - 60, b + 60);
        }
        Db.Tick();
        foreach (object[] c in cases)
            Assert.Equal(c[3], Db.Pip((int)c[0]));
    }

    [Fact]
    public void A_punch_counts_after_the_scheduled_out_until_in_plus_maxpass()
    {
        Db.Row("insert into TCLS (ID, ABSENCE) values (12, 0)");
        Db.Pass(8, 0, 0, 180);
        // Present after hours, and requeued at the next midnight as no pass follows.
        Db.Emp(8);
        Db.Punch(8, y, b - 150, 1, 12, 8, b - 120, b - 30);
        // Type 4 ends at the scheduled out and drops its TCLS.
        Db.Emp(9);
        Db.Punch(9, y, b - 150, 4, 12, 8, b - 120, b - 30);
        // Past in plus maxpass the punch no longer counts, and the schedule decides.
        Db.Pass(10, 0, 0, 60);
        Db.Emp(10);
        Db.Punch(10, y, b - 330, 1, 12, 10, b - 300, b - 120);
        Db.Shift(10, 11, y, b - 60, b + 60, 180);
        Db.Tick();
        Assert.Equal("1/12", Db.Pip(8));
        Assert.Equal(Db.At(now.Date.AddDays(1)), Db.Queue(8));
        Assert.Equal("3/9999", Db.Pip(9));
        Assert.Equal("2/9999", Db.Pip(10));
        Assert.Equal(Db.At(now.AddMinutes(60)), Db.Queue(10));
    }

    [Fact]
    public void Without_a_punch_the_pass_chosen_from_the_schedule_decides()
    {
        // In the pass: 2, requeued at its out.
        Db.Emp(11);
        Db.Shift(11, 11, y, b - 60, b + 60, 180);
        // Before the pass: 3, requeued at its in.
        Db.Emp(12);
        Db.Shift(12, 12, y, b + 120, b + 240, 180);
        // A shift group day: DEFPASS 1 takes SHIFT2_REF.
        Db.Pass(13, b + 120, b + 240, 180);
        Db.Pass(14, b - 60, b + 60, 180);
        Db.Emp(13);
        Db.Row("insert into SCHEDULE (EMPNR, OUTDATE, NUMBER, SHIFT, DEFPASS, SHIFT1_REF, SHIFT2_REF, SHIFT3_REF) "
            + "values (13, @p0, 13, 0, 1, 13, 14, 13)", Db.Day(y));
        // A night shift that starts the day before it ends.
        int m = b - 1440;
        DateTime nightOut = m < 720 ? now.AddMinutes(60) : now.Date.AddDays(1).AddMinutes(360);
        Db.Emp(15);
        if (m < 720)
            Db.Shift(15, 15, y, 1320, b + 60, 180);
        else
            Db.Shift(15, 15, now.Date, m - 60, 1800, 180);
        // No punch and no schedule: 3 and TCLS 9999, and nothing is queued.
        Db.Emp(16);
        Db.Tick();
        Assert.Equal("2/9999", Db.Pip(11));
        Assert.Equal(Db.At(now.AddMinutes(60)), Db.Queue(11));
        Assert.Equal("3/9999", Db.Pip(12));
        Assert.Equal(Db.At(now.AddMinutes(120)), Db.Queue(12));
        Assert.Equal("2/9999", Db.Pip(13));
        Assert.Equal("2/9999", Db.Pip(15));
        Assert.Equal(Db.At(nightOut), Db.Queue(15));
        Assert.Equal("3/9999", Db.Pip(16));
        Assert.Equal("", Db.Queue(16));
    }

    [Fact]
    public void A_state_other_than_1_processes_nothing()
    {
        Db.Row("update SYSTEMSTATE set STATE = 0");
        Db.Emp(17);
        Db.Shift(17, 17, y, b - 60, b + 60, 180);
        Db.Tick();
        Assert.Equal("/", Db.Pip(17));
        Assert.Equal("2000-01-01 0", Db.Queue(17));
    }
}
