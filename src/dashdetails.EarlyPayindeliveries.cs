/*
 * Reports a firm's credit sales (pay code '3') invoiced on or before a given date, for
 * early-payment discount figures. It builds one Oracle query that unions two branches and returns
 * the rows in a DataTable, ordered by the early-pay discount. The caller must pass an open
 * connection in loLdcommon.gcConn; this code closes and disposes that connection and the shared
 * adapter, and clears both fields. On failure it returns null and leaves the reason in
 * gcErrormessage.
 */
using System;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using System.Data;
namespace mgmtdashboard
{
    public partial class dashdetails
    {

        public DataTable EarlyPayindeliveries(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon) 
        {
           
            string lcSql = null;
            try
            {
                
                // Returning here still runs the finally block, so even an unopened connection is
                // disposed and gcConn is set to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "connection is not open";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is refused; on a 32-bit OS the check is
                // skipped and the query runs.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    if (!System.Environment.Is64BitProcess)
                    {

                        //' OS is 64 bit
                        loLdcommon.gcErrormessage = "System architecture is 32 bit, please rebuild your app as 64 bit";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                            
                DataTable  dt = new DataTable();
                lcSql = string.Empty;
              
                lcSql += "select * from ( SELECT outs.outstockout_depositamt initateddeposit ,"; // slightly missleadking initateddeposit is a value of the cash amount on invoice

                lcSql += "(OUTS.OUTSTOCKOUT_BALANCE - OUTS.OUTSTOCKOUT_DEPOSITPAID - OUTS.OUTSTOCKOUT_EARLYSETTLEADJ - outs.outstockout_depositamt ) as  realbalance,"; // this seems to be what is remaining on  a credit sales account and the calculation is outstading bal - deposits paid and in some cases a cash amount. 

                // The two branches put their figures in different columns: this branch reports
                // credit payments as 0, and the second branch reports deposit and real balance as
                // 0. UNION matches columns by position, so each branch must keep this column
                // order.
                lcSql += "0 as creditpayreceived,";

                lcSql += "( OUTS.OUTSTOCKOUT_ORIGINALBALANCE - OUTS.OUTSTOCKOUT_DEPOSITPAID - OUTS.OUTSTOCKOUT_EARLYSETTLEADJ ) as credit_earlypaydue,"; //same calc as above but with orig balance insted of balane 

                lcSql += "OUTS.OUTSTOCKOUT_INVOICEDATE invoicedate,";
                lcSql += "OUTS.OUTSTOCKOUT_FIRMNUMBER firmnumber,";
                lcSql += "OUTS.OUTSTOCKOUT_NUMBER sales_number,";
                lcSql += "OUTS.OUTSTOCKOUT_ENTITY entityid,";
                lcSql += "OUTS.OUTSTOCKOUT_BALANCE getstockout_balance,";
                lcSql += "OUTS.OUTSTOCKOUT_DEPOSITPAID getdepositpaid,";
                lcSql += "outs.OUTSTOCKOUT_EARLYSETTLEADJ   getearlysettle_adj,";
                lcSql += "BAS.BASCUST_NAME custname,";
                lcSql += "BAS.BASCUST_ENTITYNUMBER entityno,";
                lcSql += "PLS.PAYTERM_DESC payterm_desc,";
                lcSql += "(outs.outstockout_ticketdisc - outs.outstockout_earlysettleadj) as ticketdiscount ,";
                // The early-pay discount is the total before tax times the pay term's percentage,
                // e.g. 1000 * (2.5/100) = 25.
                lcSql += "outs.outstockout_totalexctax * (PLS.PAYTERM_EARLYDISCPER/100) earlypay_disc ";
                lcSql += "from ldoutstockout outs,";
                lcSql += "ldbascust bas,";
                lcSql += "ldpayterm pls ";


                lcSql += "WHERE BAS.BASCUST_NUMBER = outs.outstockout_entity ";
                lcSql += "AND outs.outstockout_firmnumber = :firmnumber1 ";
                lcSql += " AND PLS.PAYTERM_CODE = outs.outstockout_paytermcode ";
                lcSql += " and  outs.OUTSTOCKOUT_INVOICEDATE <= :transdate1 ";
                // This branch keeps only sales with something still outstanding on both the
                // original-balance figure and the current balance.
                lcSql += " AND ((OUTS.OUTSTOCKOUT_ORIGINALBALANCE - OUTS.OUTSTOCKOUT_DEPOSITPAID - OUTS.OUTSTOCKOUT_EARLYSETTLEADJ ) <> 0)";
                lcSql += " AND (OUTS.OUTSTOCKOUT_BALANCE <> 0)";
                 lcSql += " AND outs.OUTSTOCKOUT_PAICODE = '3' ";
                lcSql += "AND PLS.PAYTERM_PAICODE = '3' ";

                // UNION drops exact duplicate rows. A row from the second branch always has
                // creditpayreceived above 0, while this branch sets it to 0, so a sale matching
                // both branches gives two rows.
                lcSql += "UNION ";

                lcSql += "SELECT 0 initateddeposit, ";
                lcSql += " 0 as realbalance, ";
                // The amount paid so far is the original balance minus the current balance, e.g.
                // 500 - 300 = 200.
                lcSql += "OUTS.OUTSTOCKOUT_ORIGINALBALANCE - OUTS.OUTSTOCKOUT_BALANCE creditpayreceived,";

                lcSql += "(OUTS.OUTSTOCKOUT_ORIGINALBALANCE - OUTS.OUTSTOCKOUT_DEPOSITPAID - OUTS.OUTSTOCKOUT_EARLYSETTLEADJ ) as credit_earlypaydue,"; //same calc as above but with orig balance insted of balane

                lcSql += "OUTS.OUTSTOCKOUT_INVOICEDATE invoicedate,";
                lcSql += "OUTS.OUTSTOCKOUT_FIRMNUMBER firmnumber,";
                lcSql += "OUTS.OUTSTOCKOUT_NUMBER sales_number,";
                lcSql += "OUTS.OUTSTOCKOUT_ENTITY entityid,";

                lcSql += "OUTS.OUTSTOCKOUT_BALANCE getstockout_balance,";
                lcSql += "OUTS.OUTSTOCKOUT_DEPOSITPAID getdepositpaid,";
                lcSql += "outs.OUTSTOCKOUT_EARLYSETTLEADJ   getearlysettle_adj,";

                lcSql += "BAS.BASCUST_NAME custname,";
                lcSql += "BAS.BASCUST_ENTITYNUMBER entityno,";
                lcSql += "PLS.PAYTERM_DESC payterm_desc,";
                lcSql += "(outs.outstockout_ticketdisc - outs.outstockout_earlysettleadj) as ticketdiscount ,";
                lcSql += "outs.outstockout_totalexctax * (PLS.PAYTERM_EARLYDISCPER/100) earlypay_disc ";
                lcSql += "from ldoutstockout outs,";
                lcSql += "ldbascust bas,";
                lcSql += "ldpayterm pls ";


                lcSql += "WHERE BAS.BASCUST_NUMBER = outs.outstockout_entity ";
                lcSql += "AND outs.outstockout_firmnumber = :firmnumber2 ";
                lcSql += "AND PLS.PAYTERM_CODE = outs.outstockout_paytermcode ";
                lcSql += " and  outs.OUTSTOCKOUT_INVOICEDATE <= :transdate2 ";
                // This branch keeps only sales with some payment received and with a ticket
                // discount, net of the early-settle adjustment, of zero.
                lcSql += "AND OUTS.OUTSTOCKOUT_ORIGINALBALANCE - OUTS.OUTSTOCKOUT_BALANCE > 0 ";
                lcSql += " AND (outs.outstockout_ticketdisc - outs.outstockout_earlysettleadj) = 0 ";
                 lcSql += " AND outs.OUTSTOCKOUT_PAICODE = '3' ";
            lcSql += "AND PLS.PAYTERM_PAICODE = '3' ";
                lcSql += " ) t ";
                // The ordering applies to the combined rows of the derived table t, not to each
                // branch alone.
                lcSql += " order by earlypay_disc ";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // Parameters bind by name. Each placeholder name appears once, so the firm number
                // and the date are each added twice, under the names used by each branch.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("firmnumber1", loLdcommon.gcFirmnumber));
                // The date is sent as midnight of the given day. An invoice date with a later time
                // on that same day fails the <= test.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("transdate1", OracleDbType.Date).Value = tdTransactiondate.Date;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("firmnumber2", loLdcommon.gcFirmnumber));
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("transdate2", OracleDbType.Date).Value = tdTransactiondate.Date;
                loLdcommon.moDataadapter.Fill(dt);

                lcSql= null;

                // Closing here is followed by Dispose in the finally block. On success the
                // DataTable already holds the rows, so it stays usable.
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return dt;
            }
            catch (Exception ex)
            {
                string errorline = string.Empty;
                // The text after "linenumber" in the stack trace is kept as the error location; 10
                // is that word's length. A match at index 0 is ignored and leaves errorline empty.
                if ((System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "linenumber")))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "linenumber").Index > 0)
                    {
                        errorline = ex.StackTrace.Substring(ex.StackTrace.IndexOf("linenumber", 0) + 10);
                    }
                }
                loLdcommon.gcErrormessage = "Error in procedure when calling  " + ex.Message + System.Environment.NewLine + "Error in : " + MethodBase.GetCurrentMethod().Name + "  :  " + errorline;
                // The SQL text is logged with the error. It is null only if the failure happened
                // after the rows were read and the text was cleared.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // This block runs on every path, including the early returns. Because gcConn is
                // always set to null, the caller must assign and open a new connection before
                // calling any method that uses it.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null) loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }


        }





    }
}
