/*
 * Defines the database calls the checker makes through parent.sql. Every virtual member here does
 * nothing and returns a fixed default (true, false, 0 or an empty DataTable), so any working
 * behavior has to come from a subclass that overrides them. A command is set up by an initial
 * call, takes optional parameter calls, and runs with the matching execute call, as PIPCheck does.
 */
using System;
using System.Data;
namespace PIP
{
	/// <summary>
	/// Summary description for SQL.
	/// </summary>
	public class SQL
	{
        public Form1 parent;
		public SQL()
		{
		}

        public string message = "";
        public bool Database_OK = true;
        public virtual void Change_User(string UserId,string Password)
        {
        }
        public virtual void Change_Portnr(int portnr)
        {
        }

        public virtual void Change_Database(string ServerName,string Path_to_databse)
        {
        }
        public virtual bool command(string command)
        {
            return true;
        }
        public virtual bool Read_BLOB_to_file(string command, string Filename)
        {
            return false;
        }

        public virtual void close_connection()
        {
        }
        public virtual void procedure_new(string procedure)
        {
        }
        public virtual void procedure_add_par(string field,string value)
        {
        }
        public virtual int procedure_execute()
        {
            return 0;
        }
        /// <summary>
        /// The base version returns an empty table, so callers that loop over the rows do nothing.
        /// </summary>
        public virtual DataTable get_data_singel_command(string command)
        {
            return new DataTable();
        }
        public virtual void get_data_parameter_initial(string command)
        {
        }
        public virtual void get_data_parameter(string field,object value)
        {
        }
        public virtual DataTable get_data_parameter_execute()
        {
            return new DataTable();
        }
        public virtual void data_command_initial(string command)
        {
        }
        public virtual void data_command_parameter(string field, object val)
        {
        }

        public virtual bool data_command_parameter_blob_image(string field,string photoFilePath)
        {
            return false;
        }
        public virtual int data_command_execute()
        {
            return 0;
        }
        /// <summary>
        /// Applies the server and path, then the port, then the user, and runs
        /// SQL_strings.Teststring; any exception yields false. The new settings stay in place
        /// whether or not the test succeeds. On this base class the result is always true.
        /// </summary>
        public bool Test_Database_Connection(string Host, string path, int portnr, string UserName, string Password)
        {
            try
            {
                this.Change_Database(Host, path);
                this.Change_Portnr(portnr);
                this.Change_User(UserName, Password);
                return this.command(SQL_strings.Teststring);
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        public virtual void data_command_executue_proc_initial(string command)
        {
        }
        public virtual void data_command_execute_proc_par(string field, object val)
        {
        }

        public virtual bool data_command_proc_add_blob(string field, string filename)
        {
            return true;
        }
        public virtual DataTable data_command_execute_proc_execute()
        {
            return new DataTable();
        }        


    }
}
