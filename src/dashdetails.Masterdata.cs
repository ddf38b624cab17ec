/*
 * Runs four read-only Oracle queries for a dashboard over the transfer detail table
 * bcs_acc_trf_dtl_t, each returning a named DataTable, or null on failure. Each method takes an
 * ldclasslibrary whose gcConn the caller must already have opened. The method checks that
 * connection and the process bitness, builds the SQL by string concatenation and fills a table
 * through the shared moDataadapter field. On success it sets gcErrormessage to the success code;
 * on failure it sets an error text, writes the error log and returns null. Every path ends in a
 * finally block that disposes the adapter and the connection and sets gcConn to null, so the
 * caller must supply a newly opened connection before each call.
 */
using System;
using System.Data;
using Ldcommon;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// For Master Dashboard Module for settled/unsettled position
        /// </summary>
        public DataTable Masterdatadetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass the SQL text built so far to
            // the error log.
            string lcselectstring = string.Empty;
            try
            {
                // The method never opens the connection itself, so a closed one is refused. The
                // finally block still runs on this early return, so gcConn is disposed and set to
                // null here too.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen;
                    return null;
                }
                // A 32-bit process on a 64-bit OS is refused with its own error code. Unlike the
                // closed-connection case, the connection is open here and is closed before
                // returning.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen64Bit;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // The final query joins an aggregated position set (alias accd) to a set of ISIN
                // and short-name pairs (alias accd_isin).
                lcselectstring = string.Empty;
                lcselectstring = lcselectstring + " Select ";
                lcselectstring = lcselectstring + " accd.accd_com_cd,";
                lcselectstring = lcselectstring + " accd.accd_accpt_no, ";
                lcselectstring = lcselectstring + " accd.accd_com_cd, ";
                lcselectstring = lcselectstring + " accd.accd_accpt_no, ";
                lcselectstring = lcselectstring + " accd.accd_lst_tableid, ";
                lcselectstring = lcselectstring + " accd.accd_row_id, ";
                lcselectstring = lcselectstring + " accd.accd_rec_id, ";
                lcselectstring = lcselectstring + " accd.accd_bo_accid, ";
                lcselectstring = lcselectstring + " accd.accd_sub_acc,";
                lcselectstring = lcselectstring + " accd.accd_sb_type, ";
                lcselectstring = lcselectstring + " accd.accd_isin,";
                lcselectstring = lcselectstring + " accd.accd_dptype, ";
                lcselectstring = lcselectstring + " accd_isin.accd_short_name accd_short_name, ";
                lcselectstring = lcselectstring + " accd.ACCD_SETTLED_QTY, ";
                lcselectstring = lcselectstring + " accd.ACCD_UNSETTLED_QTY ";
                lcselectstring = lcselectstring + " FROM ";
                // The inner query reads the pledge transfers of one firm on one day and sums their
                // signed quantities for each grouping key.
                lcselectstring = lcselectstring + " (SELECT ";
                lcselectstring = lcselectstring + " ACCD_TRF_CD  ,";
                lcselectstring = lcselectstring + " ACCD_COM_CD  ,";
                lcselectstring = lcselectstring + " ACCD_ACCPT_NO  ,";
                lcselectstring = lcselectstring + " ACCD_BO_ACCID,";
                lcselectstring = lcselectstring + " ACCD_SUB_ACC  ,";
                lcselectstring = lcselectstring + " ACCD_isin,";
                lcselectstring = lcselectstring + " ACCD_SB_TYPE  ,";
                // NVL turns a null source table id into 'x', and DECODE maps 'x' to 0, so rows
                // with no source table add nothing. Both named pledge tables, and any other
                // non-null id through the DECODE default, add the signed quantity: +qty when
                // Accd_Trans_Typ is 'D', otherwise -qty. Because accd_trans_typ is a grouping
                // column, every row in a group has the same sign. Example: two 'D' rows of 100 and
                // 50 give 150; two rows of 100 and 50 with another type give -150.
                lcselectstring = lcselectstring + " SUM(DECODE(NVL(ACCD_LST_TABLEID,'x'),'BCS_FIRM_TRF_PLDGREPLMNT_T', (CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'BCS_FIRM_TRF_GIVE_PLDGREL_T',(CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'x' ,0,/*Pldge Real Time*/ (CASE WHEN Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END))) ACCD_SETTLED_QTY,";
                lcselectstring = lcselectstring + " SUM(DECODE(NVL(ACCD_LST_TABLEID,'x'),'BCS_FIRM_TRF_PLDGREPLMNT_T', (CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'BCS_FIRM_TRF_GIVE_PLDGREL_T',(CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'x' ,0,/*Pldge Real Time*/ (CASE WHEN Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END))) ACCD_UNSETTLED_QTY ,";
                lcselectstring = lcselectstring + " ACCD_LST_TABLEID, ";
                lcselectstring = lcselectstring + " ACCD_ROW_ID, ";
                lcselectstring = lcselectstring + " ACCD_REC_ID, ";
                lcselectstring = lcselectstring + " accd_dptype, ";
                lcselectstring = lcselectstring + " accd_trans_typ ";
                lcselectstring = lcselectstring + " FROM bcs_acc_trf_dtl_t ";
                // The :firmno placeholder appears three times in this query. All three are filled
                // from the single parameter added below.
                lcselectstring = lcselectstring + " WHERE accd_com_cd                           = :firmno";
                // The date is formatted with globals.gsInputDateformat and parsed back with the
                // same mask, so the value round-trips. trunc drops the time of day from the
                // column, so a row with any time on that date matches.
                lcselectstring = lcselectstring + " AND trunc(Accd_Trd_Rct_Dt)                   = to_date('" + tdTransactiondate.ToString(globals.gsInputDateformat) + "','" + globals.gsInputDateformat + "')";
                // The wildcards on both sides match PLG anywhere in the transfer code.
                lcselectstring = lcselectstring + " and ACCD_TRF_CD LIKE '%PLG%'";
                // ACCD_ROW_ID, ACCD_REC_ID and the table id are grouping columns, so the sum only
                // merges rows that share all of those values.
                lcselectstring = lcselectstring + " GROUP BY ";
                lcselectstring = lcselectstring + " ACCD_TRF_CD  ,";
                lcselectstring = lcselectstring + " ACCD_COM_CD  ,";
                lcselectstring = lcselectstring + " ACCD_ACCPT_NO  ,";
                lcselectstring = lcselectstring + " ACCD_BO_ACCID,";
                lcselectstring = lcselectstring + " ACCD_SUB_ACC  ,";
                lcselectstring = lcselectstring + " ACCD_isin,";
                lcselectstring = lcselectstring + " ACCD_SB_TYPE  ,";
                lcselectstring = lcselectstring + " ACCD_LST_TABLEID, ";
                lcselectstring = lcselectstring + " ACCD_ROW_ID, ";
                lcselectstring = lcselectstring + " ACCD_REC_ID, ";
                lcselectstring = lcselectstring + " accd_dptype, ";
                lcselectstring = lcselectstring + " accd_trans_typ ";
                lcselectstring = lcselectstring + " ) accd ,";
                // Collects distinct ISIN and short-name pairs from the same firm, date and
                // transfer-code filter as the position query.
                lcselectstring = lcselectstring + " (Select distinct ";
                lcselectstring = lcselectstring + " accd_isin, ";
                lcselectstring = lcselectstring + " accd_short_name ";
                lcselectstring = lcselectstring + " FROM ";
                lcselectstring = lcselectstring + " (SELECT *  ";
                lcselectstring = lcselectstring + " FROM BCS_ACC_TRF_DTL_T ";
                lcselectstring = lcselectstring + " WHERE accd_com_cd                            = :firmno";
                lcselectstring = lcselectstring + " AND trunc(Accd_Trd_Rct_Dt)                   = to_date('" + tdTransactiondate.ToString(globals.gsInputDateformat) + "','" + globals.gsInputDateformat + "')";
                lcselectstring = lcselectstring + " and ACCD_TRF_CD LIKE '%PLG%') accd_a";
                // Master rows for the firm with accp_isin_prms = 'Y' and an effective date on or
                // before the requested day.
                lcselectstring = lcselectstring + " ,( select ";
                lcselectstring = lcselectstring + " ACCP_BROKER_NO,ACCP_STOCK_NM,accp_isin ";
                lcselectstring = lcselectstring + " from BCS_ACCPT_T ";
                lcselectstring = lcselectstring + " where accp_firm_no = :firmno";
                lcselectstring = lcselectstring + " and trunc(accp_eff_dt) <= to_date('" + tdTransactiondate.ToString(globals.gsInputDateformat) + "','" + globals.gsInputDateformat + "')";
                lcselectstring = lcselectstring + "  and accp_isin_prms = 'Y' ";
                lcselectstring = lcselectstring + " )accd_b";
                lcselectstring = lcselectstring + " WHere ";
                // Oracle's (+) makes accd_b the optional side of the join, so a transfer row with
                // no matching master row is still kept.
                lcselectstring = lcselectstring + " accd_a.accd_isin = accd_b.accp_isin(+) ";
                lcselectstring = lcselectstring + " and  accd_a.accd_sub_acc = accd_b.accp_broker_no(+) ";
                lcselectstring = lcselectstring + " ) accd_isin";
                lcselectstring = lcselectstring + " WHERE ";
                // This is an inner join on ISIN alone. The name subquery is distinct, so a position
                // row appears once for each short name of its ISIN, not once per transfer row.
                lcselectstring = lcselectstring + " accd.accd_isin             =accd_isin.accd_isin ";
                // A command object is built here, unlike in the other methods, because this query
                // needs a bind parameter.
                Oracle.ManagedDataAccess.Client.OracleCommand loCommand = new Oracle.ManagedDataAccess.Client.OracleCommand(lcselectstring, loLdcommon.gcConn);
                // ODP.NET binds by position by default. Binding by name lets the one firmno
                // parameter fill all three occurrences of :firmno.
                loCommand.BindByName = true;
                // The firm number comes from the same shared object that holds the connection, and
                // it is also what the error log records.
                loCommand.Parameters.Add("firmno", loLdcommon.gcFirmnumber);
                // The adapter is kept in the shared field so the finally block can dispose it on
                // every path.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loCommand);
                DataTable ldrInputtable = new DataTable();
                // The connection is already open, so Fill runs on it and leaves it open.
                loLdcommon.moDataadapter.Fill(ldrInputtable);
                // The caller tells the result sets apart by this table name.
                ldrInputtable.TableName = "Settled_InputData";
                // The connection is closed here, and the finally block then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                lcselectstring = null;
                // This success code is how the caller knows the call succeeded; every failure path
                // returns null with an error text instead.
                loLdcommon.gcErrormessage = Ldcommon.Events.igSuccess;
                return ldrInputtable;
            }
            catch (Exception ex)
            {
                // Pulls the source line number out of the stack trace for the error message; it
                // stays empty when none is found.
                string strReqLineNo = string.Empty;
                // globals.gsLineNumber is used as a regex pattern in IsMatch and Match, but as a
                // plain substring in IndexOf. A match at index 0 is skipped.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, globals.gsLineNumber))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, globals.gsLineNumber).Index > 0)
                    {
                        // Takes the rest of the trace starting six characters after the marker.
                        // Example: if the marker starts at index 40, the text from index 46 to the
                        // end is kept.
                        strReqLineNo = ex.StackTrace.Substring(ex.StackTrace.IndexOf(globals.gsLineNumber, 0) + 6);
                    }
                }
                // Builds the message from the global prefixes, the exception message, this
                // method's name found by reflection, and the extracted line text.
                loLdcommon.gcErrormessage = globals.gsLdclasslib + ex.Message + Environment.NewLine + globals.gsSourceClass + System.Reflection.MethodBase.GetCurrentMethod().Name + globals.gsLine + strReqLineNo;
                // Logs the stack trace, the composed message, the firm number and the SQL text. If
                // the failure came during Fill, the SQL text is the complete query.
                loLdcommon.WriteToErrorLog(globals.gsclassErrlog, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, globals.gsLibName, lcselectstring);
                // Closed here; the finally block then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // Runs after every return, including the two early exits, the success path and the
                // catch. The null-conditional call covers paths where no adapter was assigned.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The caller's connection is always disposed and detached, so the ldclasslibrary
                // cannot be reused until a new open connection is assigned.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// For Master Dashboard Module for settled/unsettled position
        /// </summary>
        public DataTable Masternonsettledatadetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Kept outside the try for the same reason as in Masterdatadetails, so the catch can
            // log the SQL.
            string lcselectstring = string.Empty;
            try
            {
                // Same connection and bitness checks as Masterdatadetails. The finally block
                // disposes the connection even on these early returns.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen;
                    return null;
                }
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen64Bit;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // This query has no firm or date condition, so it sums pledge transfers over the
                // whole table.
                lcselectstring = string.Empty;
                lcselectstring = lcselectstring + " Select ";
                lcselectstring = lcselectstring + " accd_a.accd_isin,";
                lcselectstring = lcselectstring + " accd_short_name,";
                lcselectstring = lcselectstring + " ACCD_SUB_ACC,";
                lcselectstring = lcselectstring + " accd_short_name, ";
                lcselectstring = lcselectstring + " ACCD_SETTLED_QTY, ";
                lcselectstring = lcselectstring + " ACCD_UNSETTLED_QTY ";
                lcselectstring = lcselectstring + " FROM ";
                // The grouping and signed-sum rules are the same as the position subquery of
                // Masterdatadetails, including 0 for rows whose source table id is null.
                lcselectstring = lcselectstring + " (SELECT ";
                lcselectstring = lcselectstring + " ACCD_TRF_CD  ,";
                lcselectstring = lcselectstring + " ACCD_COM_CD  ,";
                lcselectstring = lcselectstring + " ACCD_ACCPT_NO  ,";
                lcselectstring = lcselectstring + " ACCD_BO_ACCID,";
                lcselectstring = lcselectstring + " ACCD_SUB_ACC  ,";
                lcselectstring = lcselectstring + " ACCD_isin,";
                lcselectstring = lcselectstring + " ACCD_SB_TYPE  ,";
                lcselectstring = lcselectstring + " SUM(DECODE(NVL(ACCD_LST_TABLEID,'x'),'BCS_FIRM_TRF_PLDGREPLMNT_T', (CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'BCS_FIRM_TRF_GIVE_PLDGREL_T',(CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'x' ,0,/*Pldge Real Time*/ (CASE WHEN Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END))) ACCD_SETTLED_QTY,";
                lcselectstring = lcselectstring + " SUM(DECODE(NVL(ACCD_LST_TABLEID,'x'),'BCS_FIRM_TRF_PLDGREPLMNT_T', (CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'BCS_FIRM_TRF_GIVE_PLDGREL_T',(CASE WHEN  Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END)/*Pledge Debit*/,'x' ,0,/*Pldge Real Time*/ (CASE WHEN Accd_Trans_Typ='D' THEN accd_trf_qty ELSE -1 * accd_trf_qty END))) ACCD_UNSETTLED_QTY ,";
                lcselectstring = lcselectstring + " ACCD_LST_TABLEID, ";
                lcselectstring = lcselectstring + " ACCD_ROW_ID, ";
                lcselectstring = lcselectstring + " ACCD_REC_ID, ";
                lcselectstring = lcselectstring + " accd_dptype, ";
                lcselectstring = lcselectstring + " accd_trans_typ ";
                lcselectstring = lcselectstring + " FROM bcs_acc_trf_dtl_t ";
                // The only filter is a transfer code containing PLG.
                lcselectstring = lcselectstring + " WHERE ACCD_TRF_CD LIKE '%PLG%'";
                lcselectstring = lcselectstring + " GROUP BY ";
                lcselectstring = lcselectstring + " ACCD_TRF_CD  ,";
                lcselectstring = lcselectstring + " ACCD_COM_CD  ,";
                lcselectstring = lcselectstring + " ACCD_ACCPT_NO  ,";
                lcselectstring = lcselectstring + " ACCD_BO_ACCID,";
                lcselectstring = lcselectstring + " ACCD_SUB_ACC  ,";
                lcselectstring = lcselectstring + " ACCD_isin,";
                lcselectstring = lcselectstring + " ACCD_SB_TYPE  ,";
                lcselectstring = lcselectstring + " ACCD_LST_TABLEID, ";
                lcselectstring = lcselectstring + " ACCD_ROW_ID, ";
                lcselectstring = lcselectstring + " ACCD_REC_ID, ";
                lcselectstring = lcselectstring + " accd_dptype, ";
                lcselectstring = lcselectstring + " accd_trans_typ ";
                lcselectstring = lcselectstring + " ) accd_a";
                // Builds distinct ISIN and short-name pairs taken from all transfer rows. It keeps
                // only ISINs that match at least one master row.
                lcselectstring = lcselectstring + " ,( SELECT DISTINCT accd_isin ";
                lcselectstring = lcselectstring + " ,accd_short_name ";
                lcselectstring = lcselectstring + " FROM ";
                lcselectstring = lcselectstring + " (SELECT accd_isin,accd_short_name ";
                lcselectstring = lcselectstring + " FROM bcs_acc_trf_dtl_t ";
                lcselectstring = lcselectstring + " ) accd_a ,";
                lcselectstring = lcselectstring + " (SELECT accp_caf_cd  ,";
                lcselectstring = lcselectstring + " accp_isin,";
                lcselectstring = lcselectstring + " accp_group,";
                lcselectstring = lcselectstring + " Accp_inst_cd,";
                lcselectstring = lcselectstring + " ACCP_BROKER_NO,";
                lcselectstring = lcselectstring + " ACCP_STOCK_NM,";
                lcselectstring = lcselectstring + " accp_isin_prms";
                lcselectstring = lcselectstring + " FROM";
                // Groups master rows on every selected column except the effective date. Rows that
                // differ only in date collapse into one, with MAX giving the latest date.
                lcselectstring = lcselectstring + " (SELECT accp_caf_cd ,";
                lcselectstring = lcselectstring + " accp_isin,";
                lcselectstring = lcselectstring + " accp_group,";
                lcselectstring = lcselectstring + " Accp_inst_cd,";
                lcselectstring = lcselectstring + " ACCP_BROKER_NO,";
                lcselectstring = lcselectstring + " ACCP_STOCK_NM,";
                lcselectstring = lcselectstring + " accp_isin_prms,";
                lcselectstring = lcselectstring + " MAX(accp_eff_dt) accp_eff_dt";
                lcselectstring = lcselectstring + " FROM bcs_accpt_t";
                // Only master rows flagged 'Y' in accp_isin_prms are considered.
                lcselectstring = lcselectstring + "  WHERE accp_isin_prms ='Y' ";
                lcselectstring = lcselectstring + " GROUP BY ";
                lcselectstring = lcselectstring + " accp_caf_cd ,";
                lcselectstring = lcselectstring + " accp_isin,";
                lcselectstring = lcselectstring + " accp_group,";
                lcselectstring = lcselectstring + " Accp_inst_cd,";
                lcselectstring = lcselectstring + " ACCP_BROKER_NO,";
                lcselectstring = lcselectstring + " ACCP_STOCK_NM,";
                lcselectstring = lcselectstring + " accp_isin_prms";
                lcselectstring = lcselectstring + " ) accd";
                lcselectstring = lcselectstring + " )accd_b";
                lcselectstring = lcselectstring + " WHERE ";
                // There is no (+) here, so this is an inner join. An ISIN with no flagged master
                // row gets no name, and its grouped rows then drop out of the final join.
                lcselectstring = lcselectstring + " accd_a.accd_isin = accd_b.accp_isin";
                lcselectstring = lcselectstring + " ) accd_b";
                lcselectstring = lcselectstring + " WHERE ";
                // The name subquery is distinct, so the final join on ISIN gives each grouped row
                // once for every short name of its ISIN.
                lcselectstring = lcselectstring + " accd_a.accd_isin = accd_b.accd_isin ";
                // The adapter is built straight from the SQL text, because this query has no bind
                // parameters.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcselectstring, loLdcommon.gcConn);
                DataTable ldrInputtable = new DataTable();
                loLdcommon.moDataadapter.Fill(ldrInputtable);
                // The caller tells this result apart by the table name.
                ldrInputtable.TableName = "Unsettled_InputData";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                lcselectstring = null;
                // The success code is set only after the fill and the close have both succeeded.
                loLdcommon.gcErrormessage = Ldcommon.Events.igSuccess;
                return ldrInputtable;
            }
            catch (Exception ex)
            {
                // Line-number extraction, message format and logging are the same as in
                // Masterdatadetails.
                string strReqLineNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, globals.gsLineNumber))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, globals.gsLineNumber).Index > 0)
                    {
                        strReqLineNo = ex.StackTrace.Substring(ex.StackTrace.IndexOf(globals.gsLineNumber, 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = globals.gsLdclasslib + ex.Message + Environment.NewLine + globals.gsSourceClass + System.Reflection.MethodBase.GetCurrentMethod().Name + globals.gsLine + strReqLineNo;
                loLdcommon.WriteToErrorLog(globals.gsclassErrlog, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, globals.gsLibName, lcselectstring);
                // Closed here; the finally block then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // Same teardown as the other methods: the adapter and the caller's connection are
                // disposed and cleared on every path.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// For Master Dashboard Module for Po details
        /// </summary>
        public DataTable Poadetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Holds the SQL for the error log in the catch block.
            string lcselectstring = string.Empty;
            try
            {
                // Same entry checks as the other methods; an early return still loses the
                // connection in the finally block.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen;
                    return null;
                }
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen64Bit;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // Returns raw transfer rows for one day, with no aggregation and no join.
                lcselectstring = string.Empty;
                lcselectstring = lcselectstring + " SELECT ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_com_cd, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_accpt_no, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_com_cd, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_accpt_no, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_lst_tableid, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_row_id, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_rec_id, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_bo_accid, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_sub_acc,";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_sb_type, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_isin, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_dptype, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_trf_cd, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_short_name,";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.Accd_Trd_Rct_Dt ";
                lcselectstring = lcselectstring + " FROM bcs_acc_trf_dtl_t";
                // A LIKE pattern with no wildcard behaves as equality, so only transfer code
                // exactly 'PO' matches.
                lcselectstring = lcselectstring + " WHERE ACCD_TRF_CD LIKE 'PO'";
                // Filters on the calendar day only, with the same format round-trip as above.
                // There is no firm condition, so rows for every firm on that date are returned.
                lcselectstring = lcselectstring + "   AND trunc(bcs_acc_trf_dtl_t.Accd_Trd_Rct_Dt)                   = to_date('" + tdTransactiondate.ToString(globals.gsInputDateformat) + "','" + globals.gsInputDateformat + "')";
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcselectstring, loLdcommon.gcConn);
                DataTable ldrInputtable = new DataTable();
                loLdcommon.moDataadapter.Fill(ldrInputtable);
                // The caller tells this result apart by the table name.
                ldrInputtable.TableName = "Datawisepodetails";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                lcselectstring = null;
                loLdcommon.gcErrormessage = Ldcommon.Events.igSuccess;
                return ldrInputtable;
            }
            catch (Exception ex)
            {
                // Same line-number extraction and logging as Masterdatadetails.
                string strReqLineNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, globals.gsLineNumber))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, globals.gsLineNumber).Index > 0)
                    {
                        strReqLineNo = ex.StackTrace.Substring(ex.StackTrace.IndexOf(globals.gsLineNumber, 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = globals.gsLdclasslib + ex.Message + Environment.NewLine + globals.gsSourceClass + System.Reflection.MethodBase.GetCurrentMethod().Name + globals.gsLine + strReqLineNo;
                loLdcommon.WriteToErrorLog(globals.gsclassErrlog, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, globals.gsLibName, lcselectstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // The adapter and the caller's connection are disposed and cleared whatever the
                // outcome.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// For Master Dashboard Module for Dynamic Pledge details
        /// </summary>
        public DataTable Pledgedetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Holds the SQL for the error log in the catch block.
            string lcselectstring = string.Empty;
            try
            {
                // Same entry checks as the other methods.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen;
                    return null;
                }
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = Ldcommon.Events.igCnnOpen64Bit;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // Returns raw pledge transfer rows for one day, outer-joined to flagged master
                // rows.
                lcselectstring = string.Empty;
                lcselectstring = lcselectstring + " SELECT ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_com_cd, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_accpt_no, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_com_cd, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_accpt_no, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_lst_tableid, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_row_id, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_rec_id, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_bo_accid, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_sub_acc,";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_sb_type, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_isin, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_dptype, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_trf_cd, ";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.accd_short_name,";
                lcselectstring = lcselectstring + " bcs_acc_trf_dtl_t.Accd_Trd_Rct_Dt ";
                lcselectstring = lcselectstring + " FROM bcs_acc_trf_dtl_t";
                // The master subquery keeps only rows with accp_isin_prms = 'Y'. None of its
                // columns appear in the select list.
                lcselectstring = lcselectstring + " ,( select accp_caf_cd,accp_isin,accp_inst_cd,accp_stock_nm,Accp_Broker_No,tradeaccount ";
                lcselectstring = lcselectstring + " from bcs_accpt_t ";
                lcselectstring = lcselectstring + " where accp_isin_prms='Y' )accc ";
                // The (+) on all three keys (caf code, ISIN, and sub account against broker
                // number) keeps transfer rows with no matching master row. A transfer row is
                // repeated once for each master row that matches all three keys.
                lcselectstring = lcselectstring + " WHERE bcs_acc_trf_dtl_t.Accd_Caf_Cd                            = accc.accp_caf_cd(+)";
                lcselectstring = lcselectstring + " and bcs_acc_trf_dtl_t.accd_isin               = accc.accp_isin(+) ";
                lcselectstring = lcselectstring + " and bcs_acc_trf_dtl_t.accd_sub_acc                                     = accc.Accp_Broker_No(+) ";
                // The date filter uses the same format round-trip as the other methods and has no
                // firm condition.
                lcselectstring = lcselectstring + "   AND trunc(bcs_acc_trf_dtl_t.Accd_Trd_Rct_Dt)                   = to_date('" + tdTransactiondate.ToString(globals.gsInputDateformat) + "','" + globals.gsInputDateformat + "')";
                // Matches transfer codes that start with PLG, which is narrower than the '%PLG%'
                // filter used in the first two methods.
                lcselectstring = lcselectstring + " and accd_trf_cd Like 'PLG%' ";
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcselectstring, loLdcommon.gcConn);
                DataTable ldrInputtable = new DataTable();
                loLdcommon.moDataadapter.Fill(ldrInputtable);
                // The caller tells this result apart by the table name.
                ldrInputtable.TableName = "DynamicPledge";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                lcselectstring = null;
                loLdcommon.gcErrormessage = Ldcommon.Events.igSuccess;
                return ldrInputtable;
            }
            catch (Exception ex)
            {
                // Same line-number extraction and logging as Masterdatadetails.
                string strReqLineNo = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, globals.gsLineNumber))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, globals.gsLineNumber).Index > 0)
                    {
                        strReqLineNo = ex.StackTrace.Substring(ex.StackTrace.IndexOf(globals.gsLineNumber, 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = globals.gsLdclasslib + ex.Message + Environment.NewLine + globals.gsSourceClass + System.Reflection.MethodBase.GetCurrentMethod().Name + globals.gsLine + strReqLineNo;
                loLdcommon.WriteToErrorLog(globals.gsclassErrlog, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, globals.gsLibName, lcselectstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // As in every method here, the finally block leaves gcConn null, so the next call
                // needs a new open connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
