using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using PIP.Properties;
namespace PIP
{
	/// <summary>
	/// The main window. It owns the database access and the debug log, and on every timer tick
	/// hands the due rows of the CHECKPIP queue to PIPCheck.
	/// </summary>
	public class Form1 : Form
	{
        public SQL sql;
        public DEBUG.Debug_to_file debug;
        private Timer timer1;

		public Form1()
		{
            this.Text = "PIP";
            this.timer1 = new Timer();
            this.timer1.Interval = 1000;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.FormClosed += new FormClosedEventHandler(this.Form1_FormClosed);
            // The log lies beside the exe.
            debug = new DEBUG.Debug_to_file(this, "PIPdebug.log", Settings.Default.DebugLevel, false, false);
            sql = new SQL_Firebird();
            sql.parent = this;
            if (!sql.Test_Database_Connection(Settings.Default.Server, Settings.Default.Database,
                Settings.Default.Port, Settings.Default.User, Settings.Default.Password))
            {
                debug.Add_text("ERROR: No connection to database " + Settings.Default.Server + ":" + Settings.Default.Database);
            }
            this.timer1.Start();
		}

        /// <summary>
        /// Dates are kept in the database as 'yyyy-MM-dd' strings.
        /// </summary>
        public string DateToString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// SYSTEMSTATE sets the interval in seconds, and only STATE 1 lets the queued rows that are
        /// due by now be checked.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            bool Run = false;
            DataTable State = sql.get_data_singel_command(SQL_strings.GETSYSSTATUS);
            foreach (DataRow R in State.Select())
            {
                this.timer1.Interval = Convert.ToInt32(R["TIMEINTERVALL"]) * 1000;
                Run = R["STATE"].ToString() == "1";
            }
            if (!Run)
                return;
            DateTime NOW = DateTime.Now;
            string query = SQL_strings.Get_EMPS;
            query = query.Replace("%1", DateToString(NOW));
            query = query.Replace("%2", (NOW.Hour * 60 + NOW.Minute).ToString());
            DataTable Emps = sql.get_data_singel_command(query);
            new PIPCheck(this).CheckEmp(ref Emps);
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.timer1.Stop();
            debug.Exit();
            sql.close_connection();
        }
	}
}
