using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using PIP;
using PIP.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test data in the PIP database, placed with parameters, and the timer tick of the program's own Form1.
/// </summary>
static class Db
{
    public static readonly Form1 Form = new Form1();

    public static object[] Row(string sql, params object[] values)
    {
        FbConnectionStringBuilder b = new FbConnectionStringBuilder();
        b.DataSource = Settings.Default.Server;
        b.Database = Settings.Default.Database;
        b.Port = Settings.Default.Port;
        b.UserID = Settings.Default.User;
        b.Password = Settings.Default.Password;
        using (FbConnection c = new FbConnection(b.ToString()))
        using (FbCommand cmd = new FbCommand(sql, c))
        {
            c.Open();
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            using (IDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    return null;
                object[] row = new object[r.FieldCount];
                r.GetValues(row);
                return row;
            }
        }
    }

    /// <summary>Empties the tables the check reads and lets it run every 60 s.</summary>
    public static void Clear()
    {
        foreach (string t in new[] { "CHECKPIP", "PUNCHES", "CALCDAILY", "SCHEDULE", "PASS", "TCLS", "EMP" })
            Row("delete from " + t);
        Row("update SYSTEMSTATE set STATE = 1, TIMEINTERVALL = 60");
    }

    /// <summary>The database clock, to the minute, as the check reads it.</summary>
    public static DateTime Now()
    {
        object[] r = Row("select PDATE, PTIME from GET_TIME");
        return Convert.ToDateTime(r[0] + " " + r[1]);
    }

    public static string Day(DateTime d) => Form.DateToString(d);

    /// <summary>An employee with a queued check that is due.</summary>
    public static void Emp(int nr)
    {
        Row("insert into EMP (EMPNR) values (@p0)", nr);
        Row("insert into CHECKPIP (EMPNR, PDATE, PTIME) values (@p0, '2000-01-01', 0)", nr);
    }

    /// <summary>A pass, in minutes from the midnight of its day.</summary>
    public static void Pass(int nr, int in1, int out1, int maxpass)
    {
        Row("insert into PASS (NR, IN1, OUT1, MAXPASS) values (@p0, @p1, @p2, @p3)", nr, in1, out1, maxpass);
    }

    /// <summary>Pass nr, made here, on the employee's schedule for the day.</summary>
    public static void Shift(int emp, int nr, DateTime day, int in1, int out1, int maxpass)
    {
        Pass(nr, in1, out1, maxpass);
        Row("insert into SCHEDULE (EMPNR, OUTDATE, NUMBER) values (@p0, @p1, @p2)", emp, Day(day), nr);
    }

    /// <summary>A punch with the daily calculation's scheduled in (26) and out (27) of pass nr.</summary>
    public static void Punch(int emp, DateTime day, int time, int type, int tcls, int pass, int schIn, int schOut)
    {
        Row("insert into PUNCHES (EMP, P_DATE, P_TIME, P_TYPE, P_CODE, P_TCLS) values (@p0, @p1, @p2, @p3, 0, @p4)",
            emp, Day(day), time, type, tcls);
        Row("insert into CALCDAILY (EMPNR, P_DATE, CODETYPE, CODENR, PASS, VAL1) values (@p0, @p1, 'S', 26, @p2, @p3)",
            emp, Day(day), pass, schIn);
        Row("insert into CALCDAILY (EMPNR, P_DATE, CODETYPE, CODENR, PASS, VAL1) values (@p0, @p1, 'S', 27, @p2, @p3)",
            emp, Day(day), pass, schOut);
    }

    /// <summary>EMP's PIP and PIP_TCLS as "PIP/TCLS".</summary>
    public static string Pip(int emp)
    {
        object[] r = Row("select PIP, PIP_TCLS from EMP where EMPNR = @p0", emp);
        return r[0] + "/" + r[1];
    }

    /// <summary>The employee's queued checks as "date minutes", or "" when none is queued.</summary>
    public static string Queue(int emp)
    {
        object[] r = Row("select list(PDATE || ' ' || PTIME) from CHECKPIP where EMPNR = @p0", emp);
        return r[0] as string ?? "";
    }

    public static string At(DateTime t) => Day(t) + " " + (t.Hour * 60 + t.Minute);

    public static Timer Timer => (Timer)typeof(Form1).GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

    /// <summary>One tick of Form1's timer, as the message loop would raise it.</summary>
    public static void Tick()
    {
        typeof(Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Timer, new object[] { EventArgs.Empty });
    }
}
