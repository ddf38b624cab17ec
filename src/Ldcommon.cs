using System;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace Ldcommon
{
    /// <summary>
    /// Shared state of one caller: the open connection, the adapter of the running query, the
    /// firm, financial year and user of the session, and the last error message.
    /// </summary>
    public class ldclasslibrary
    {
        public OracleConnection gcConn;
        public OracleDataAdapter moDataadapter;
        public string gcErrormessage = string.Empty;
        public string gcFirmnumber;
        public int gnFinancialyear;
        public string gcUserid = string.Empty;
        public string gcUsercode = string.Empty;
        public string gcLoginipaddress = string.Empty;

        /// <summary>Appends one entry to errorlog.txt in the application's folder.</summary>
        public void WriteToErrorLog(string tcProgramname, string tcStacktrace, string tcErrormessage, string tcFirmnumber, string tcUser, string tcSql)
        {
            string lcEntry = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + tcProgramname + Environment.NewLine
                + "Firm: " + tcFirmnumber + "  User: " + tcUser + Environment.NewLine
                + "Error: " + tcErrormessage + Environment.NewLine
                + "Sql: " + tcSql + Environment.NewLine
                + "Stack trace: " + tcStacktrace + Environment.NewLine + Environment.NewLine;
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errorlog.txt"), lcEntry);
        }
    }

    public static class ldconstants
    {
        public const string DataBaseNotOpen = "Database connection is not open.";
        public const string FetchComplete = "Records fetched successfully.";
        // the site's date format, DD/MM/YYYY
        public const string DATA_FORMAT_DATE = "dd/MM/yyyy";
    }

    public static class Events
    {
        public const string igCnnOpen = "Database connection is not open.";
        public const string igCnnOpen64Bit = "Please run the application as a 64 bit process.";
        public const string igSuccess = "Success";
    }
}
