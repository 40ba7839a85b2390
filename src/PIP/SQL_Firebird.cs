using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
namespace PIP
{
	/// <summary>
	/// SQL against a Firebird server through FirebirdClient. The SQL text runs as it is given,
	/// each command in its own transaction, on one connection that is opened when first needed.
	/// </summary>
	public class SQL_Firebird : SQL
	{
        FbConnectionStringBuilder Connection_string = new FbConnectionStringBuilder();
        FbConnection Connection;
        FbCommand Data_command;

        public override void Change_User(string UserId, string Password)
        {
            close_connection();
            Connection_string.UserID = UserId;
            Connection_string.Password = Password;
        }
        public override void Change_Portnr(int portnr)
        {
            close_connection();
            Connection_string.Port = portnr;
        }
        public override void Change_Database(string ServerName, string Path_to_databse)
        {
            close_connection();
            Connection_string.DataSource = ServerName;
            Connection_string.Database = Path_to_databse;
        }
        private FbConnection Connect()
        {
            if (Connection == null)
            {
                FbConnection C = new FbConnection(Connection_string.ToString());
                C.Open();
                Connection = C;
            }
            return Connection;
        }
        /// <summary>
        /// A failed command is written to the debug log, and the connection is dropped so that the
        /// next command connects again.
        /// </summary>
        private void Error(Exception ex)
        {
            message = ex.Message;
            close_connection();
            parent.debug.Add_text("ERROR: " + ex.Message);
        }
        public override bool command(string command)
        {
            try
            {
                using (FbCommand C = new FbCommand(command, Connect()))
                {
                    C.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                Error(ex);
                return false;
            }
        }
        public override DataTable get_data_singel_command(string command)
        {
            DataTable B = new DataTable();
            try
            {
                using (FbCommand C = new FbCommand(command, Connect()))
                {
                    new FbDataAdapter(C).Fill(B);
                }
            }
            catch (Exception ex)
            {
                Error(ex);
            }
            return B;
        }
        public override void data_command_initial(string command)
        {
            Data_command = new FbCommand(command);
        }
        /// <summary>
        /// Returns the number of rows affected, or -1 when the command failed.
        /// </summary>
        public override int data_command_execute()
        {
            try
            {
                using (Data_command)
                {
                    Data_command.Connection = Connect();
                    return Data_command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Error(ex);
                return -1;
            }
        }
        public override void close_connection()
        {
            if (Connection != null)
            {
                Connection.Close();
                Connection = null;
            }
        }
	}
}
