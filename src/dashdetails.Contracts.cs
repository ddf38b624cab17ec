/*
 * Pulls two management-dashboard result sets from Oracle into named DataTables: a grouped contract
 * reserve summary and a markup set. Both methods read the open connection and firm number from the
 * shared ldclasslibrary object. They refuse to run as a 32-bit process on a 64-bit OS, then fill a
 * table through an OracleDataAdapter with the date and firm bound by name. On failure they return
 * null and leave text in gcErrormessage. Each call disposes and nulls both the adapter and the
 * connection, so the caller must set a fresh open gcConn before every call.
 */
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// To get mgmt contract details
        /// </summary>
        public DataTable Contractdetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string lcSqlstatement = string.Empty;
            // Every early return below still passes through the finally block, so even a refused
            // call leaves gcConn disposed and null.
            try
            {
                //To check connection
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection String not defined";
                    return null;
                }
                // Only a 32-bit process on a 64-bit OS is refused; any other combination goes on
                // to the query.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Server is 64 bit architecture";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                lcSqlstatement = string.Empty;

                // Rows are grouped by daily reserve, and Remaining_Days divides the group's summed
                // balance by its summed daily reserve. For example, two rows with daily reserve
                // 100 and balances 300 and 500 give 800 / 200 = 4. A zero divisor makes Oracle
                // raise an error, which ends in the catch block and a null result. The subquery
                // keeps only owners found in fir_owner_vw with the same business line and
                // transaction code.
                lcSqlstatement = lcSqlstatement + "select PT.RESERVE_DAILY_RESERVE,sum(PT.FIN_RESERVE_BALANCE) Reserve_Balance,"
                                                + "(sum(PT.FIN_RESERVE_BALANCE)/SUM(RESERVE_DAILY_RESERVE))Remaining_Days "
                                                + "from pt_owner_contract_vw pt "
                                                + "where PT.CLIENT_NO = '021000401'"
                                                 + "and PT.TRANSACTION_DATE = :tdTransactiondate "
                                                 + "and PT.FIRM_NO = :lcFirmnumber "
                                                 + "and PT.owner_no in (select f.owner_no from fir_owner_vw f  "
                                                 + "where  PT.business_line = F.business_line  "
                                                 + "and PT.transaction_code = F.TRANSACTION_CODE) "
                                                + "group by RESERVE_DAILY_RESERVE";


                OracleDataAdapter loDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                // ODP.NET binds by position by default; binding by name lets the Add calls below
                // match the placeholders whatever their order.
                loDataadapter.SelectCommand.BindByName = true;
                // Only the calendar day is sent, at midnight, so the equality matches rows whose
                // TRANSACTION_DATE is that day at midnight.
                loDataadapter.SelectCommand.Parameters.Add("tdTransactiondate", OracleDbType.Date).Value = tdTransactiondate.Date;
                // A null firm number goes out as DBNull, and FIRM_NO = NULL is never true in SQL,
                // so the table comes back empty rather than failing.
                loDataadapter.SelectCommand.Parameters.Add("lcFirmnumber", OracleDbType.Varchar2).Value = (object)loLdcommon.gcFirmnumber ?? DBNull.Value;
                // Kept on the shared object so the finally block can dispose it on every exit
                // path.
                loLdcommon.moDataadapter = loDataadapter;
                DataTable loContracttbl = new DataTable();
                loLdcommon.moDataadapter.Fill(loContracttbl);
                loContracttbl.TableName = "tspaccount";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlstatement = null;
                // On success gcErrormessage holds a procedure label, so a non-empty message does
                // not mean failure; a null return does.
                loLdcommon.gcErrormessage = "******************************Procedure Name               :MgmtContractDetails******";
                return loContracttbl;
            }
            catch (Exception ex)
            {
                string MatchStr = string.Empty;
                // Line text is taken only when "at TASPROD" occurs in the trace but not at its
                // very start.
                if (Regex.IsMatch(ex.StackTrace, "at TASPROD"))
                {
                    if (Regex.Match(ex.StackTrace, "at TASPROD").Index > 0)
                    {
                        // Adding 6 skips "at TAS", so MatchStr keeps everything from "PROD" to the
                        // end of the trace.
                        MatchStr = ex.StackTrace.Substring(ex.StackTrace.IndexOf("at TASPROD", 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = "********************************************Error Message   : " + ex.Message + Environment.NewLine + "******************************Procedure Name               : " + MethodBase.GetCurrentMethod().Name + "******************************Line No                      :" + MatchStr;
                // The logged SQL is whatever had been built when the exception hit, which is empty
                // if the failure came before the statement was assembled.
                loLdcommon.WriteToErrorLog("Error Message   : ", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "&BtnClick_MgmtDashboard", lcSqlstatement);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early null ones, and leaves gcConn null
                // for any later call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// To get mgmt MTF markup details
        /// </summary>
        public DataTable MtfMarkup(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Follows the same flow as Contractdetails; only the statement text and the table name
            // differ.
            string lcSqlstatement = string.Empty;
            try
            {
                //To check connection
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection String not defined";
                    return null;
                }
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Server is 64 bit architecture";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                lcSqlstatement = string.Empty;

                // The bind names spliced in here must match the parameter names added below
                // exactly, because binding is by name.
                lcSqlstatement = lcSqlstatement + "MTF_MARKUP_SELECT "
                                                + "MTF_MARKUP_DATE_FILTER :tdTransactiondate "
                                                + "MTF_MARKUP_FIRM_FILTER :lcFirmnumber "
                                                + "MTF_MARKUP_GROUPING";

                OracleDataAdapter loDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                loDataadapter.SelectCommand.BindByName = true;
                loDataadapter.SelectCommand.Parameters.Add("tdTransactiondate", OracleDbType.Date).Value = tdTransactiondate.Date;
                loDataadapter.SelectCommand.Parameters.Add("lcFirmnumber", OracleDbType.Varchar2).Value = (object)loLdcommon.gcFirmnumber ?? DBNull.Value;
                loLdcommon.moDataadapter = loDataadapter;
                DataTable loMarkuptbl = new DataTable();
                loLdcommon.moDataadapter.Fill(loMarkuptbl);
                // The name "mtfmarkup" lets callers tell this result apart from the "tspaccount"
                // table.
                loMarkuptbl.TableName = "mtfmarkup";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlstatement = null;
                loLdcommon.gcErrormessage = "******************************Procedure Name               :MgmtContractDetails******";
                return loMarkuptbl;
            }
            catch (Exception ex)
            {
                string MatchStr = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, "at TASPROD"))
                {
                    if (Regex.Match(ex.StackTrace, "at TASPROD").Index > 0)
                    {
                        MatchStr = ex.StackTrace.Substring(ex.StackTrace.IndexOf("at TASPROD", 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = "********************************************Error Message   : " + ex.Message + Environment.NewLine + "******************************Procedure Name               : " + MethodBase.GetCurrentMethod().Name + "******************************Line No                      :" + MatchStr;
                loLdcommon.WriteToErrorLog("Error Message   : ", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "&BtnClick_MgmtDashboard", lcSqlstatement);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // As in Contractdetails, the connection is disposed and cleared even after an
                // early return, so the next call needs a new open connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
