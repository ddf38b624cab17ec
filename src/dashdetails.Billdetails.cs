/*
 * Runs three date-filtered Oracle reports for the management dashboard and returns each result as
 * a DataTable named after the method that built it. Each method takes the day to report on and a
 * shared ldclasslibrary object that holds an open connection, the firm number, a data adapter slot
 * and the error-message field. The flow is the same in all three: check the connection, refuse to
 * run in a 32-bit process on a 64-bit OS, build the SQL, bind named parameters, fill a table, and
 * set gcErrormessage to "SUCCESS" or to an error text. Every exit path runs the finally block,
 * which disposes the connection and sets it to null, so the caller must supply a fresh open
 * connection for each call. Stampdetails and Sttdetails send identical query text and differ only
 * in the table name and the error-log tag.
 */
using System;
using System.Reflection;
using System.Data;
using System.Globalization;
using Oracle.ManagedDataAccess.Client;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        //Returns the Billsdetails based on the transaction date.
        public DataTable Billprocessdetails(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass the SQL text built so far to
            // the error log.
            string strsql = string.Empty;
            // The finally block runs even on the early returns below, so the connection is
            // disposed and set to null whether the method succeeds, refuses or fails.
            try
            {
                //Check the condition to proceed only if connection is open.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // On this path the method returns null and gcErrormessage holds the reason;
                    // the caller tells this apart from success by the message text.
                    loLdcommon.gcErrormessage = "Invalid Connection to the database";
                    return null;
                }
                // Check if we are running in a 64 bit operating system.
                if (Environment.Is64BitOperatingSystem)
                {
                    // Check to see if we are running in a 64 bit process.
                    if (Environment.Is64BitProcess == false)
                    {
                        // We are running in 32 bit mode.
                        loLdcommon.gcErrormessage = "Incorrect Configuration: Please configure the application to run under 64bit mode";
                        // The connection is only closed here; the finally block still disposes it
                        // and sets it to null afterwards.
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        // On a 32-bit operating system both checks are skipped and the query runs.
                        return null;
                    }
                }

                strsql = string.Empty;
                strsql = strsql + " select ";
                strsql = strsql + " b.BillnumberId as IDBBillsNo,";
                strsql = strsql + " a.firmName as FirmName,";
                // Status rules, traced in order: for billingType 'Bills', a non-draft bill that is
                // not on hold gives the text 'NULL', a non-draft bill on hold gives 'OnHold', and
                // a draft bill gives 'Billed'. For other types, a name ending in 'InEstimate' or
                // equal to 'InBill' gives 'Estimate', then non-draft 'ToBill' gives 'Credit',
                // non-draft 'ToEstimate' gives 'Invoice', any draft gives 'Batch', and anything
                // left gives 'NULL'. 'NULL' is a string literal, not a SQL null.
                strsql = strsql + " CASE WHEN BI.billingType='Bills' THEN ";
                strsql = strsql + "      CASE WHEN(B.draftbilled='F') THEN ";
                strsql = strsql + "          CASE WHEN(b.hold = 'F') THEN 'NULL' ELSE 'OnHold' END ";
                strsql = strsql + "          ELSE 'Billed' END ";
                strsql = strsql + "ELSE ";
                strsql = strsql + "      CASE WHEN BI.billingType like '%InEstimate' OR BI.BillingType='InBill' THEN 'Estimate' ELSE ";
                strsql = strsql + "                                                    CASE WHEN BI.billingtype = 'ToBill' AND B.draftBilled = 'F' THEN 'Credit' ELSE ";
                strsql = strsql + "                                                                   CASE WHEN ";
                strsql = strsql + "                                                                             BI.billingtype = 'ToEstimate' AND B.draftBilled = 'F' THEN 'Invoice' ELSE(CASE WHEN B.draftBilled = 'T' THEN 'Batch' ELSE 'NULL' ";
                strsql = strsql + "                                                                             END) ";
                strsql = strsql + "                                                                   END ";
                strsql = strsql + "                                                    END ";
                strsql = strsql + "END END AS IDBStatus,  ";
                strsql = strsql + " b.PrintDate,b.updatedTs, ";
                // The CASE has no ELSE, so UENID is the bill's author only when draftbilled is
                // 'F'; for draft bills the column is null.
                strsql = strsql + " CASE WHEN B.draftbilled ='F' THEN NVL( (select  B.authorId from dual),'') End  AS UENID";
                strsql = strsql + " from BillNumbers b,Bills bi,Firm a ";
                strsql = strsql + " where a.FIRMNUMBER = b.firmid";
                strsql = strsql + " and a.FIRMNUMBER > 0 ";
                strsql = strsql + " and b.BillnumberId > '0'";
                strsql = strsql + " and b.BillnumberID = bi.BILLNUMBERID ";
                strsql = strsql + " and b.FIRMID = bi.FIRMID ";
                // Trunc strips the time from the column, so any row updated at any time on the
                // requested calendar day matches.
                strsql = strsql + " and Trunc(B.updatedTs) = to_date(:transactiondate, 'mm/dd/yyyy')";
                // The second branch selects the same columns but matches on the Bills modification
                // time instead of the BillNumbers update time. UNION ALL keeps duplicates, so a
                // bill whose two timestamps both fall on the requested day appears twice.
                strsql = strsql + " Union all ";
                strsql = strsql + " select ";
                strsql = strsql + " b.BillnumberId as IDBBillsNo,";
                strsql = strsql + " a.firmName as FirmName,";
                strsql = strsql + " CASE WHEN BI.billingType='Bills' THEN ";
                strsql = strsql + "      CASE WHEN(B.draftbilled='F') THEN ";
                strsql = strsql + "          CASE WHEN(b.hold = 'F') THEN 'NULL' ELSE 'OnHold' END ";
                strsql = strsql + "          ELSE 'Billed' END ";
                strsql = strsql + "ELSE ";
                strsql = strsql + "      CASE WHEN BI.billingType like '%InEstimate' OR BI.BillingType='InBill' THEN 'Estimate' ELSE ";
                strsql = strsql + "                                                    CASE WHEN BI.billingtype = 'ToBill' AND B.draftBilled = 'F' THEN 'Credit' ELSE ";
                strsql = strsql + "                                                                   CASE WHEN ";
                strsql = strsql + "                                                                             BI.billingtype = 'ToEstimate' AND B.draftBilled = 'F' THEN 'Invoice' ELSE(CASE WHEN B.draftBilled = 'T' THEN 'Batch' ELSE 'NULL' ";
                strsql = strsql + "                                                                             END) ";
                strsql = strsql + "                                                                   END ";
                strsql = strsql + "                                                    END ";
                strsql = strsql + "END END AS IDBStatus,  ";
                strsql = strsql + " b.PrintDate,b.updatedTs, ";
                strsql = strsql + " CASE WHEN B.draftbilled ='F' THEN NVL( (select  B.authorId from dual),'') End  AS UENID";
                strsql = strsql + " from BillNumbers b,Bills bi,Firm a ";
                strsql = strsql + " where a.FIRMNUMBER = b.firmid";
                strsql = strsql + " and a.FIRMNUMBER > 0 ";
                strsql = strsql + " and b.BillnumberId > '0'";
                strsql = strsql + " and b.BillnumberID = bi.BILLNUMBERID ";
                strsql = strsql + " and b.FIRMID = bi.FIRMID ";
                strsql = strsql + " and Trunc(bi.TL_MODIFIED_TS) = to_date(:transactiondate, 'mm/dd/yyyy')";
                OracleCommand loCommand = new OracleCommand(strsql, loLdcommon.gcConn);
                // The same placeholder appears more than once in the text; ODP.NET binds by
                // position unless BindByName is set, so the single named parameter would not fill
                // every occurrence without this line.
                loCommand.BindByName = true;
                // The invariant-culture "MM/dd/yyyy" pattern matches the 'mm/dd/yyyy' mask in
                // to_date; the time of day in tdTransactiondate is dropped, so only its date
                // matters.
                loCommand.Parameters.Add("transactiondate", OracleDbType.Varchar2).Value = tdTransactiondate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                // The adapter is kept on the shared object rather than in a local so the finally
                // block can dispose it on every path.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                DataTable dt = new DataTable();
                // The connection is already open, so Fill uses it as is, and the explicit Close
                // below is still needed.
                loLdcommon.moDataadapter.Fill(dt);
                dt.TableName = "Billprocessdetails";
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                strsql = null;
                // Callers check this exact text to know the returned table is valid; an empty
                // table with "SUCCESS" means no rows matched.
                loLdcommon.gcErrormessage = "SUCCESS";
                return dt;
            }
            catch (Exception exc_Error)
            {
                string str_Err_LineNumber = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(exc_Error.StackTrace, @":line\s\d*$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(exc_Error.StackTrace, @":line\s\d*$").Index > 0)
                        str_Err_LineNumber = exc_Error.StackTrace.Substring(exc_Error.StackTrace.IndexOf("line", 0) + 5);
                }
                loLdcommon.gcErrormessage = "Error trace: " + exc_Error.Message + Environment.NewLine + "In Method: " + MethodBase.GetCurrentMethod().Name + "Error Line#: " + str_Err_LineNumber;
                // The log receives the firm number and the SQL text, which is still the full query
                // if the failure came during binding or Fill.
                loLdcommon.WriteToErrorLog("DASHBOARD-MGMT-BILLSPROCESSDETAILS", exc_Error.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "(mgmtdashboard-LDWebServices.ASMX.CS)", strsql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // The null-conditional covers exits before an adapter was created, such as the
                // connection-state and 64-bit checks.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        //Returns the Stampdetails based on the transaction date.
        public DataTable Stampdetails(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can log the query text.
            string strsql = string.Empty;
            try
            {
                //Check the condition to proceed only if connection is open.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Invalid Connection to the database";
                    return null;
                }
                // Check if we are running in a 64 bit operating system.
                if (Environment.Is64BitOperatingSystem)
                {
                    // Check to see if we are running in a 64 bit process.
                    if (Environment.Is64BitProcess == false)
                    {
                        // We are running in 32 bit mode.
                        loLdcommon.gcErrormessage = "Incorrect Configuration: Please configure the application to run under 64bit mode";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                strsql = string.Empty;
                // The outer query tags every row from the derived table f with IDBStatus 'STAMP'.
                // The stamp, comments, price, quantity, discount and id columns are constant
                // blanks or zeros, so only the two dates carry data.
                strsql = strsql + " select 'STAMP' as IDBStatus,stamp,comments,stampprice,stt_quantity,stt_pricediscountpercent,stampBillingDate,stt_id,stt_updateddate from (";
                // Stamp and bill_misc_fees are joined only on BillnumberId and contribute no
                // columns, so they just require a matching stamp row for the firm and at least one
                // misc-fee row. DISTINCT collapses the duplicate rows that several matches would
                // produce.
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                strsql = strsql + " from bills b,stamp s,bill_misc_fees t ,trustinvoices bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                // The firm number binds as text and is compared with stamp.firmid; it constrains
                // only the four STAMP branches, not the two STT branches after the derived table.
                strsql = strsql + " and :firmnumber = s.firmid";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.billingtype IN('Bills','InBills') ";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.BillnumberId=bi.BillnumberId";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.bill_stamp_date) = to_date(:transactiondate, 'mm/dd/yyyy')";
                strsql = strsql + " union all";
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                strsql = strsql + " from bills b,stamp s,bill_misc_fees t ,trustinvoices bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                // The (+) marks trustinvoices as the optional side of an Oracle outer join, so
                // this branch keeps bills that have no trust invoice, with a null stt_updateddate.
                // The first branch uses an inner join and matches on the stamp date instead of the
                // bill modification time.
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " and :firmnumber = s.firmid";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.billingtype IN('Bills','InBills') ";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.TL_MODIFIED_TS) = to_date(:transactiondate, 'mm/dd/yyyy')";
                strsql = strsql + " union all";
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                // These two branches repeat the first pair against the _active tables and apply no
                // billingtype filter.
                strsql = strsql + " from bills_active b,stamp s,bill_misc_fees t ,trustinvoices_active bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                strsql = strsql + " and :firmnumber = s.firmid";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.BillnumberId=bi.BillnumberId";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.bill_stamp_date) = to_date(:transactiondate, 'mm/dd/yyyy')";
                strsql = strsql + " union all";
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                strsql = strsql + " from bills_active b,stamp s,bill_misc_fees t ,trustinvoices_active bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                strsql = strsql + " and :firmnumber = s.firmid";                
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.TL_MODIFIED_TS) = to_date(:transactiondate, 'mm/dd/yyyy')";
                // The derived table must be aliased f before the STT branches are appended with
                // UNION ALL. Every branch must keep the same nine columns in the same order.
                strsql = strsql + "  )f";
                strsql = strsql + " union all";
                // STT rows come from bill_misc_fees rows of the two listed type ids, tagged 'STT'
                // in both IDBStatus and stamp, with stt_id taken from the joined tables.
                strsql = strsql + " select 'STT' as IDBStatus,'STT' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date stampBillingDate,stt_id as stt_id,bi.xdate as stt_updateddate ";
                strsql = strsql + " from bills b,bill_misc_fees g,trustinvoices bi";
                strsql = strsql + " where b.billnumberid=g.billnumberid";
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " AND b.billingtype IN('Bills','InBills') ";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and (g.bmf_type_id=1 OR g.bmf_type_id=18) ";
                // STT rows are matched on the trust invoice date, not on the stamp date or the
                // bill modification time used by the STAMP branches.
                strsql = strsql + " and Trunc(bi.xdate) =to_date(:transactiondate, 'mm/dd/yyyy') ";
                strsql = strsql + " union all";
                // This branch reads bills joined with trustinvoices_active and, unlike the branch
                // above, has no billingtype filter.
                strsql = strsql + " select 'STT' as IDBStatus,'STT' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date stampBillingDate,stt_id as stt_id,bi.xdate as stt_updateddate ";
                strsql = strsql + " from bills b,bill_misc_fees g,trustinvoices_active bi";
                strsql = strsql + " where b.billnumberid=g.billnumberid";
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and (g.bmf_type_id=1 OR g.bmf_type_id=18) ";
                strsql = strsql + " and Trunc(bi.xdate) =to_date(:transactiondate, 'mm/dd/yyyy') ";

                OracleCommand loCommand = new OracleCommand(strsql, loLdcommon.gcConn);
                loCommand.BindByName = true;
                // A null firm number is sent as an empty string rather than left unbound.
                loCommand.Parameters.Add("firmnumber", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber ?? string.Empty;
                loCommand.Parameters.Add("transactiondate", OracleDbType.Varchar2).Value = tdTransactiondate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                DataTable dt = new DataTable();
                loLdcommon.moDataadapter.Fill(dt);
                // The table name identifies the result when it is combined with the other
                // dashboard tables.
                dt.TableName = "Stampdetails";
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                strsql = null;
                loLdcommon.gcErrormessage = "SUCCESS";
                // Returned only after the connection is closed; the finally block then disposes it
                // and clears the shared fields.
                return dt;
            }
            catch (Exception exc_Error)
            {
                string str_Err_LineNumber = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(exc_Error.StackTrace, @":line\s\d*$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(exc_Error.StackTrace, @":line\s\d*$").Index > 0)
                        str_Err_LineNumber = exc_Error.StackTrace.Substring(exc_Error.StackTrace.IndexOf("line", 0) + 5);
                }
                loLdcommon.gcErrormessage = "Error trace: " + exc_Error.Message + Environment.NewLine + "In Method: " + MethodBase.GetCurrentMethod().Name + "Error Line#: " + str_Err_LineNumber;
                // The log tag identifies this method in the error log; the other two methods use
                // their own tags.
                loLdcommon.WriteToErrorLog("DASHBOARD-MGMT-STAMPDETAILS", exc_Error.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "(mgmtdashboard-LDWebServices.ASMX.CS)", strsql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // After this block the shared object has no connection or adapter, so a second
                // call on the same object fails unless a new open connection is assigned first.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        //Returns the Sttdetails based on the transaction date.
        public DataTable Sttdetails(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            string strsql = string.Empty;
            try
            {
                //Check the condition to proceed only if connection is open.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Invalid Connection to the database";
                    return null;
                }
                // Check if we are running in a 64 bit operating system.
                if (Environment.Is64BitOperatingSystem)
                {
                    // Check to see if we are running in a 64 bit process.
                    if (Environment.Is64BitProcess == false)
                    {
                        // We are running in 32 bit mode.
                        loLdcommon.gcErrormessage = "Incorrect Configuration: Please configure the application to run under 64bit mode";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                strsql = string.Empty;
                // The query text, parameters and filters are identical to those in Stampdetails,
                // so the returned rows are the same; the result differs only in its table name and
                // in the log tag used on failure.
                strsql = strsql + " select 'STAMP' as IDBStatus,stamp,comments,stampprice,stt_quantity,stt_pricediscountpercent,stampBillingDate,stt_id,stt_updateddate from (";
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                strsql = strsql + " from bills b,stamp s,bill_misc_fees t ,trustinvoices bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                strsql = strsql + " and :firmnumber = s.firmid";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.billingtype IN('Bills','InBills') ";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.BillnumberId=bi.BillnumberId";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.bill_stamp_date) = to_date(:transactiondate, 'mm/dd/yyyy')";
                strsql = strsql + " union all";
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                strsql = strsql + " from bills b,stamp s,bill_misc_fees t ,trustinvoices bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                strsql = strsql + " and :firmnumber = s.firmid";
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.billingtype IN('Bills','InBills') ";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.TL_MODIFIED_TS) = to_date(:transactiondate, 'mm/dd/yyyy')";
                strsql = strsql + " union all";
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                strsql = strsql + " from bills_active b,stamp s,bill_misc_fees t ,trustinvoices_active bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                strsql = strsql + " and :firmnumber = s.firmid";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.BillnumberId=bi.BillnumberId";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.bill_stamp_date) = to_date(:transactiondate, 'mm/dd/yyyy')";
                strsql = strsql + " union all";
                strsql = strsql + " select distinct '' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date as stampBillingDate,0 as stt_id,bi.xdate as stt_updateddate";
                strsql = strsql + " from bills_active b,stamp s,bill_misc_fees t ,trustinvoices_active bi";
                strsql = strsql + " where b.BillnumberId = s.BillnumberId";
                strsql = strsql + " and :firmnumber = s.firmid";
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " and b.BillnumberId=t.BillnumberId";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and Trunc(b.TL_MODIFIED_TS) = to_date(:transactiondate, 'mm/dd/yyyy')";
                strsql = strsql + "  )f";
                strsql = strsql + " union all";
                strsql = strsql + " select 'STT' as IDBStatus,'STT' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date stampBillingDate,stt_id as stt_id,bi.xdate as stt_updateddate ";
                strsql = strsql + " from bills b,bill_misc_fees g,trustinvoices bi";
                strsql = strsql + " where b.billnumberid=g.billnumberid";
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " AND b.billingtype IN('Bills','InBills') ";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and (g.bmf_type_id=1 OR g.bmf_type_id=18) ";
                strsql = strsql + " and Trunc(bi.xdate) =to_date(:transactiondate, 'mm/dd/yyyy') ";
                strsql = strsql + " union all";
                strsql = strsql + " select 'STT' as IDBStatus,'STT' as stamp,'' as comments,0 as stampprice,0 as stt_quantity,0 as stt_pricediscountpercent,b.bill_stamp_date stampBillingDate,stt_id as stt_id,bi.xdate as stt_updateddate ";
                strsql = strsql + " from bills_active b,bill_misc_fees g,trustinvoices_active bi";
                strsql = strsql + " where b.billnumberid=g.billnumberid";
                strsql = strsql + " AND b.BillnumberId = bi.BillnumberId(+)";
                strsql = strsql + " AND b.DraftBilled = 'F' ";
                strsql = strsql + " AND b.BATCH_ID IS NULL ";
                strsql = strsql + " and b.hold='F'";
                strsql = strsql + " and (g.bmf_type_id=1 OR g.bmf_type_id=18) ";
                strsql = strsql + " and Trunc(bi.xdate) =to_date(:transactiondate, 'mm/dd/yyyy') ";

                OracleCommand loCommand = new OracleCommand(strsql, loLdcommon.gcConn);
                loCommand.BindByName = true;
                // Bound the same way as in Stampdetails: a null firm number becomes an empty
                // string, and BindByName is needed because the placeholder occurs four times.
                loCommand.Parameters.Add("firmnumber", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber ?? string.Empty;
                loCommand.Parameters.Add("transactiondate", OracleDbType.Varchar2).Value = tdTransactiondate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                DataTable dt = new DataTable();
                loLdcommon.moDataadapter.Fill(dt);
                // Callers tell this result apart from the Stampdetails table by this name.
                dt.TableName = "Sttdetails";
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                strsql = null;
                loLdcommon.gcErrormessage = "SUCCESS";
                return dt;
            }
            catch (Exception exc_Error)
            {
                string str_Err_LineNumber = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(exc_Error.StackTrace, @":line\s\d*$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(exc_Error.StackTrace, @":line\s\d*$").Index > 0)
                        str_Err_LineNumber = exc_Error.StackTrace.Substring(exc_Error.StackTrace.IndexOf("line", 0) + 5);
                }
                loLdcommon.gcErrormessage = "Error trace: " + exc_Error.Message + Environment.NewLine + "In Method: " + MethodBase.GetCurrentMethod().Name + "Error Line#: " + str_Err_LineNumber;
                // On failure the message and full SQL text go to the error log under this method's
                // tag before null is returned.
                loLdcommon.WriteToErrorLog("DASHBOARD-MGMT-STTDETAILS", exc_Error.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "(mgmtdashboard-LDWebServices.ASMX.CS)", strsql);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // As in the other two methods, the connection and adapter are disposed and cleared
                // on every exit, including the early null returns.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
