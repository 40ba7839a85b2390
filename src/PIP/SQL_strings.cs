/*
 * Holds the SQL texts used across the program as templates whose %1, %2 and later markers are
 * filled by string Replace before running. Values go in as plain text, so the templates put quotes
 * around markers for dates and leave numbers unquoted. The fields are static and can be
 * reassigned.
 */
namespace PIP
{
	/// <summary>
	/// Summary description for SQL.
	/// </summary>
	public class SQL_strings
	{
		public SQL_strings()
		{
		}
        public static string GET_DB_TIME = "Select * from GET_TIME;";

		public static string Teststring = "Select * from EMP;";
        public static string Languages = "Select LANG_ID, LANGUAGE from LANGUAGE order by LANG_ID;";
        public static string LoadLang = "Select TABNR,TEXT from TRANSLATION where SCREEN = 'MAINFORM' and LANGID = %1 order by TABNR;";
        public static string GETSYSSTATUS = "Select State,Timeintervall from SYSTEMSTATE;";
        /// <summary>
        /// %1 appears twice, and a single Replace fills both.
        /// </summary>
        public static string Get_EMPS = "Select * from CHECKPIP where PDATE < '%1' or (PDATE = '%1' and PTIME <= %2);";
        public static string Get_PASSNR = "Select PASS,CODENR, VAL1 from CALCDAILY where EMPNR =%1 and P_DATE = '%2' and CODETYPE = 'S';";
        /// <summary>
        /// Returns only the employee's newest punch from the given date on, skipping type 0. Nr
        /// breaks ties between equal dates and times.
        /// </summary>
        public static string Get_LASTPUNCH = "Select First(1) P_Date,P_Time, P_Type, P_Code, P_Tcls from PUNCHES where EMP = %1 and P_Date >= '%2' and P_Type <> 0 order by P_Date Desc, P_Time Desc, Nr Desc;";
        public static string Get_PASS = "Select * from PASS;";
        public static string Get_TCLS = "Select Id, Absence from TCLS;";
        public static string GET_SCH = "Select * from Get_Schedule(%1,'%2',%3);";
        public static string DEL_PIP = "Delete from CHECKPIP where ROWID = %1;";
        /// <summary>
        /// Markers are matched by number, not by position, so %2 coming before %3 in the text is
        /// fine.
        /// </summary>
        public static string UPD_EMP = "Update EMP SET PIP = %2, PIP_TCLS = %3 where EMPNR = %1;";
        public static string INS_PIP = "EXECUTE PROCEDURE PIP_NEXT_CHECK(%1,'%2',%3);";

        public static string PIP_UpdateInfo = "Select RES from UPDATE_PIP_INFO(%1,'%2','%3','%4','%5');";
        public static string PIP_Version = "Select First(1) VERSIONSW from FPIPSW;";
        public static string PIP_NewRelease = "Select First(1) SOFTWARE from FPIPSW;";
        public static string PIP_DelReleases = "Delete from FPIPSW;";
 
	}
}
