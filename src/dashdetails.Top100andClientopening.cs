/*
 * Runs four read-only Oracle queries for a dashboard and returns each result as a DataTable, or
 * null when something fails, in which case gcErrormessage holds the reason. Every method borrows
 * the open connection in loLdcommon.gcConn and checks it and the process bitness. It binds the
 * firm number and date, plus the financial year for the first three, fills a new table through the
 * shared moDataadapter slot and closes the connection. In finally it disposes both adapter and
 * connection and sets them to null, so the caller must put a freshly opened connection in gcConn
 * before each call. Three methods list vouchers posted on one calendar day; Clientopening splits
 * sub-ledger balances up to that day into debit and credit columns.
 */
using System;
using System.Data;
using Ldcommon;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns acttransaction vouchers for the current firm whose voucher time falls on
        /// tdTransactiondate's calendar day and whose payment mode is an active external payment
        /// mode; the query returns all matching rows and puts no cap on the count.
        /// </summary>
        public DataTable Top100payment(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string lcsqlstring = null;
            try
            {
                // The connection must already be open. This early return skips the close below,
                // but the finally block still disposes gcConn and sets it to null.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection Error !!!";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is turned away; on a 32-bit OS, or in a
                // 64-bit process, execution continues.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Server does not support running 64 bit Processes";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // The table stays empty with zero rows if nothing matches; it is never null on the
                // success path.
                DataTable temptable = new DataTable();
                lcsqlstring = "";
                lcsqlstring += " select a.vouchernumber,t.vouchertypecode,t.vouchertypename vouchertype,";
                lcsqlstring += "  a.chequenumber,a.chequedate,";
                lcsqlstring += "  a.portalcode,p.portalname,a.narration,";
                lcsqlstring += "  a.drglcode,d.glname drglname,d.glgroupcode drglcodegroupcode,dg.glgroupname drglgroupname,a.drsubleglcode,a.drsubleadjtype,";
                lcsqlstring += "  ds.subleglname drsubleglname,a.drccode,dc.costcentername drcostcentername,a.transactionyear,a.transactionmonth,";
                lcsqlstring += "  a.voucheramount,a.drbillnumber vbillnumber,a.drbilldate vbilldate,a.chequeamount,0 vindex,";
                lcsqlstring += "  a.receiptautonumber,sd.stationname drstationname,sd.parentstationcode drparentstationcode,sdp.stationname drparentstationname";
                lcsqlstring += "  from acttransaction a  ";
                // All lookups are left joins, so a transaction whose GL, group, sub-ledger, cost
                // centre, voucher type, portal or station row is missing still appears, with null
                // name columns.
                lcsqlstring += "  left outer join actglmaster d on d.firmnumber = a.firmnumber and d.glcode = a.drglcode ";
                lcsqlstring += "  left outer join actglgroup dg on dg.firmnumber = a.firmnumber and dg.glgroupcode = d.glgroupcode  ";
                lcsqlstring += "  left outer join actsubleglmaster ds on ds.firmnumber = a.firmnumber and ds.subleglcode = a.drsubleglcode and ds.glcode = a.drglcode";
                lcsqlstring += "  left outer join actcostcentermaster dc on dc.firmnumber = a.firmnumber and dc.costcentercode = a.drccode ";
                lcsqlstring += "  left outer join actvouchertype t on t.firmnumber = a.firmnumber and t.vouchertypecode = a.vouchertypecode and t.vmodulecode = a.moduleactcode ";
                lcsqlstring += "  left outer join actportalmaster p on p.firmnumber = a.firmnumber  and  p.portalcode = a.portalcode";
                // Only active stations match; for an inactive station the row is kept and the
                // station columns come back null.
                lcsqlstring += "  left outer join stationmaster sd on sd.firmnumber=a.firmnumber and sd.stationcode= a.drstationCode  and sd.isactive=1";
                // The parent station is looked up under firm 1 whatever the transaction's firm is.
                lcsqlstring += "  left outer join stationmaster sdp on sdp.firmnumber=1 and sdp.stationcode= sd.parentstationcode";
                // trunc strips the time of day from vouchertime, so any time on that date matches
                // the midnight value bound from tdTransactiondate.Date.
                lcsqlstring = lcsqlstring + "  where a.firmnumber = :firmnumber  and  trunc(a.vouchertime) = :transactiondate";
                // The <= test also admits rows from earlier financial years, not just
                // gnFinancialyear.
                lcsqlstring = lcsqlstring + "  and  a.financialyear <= :financialyear";

                lcsqlstring += "  and  a.PAYMENTMODECODE in (select PaymentTransMapCode from setup.External_PaymentModes where Active=1)";
                lcsqlstring += "  order by t.vouchertypecode desc,a.chequedate,a.chequenumber,a.vouchernumber";
                OracleCommand loCommand = new OracleCommand(lcsqlstring, loLdcommon.gcConn);
                // ODP.NET binds by position unless BindByName is set; with it the :firmnumber,
                // :transactiondate and :financialyear placeholders match these parameters by name,
                // so the order they are added in does not matter.
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                loCommand.Parameters.Add(new OracleParameter("transactiondate", tdTransactiondate.Date));
                loCommand.Parameters.Add(new OracleParameter("financialyear", loLdcommon.gnFinancialyear));
                // The adapter is kept on the shared object so the finally block can dispose it on
                // every exit path.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);

                // Fill leaves an already open connection open, which is why the method closes it
                // explicitly afterwards.
                loLdcommon.moDataadapter.Fill(temptable);
                temptable.TableName = "temptable";

                lcsqlstring = null;
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return temptable;
            }
            catch (Exception ex)
            {
                string errorlinenum = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line"))
                {
                    int ind = System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line").Index;
                    if (ind > 0)
                    {
                        errorlinenum = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }
                loLdcommon.gcErrormessage = " Error Message !!  " + ex.Message + System.Environment.NewLine + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + ".cs :  on  " + System.Reflection.MethodBase.GetCurrentMethod().Name + "    Near Line Number    :  " + errorlinenum;
                // lcsqlstring still holds the full query text here unless the failure came after
                // it was set to null, so the log receives the SQL that was run.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcsqlstring);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early null returns. After this gcConn is
                // null, so a second call on the same object without a new connection fails at the
                // first State check.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Same flow and columns as Top100payment, but it keeps vouchers whose receipt mode is an
        /// active external receipt mode.
        /// </summary>
        public DataTable Top100receipt(DateTime tdTransactiondate,ldclasslibrary loLdcommon)
        {
            string lcsqlstring = null;
            try
            {
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection Error !!!";
                    return null;
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Server does not support running 64 bit Processes";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                
                DataTable temptable = new DataTable();
                lcsqlstring = "";
                lcsqlstring += " select a.vouchernumber,t.vouchertypecode,t.vouchertypename vouchertype,";
                lcsqlstring += "  a.chequenumber,a.chequedate,";
                lcsqlstring += "  a.portalcode,p.portalname,a.narration,a.drglcode,d.glname drglname,d.glgroupcode drglcodegroupcode,dg.glgroupname drglgroupname,a.drsubleglcode,a.drsubleadjtype,";
                lcsqlstring += "  ds.subleglname drsubleglname,a.drccode,dc.costcentername drcostcentername,a.transactionyear,a.transactionmonth,";
                lcsqlstring += "  a.voucheramount,a.drbillnumber vbillnumber,a.drbilldate vbilldate,a.chequeamount,0 vindex,";
                lcsqlstring += "  a.receiptautonumber,sd.stationname drstationname,sd.parentstationcode drparentstationcode,sdp.stationname drparentstationname";
                lcsqlstring += "  from acttransaction a  ";
                lcsqlstring += "  left outer join actglmaster d on d.firmnumber = a.firmnumber and d.glcode = a.drglcode ";
                lcsqlstring += "  left outer join actglgroup dg on dg.firmnumber = a.firmnumber and dg.glgroupcode = d.glgroupcode  ";
                lcsqlstring += "  left outer join actsubleglmaster ds on ds.firmnumber = a.firmnumber and ds.subleglcode = a.drsubleglcode and ds.glcode = a.drglcode";
                lcsqlstring += "  left outer join actcostcentermaster dc on dc.firmnumber = a.firmnumber and dc.costcentercode = a.drccode ";
                lcsqlstring += "  left outer join actvouchertype t on t.firmnumber = a.firmnumber and t.vouchertypecode = a.vouchertypecode and t.vmodulecode = a.moduleactcode ";
                lcsqlstring += "  left outer join actportalmaster p on p.firmnumber = a.firmnumber  and  p.portalcode = a.portalcode";
                // Unlike the payment query, this station join has no isactive filter, so inactive
                // stations still supply names here.
                lcsqlstring += "  left outer join stationmaster sd on sd.firmnumber=a.firmnumber and sd.stationcode= a.drstationCode ";
                lcsqlstring += "  left outer join stationmaster sdp on sdp.firmnumber=1 and sdp.stationcode= sd.parentstationcode";
                lcsqlstring = lcsqlstring + "  where a.firmnumber = :firmnumber  and  trunc(a.vouchertime) = :transactiondate";
                lcsqlstring = lcsqlstring + "  and  a.financialyear <= :financialyear";

                // The filter runs on RECEIPTMODECODE against SETUP.External_ReceiptModes, where
                // the payment query uses PAYMENTMODECODE against External_PaymentModes.
                lcsqlstring += "  and  a.RECEIPTMODECODE in(select receiptTransmapcode from SETUP.External_ReceiptModes where active=1)";
                lcsqlstring += "  order by  t.vouchertypecode desc,a.chequedate,a.chequenumber,a.vouchernumber";
                OracleCommand loCommand = new OracleCommand(lcsqlstring, loLdcommon.gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                loCommand.Parameters.Add(new OracleParameter("transactiondate", tdTransactiondate.Date));
                loCommand.Parameters.Add(new OracleParameter("financialyear", loLdcommon.gnFinancialyear));
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);

                loLdcommon.moDataadapter.Fill(temptable);
                temptable.TableName = "temptable";

                lcsqlstring = null;
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return temptable;
            }
            catch (Exception ex)
            {
                string errorlinenum = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line"))
                {
                    int ind = System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line").Index;
                    if (ind > 0)
                    {
                        errorlinenum = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }
                loLdcommon.gcErrormessage = " Error Message !!  " + ex.Message + System.Environment.NewLine + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + ".cs :  on  " + System.Reflection.MethodBase.GetCurrentMethod().Name + "    Near Line Number    :  " + errorlinenum;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcsqlstring);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Lists sub-ledger adjustment rows from Actsubleadjustment posted on the given day, with
        /// both debit and credit side names. The bitness check is folded into one condition here,
        /// but it gives the same result as in the other methods.
        /// </summary>
        public DataTable Top100manualcredit(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string lcsqlstring = null;
            try
            {
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection Error !!!";
                    return null;
                }

                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Server does not support running 64 bit Processes";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                
                
                DataTable temptable = new DataTable();
                lcsqlstring = "";
                lcsqlstring += " select Sl.Vouchernumber,t.Vouchertypecode,t.Vouchertypename VOUCHERTYPE,Sl.Chequenumber,Sl.Chequedate,";
                // DrsubleglAmount, CrsubleglAmount and Voucheramount are each the sum of the row's
                // credit and debit sub-ledger amounts. With debit 0 and credit 500, all three
                // columns read 500.
                lcsqlstring += "  Sl.Portalcode,p.Portalname,Sl.Narration,Sl.Drglcode,Gl.Glname drglname,sl.Drsubleglcode,(Sl.Crsubleglamount+Sl.DrsubleglAmount) DrsubleglAmount,sc.subleglname DRSUBLEGLNAME,";
                lcsqlstring += "  Sl.Crglcode,gg.Glname crglname,sl.Crsubleglcode,(Sl.Drsubleglamount+Sl.Crsubleglamount) CrsubleglAmount,cr.subleglname CRSUBLEGLNAME,";
                lcsqlstring += "  Sl.Drccode,Dc.Costcentername drcostcentername,Sl.Crccode,cs.Costcentername crcostcentername,Sl.Sublactcode SUBLACCOUNTCODE,su.Actdetailname SUBLACCOUNTNAME,Sl.Transactionyear,Sl.Transactionmonth,";
                lcsqlstring += "  (Sl.Crsubleglamount+Sl.DrsubleglAmount) Voucheramount,Sl.Subbillnumber Vbillnumber,sl.subbilldate Vbilldate";
                // Voucher type is an inner join here, so an adjustment without a matching type for
                // its firm, code and module is dropped from the result rather than shown with
                // nulls.
                lcsqlstring += "  From Actsubleadjustment Sl  Inner Join Actvouchertype t On t.Firmnumber = sl.Firmnumber And t.Vouchertypecode = Sl.Vouchertypecode And t.Vmodulecode = Sl.Moduleactcode";
                lcsqlstring += "  Left Join Actglmaster gl On gl.Firmnumber=sl.Firmnumber And Gl.Glcode = Sl.Drglcode";
                lcsqlstring += "  Left Join Actglgroup cg On cg.Firmnumber = Sl.Firmnumber And cg.Glgroupcode = Gl.Glgroupcode";
                lcsqlstring += "  Left Join Actglgroup Dg On Dg.Firmnumber = Sl.Firmnumber And Dg.Glgroupcode = Gl.Glgroupcode";
                // Gl resolves the debit GL name and Gg the credit GL name; sc/cr and Dc/cs do the
                // same for sub-ledgers and cost centres.
                lcsqlstring += "  Left Join Actglmaster Gg On Gg.Firmnumber = Sl.Firmnumber And Gg.Glcode = Sl.Crglcode";
                lcsqlstring += "  Left Join Actsubleglmaster sc on sc.firmnumber = sl.firmnumber and sc.subleglcode = Sl.Drsubleglcode and sc.Glcode = Sl.Drglcode";
                lcsqlstring += "  Left Join Actsubleglmaster cr on cr.firmnumber = sl.firmnumber and cr.subleglcode = Sl.Crsubleglcode and cr.Glcode = Sl.Crglcode";
                lcsqlstring += "  Left Join Actcostcentermaster Dc On Dc.Firmnumber = Sl.Firmnumber And Dc.Costcentercode = Sl.Drccode";
                lcsqlstring += "  Left Join Actcostcentermaster cs On cs.Firmnumber = Sl.Firmnumber And cs.Costcentercode = Sl.Crccode";
                lcsqlstring += "  Left Join Actglsubleaccount su On su.Firmnumber = sl.Firmnumber And Su.Glsubactcode = Sl.Sublactcode";
                lcsqlstring += "  Left Join Actportalmaster p on p.firmnumber=sl.firmnumber  And  p.portalcode=sl.portalcode";
                lcsqlstring = lcsqlstring + " Where Sl.Firmnumber = :firmnumber";
                lcsqlstring = lcsqlstring + " And Trunc(Sl.Vouchertime) = :transactiondate";
                lcsqlstring = lcsqlstring + " And Sl.Financialyear <= :financialyear";
                // The unqualified Chequedate and Chequenumber can only come from Sl, since no
                // joined table selects those columns.
                lcsqlstring = lcsqlstring + " Order By t.Vouchertypecode Desc,Chequedate,Chequenumber,Sl.Vouchernumber";
                OracleCommand loCommand = new OracleCommand(lcsqlstring, loLdcommon.gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                loCommand.Parameters.Add(new OracleParameter("transactiondate", tdTransactiondate.Date));
                loCommand.Parameters.Add(new OracleParameter("financialyear", loLdcommon.gnFinancialyear));
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);

                loLdcommon.moDataadapter.Fill(temptable);
                temptable.TableName = "temptable";

                lcsqlstring = null;
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return temptable;
            }
            catch (Exception ex)
            {
                string errorlinenum = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line"))
                {
                    int ind = System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line").Index;
                    if (ind > 0)
                    {
                        errorlinenum = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }
                loLdcommon.gcErrormessage = " Error Message !!  " + ex.Message + System.Environment.NewLine + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + ".cs :  on  " + System.Reflection.MethodBase.GetCurrentMethod().Name + "    Near Line Number    :  " + errorlinenum;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcsqlstring);
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        /// <summary>
        /// Returns opening positions for every sub-ledger balance row of the current firm whose
        /// organizationonlytypecode is 'EM' and whose transactiondate is on or before the given
        /// date. This method checks bitness before the connection state, the reverse of the other
        /// three.
        /// </summary>
        public DataTable Clientopening(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string lcsqlstring = string.Empty;
            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Server does not support running 64 bit Processes";
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection Error !!!";
                    return null;
                }
              

                 // Advance net = (partialadvance - cramount) - (dramount + droadjustment), with
                 // each term passed through icnvl with 0. A negative net goes to advancedebit as
                 // its absolute value, a positive net goes to advancecredit, and zero puts 0 in
                 // both. For example 1000, 200, 300, 100 gives 800 - 400 = 400, so advancecredit
                 // is 400 and advancedebit is 0.
                 lcsqlstring = " SELECT  case when ((icnvl(a.partialadvance, 0) - icnvl(a.cramount, 0)) - (icnvl(a.dramount, 0) + icnvl(a.droadjustment, 0)))< 0 then ABS((icnvl(a.partialadvance, 0) - icnvl(a.cramount, 0)) - (icnvl(a.dramount, 0) + icnvl(a.droadjustment, 0))) else 0 end advancedebit ,";
                 lcsqlstring += "  case when ((icnvl(a.partialadvance, 0) - icnvl(a.cramount, 0)) - (icnvl(a.dramount, 0) + icnvl(a.droadjustment, 0)))> 0 then (((icnvl(a.partialadvance, 0) - icnvl(a.cramount, 0))-(icnvl(a.dramount, 0) + icnvl(a.droadjustment, 0))))else 0 end  advancecredit,a.sublcode,a.subleglcode, sl.subleglname,";

                 // The same split is applied to procboopeningamount - droamount. For example 250 -
                 // 400 = -150 gives boopeningdebit 150 and boopeningcredit 0.
                 lcsqlstring += "  case when  (ICNVL(a.procboopeningamount,0)-ICNVL(a.droamount,0)) < 0 then (ABS(ICNVL(a.procboopeningamount,0)-ICNVL(a.droamount,0))) else 0 end boopeningdebit,";
                 lcsqlstring += "  case when  (ICNVL(a.procboopeningamount,0)-ICNVL(a.droamount,0)) > 0 then (((ICNVL(a.procboopeningamount,0)-ICNVL(a.droamount,0)))) else 0 end boopeningcredit";

                 lcsqlstring += "  from actsubleglbalance a ";
                 // The name comes from the left-joined master row matched on the debit GL and
                 // sub-ledger codes; sublcode and subleglcode are returned straight from the
                 // balance row.
                 lcsqlstring += "  left outer join actsubleglmaster sl on sl.firmnumber=a.firmnumber and sl.glcode=a.drglcode and sl.subleglcode=a.drsubleglcode ";
                 lcsqlstring += "  where a.firmnumber = :firmnumber and  a.organizationonlytypecode='EM'";
                 // transactiondate is compared without trunc against midnight of the given date,
                 // so if the column carries a time of day, rows later than midnight on that date
                 // fall outside.
                 lcsqlstring += "  and  a.transactiondate <= :transactiondate";
                
                OracleCommand loCommand = new OracleCommand(lcsqlstring, loLdcommon.gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                // Only two parameters are bound; this query has no financial year filter.
                loCommand.Parameters.Add(new OracleParameter("transactiondate", tdTransactiondate.Date));
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);

                DataTable temptable = new DataTable();
                loLdcommon.moDataadapter.Fill(temptable);
                // On success gcErrormessage is set to a row-count string such as "Row Count : 12",
                // so a non-empty message does not by itself mean failure here.
                loLdcommon.gcErrormessage = "Row Count : " + temptable.Rows.Count.ToString();               

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcsqlstring = null;
                return temptable;
            }
            catch (Exception ex)
            {
                // Conversion.Val reads the leading number and stops at the first character it
                // cannot parse. "42\r\n at Y" becomes 42, and text without leading digits becomes
                // 0.
                int errorlinenum = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line"))
                {
                   if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line").Index > 0)
                    {
                        errorlinenum = (int)Conversion.Val(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5));
                    }
                }
                loLdcommon.gcErrormessage = " Error Message !!  " + ex.Message + System.Environment.NewLine + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + ".cs :  on  " + System.Reflection.MethodBase.GetCurrentMethod().Name + "    Near Line Number    :  " + errorlinenum.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // This log call passes a fixed label in place of the method name, and passes the
                // firm number and the user id joined directly to the login IP address.
                loLdcommon.WriteToErrorLog("Error while save Payment !...", ex.StackTrace,loLdcommon.gcErrormessage , loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcsqlstring);
                return null;
            }
            finally
            {
                // As in the other methods, the connection is disposed and cleared even after a
                // successful return.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }        
    }
}
