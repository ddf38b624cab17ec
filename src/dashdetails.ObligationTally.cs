/*
 * Builds and runs one Oracle query that totals a firm's claim obligations for a single transaction
 * date into recoverable, non-recoverable and overall amounts, in both transaction currency and US
 * dollars. The SQL is built as four UNION ALL branches over dashboardmgmt_summary, split by the
 * recoverable flag and by whether SOURCE is 'SB', and an outer query sums the branches into one
 * row per firm. The connection, adapter, firm number and status text all live on the passed
 * loLdcommon object, which is read for input and written back for output. The finally block
 * disposes and clears the connection and adapter on every path, so the caller must put a fresh
 * open connection on loLdcommon before each call.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;
using System.Text.RegularExpressions;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns the summed table, or null when the connection is not open, the process is 32-bit
        /// on a 64-bit OS, or the query throws. In each null case the reason is left in
        /// loLdcommon.gcErrormessage. tnIncludecustodian equal to 1 widens the destination filter,
        /// and any other value narrows it.
        /// </summary>
        public DataTable ObligationTally(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, Int32 tnIncludecustodian)
        {
            string lcWherec = string.Empty;

            try
            {
                // The method never opens the connection itself, so a closed connection fails fast
                // with a message instead of an exception.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database connection is not open";
                    return null;
                }
                else
                {
                    // A 32-bit process on a 64-bit OS is refused before any SQL is built. The
                    // connection is closed here, and the finally block still disposes it.
                    if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Framework code compiled wrongly." + Environment.NewLine
                            + "Recompile the code as x64 platform";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                    else
                    {
                        lcWherec = "";
                        lcWherec += " SELECT SUM(aoblsowd.hit) AS hit";
                        lcWherec += ",  aoblsowd.firmno AS firmno";
                        lcWherec += ", 'All' AS AWARD_ID";
                        lcWherec += ", SUM(aoblsowd.recoverableincurrency) AS recoverableincurrency";
                        lcWherec += ", SUM(aoblsowd.NONRECOBLE_INCURRENCY) AS nonrecoble_incurrency";
                        lcWherec += ", SUM(aoblsowd.TOTAL_INCURRENCY) AS total_incurrency";
                        lcWherec += ", SUM(aoblsowd.recoverableinusdollar) AS recoverableinusdollar";
                        lcWherec += ", SUM(aoblsowd.NONRECOBLE_INUSDOLLAR) AS nonrecoble_inusdollar";
                        lcWherec += ", SUM(aoblsowd.TOTAL_INUSDOLLAR) AS total_inusdollar";
                        lcWherec += ", SUM(aoblsowd.exrate) AS exrate";
                        lcWherec += " FROM";
                        lcWherec += " (";
                        // First branch: recoverable rows whose SOURCE is not 'SB'. Each branch
                        // returns at most one row because it filters on a single firm and groups
                        // by firmno.
                        lcWherec += " SELECT COUNT(record_id) AS hit";
                        lcWherec += ", firmno AS FIRMNO";
                        lcWherec += "  , SUM(recoverableincurrency) AS RECOVERABLEINCURRENCY";
                        // x - x is zero for every non-null row, so this column is zero while the
                        // branch's whole amount lands in the recoverable and total columns. Later
                        // branches use the same trick to keep the column order identical, which
                        // UNION ALL requires.
                        lcWherec += " , SUM(recoverableincurrency - recoverableincurrency) AS NONRECOBLE_INCURRENCY";
                        lcWherec += " , SUM(recoverableincurrency) AS TOTAL_INCURRENCY";
                        lcWherec += " , SUM(recoverableinusdollar) AS recoverableinusdollar";
                        lcWherec += " ,  SUM(recoverableinusdollar- recoverableinusdollar) AS NONRECOBLE_INUSDOLLAR";
                        lcWherec += " ,  SUM(recoverableinusdollar) AS TOTAL_INUSDOLLAR";
                        lcWherec += ", SUM(exrate) AS exrate";
                        lcWherec += " from dashboardmgmt_summary ";
                        lcWherec += " WHERE";
                        lcWherec += " firmno =";
                        lcWherec += " :firmno";
                        lcWherec += " AND to_date(TRANSACTIONDT,'dd/MM/yyyy') = ";
                        lcWherec += " to_date(:transdate, 'dd/MM/yyyy')";
                        lcWherec += " AND recoverable = '1'";
                        lcWherec += " and SOURCE != 'SB'";
                        lcWherec += " and isclaim = 'T' ";
                        lcWherec += " and isinsurance != '1'";
                        lcWherec += " and OBLIGATION_SOURCE != 'REC'";
                        lcWherec += " and NVL(finaldestination, 'X') != 'RXXXX'";
                        // The same destination filter is appended to all four branches, so every
                        // part of the union sees the same set of destinations.
                        if (tnIncludecustodian == 1)
                        {
                            lcWherec += "   AND finaldestination in ('YYYYY', 'ZZZZZ')";
                        }
                        else
                        {
                            lcWherec += "   AND finaldestination =  'ZZZZZ'";
                        }
                        lcWherec += " group by firmno ";
                        // Second branch: same recoverable rows, but only those with SOURCE = 'SB'.
                        // Together with the first branch it covers both sides of the SOURCE test
                        // for recoverable = '1'.
                        lcWherec += " UNION ALL";
                        lcWherec += " SELECT COUNT(record_id) AS hit";
                        lcWherec += ", firmno AS FIRMNO";
                        lcWherec += "  , SUM(recoverableincurrency) AS RECOVERABLEINCURRENCY";
                        lcWherec += " , SUM(recoverableincurrency - recoverableincurrency) AS NONRECOBLE_INCURRENCY";
                        lcWherec += " , SUM(recoverableincurrency) AS TOTAL_INCURRENCY";
                        lcWherec += " , SUM(recoverableinusdollar) AS recoverableinusdollar";
                        lcWherec += " ,  SUM(recoverableinusdollar- recoverableinusdollar) AS NONRECOBLE_INUSDOLLAR";
                        lcWherec += " ,  SUM(recoverableinusdollar) AS TOTAL_INUSDOLLAR";
                        lcWherec += ", SUM(exrate) AS exrate";
                        lcWherec += " from dashboardmgmt_summary ";
                        lcWherec += " WHERE";
                        lcWherec += " firmno =";
                        lcWherec += " :firmno";
                        lcWherec += " AND to_date(TRANSACTIONDT,'dd/MM/yyyy') = ";
                        lcWherec += " to_date(:transdate, 'dd/MM/yyyy')";
                        lcWherec += " AND recoverable = '1'";
                        lcWherec += " and SOURCE = 'SB'";
                        lcWherec += " and isclaim = 'T' ";
                        lcWherec += " and isinsurance != '1'";
                        lcWherec += " and OBLIGATION_SOURCE != 'REC'";
                        lcWherec += " and NVL(finaldestination, 'X') != 'RXXXX'";
                        if (tnIncludecustodian == 1)
                        {
                            lcWherec += "   AND finaldestination in ('YYYYY', 'ZZZZZ')";
                        }
                        else
                        {
                            lcWherec += "   AND finaldestination =  'ZZZZZ'";
                        }
                        lcWherec += " group by firmno ";
                        lcWherec += " UNION ALL";
                        lcWherec += " SELECT COUNT(record_id) AS hit";
                        lcWherec += ", firmno AS FIRMNO";
                        // Third and fourth branches cover recoverable = '0'. Here the zeroed
                        // columns swap, so the amount goes to the non-recoverable and total
                        // columns and the recoverable column gets zero.
                        lcWherec += " , SUM(recoverableincurrency - recoverableincurrency) AS RECOVERABLEINCURRENCY";
                        lcWherec += " , SUM(recoverableincurrency) AS NONRECOBLE_INCURRENCY";
                        lcWherec += " , SUM(recoverableincurrency) AS TOTAL_INCURRENCY";
                        lcWherec += ", SUM(recoverableinusdollar- recoverableinusdollar) AS recoverableinusdollar";
                        lcWherec += " ,  SUM(recoverableinusdollar) AS NONRECOBLE_INUSDOLLAR";
                        lcWherec += " ,  SUM(recoverableinusdollar) AS TOTAL_INUSDOLLAR";
                        lcWherec += ", SUM(exrate) AS exrate";
                        lcWherec += " from dashboardmgmt_summary ";
                        lcWherec += " WHERE";
                        lcWherec += " firmno =";
                        lcWherec += " :firmno";
                        lcWherec += " AND to_date(TRANSACTIONDT,'dd/MM/yyyy') = ";
                        lcWherec += " to_date(:transdate, 'dd/MM/yyyy')";
                        lcWherec += " AND recoverable = '0'";
                        lcWherec += " and SOURCE != 'SB'";
                        lcWherec += " and isclaim = 'T' ";
                        lcWherec += " and isinsurance != '1'";
                        lcWherec += " and OBLIGATION_SOURCE != 'REC'";
                        lcWherec += " and NVL(finaldestination, 'X') != 'RXXXX'";
                        if (tnIncludecustodian == 1)
                        {
                            lcWherec += "   AND finaldestination in ('YYYYY', 'ZZZZZ')";
                        }
                        else
                        {
                            lcWherec += "   AND finaldestination =  'ZZZZZ'";
                        }
                        lcWherec += " group by firmno ";
                        lcWherec += " UNION ALL";
                        lcWherec += " SELECT COUNT(record_id) AS hit";
                        lcWherec += ", firmno AS FIRMNO";
                        lcWherec += " , SUM(recoverableincurrency - recoverableincurrency) AS RECOVERABLEINCURRENCY";
                        lcWherec += " , SUM(recoverableincurrency) AS NONRECOBLE_INCURRENCY";
                        lcWherec += " , SUM(recoverableincurrency) AS TOTAL_INCURRENCY";
                        lcWherec += ", SUM(recoverableinusdollar- recoverableinusdollar) AS recoverableinusdollar";
                        lcWherec += " ,  SUM(recoverableinusdollar) AS NONRECOBLE_INUSDOLLAR";
                        lcWherec += " ,  SUM(recoverableinusdollar) AS TOTAL_INUSDOLLAR";
                        lcWherec += ", SUM(exrate) AS exrate";
                        lcWherec += " from dashboardmgmt_summary ";
                        lcWherec += " WHERE";
                        lcWherec += " firmno =";
                        lcWherec += " :firmno";
                        lcWherec += " AND to_date(TRANSACTIONDT,'dd/MM/yyyy') = ";
                        lcWherec += " to_date(:transdate, 'dd/MM/yyyy')";
                        lcWherec += " AND recoverable = '0'";
                        lcWherec += " and SOURCE = 'SB'";
                        lcWherec += " and isclaim = 'T' ";
                        lcWherec += " and isinsurance != '1'";
                        lcWherec += " and OBLIGATION_SOURCE != 'REC'";
                        lcWherec += " and NVL(finaldestination, 'X') != 'RXXXX'";
                        if (tnIncludecustodian == 1)
                        {
                            lcWherec += "   AND finaldestination in ('YYYYY', 'ZZZZZ')";
                        }
                        else
                        {
                            lcWherec += "   AND finaldestination =  'ZZZZZ'";
                        }
                        lcWherec += " group by firmno ";
                        // Worked example: suppose the four branches sum to 100, 50, 30 and 20 in
                        // currency. The outer SUMs then give recoverable 150, non-recoverable 50
                        // and total 200, and hit is the sum of the four row counts. If no rows
                        // match, every branch returns nothing and the result has zero rows, not a
                        // row of zeros.
                        lcWherec += " ) aoblsowd";
                        // The inner branches already hold only this firm, so this filter and
                        // grouping give the single output row per firm.
                        lcWherec += " where aoblsowd.firmno = :firmno";
                        lcWherec += "   group by aoblsowd.firmno";

                        DataTable lodatatable = new DataTable();

                        loLdcommon.moDataadapter = new OracleDataAdapter(lcWherec, loLdcommon.gcConn);
                        // :firmno appears five times and :transdate four times, but only two
                        // parameters are added. Binding by name lets each parameter fill every
                        // placeholder with that name, whereas positional binding would expect one
                        // parameter per occurrence.
                        loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("firmno", loLdcommon.gcFirmnumber));
                        // The date is passed as text in the same 'dd/MM/yyyy' pattern that to_date
                        // in the SQL parses, so only the day part of tdTransactiondate is
                        // compared.
                        loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("transdate", tdTransactiondate.ToString("dd/MM/yyyy")));
                        loLdcommon.moDataadapter.Fill(lodatatable);
                        // On success gcErrormessage is overwritten with the row count, so callers
                        // cannot use a non-empty message alone as a sign of failure.
                        loLdcommon.gcErrormessage = "rows returned: " + lodatatable.Rows.Count.ToString();

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        // Clearing the SQL text here means a later exception in this method would
                        // log no query, although none of the steps left before the return can
                        // throw in practice.
                        lcWherec = null;

                        return lodatatable;
                    }
                }
            }
            catch (Exception loEx)
            {
                string lcStrace = string.Empty;
                // The optional stack-trace snippet is added only when "written by" appears in the
                // trace after its first character. A match at index 0 leaves lcStrace empty.
                if (Regex.IsMatch(loEx.StackTrace, "written by"))
                {
                    if (Regex.Match(loEx.StackTrace, "written by").Index > 0)
                    {
                        // The snippet starts six characters past the start of the match and runs
                        // to the end of the stack trace.
                        lcStrace = loEx.StackTrace.Substring(Regex.Match(loEx.StackTrace, "written by").Index + 6);
                    }
                }
                loLdcommon.gcErrormessage = "Error is : " + loEx.Message + Environment.NewLine
                    + "Error occurred in : " + MethodBase.GetCurrentMethod().Name + "()" + "Technician to check:" + lcStrace;

                // lcWherec still holds the SQL if the failure came from the adapter or Fill, so
                // the log receives the exact query that ran.
                loLdcommon.WriteToErrorLog("mgmtdashboard dashdetails.cs ", loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "dashboard", lcWherec);

                // The connection is closed here on failure before null is returned, and the
                // finally block then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This runs after every return above, including the early ones. It disposes the
                // adapter and sets it to null on the shared object, so nothing left on loLdcommon
                // keeps holding it.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // Disposing and nulling gcConn uses up the caller's connection. A second call
                // without assigning a new open connection would find gcConn null when the method
                // reads its State.
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
