/*
 * Works out the attendance state of each employee queued for a check and schedules that employee's
 * next check. CheckEmp takes now from the database clock and loads the pass and time-class tables
 * once. For each employee it builds the scheduled passes from yesterday on and reads the newest
 * punch with that day's scheduled in and out minutes. It then either judges the punch against that
 * schedule or, when no usable punch is left, picks the pass nearest to now. The result goes to
 * EMP, and the employee's CHECKPIP row is replaced with the next check time.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
namespace PIP
{
    /// <summary>
    /// Summary description for PIPCheck.
    /// </summary>
    class PIPCheck
    {
        private Form1 parent;
        public PIPCheck(Form1 parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Emps must have EMPNR and ROWID columns, one row per employee, and its rows are only
        /// read. Every query is built by pasting these values into templates as text, and each
        /// update runs as its own command through parent.sql.
        /// </summary>
        public void CheckEmp(ref DataTable Emps)
        {
            bool Found;
            DateTime NOW = DateTime.Now;
            string query;

            // Now comes from the database's GET_TIME row by joining PDATE and PTIME. If several
            // rows come back the last one wins; if none do, NOW keeps the local clock time.
            DataTable Table = parent.sql.get_data_singel_command(SQL_strings.GET_DB_TIME);
            foreach (DataRow Row in Table.Select())
            {
                NOW = Convert.ToDateTime(Row["PDATE"].ToString() + " " + Row["PTIME"].ToString());
            }
            // Yesterday's date is the start for both the schedule query and the punch query, so
            // passes and punches from yesterday are included.
            string D1 = parent.DateToString(NOW.AddDays(-1));
            string D2 = parent.DateToString(NOW);
            string D3 = parent.DateToString(NOW.AddDays(1));
            // With no employees the method returns after only the time query, before PASS and TCLS
            // are loaded.
            if (Emps.Rows.Count == 0)
                return;
            DataTable Passes = parent.sql.get_data_singel_command(SQL_strings.Get_PASS);
            DataTable TCLS = parent.sql.get_data_singel_command(SQL_strings.Get_TCLS);
            for (int j = 0; j < Emps.Rows.Count; j++)
            {
                string Nr = Emps.Rows[j]["EMPNR"].ToString();
                string Row = Emps.Rows[j]["ROWID"].ToString();
                parent.debug.Add_text("INFO: Handling Emp: " + Nr);
                ArrayList Sch = new ArrayList();
                query = SQL_strings.GET_SCH;
                query = query.Replace("%1", Nr);
                query = query.Replace("%2", D1);
                query = query.Replace("%3", "3");
                DataTable P2 = parent.sql.get_data_singel_command(query);
                // Only rows with OUTDATE from yesterday on are kept, sorted ascending, so Sch is
                // in time order. The nearest-pass search and the next-check lookup below rely on
                // this order.
                foreach (DataRow R in P2.Select("OUTDATE >= '" + D1 + "'", "OUTDATE ASC"))
                {
                    string Code = R["NUMBER"].ToString();
                    // For SHIFT 0, DEFPASS 0, 1 or 2 chooses SHIFT1_REF, SHIFT2_REF or SHIFT3_REF
                    // as the pass number. Any other DEFPASS keeps NUMBER.
                    if (R["SHIFT"].ToString() == "0")
                    {
                        string pass = R["DEFPASS"].ToString();
                        if (pass == "0")
                        {
                            Code = R["SHIFT1_REF"].ToString();
                        }
                        if (pass == "1")
                        {
                            Code = R["SHIFT2_REF"].ToString();
                        }
                        if (pass == "2")
                        {
                            Code = R["SHIFT3_REF"].ToString();
                        }
                    }
                    // IN1 and OUT1 are minutes after midnight of OUTDATE, and MAXPASS counts
                    // minutes after IN1. Example: IN1 480, OUT1 1020 and MAXPASS 60 give In 08:00,
                    // Out 17:00 and PassEnd 09:00. An OUT1 above 1440 lands on the next day.
                    foreach (DataRow P in Passes.Select("NR = " + Code))
                    {
                        DateTime Date = Convert.ToDateTime(R["OUTDATE"].ToString() + " 00:00");
                        Schedule An;
                        An.In = Date.AddMinutes(Convert.ToInt32(P["IN1"]));
                        An.Out = Date.AddMinutes(Convert.ToInt32(P["OUT1"]));
                        An.PassEnd = An.In.AddMinutes(Convert.ToInt32(P["MAXPASS"]));
                        Sch.Add(An);
                    }
                }
                // These are the defaults when no punch is found. Set false means nothing usable
                // yet, and NextCheck is always overwritten before it is written out.
                LastPunch Last = new LastPunch();
                Last.Date = parent.DateToString(NOW);
                Last.Time = NOW.Hour * 60 + NOW.Minute;
                Last.Set = false;
                Last.Code = "99";
                Last.Tcls = "9999";
                Last.Type = "0";
                Last.passnr = "-1";
                Last.SchIn = 0;
                Last.SchOut = 0;
                Last.NextCheck = Convert.ToDateTime("1900-01-01 00:00");
                query = SQL_strings.Get_LASTPUNCH;
                query = query.Replace("%1", Nr);
                query = query.Replace("%2", D1);
                DataTable P1 = parent.sql.get_data_singel_command(query);
                // The query returns at most one row, the newest punch not of type 0 since
                // yesterday, so Set becomes true only when such a punch exists.
                foreach (DataRow R in P1.Select())
                {
                    Last.Date = R["P_DATE"].ToString();
                    Last.Time = Convert.ToInt32(R["P_Time"].ToString());
                    Last.Type = R["P_Type"].ToString();
                    Last.Code = R["P_Code"].ToString();
                    Last.Tcls = R["P_TCLS"].ToString();
                    Last.Set = true;
                }
                query = SQL_strings.Get_PASSNR;
                query = query.Replace("%1", Nr);
                query = query.Replace("%2", Last.Date);
                DataTable P3 = parent.sql.get_data_singel_command(query);
                // CALCDAILY code 26 gives the scheduled in minute and code 27 the scheduled out
                // minute for the punch's date. When neither exists, passnr stays "-1" and both
                // minutes stay 0.
                foreach (DataRow R in P3.Select("CODENR = 26"))
                {
                    Last.passnr = R["PASS"].ToString();
                    Last.SchIn = Convert.ToInt32(R["VAL1"].ToString());
                }
                foreach (DataRow R in P3.Select("CODENR = 27"))
                {
                    Last.passnr = R["PASS"].ToString();
                    Last.SchOut = Convert.ToInt32(R["VAL1"].ToString());
                }
                Last.MaxPassL = 0;
                // MaxPassL stays 0 unless a pass row matches passnr.
                foreach (DataRow R in Passes.Select("NR = " + Last.passnr))
                {
                    Last.MaxPassL = Convert.ToInt32(R["MAXPASS"].ToString());
                }

                // A punch stops counting once now is past both the scheduled out and the scheduled
                // in plus MaxPassL. Example: with SchIn 480, SchOut 1020 and MaxPassL 60, at 17:30
                // both 17:00 and 09:00 are past, so Set turns false and a pass is chosen afresh
                // below.
                if (Last.Set)
                {
                    DateTime SchTime = Convert.ToDateTime(Last.Date + " 00:00");
                    SchTime = SchTime.AddMinutes(Last.SchOut);
                    if (NOW > SchTime)
                    {
                        DateTime Check = Convert.ToDateTime(Last.Date + " 00:00");
                        Check = Check.AddMinutes(Last.SchIn + Last.MaxPassL);
                        if (NOW > Check)
                        {
                            Last.Set = false;
                        }

                    }
                }
                // In is true when now lies between the scheduled in and out, bounds included. Ok
                // follows the punch type: types 1 and 3 are ok, type 2 is not, and types 4 and 5
                // are ok unless the time class has ABSENCE 1. Any other type stays not ok.
                if (Last.Set)
                {
                    parent.debug.Add_text("INFO: Todays schedule is valid");
                    bool In = false;
                    bool Ok = false;
                    DateTime TestIn = Convert.ToDateTime(Last.Date + " 00:00");
                    TestIn = TestIn.AddMinutes(Last.SchIn);
                    DateTime TestOut = Convert.ToDateTime(Last.Date + " 00:00");
                    TestOut = TestOut.AddMinutes(Last.SchOut);
                    DateTime ValidOut = Convert.ToDateTime(Last.Date + " 00:00");
                    ValidOut = ValidOut.AddMinutes(Last.SchOut);
                    if (NOW >= TestIn && NOW <= TestOut)
                    {
                        In = true;
                    }
                    if (Last.Type == "1" || Last.Type == "3")
                    {
                        Ok = true;
                    }
                    if (Last.Type == "5")
                    {
                        foreach (DataRow R in TCLS.Select("ID = " + Last.Tcls))
                        {
                            if (R["ABSENCE"].ToString() == "1")
                            {
                                Ok = false;
                            }
                            else
                            {
                                Ok = true;
                            }
                        }
                    }
                    if (Last.Type == "2")
                    {
                        Ok = false;
                    }
                    if (Last.Type == "4")
                    {
                        foreach (DataRow R in TCLS.Select("ID = " + Last.Tcls))
                        {
                            if (R["ABSENCE"].ToString() == "1")
                            {
                                Ok = false;
                            }
                            else
                            {
                                Ok = true;
                            }
                            // For type 4 the punch stops being ok once now reaches the scheduled
                            // out, and the time class is reset to 9999.
                            if (NOW >= ValidOut)
                            {
                                Ok = false;
                                Last.Tcls = "9999";
                            }
                        }
                    }
                    // AttCode is a set of bits: 1 when now is outside the window and 2 when the
                    // punch is not ok. Example: outside the window with an absence class gives 3.
                    Last.AttCode = 0;
                    if (!In)
                    {
                        Last.AttCode = Last.AttCode | 1;
                    }
                    if (!Ok)
                    {
                        Last.AttCode = Last.AttCode | 2;
                    }
                }
                if (!Last.Set)
                {
                    parent.debug.Add_text("INFO: Decide pass necessary");
                    Found = false;
                    int EQIndex = -1;
                    // Takes the first pass, in time order, that now falls inside, either from In
                    // to Out or from In to PassEnd.
                    foreach (Schedule Sc in Sch)
                    {
                        if (NOW >= Sc.In && NOW <= Sc.Out)
                        {
                            Found = true;
                            EQIndex = Sch.IndexOf(Sc);
                            break;
                        }
                        if (NOW >= Sc.In && NOW <= Sc.PassEnd)
                        {
                            Found = true;
                            EQIndex = Sch.IndexOf(Sc);
                            break;
                        }
                    }
                    // if still not found find the closet pass in the day
                    // NOW is less than start of this pass
                    if (!Found)
                    {
                        parent.debug.Add_text("INFO: Choose closest Pass");
                        // This fallback runs when now is inside no pass. The first pass starting
                        // after now is taken. When now lies between two passes the nearer one
                        // wins, with ties going to the later. After the last pass, the last one is
                        // taken. Example: a pass ending 17:00, the next starting 08:00 the next
                        // day and now at 20:00 give gaps of 3 and 12 hours, so the earlier pass
                        // wins. An empty list leaves Found false.
                        for (int i = 0; i < Sch.Count; i++)
                        {
                            Schedule Pass2;
                            Pass2 = (Schedule)Sch[i];
                            if (!Found)
                            {
                                if (NOW < Pass2.In)
                                {
                                    Found = true;
                                    EQIndex = Sch.IndexOf(Pass2);
                                }
                            }

                            if (i + 1 < Sch.Count)
                            {
                                Schedule Pass3;
                                Pass3 = (Schedule)Sch[i + 1];
                                if (!Found)
                                {
                                    if (NOW < Pass3.In)
                                    {
                                        TimeSpan diff1 = NOW - Pass2.Out;
                                        TimeSpan diff2 = Pass3.In - NOW;
                                        if (diff1 < diff2)
                                        {
                                            Found = true;
                                            EQIndex = Sch.IndexOf(Pass2);
                                        }
                                        else
                                        {
                                            Found = true;
                                            EQIndex = Sch.IndexOf(Pass3);
                                        }
                                    }
                                }

                            }
                            else
                            {
                                if (!Found)
                                {
                                    Found = true;
                                    EQIndex = Sch.IndexOf(Pass2);
                                }
                            }
                        }
                    }
                    if (Found)
                    {
                        parent.debug.Add_text("INFO: Pass choosen, Index: " + EQIndex);
                        // The chosen pass gives code 2 when now lies between In and Out, and 3
                        // otherwise, which is the bit scheme above with no punch counted as not
                        // ok.
                        int Code = 2;
                        Schedule Sc;
                        Sc = (Schedule)Sch[EQIndex];
                        if (NOW >= Sc.In && NOW <= Sc.Out)
                        {
                            Code = 2;
                        }
                        else
                        {
                            Code = 3;
                        }
                        Last.Set = true;
                        Last.AttCode = Code;
                        Last.Code = "99";
                        Last.Tcls = "9999";
                        Last.passnr = "-1";
                        Last.Date = parent.DateToString(Sc.In);
                        Last.Type = "0";
                        Last.Time = 0;
                        // Minutes are counted from the date of In, and an Out on the next day adds
                        // 1440. Example: In 22:00 and Out 06:00 the next day give SchIn 1320 and
                        // SchOut 1800.
                        Last.SchIn = Sc.In.Hour * 60 + Sc.In.Minute;
                        if (Sc.In.Date == Sc.Out.Date)
                        {
                            Last.SchOut = Sc.Out.Hour * 60 + Sc.Out.Minute;
                        }
                        else
                        {
                            Last.SchOut = Sc.Out.Hour * 60 + Sc.Out.Minute + 1440;
                        }
                        // MaxPassL becomes PassEnd minus In in whole minutes, for example 60 for
                        // 08:00 to 09:00.
                        TimeSpan ts = Sc.PassEnd - Sc.In;
                        Last.MaxPassL = (int)ts.TotalMinutes;
                    }
                }
                // The next check is the scheduled in while now is before it, else the scheduled
                // out while the pass runs. After that comes the In of the pass following the one
                // that starts at SchIn, or midnight tomorrow if there is none.
                if (Last.Set)
                {
                    parent.debug.Add_text("INFO: Updating PIP");
                    DateTime SchIn;
                    SchIn = Convert.ToDateTime(Last.Date + " 00:00");
                    SchIn = SchIn.AddMinutes(Last.SchIn);
                    DateTime SchOut;
                    SchOut = Convert.ToDateTime(Last.Date + " 00:00");
                    SchOut = SchOut.AddMinutes(Last.SchOut);
                    DateTime SchOut1;
                    SchOut1 = Convert.ToDateTime(Last.Date + " 00:00");
                    SchOut1 = SchOut1.AddMinutes(Last.SchOut);
                    if (NOW < SchIn)
                    {
                        Last.NextCheck = SchIn;
                    }
                    else if (NOW >= SchIn && NOW < SchOut)
                    {
                        Last.NextCheck = SchOut;
                    }
                    else if (NOW >= SchOut && NOW < SchOut1)
                    {
                        Last.NextCheck = SchOut1;
                    }
                    else
                    {
                        bool found = false;
                        for (int i = 0; i < Sch.Count; i++)
                        {
                            Schedule S = (Schedule)Sch[i];
                            // Matching is by exact start time, so for a punch-based result the
                            // next pass is found only when the scheduled in minute equals the
                            // start of a listed pass.
                            if (S.In == SchIn)
                            {
                                int ii = Sch.IndexOf(S);
                                ii++;
                                if (ii < Sch.Count)
                                {
                                    Schedule S1;
                                    S1 = (Schedule)Sch[ii];
                                    Last.NextCheck = S1.In;
                                    found = true;
                                }
                            }
                        }
                        if (!found)
                        {
                            Last.NextCheck = Convert.ToDateTime(parent.DateToString(NOW) + " 00:00");
                            Last.NextCheck = Last.NextCheck.AddDays(1);
                        }
                    }
                    // Writes in this order: the attendance code and time class on EMP, then
                    // removal of the handled CHECKPIP row by ROWID, then PIP_NEXT_CHECK with the
                    // next check's date and minute of day. Each statement is set up with
                    // data_command_initial and run with data_command_execute.
                    query = SQL_strings.UPD_EMP;
                    query = query.Replace("%1", Nr);
                    query = query.Replace("%2", Last.AttCode.ToString());
                    query = query.Replace("%3", Last.Tcls);
                    parent.sql.data_command_initial(query);
                    parent.sql.data_command_execute();
                    query = SQL_strings.DEL_PIP;
                    query = query.Replace("%1", Row);
                    parent.sql.data_command_initial(query);
                    parent.sql.data_command_execute();
                    query = SQL_strings.INS_PIP;
                    query = query.Replace("%1", Nr);
                    query = query.Replace("%2", parent.DateToString(Last.NextCheck));
                    // Minute of day, so 17:00 gives 1020.
                    query = query.Replace("%3", (Last.NextCheck.Hour * 60 + Last.NextCheck.Minute).ToString());
                    parent.sql.data_command_initial(query);
                    parent.sql.data_command_execute();
                }
                else
                {
                    // Reached only when there was no usable punch and no scheduled pass to choose.
                    // The CHECKPIP row is removed, EMP gets code 3 and time class 9999, and no
                    // next check is added here.
                    parent.debug.Add_text("INFO: Something wen't wrong");
                    query = SQL_strings.DEL_PIP;
                    query = query.Replace("%1", Row);
                    parent.sql.data_command_initial(query);
                    parent.sql.data_command_execute();
                    query = SQL_strings.UPD_EMP;
                    query = query.Replace("%1", Nr);
                    query = query.Replace("%2", "3");
                    query = query.Replace("%3", "9999");
                    parent.sql.data_command_initial(query);
                    parent.sql.data_command_execute();


                }
            }
        }

        /// <summary>
        /// Working state for one employee. Date is text in DateToString form. Time, SchIn and
        /// SchOut are minutes after midnight of Date, and SchOut can exceed 1440 for a pass that
        /// ends the next day.
        /// </summary>
        struct LastPunch
        {
            public bool Set;
            public string Date;
            public int Time;
            public string Type;
            public string Code;
            public string Tcls;
            public string passnr;
            public int SchIn;
            public int SchOut;
            public int MaxPassL;
            public int AttCode;
            public DateTime NextCheck;
        }
        /// <summary>
        /// One scheduled pass as absolute times: the start, the end, and the end of the window
        /// counted from the start.
        /// </summary>
        struct Schedule
        {
            public DateTime In;
            public DateTime Out;
            public DateTime PassEnd;
        }
    }
}
