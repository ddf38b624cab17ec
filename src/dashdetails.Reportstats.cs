/*
 * Reads and writes dashboard data for report generation in an Oracle database, using the
 * connection, data adapter, firm number and error message held on the ldclasslibrary instance
 * passed in. UpdateReportgenstats merges one statistics row per firm, date, report type and
 * sequence number, and returns that sequence number; a caller passes it back with tlFirsttime
 * false to update the same row. Reportstatsdetails and Globalmargin each fill a DataTable for the
 * firm and date. Each method expects gcConn open on entry, then disposes it and sets it to null on
 * every exit. A failure returns 0 or null and leaves its reason in gcErrormessage.
 */
using System;
using System.Data;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>Dashboard details are updated for both users and Admin report generation in this method(s)</summary>
        /// <param name="loLdcommon"> Instance of common class library to use common variables and methods </param>
        /// <param name="tcUser"> Login user name</param>
        /// <param name="tdTransactiondt">User provided transaction date</param>
        /// <param name="tnTotalrecords">Total records in transaction date's account statistics</param>
        /// <param name="tnSucessrecords">Total sucessfully imported records </param>
        /// <param name="tnFailurerecords">Total failed records</param>
        /// <param name="tnSequencenumber">Sequence number to update multiple times</param>
        /// <param name="tcReporttype">Report  details to update either "Daily" or "Total Outstanding" is upto 30 characters</param>
        public int UpdateReportgenstats(Ldcommon.ldclasslibrary loLdcommon, bool tlFirsttime, string tcUser, DateTime tdTransactiondt
                                        , long tnTotalrecords, long tnSucessrecords, long tnFailurerecords
                                        , int tnSequencenumber, string tcReporttype)
        {
            // declare database related objects
            OracleCommand loSmartsqlcmd = loLdcommon.gcConn.CreateCommand();
            // Stays null until BeginTransaction, so the catch block rolls back only when a
            // transaction was actually started.
            OracleTransaction loSmarttransaction = null;

            // Every exit from this try, the early returns included, runs the finally block, which
            // disposes the shared connection and data adapter.
            try
            {
                // check for the database connection state
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // The caller sees the failure as a 0 return and reads the reason from
                    // gcErrormessage; the finally block still disposes gcConn.
                    loLdcommon.gcErrormessage = "Not connected to database.";
                    return 0;
                }

                // a 64 bit operating system requires a 64 bit process
                if (Environment.Is64BitOperatingSystem)
                {
                    // A 32 bit process on a 64 bit system is refused: the connection is closed and
                    // 0 returned before anything is written. On a 32 bit system the check is
                    // skipped.
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Please run in 64 bit mode to get all information about memory.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return 0;
                    }
                }

                // Zero is also the failure return, so callers can tell success from failure only
                // when a real sequence number is non-zero.
                int lnSequencenumber = 0;
                string lcSparam_lob;
                // On the first call of a report run a new number is drawn from the Oracle
                // sequence. Later calls reuse the number the first call returned, so the merge
                // below updates that row instead of inserting another.
                if (tlFirsttime == true)
                {
                    // get sequnece number to insert record
                    DataTable loDatatable = new DataTable();

                    // get sequnece number to update/insert record
                    lcSparam_lob = " SELECT idmreportsgenstats_seq.nextval as sequencenumber FROM dual";
                    // The adapter is kept on the shared instance so the finally block can dispose
                    // it.
                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSparam_lob, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.Fill(loDatatable);
                    // Selecting nextval from dual yields one row, and its value is read as Int32.
                    lnSequencenumber = Convert.ToInt32(loDatatable.Rows[0]["sequencenumber"]);
                    // A zero number counts as not fetched. The temporary table is released before
                    // this early return, just as it is on the normal path below.
                    if (lnSequencenumber == 0)
                    {
                        loLdcommon.gcErrormessage = "Sequence number not fetched to update the dashboard information.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        loDatatable?.Rows.Clear();
                        loDatatable?.Dispose();
                        loDatatable = null;
                        return 0;
                    }

                    loDatatable?.Rows.Clear();
                    loDatatable?.Dispose();
                    loDatatable = null;
                }
                else
                {
                    // No sequence lookup happens here; the number from the caller is trusted as
                    // the key of an existing row.
                    lnSequencenumber = tnSequencenumber;
                }


                // The merge runs in its own transaction, committed right after the single
                // statement. If anything throws from here on, the catch block rolls it back.
                loSmarttransaction = loLdcommon.gcConn.BeginTransaction();
                loSmartsqlcmd.Transaction = loSmarttransaction;

                // merge the dashboard statistics of the firm, transaction date, report type and sequence number
                lcSparam_lob = "merge into idmreportsgenstats main using (";
                lcSparam_lob = lcSparam_lob + "select :firmnumber as firmnumber, :transactiondate as transactiondate";
                lcSparam_lob = lcSparam_lob + ", :reporttype as reporttype, :sequencenumber as sequencenumber, :user_id as user_id, :rectotal as rectotal";
                lcSparam_lob = lcSparam_lob + ", :recsuccess as recsuccess, :recfailure as recfailure from dual) selective_ ";
                // A row matches only when firm, report type, date and sequence number are all
                // equal. A match overwrites the three counters and lastupddatetime, and leaves
                // user_id and printed_seqnr as first written.
                lcSparam_lob += "on ( main.firmnumber = selective_.firmnumber and main.reporttype = selective_.reporttype";
                lcSparam_lob += " and main.transactiondate = selective_.transactiondate and main.sequencenumber = selective_.sequencenumber ) ";
                lcSparam_lob += "when matched then ";
                lcSparam_lob += "update set rectotal = selective_.rectotal, recsuccess = selective_.recsuccess, recfailure = selective_.recfailure";
                lcSparam_lob += ", lastupddatetime = systimestamp ";
                lcSparam_lob += "when not matched then ";
                // A new row stores the sequence number twice, as sequencenumber and as
                // printed_seqnr, and takes its time from the database clock through systimestamp.
                lcSparam_lob += "insert (sequencenumber, firmnumber, transactiondate, reporttype, printed_seqnr, user_id, rectotal, recsuccess, recfailure, lastupddatetime) ";
                lcSparam_lob += "values (selective_.sequencenumber, selective_.firmnumber, selective_.transactiondate, selective_.reporttype, selective_.sequencenumber";
                lcSparam_lob += ", selective_.user_id, selective_.rectotal, selective_.recsuccess, selective_.recfailure, systimestamp)";

                loSmartsqlcmd.Parameters?.Clear();
                loSmartsqlcmd.CommandType = System.Data.CommandType.Text;
                loSmartsqlcmd.CommandText = lcSparam_lob;
                // ArrayBindCount 0 runs the statement once with scalar values. BindByName makes
                // ODP.NET match the :name placeholders by name; its default is to bind by
                // position.
                loSmartsqlcmd.ArrayBindCount = 0;
                loSmartsqlcmd.BindByName = true;
                loSmartsqlcmd.Parameters.Add("firmnumber", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                // Only the calendar date is bound, so a call made at 15:30 sends midnight of that
                // day, and calls made at any time of the same day reach the same row.
                loSmartsqlcmd.Parameters.Add("transactiondate", OracleDbType.Date).Value = tdTransactiondt.Date;
                // The report type is padded with spaces to 30 characters, so "Daily" is bound as
                // its 5 letters followed by 25 spaces. The merge matches, and stores, this padded
                // text.
                loSmartsqlcmd.Parameters.Add("reporttype", OracleDbType.Varchar2).Value = tcReporttype.PadRight(30, ' ');
                loSmartsqlcmd.Parameters.Add("sequencenumber", OracleDbType.Int32).Value = lnSequencenumber;
                loSmartsqlcmd.Parameters.Add("user_id", OracleDbType.Varchar2).Value = tcUser;
                loSmartsqlcmd.Parameters.Add("rectotal", OracleDbType.Int64).Value = tnTotalrecords;
                loSmartsqlcmd.Parameters.Add("recsuccess", OracleDbType.Int64).Value = tnSucessrecords;
                loSmartsqlcmd.Parameters.Add("recfailure", OracleDbType.Int64).Value = tnFailurerecords;
                loSmartsqlcmd.ExecuteNonQuery();
                // A failure inside Commit still reaches the catch block, which rolls back.
                loSmarttransaction.Commit();



                // Setting these to null after disposal leaves the finally block nothing to dispose
                // on this path.
                loSmartsqlcmd?.Dispose();
                loSmartsqlcmd = null;

                loSmarttransaction?.Dispose();
                loSmarttransaction = null;

                // This is the key the caller passes back as tnSequencenumber for later updates of
                // the same row.
                return lnSequencenumber;

            }
            catch (Exception loError)
            {
                // Stays 0 when the stack trace carries no ":line" text, as happens when no debug
                // symbols are available.
                int lnLinenumber = 0;

                // Reached only after BeginTransaction. Errors from the sequence lookup leave the
                // transaction null, so nothing is rolled back for them.
                if (loSmarttransaction != null)
                    loSmarttransaction.Rollback();

                // In this pattern the dot matches any character, and the Index test below rejects
                // a match at the very start of the trace.
                if (Regex.IsMatch(loError.StackTrace, ".cs:line"))
                {
                    if (Regex.Match(loError.StackTrace, ".cs:line").Index > 0)
                    {
                        // The stack trace is cut just after the first ":line "; Val reads the
                        // digits there and stops at the rest of the trace.
                        lnLinenumber = (int)Microsoft.VisualBasic.Conversion.Val(loError.StackTrace.Substring(loError.StackTrace.IndexOf(":line ", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Error while viewing Dashboard statistics." + loError.Message + Environment.NewLine +
                                                        "Error occured/Exception Raised in: " + MethodBase.GetCurrentMethod().Name + ", Linenumber : " + lnLinenumber.ToString();

                // The log receives the method name, the full stack trace, the composed message,
                // the firm number and the user id, with an empty last argument.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage
                                            , loLdcommon.gcFirmnumber, loLdcommon.gcUserid, "");

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return 0;
            }
            finally
            {
                // The adapter is set only on the first-call path. Otherwise this disposes whatever
                // the shared field holds, if anything, and leaves it null.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // the command and transaction, where an early return or an error left them
                loSmartsqlcmd?.Dispose();
                loSmarttransaction?.Dispose();

                // After this the shared connection is null whatever the outcome, so the caller
                // must create and open a new one before the next database call.
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>To view reported statistics on dashboard results like stats imported, updated, failed to insert/update is done </summary>
        /// <param name="tdTransactiondate">Account transaction date provided by user</param>
        /// <param name="loLdcommon"> Instance of common class library to use common variables and methods </param>
        public DataTable Reportstatsdetails(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass the query text to the error
            // log.
            string lcSparam_lob = string.Empty;

            try
            {
                // check for the database connection state
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // Null marks failure, while a date with no rows gives an empty table, so
                    // callers can tell the two apart.
                    loLdcommon.gcErrormessage = "Not connected to database.";
                    return null;
                }

                // a 64 bit operating system requires a 64 bit process
                if (Environment.Is64BitOperatingSystem)
                {
                    // The same 64 bit guard as in UpdateReportgenstats, returning null instead of
                    // 0.
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Please run in 64 bit mode to get all information about memory.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // fetch the report generation statistics of the firm for the transaction date
                lcSparam_lob = string.Empty;
                // Each fragment ends with CRLF, so the query text passed to the error log keeps
                // one column per line.
                lcSparam_lob = "        SELECT\r\n";
                lcSparam_lob += "           a.sequencenumber as Sequencenumber\r\n";
                lcSparam_lob += "          , a.firmnumber as Firmnumber\r\n";
                lcSparam_lob += "          , a.transactiondate as Transactiondate\r\n";
                lcSparam_lob += "          , a.rectotal as Accstatsfetched\r\n";
                lcSparam_lob += "          , a.recsuccess as AccstatssentToidm\r\n";
                lcSparam_lob += "           , a.recfailure as Recordsfailed\r\n";
                lcSparam_lob += "          , a.printed_seqnr as Printedseqnr\r\n";
                lcSparam_lob += "           , a.user_id as Userid\r\n";
                // Both time columns come back as text, not dates: Lastupdtimestamp in 12 hour form
                // with an AM or PM marker, and Lastupddatetime in 24 hour form.
                lcSparam_lob += "          , to_char(a.lastupdtimestamp, 'dd-Mon-yyyy hh:mi:ss AM')  as Lastupdtimestamp\r\n";
                lcSparam_lob += "          , a.macaddress as Macaddress\r\n";
                lcSparam_lob += "           , a.hostname as Hostname\r\n";
                lcSparam_lob += "          , a.ipaddress as Ipaddress\r\n";
                // Null memory and storage figures come back as a single space rather than DBNull.
                lcSparam_lob += "         , nvl(a.avlphymemory_mb, ' ') as Avlphymemorymb\r\n";
                lcSparam_lob += "          , nvl(a.occupiedmemory_mb, ' ') as Occupiedmemorymb\r\n";
                lcSparam_lob += "         , nvl(a.availablestorage_gb, ' ') as Availablestoragegb\r\n";
                lcSparam_lob += "         , to_char(a.lastupddatetime, 'dd-Mon-yyyy hh24:mi:ss') as Lastupddatetime\r\n";
                lcSparam_lob += "         , trim(a.peritemtokenusage) as Peritemtokenusage\r\n";
                lcSparam_lob += "         , trim(a.totaltokenutilized) as Totaltokenutilized\r\n";
                lcSparam_lob += "     FROM idmreportsgenstats a\r\n";
                // Every report type and sequence number stored for the firm and date is returned,
                // with no ordering applied.
                lcSparam_lob += "     WHERE firmnumber = :firmnumber\r\n";
                lcSparam_lob += "     and transactiondate = :transactiondate";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSparam_lob, loLdcommon.gcConn);
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("firmnumber", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                // The time of day is dropped, so the equality matches only rows whose stored
                // transactiondate is midnight of that date.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("transactiondate", OracleDbType.Date).Value = tdTransactiondate.Date;
                DataTable loDatatable = new DataTable();
                // DbDataAdapter.Fill leaves an already open connection open, so it is closed
                // explicitly below.
                loLdcommon.moDataadapter.Fill(loDatatable);
                loDatatable.TableName = "Dtreportstatsdetails";

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lcSparam_lob = null;

                // A successful read clears any earlier error text on the shared instance.
                loLdcommon.gcErrormessage = "";
                return loDatatable;
            }
            catch (Exception loError)
            {
                string lcSerror = "";
                if (Regex.IsMatch(loError.StackTrace, ".cs:line"))
                {
                    if (Regex.Match(loError.StackTrace, ".cs:line").Index > 0)
                    {
                        lcSerror = loError.StackTrace.Substring(loError.StackTrace.IndexOf(":line ", 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = "Error while viewing Dashboard statistics." + loError.Message + Environment.NewLine +
                                                        "Error occured/Exception Raised in: " + MethodBase.GetCurrentMethod().Name + ", Linenumber : " + lcSerror;

                // The query text goes to the error log as the last argument, and the user id is
                // passed empty.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage
                                            , loLdcommon.gcFirmnumber, "", lcSparam_lob);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // As in UpdateReportgenstats, the shared adapter and connection are disposed on
                // every exit, and both fields end up null.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>Fetches the account statistics of the firm for the transaction date</summary>
        /// <param name="tdTransactiondate">Account transaction date provided by user</param>
        /// <param name="loLdcommon"> Instance of common class library to use common variables and methods </param>
        public DataTable Globalmargin(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Kept outside the try so the catch block can log the query text.
            string lcSparam_lob = string.Empty;
            try
            {
                // check for the database connection state
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Not connected to database.";
                    // Null marks failure, while an empty table means no statistics exist for that
                    // firm and date.
                    return null;
                }

                // a 64 bit operating system requires a 64 bit process
                if (Environment.Is64BitOperatingSystem)
                {
                    // The same 64 bit guard as the other methods, returning null.
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Please run in 64 bit mode to get all information about memory.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // get account statistics of the firm for the given date
                lcSparam_lob = string.Empty;
                // distinct drops rows that are identical in every selected column, so duplicate
                // rows come back once.
                lcSparam_lob = "    SELECT distinct\r\n";
                lcSparam_lob += "         a.firmnumber as Firmnumber\r\n";
                lcSparam_lob += "       , a.firmname as Firmname\r\n";
                lcSparam_lob += "       , a.casenumber as Casenumber\r\n";
                lcSparam_lob += "       , a.currency as Currency\r\n";
                lcSparam_lob += "       , a.acctype as Acctype\r\n";
                lcSparam_lob += "       , a.collectionstatus as Collectionstatus\r\n";
                lcSparam_lob += "       , a.sourceacctype as Sourceacctype\r\n";
                // Null amounts come back as 0, so these numeric columns hold no DBNull.
                lcSparam_lob += "       , nvl(a.totalexpenseamt, 0) as Totalexpenseamt\r\n";
                lcSparam_lob += "       ,  nvl(a.totalintamt, 0)  as Totalintamt\r\n";
                lcSparam_lob += "       ,  nvl(a.settlebalance, 0)  as Settlebalance\r\n";
                lcSparam_lob += "       ,  nvl(a.totalowings, 0)  as Totalowings\r\n";
                lcSparam_lob += "       ,  nvl(a.agencyfee, 0)  as Agencyfee\r\n";
                lcSparam_lob += "       ,  nvl(a.disbursementreceipts, 0)  as Disbursementreceipts\r\n";
                lcSparam_lob += "       ,  nvl(a.totaldue, 0)  as Totaldue\r\n";
                lcSparam_lob += "       ,  nvl(a.paymentreceipts, 0)  as Paymentreceipts\r\n";
                lcSparam_lob += "       ,  nvl(a.openingbal, 0)  as Openingbal\r\n";
                lcSparam_lob += "       ,  nvl(a.closingbalance, 0)  as Closingbalance\r\n";
                lcSparam_lob += "       ,  nvl(a.totaloutstanding, 0)  as Totaloutstanding\r\n";
                lcSparam_lob += "       , a.productname as Productname\r\n";
                lcSparam_lob += "       , a.filenumber as Filenumber\r\n";
                lcSparam_lob += "       , a.clientmatterid as Clientmatterid\r\n";
                // Null statement and payment dates are replaced with one fixed literal date, and a
                // null bill number with a single space.
                lcSparam_lob += "       , nvl(a.statementdate, '01-JUNE-9595') as Statementdate\r\n";
                lcSparam_lob += "       , nvl(a.pa_billno, ' ') as Pabillnumber\r\n";
                lcSparam_lob += "       , nvl(a.pa_amount, 0) as Paamount\r\n";
                lcSparam_lob += "       , nvl(a.pa_time, '01-JUNE-9595') as Patime\r\n";
                lcSparam_lob += "       , a.clientid as Clientid\r\n";
                lcSparam_lob += "       , a.clientname as Clientname\r\n";
                lcSparam_lob += "       , a.developername as Developername\r\n";
                lcSparam_lob += "       , a.developeruncode as Developeruncode\r\n";
                lcSparam_lob += "      FROM idmfrmaccountstatistics a\r\n";
                // Filtered by the firm number on the shared instance and by the bound calendar
                // date, the same key Reportstatsdetails uses.
                lcSparam_lob += "      WHERE firmnumber = :firmnumber\r\n";
                lcSparam_lob += "     and transactiondate = :transactiondate";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSparam_lob, loLdcommon.gcConn);
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("firmnumber", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                // As in Reportstatsdetails, the time of day is removed before binding, so only
                // rows stored at midnight of that date match.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("transactiondate", OracleDbType.Date).Value = tdTransactiondate.Date;
                DataTable loDatatable = new DataTable();
                loLdcommon.moDataadapter.Fill(loDatatable);
                loDatatable.TableName = "Dtgenstat";

                // Fill leaves the open connection open, so it is closed here before the table is
                // returned.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lcSparam_lob = null;

                // Clears any error text left on the shared instance by an earlier call.
                loLdcommon.gcErrormessage = "";
                return loDatatable;
            }
            catch (Exception loError)
            {
                string lcSerror = "";
                if (Regex.IsMatch(loError.StackTrace, ".cs:line"))
                {
                    if (Regex.Match(loError.StackTrace, ".cs:line").Index > 0)
                    {
                        // All the text after the first ":line " goes into the message, so the line
                        // number is followed by the rest of the stack trace.
                        lcSerror = loError.StackTrace.Substring(loError.StackTrace.IndexOf(":line ", 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = "Error while viewing Dashboard statistics." + loError.Message + Environment.NewLine +
                                                        "Error occured/Exception Raised in: " + MethodBase.GetCurrentMethod().Name + ", Linenumber : " + lcSerror;

                // The query text is logged with the error, and the user id is passed empty.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage
                                            , loLdcommon.gcFirmnumber, "", lcSparam_lob);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // The adapter and connection are disposed on every exit, so the caller must supply
                // a new open connection for the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
