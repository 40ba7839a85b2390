/*
 * Writes timestamped lines to a debug log file, opening it for append, writing, flushing and
 * closing it on every call, so no stream stays open between calls. The level in DEBUG filters
 * Add_text: 0 writes nothing, 1 only lines starting "ERROR:", 2 only "INFO:", 3 both, and any
 * other nonzero level writes every line. When dated files are on, the path is rebuilt from the
 * current date on each write, so logging moves to a new file once the date changes. Each Add_text
 * first sweeps old logs, using the age last given to remove_old_debug_files or else 99 days.
 */
using System;
using System.IO;
using System.Windows.Forms;
namespace DEBUG
{
	/// <summary>
	/// Summary description for Debug.
	/// </summary>
	public class Debug_to_file
	{

		StreamWriter sw;
		DateTime d1;
		/// <summary>
		/// Filter level for Add_text. At 0 all writing stops, including the line written by Exit.
		/// </summary>
		int DEBUG;
		/// <summary>
		/// Full path of the log. The constructor adds the startup folder when the given name has no
		/// backslash, so the path always has a folder part.
		/// </summary>
		string name;
        /// <summary>
        /// When true, Filename puts the current date into the name, giving one file per day.
        /// </summary>
        bool new_file_for_new_date;
        bool newfile;
        public string ApplVersion = "";
        /// <summary>
        /// The form passed in is made visible first. With new_file set, only the file for today's
        /// name is deleted, so with dated files the older days stay until the sweep removes them. A
        /// level above 0 appends a start line with the product version.
        /// </summary>
        public Debug_to_file(PIP.Form1 p,string debugfil, int level,bool new_file_new_date,bool new_file)
		{
			//constr
            p.Visible = true;
            if (!debugfil.Contains("\\"))
            {
                this.name = Application.StartupPath + "\\" + debugfil;
            }
            else {
                this.name = debugfil; 
            }
            this.new_file_for_new_date = new_file_new_date;
            this.newfile = new_file;
            if (this.newfile)
            {
                Delete_old_debugfile();
            }
            ApplVersion = Application.ProductVersion;
            this.DEBUG = level;
            if (this.DEBUG > 0)  // yes the creater wants debug
            {
                this.sw = File.AppendText(Filename());  //initials the file
                try
                {
                    this.d1 = DateTime.Now;
                    // The timestamp prefix is year-month-day hour:minute:second:millisecond,
                    // zero-padded, so minute 5 prints "05" and millisecond 7 prints "007". Every
                    // writer in this class builds the same prefix.
                    this.sw.Write(d1.Year.ToString()+"-"+ d1.Month.ToString().PadLeft(2, '0') +
                        "-"+ d1.Day.ToString().PadLeft(2, '0')+" "+ d1.Hour.ToString().PadLeft(2, '0') +
                        ":"  + d1.Minute.ToString().PadLeft(2,'0')+":" + d1.Second.ToString().PadLeft(2, '0')+ ":"+
                        d1.Millisecond.ToString().PadLeft(3,'0')+" ");

                    this.sw.WriteLine("Program started, ver " + Application.ProductVersion);
                    this.sw.Flush();
                }
                finally
                {
                    // Closing in finally releases the file even when a write throws, so the next
                    // call can reopen it.
                    this.sw.Close();
                }
            }
		}
        private void Delete_old_debugfile()
        {
            if (File.Exists(Filename()))
            {
                File.Delete(Filename());
            }


        }
		/// <summary>
		/// Nothing happens when the level is unchanged. Any new nonzero level writes a level-change
		/// line. Turning logging off sets the level to 4 for a moment, so that Exit, which skips at
		/// level 0, still writes its last line, and then stores 0.
		/// </summary>
		public void On_Off_debug(int level)
		{
			if (level != this.DEBUG)
			{
				this.DEBUG = level;
				if (this.DEBUG > 0)  // yes the creater wants debug
				{
					this.sw = File.AppendText(Filename());  //initials the file
					try
					{
						d1 = DateTime.Now;
                        this.sw.Write(d1.Year.ToString() + "-" + d1.Month.ToString().PadLeft(2, '0') +
                            "-" + d1.Day.ToString().PadLeft(2, '0') + " " + d1.Hour.ToString().PadLeft(2, '0') +
                            ":" + d1.Minute.ToString().PadLeft(2,'0') + ":" + d1.Second.ToString().PadLeft(2, '0') + ":"+
                            d1.Millisecond.ToString().PadLeft(3,'0')+" ");
						this.sw.WriteLine("Debug level set to: " + level.ToString());
						this.sw.Flush();
					}
					finally
					{
						this.sw.Close();
					}

				}
				else // Debug off
				{
					this.DEBUG = 4;
					Exit();
					this.DEBUG = 0;
				}
			}

		}
		public void Add_text(string text)
		{
            // The sweep runs before the level check, so old files are removed on every call, even
            // while logging is off.
            remove_old_debug_files();
			if (this.DEBUG != 0) // yes the creater wants debug
			{
				if (this.DEBUG == 1) // only error debug
				{
					if (!text.StartsWith("ERROR:"))
					{
						return;
					}

				}

				if (this.DEBUG == 2)
				{
					// Only info messages
					if (!text.StartsWith("INFO:"))
					{
						return;
					}
				}
				if (this.DEBUG == 3)
				{
					// Only info and error messages
					if (!text.StartsWith("INFO:") && !text.StartsWith("ERROR:"))
					{
						return;
					}
				}

				// Text that reaches this point has passed the filter. Filename is evaluated now,
				// so a line written after midnight goes to the new day's file.
				this.sw = File.AppendText(Filename());  //initials the file
				try
				{
					d1 = DateTime.Now;
                    this.sw.Write(d1.Year.ToString() + "-" + d1.Month.ToString().PadLeft(2, '0') +
                        "-" + d1.Day.ToString().PadLeft(2, '0') + " " + d1.Hour.ToString().PadLeft(2, '0') +
                        ":" + d1.Minute.ToString().PadLeft(2, '0') + ":" + d1.Second.ToString().PadLeft(2, '0') + ":" +
                        d1.Millisecond.ToString().PadLeft(3,'0')+" ");

					this.sw.WriteLine(text);
					this.sw.Flush();
				}
				finally
				{
					this.sw.Close();
				}

			}
		}
		/// <summary>
		/// Any failure to open or write the file is caught and ignored, so a log problem does not
		/// throw out of Exit.
		/// </summary>
		public void Exit()
		{
			//When program exits a last message to debug
			if (this.DEBUG != 0) // yes the creater wants debug
			{
                try
                {
                    this.sw = File.AppendText(Filename());  //initials the file
                    try
                    {
                        d1 = DateTime.Now;
                        this.sw.Write(d1.Year.ToString() + "-" + d1.Month.ToString().PadLeft(2, '0') +
                            "-" + d1.Day.ToString().PadLeft(2, '0') + " " + d1.Hour.ToString().PadLeft(2, '0') +
                            ":" + d1.Minute.ToString().PadLeft(2,'0') + ":" + d1.Second.ToString().PadLeft(2, '0') + ":"+
                            d1.Millisecond.ToString().PadLeft(3,'0')+" ");
                        this.sw.WriteLine("Debug Exit");
                        this.sw.Flush();
                    }
                    finally
                    {
                        this.sw.Close();
                    }
                }
                catch (Exception ex)
                {
                }
			}
		}
        private string Filename()
        {
            return Filename(DateTime.Now);
        }
		/// <summary>
		/// The name is split at the last backslash so that only the file name gets the date. A name
		/// without a dot, such as "pip", becomes "pip &lt;date&gt;" with no extension.
		/// </summary>
		private string Filename(DateTime date)
		{
			// if the new file for new date is true split the pathname on '.'
			// and insert date between file and ext
			string[] Pathnames;
            if (new_file_for_new_date == true)
            {
                string save_name;
                string path;
                int Offset;
                Offset = name.LastIndexOf("\\");
                if (Offset >= 0)
                {
                    path = name.Substring(0, Offset);
                    path += "\\";
                    save_name = name.Substring(Offset + 1);
                }
                else
                {
                    save_name = name;
                    path = "";
                }

                Pathnames = save_name.Split('.');
                // The date goes after the first dot-separated part, and only the next part is
                // kept. For example, "pip.debug.log" becomes "pip <date>.debug". The format of
                // ToShortDateString follows the current culture; a "/" in it becomes "-" so that it
                // adds no folders to the path.
                Pathnames[0] = Pathnames[0] + " " + date.ToShortDateString().Replace('/', '-');
                if (Pathnames.GetUpperBound(0) > 0)
                {
                    Pathnames[0] = path + Pathnames[0] + "." + Pathnames[1];
                }
                else {
                    Pathnames[0] = path + Pathnames[0];
                }
            }
			else 
			{
				Pathnames = new string [1];
                Pathnames[0] = name;
			}
			
			return Pathnames[0];
		}
        /// <summary>
        /// -1 means no age has been set yet, and the parameterless sweep then uses 99 days.
        /// </summary>
        int days_to_save = -1;
        private void remove_old_debug_files()
        {
            if (days_to_save != -1)
            {
                remove_old_debug_files(days_to_save);
            }
            else
            {
                remove_old_debug_files(99);
            }
        }
        /// <summary>
        /// Stores its argument, so later sweeps from Add_text reuse this age. A file is deleted
        /// when its creation time plus the given days is earlier than now: with 99 days, a file
        /// created 100 days ago goes and one created 98 days ago stays.
        /// </summary>
        public void remove_old_debug_files(int days_to_save)
        {
            this.days_to_save = days_to_save;
            try
            {
                string path;
                string save_name;
                string[] Pathnames;
                int Offset;
                path = ".\\";
                save_name = name;
                Offset = name.LastIndexOf("\\");
                if (Offset >= 0)
                {
                    path = name.Substring(0, Offset);
                    path += "\\";
                    save_name = name.Substring(Offset + 1);
                }
                Pathnames = save_name.Split('.');
                // The sweep removes the debug logs of this name (the dated ones when dated files
                // are on, else the file itself) that were created more than the given number of
                // days ago. Errors are swallowed.
                string[] fil = Directory.GetFiles(path, new_file_for_new_date
                    ? Pathnames[0] + " *" + (Pathnames.GetUpperBound(0) > 0 ? "." + Pathnames[1] : "")
                    : save_name);
                for (int i = 0; i < fil.Length; i++)
                {
                    if (File.GetCreationTime(fil[i]).AddDays(days_to_save) < DateTime.Now)
                    {
                        File.Delete(fil[i]);
                    }
                }


            }
            catch (Exception ex)
            { }
        }
        
    }
}
