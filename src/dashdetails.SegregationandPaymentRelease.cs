/*
 * Builds two dashboard tables by running fixed Oracle SQL over a caller-supplied open connection
 * held in an ldclasslibrary object, which also carries the data adapter, the status message and
 * the firm and financial-year values. Both methods follow the same sequence: check that the
 * connection is open and that the process is not 32-bit on a 64-bit OS, build the SQL text, fill a
 * DataTable, then report the outcome through gcErrormessage. Every exit, including the early
 * returns, runs a finally block that disposes the adapter and the connection and sets both fields
 * to null. The caller must therefore assign a new open gcConn before each call.
 */
namespace mgmtdashboard
{
	using System;
	using System.Data;
	using Oracle.ManagedDataAccess.Client;
	public partial class dashdetails
	{
		/// <summary>
		/// Returns one row per fixed code combination, each with the count of schedule numbers on
		/// the given transaction date, or null on any failure; gcErrormessage tells which.
		/// </summary>
		public DataTable Segregationstatus(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
		{
			string lcStrsql = string.Empty;
			
			
			try
			{
				// The method never opens the connection itself, so the caller must pass one that
				// is already open.
				if((loLdcommon.gcConn.State != ConnectionState.Open))
				{
					loLdcommon.gcErrormessage = "Failed to connect with database please check the database connectivity and Check Authentication details";
					return null;
				}
				// A 32-bit process on a 64-bit OS stops here with a message and a null result,
				// before any SQL is run.
				if(System.Environment.Is64BitOperatingSystem == true)
				{
					if(System.Environment.Is64BitProcess == false)
					{
						loLdcommon.gcErrormessage = "Please install 64 bit oracle provider to Run this software";
						if((loLdcommon.gcConn.State == ConnectionState.Open))
						{
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}
					
				lcStrsql = string.Empty;
				
				// The derived table x lists the five code combinations the dashboard always shows,
				// one SELECT FROM DUAL per row.
				lcStrsql += " SELECT x.*, ntotalcount FROM ( SELECT 'MA' vBegindate, 'MG' vEnddate,'MH' vFromtransaction,'MI' vTotransaction FROM ";
				lcStrsql += " DUAL UNION ";
				lcStrsql += " SELECT 'MB' vBegindate, 'MG' vEnddate,'MA' vFromtransaction,'MC' vTotransaction FROM ";
				lcStrsql += " DUAL UNION ";
				lcStrsql += " SELECT 'MC' vBegindate, 'MG' vEnddate,'MC' vFromtransaction,'MF' vTotransaction FROM ";
				lcStrsql += " DUAL UNION ";
				lcStrsql += " SELECT 'MD' vBegindate, 'MG' vEnddate,'MD' vFromtransaction,'MH' vTotransaction FROM ";
				lcStrsql += " DUAL UNION ";
				lcStrsql += " SELECT 'ME' vBegindate, 'MG' vEnddate,'ME' vFromtransaction,'MH' vTotransaction FROM ";
				lcStrsql += " DUAL ) x ";
				// The outer join keeps all five rows of x; a combination with no matching group
				// gets a null ntotalcount rather than disappearing.
				lcStrsql += " LEFT OUTER JOIN ";
				lcStrsql += " ( SELECT vBegindate, vEnddate, vFromtransaction, vTotransaction, dTran_date, COUNT(nSchedno) ntotalcount FROM ";
				// Places the ledger transaction date against the allotment window: before
				// dFinal_date gives MA, inclusive between dFinal_date and dTofinal_date gives MB,
				// after dTofinal_date gives MC, and MD when a date is null so no comparison holds.
				lcStrsql += " (SELECT  CASE WHEN tblledgerdetail.dTran_date < TO_DATE(gcallotment.dFinal_date) THEN 'MA' ";
				lcStrsql += " WHEN tblledgerdetail.dTran_date BETWEEN TO_DATE(gcallotment.dFinal_date) ";
				lcStrsql += " AND TO_DATE(gcallotment.dTofinal_date,'dd-Mon-yyyy') THEN 'MB' ";
				lcStrsql += " WHEN tblledgerdetail.dTran_date > TO_DATE(gcallotment.dTofinal_date,'dd-Mon-yyyy') THEN 'MC'  ";
				// vEnddate is ME when a lockout date exists and MF otherwise; vFromtransaction and
				// vTotransaction use the same test, giving MH for a positive nAmfls or a non-zero
				// nDamount, MI for a positive nOprdamt, and null when none applies.
				lcStrsql += " ELSE 'MD' END AS vBegindate, CASE WHEN tblledgerdetail.dLokoutdate is not null THEN 'ME'   ";
				lcStrsql += " WHEN tblledgerdetail.dLokoutdate IS NULL THEN 'MF'  ";
				lcStrsql += " END AS vEnddate,CASE WHEN pscaantt.nAmfls > 0 THEN 'MH' WHEN tblledgerdetail.nDamount <> 0 THEN 'MH'   ";
				lcStrsql += " WHEN TBLCOMMODITYTRANSACTION.nOprdamt > 0 THEN 'MI' END AS vFromtransaction,CASE WHEN pscaantt.nAmfls > 0 THEN 'MH'  ";
				lcStrsql += " WHEN tblledgerdetail.nDamount <> 0 THEN 'MH'  WHEN TBLCOMMODITYTRANSACTION.nOprdamt > 0 THEN 'MI' END AS vTotransaction,  ";
				// Every join is a left join from tblartradersregn, so registrations with no
				// allotment, transaction or ledger row still produce a row with null columns.
				lcStrsql += " TBLCOMMODITYTRANSACTION.nSchedno, tblledgerdetail.dTran_date FROM tblartradersregn LEFT JOIN gcallotment  ON gcallotment.nFirmno = tblartradersregn.nFirmno  ";
				lcStrsql += " LEFT JOIN tblcommoditytransaction ON TBLCOMMODITYTRANSACTION.nSchedno = gcallotment.nSchedulecode  ";
				lcStrsql += " LEFT JOIN tblledgerdetail ON tblledgerdetail.nSchedno = gcallotment.nFirmno AND tblledgerdetail.nPurchtype = 3  "; 
				lcStrsql += " AND tblledgerdetail.nDamount <> 0 LEFT JOIN psc_aan_tt pscaantt ON pscaantt.nFirmno = gcallotment.nFirmno AND gcallotment.nOrdtype = pscaantt.nOrdertype AND pscaantt.nOrdertype = 10  ";
				// The second branch repeats the same logic against gcallotment_main; UNION drops
				// rows identical across both branches, so such a row is counted once.
				lcStrsql += " WHERE (tblcommoditytransaction.nschedtype = 3 or tblcommoditytransaction.nschedtype IS NULL) UNION  ";
				lcStrsql += " SELECT  CASE WHEN tblledgerdetail.dTran_date < TO_DATE(gcallotment_main.dFinal_date) THEN 'MA' ";
				lcStrsql += " WHEN tblledgerdetail.dTran_date BETWEEN TO_DATE(gcallotment_main.dFinal_date) AND TO_DATE(gcallotment_main.dTofinal_date, 'dd-Mon-yyyy') THEN 'MB' ";
				lcStrsql += " WHEN tblledgerdetail.dTran_date > TO_DATE(gcallotment_main.dTofinal_date,'dd-Mon-yyyy') THEN 'MC'  ";
				lcStrsql += " ELSE 'MD' END AS vBegindate, CASE WHEN tblledgerdetail.dLokoutdate is not null THEN 'ME'   ";
				lcStrsql += " WHEN tblledgerdetail.dLokoutdate IS NULL THEN 'MF'  ";
				lcStrsql += " END AS vEnddate, CASE WHEN pscaantt.nAmfls > 0 THEN 'MH'  WHEN tblledgerdetail.nDamount <> 0 THEN 'MH'  ";
				lcStrsql += " WHEN TBLCOMMODITYTRANSACTION.nOprdamt > 0 THEN 'MI' END AS vFromtransaction,CASE WHEN pscaantt.nAmfls > 0 THEN 'MH'  ";
				lcStrsql += " WHEN tblledgerdetail.nDamount <> 0 THEN 'MH' WHEN TBLCOMMODITYTRANSACTION.nOprdamt > 0 THEN 'MI' END AS vTotransaction, ";
				lcStrsql += " TBLCOMMODITYTRANSACTION.nSchedno, tblledgerdetail.dTran_date FROM tblartradersregn LEFT JOIN gcallotment_main  ON gcallotment_main.nFirmno  = tblartradersregn.nFirmno  ";
				lcStrsql += " LEFT JOIN tblcommoditytransaction ON TBLCOMMODITYTRANSACTION.nSchedno = gcallotment_main.nSchedulecode  ";
				lcStrsql += " LEFT JOIN tblledgerdetail ON tblledgerdetail.nSchedno = gcallotment_main.nFirmno AND tblledgerdetail.nPurchtype = 3  ";
				lcStrsql += " AND tblledgerdetail.nDamount <> 0 LEFT JOIN psc_aan_tt pscaantt  ";
				lcStrsql += " ON pscaantt.nFirmno = gcallotment_main.nFirmno AND gcallotment_main.nOrdtype = pscaantt.nOrdertype AND pscaantt.nOrdertype = 10 ";
				// COUNT(nSchedno) skips rows whose schedule number is null, so a group can exist
				// with a count of zero.
				lcStrsql += " WHERE (tblcommoditytransaction.nschedtype = 3 OR tblcommoditytransaction.nschedtype IS NULL)) t1  GROUP BY vBegindate, vEnddate, ";
				// The match uses the begin, end and to codes plus the date; vFromtransaction is
				// not part of the join.
				lcStrsql += " vFromtransaction, vTotransaction, dTran_date ) TS ON TS.vBegindate = x.vBegindate AND TS.vEnddate = x.vEnddate AND TS.vTotransaction = x.vTotransaction ";
				// The date goes into the SQL as a literal in day, three-letter month, four-digit
				// year form, formatted under the current culture, and sits in the ON clause, so a
				// date mismatch only blanks the count.
				lcStrsql = lcStrsql + " AND TS.dTran_date = '" + tdTransactiondate.ToString("dd-MMM-yyyy") + "'";
				
				// The adapter is stored on loLdcommon so the finally block can dispose it on every
				// path.
				loLdcommon.moDataadapter = new OracleDataAdapter(lcStrsql, loLdcommon.gcConn);
				DataTable loTable = new DataTable();
				loLdcommon.moDataadapter.Fill(loTable);
				loTable.TableName = "tblDashboard";				
				// The connection is closed here on success and is disposed again in finally.
				if((loLdcommon.gcConn.State == ConnectionState.Open))
				{
					loLdcommon.gcConn.Close();
				}
				lcStrsql = null;
				loLdcommon.gcErrormessage = "Reports generated successfully";
				return loTable;
			}
			catch (System.Exception excep)
			{
				string lcCodeline = string.Empty;
				// Looks for a backslash-path segment in the stack trace; if found past position
				// zero, the text from six characters after the trace's first period is kept as the
				// code-line hint.
				if (System.Text.RegularExpressions.Regex.IsMatch(excep.StackTrace, @"\\([\w\d ]+)\.[[\w\d]*"))
				{
					if (System.Text.RegularExpressions.Regex.Match(excep.StackTrace, @"\\([\w\d ]+)\.[[\w\d]*").Index > 0)
					{
						lcCodeline = excep.StackTrace.Substring(excep.StackTrace.IndexOf(".", 0) + 6);
					}
				}
				loLdcommon.gcErrormessage = "Message :" + excep.Message + System.Environment.NewLine + " Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + @" code line : " + lcCodeline;
				// The log receives the SQL built so far, which is empty if the failure came before
				// the query was built.
				loLdcommon.WriteToErrorLog("ldreports", excep.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, @"", lcStrsql);
				if((loLdcommon.gcConn.State == ConnectionState.Open))
				{
					loLdcommon.gcConn.Close();
				}
				return null;
			}
			finally
			{
				// Clearing both fields means loLdcommon holds no adapter or connection after this
				// method returns.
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
		/// Same flow as Segregationstatus, but counts are grouped without a date column and two
		/// values are bound as parameters; returns the payrelease table or null.
		/// </summary>
		public DataTable PaymentReleasedetails(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
		{
			string lcStrsql = string.Empty;
			
			
			try
			{
				if((loLdcommon.gcConn.State != ConnectionState.Open))
				{
					loLdcommon.gcErrormessage = "Failed to connect with database please check the database connectivity and Check Authentication details";
					return null;
				}
				if(System.Environment.Is64BitOperatingSystem == true)
				{
					if(System.Environment.Is64BitProcess == false)
					{
						loLdcommon.gcErrormessage = "Please install 64 bit oracle provider to Run this software";
						if((loLdcommon.gcConn.State == ConnectionState.Open))
						{
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}
					
				lcStrsql = string.Empty;
				
				// Two fixed combinations are listed; each appears in the result even when its
				// count is null.
				lcStrsql += " SELECT x.*, ntotalcount FROM ( SELECT 'MJ' vBegindate, 'MK' vEnddate,'MH' vTotransaction FROM ";
				lcStrsql += " DUAL UNION ";
				lcStrsql += " SELECT 'MK','MK' vEnddate,'MI' vTotransaction FROM ";
				lcStrsql += " DUAL ) x ";
				lcStrsql += " LEFT OUTER JOIN ";
				lcStrsql += " ( SELECT vBegindate, vEnddate, vTotransaction, COUNT(nSchedno) ntotalcount FROM ";
				// vBegindate is MJ for a positive nAmfls or non-zero nDamount and MK for a
				// positive nOprdamt; vEnddate is MK only when a lockout date exists, otherwise
				// null; vTotransaction is MH or null.
				lcStrsql += " (SELECT CASE WHEN pscaantt.nAmfls > 0 THEN 'MJ'  WHEN tblledgerdetail.nDamount <> 0 THEN 'MJ'  ";
				lcStrsql += " WHEN TBLCOMMODITYTRANSACTION.nOprdamt > 0 THEN 'MK' END AS vBegindate, CASE WHEN tblledgerdetail.dLokoutdate is not null THEN 'MK' END AS vEnddate, ";
				lcStrsql += " CASE WHEN pscaantt.nAmfls > 0 THEN 'MH' WHEN tblledgerdetail.nDamount <> 0 THEN 'MH' END AS vTotransaction,  TBLCOMMODITYTRANSACTION.nSchedno FROM tblartradersregn ";
				lcStrsql += " LEFT JOIN gcallotment  ON gcallotment.nFirmno = tblartradersregn.nFirmno  LEFT JOIN tblcommoditytransaction ";
				lcStrsql += " ON TBLCOMMODITYTRANSACTION.nSchedno = gcallotment.nSchedulecode LEFT JOIN tblledgerdetail ON tblledgerdetail.nSchedno = gcallotment.nFirmno  "; 
				// Ledger rows must also carry the firm number in ngateentryno, which this query
				// adds and Segregationstatus does not.
				lcStrsql += " AND tblledgerdetail.nPurchtype = 3 AND tblledgerdetail.ngateentryno = tblartradersregn.nFirmno ";
				lcStrsql += " AND tblledgerdetail.nDamount <> 0 LEFT JOIN psc_aan_tt pscaantt  ";
				lcStrsql += " ON pscaantt.nFirmno = gcallotment.nFirmno AND gcallotment.nOrdtype = pscaantt.nOrdertype AND pscaantt.nOrdertype = 10  ";
				// Because this condition sits in the psc_aan_tt join, it limits which psc_aan_tt
				// rows attach rather than removing registrations.
				lcStrsql += " AND gcallotment.nFinyear = :pFinancialyear ";
				// The firm filter applies only to this first branch; the gcallotment_main branch
				// is limited by its initial date instead.
				lcStrsql += " WHERE tblartradersregn.nFirmno = :pFirmnumber ";
				lcStrsql += " AND (tblcommoditytransaction.nschedtype = 3 or tblcommoditytransaction.nschedtype IS NULL) UNION  ";
				lcStrsql += " SELECT CASE WHEN pscaantt.nAmfls > 0 THEN 'MJ'  WHEN tblledgerdetail.nDamount <> 0 THEN 'MJ'   ";
				lcStrsql += " WHEN TBLCOMMODITYTRANSACTION.nOprdamt > 0 THEN 'MK' END AS vBegindate, CASE WHEN tblledgerdetail.dLokoutdate is not null THEN 'MK' END AS vEnddate,  ";
				lcStrsql += " CASE WHEN pscaantt.nAmfls > 0 THEN 'MH' WHEN tblledgerdetail.nDamount <> 0 THEN 'MH' END AS vTotransaction, ";
				lcStrsql += " TBLCOMMODITYTRANSACTION.nSchedno FROM tblartradersregn LEFT JOIN gcallotment_main  ON gcallotment_main.nFirmno  = tblartradersregn.nFirmno  ";
				lcStrsql += " LEFT JOIN tblcommoditytransaction ON TBLCOMMODITYTRANSACTION.nSchedno = gcallotment_main.nSchedulecode  ";
				lcStrsql += " LEFT JOIN tblledgerdetail ON tblledgerdetail.nSchedno = gcallotment_main.nFirmno AND tblledgerdetail.nPurchtype = 3  ";
				lcStrsql += " AND tblledgerdetail.ngateentryno = tblartradersregn.nFirmno ";
				lcStrsql += " AND tblledgerdetail.nDamount <> 0 LEFT JOIN psc_aan_tt pscaantt  ON pscaantt.nFirmno = gcallotment_main.nFirmno  ";
				lcStrsql += " AND gcallotment_main.nOrdtype = pscaantt.nOrdertype  AND pscaantt.nOrdertype = 10 ";
				lcStrsql += " WHERE (tblcommoditytransaction.nschedtype = 3 OR tblcommoditytransaction.nschedtype IS NULL) ";
				// Keeps only gcallotment_main rows whose initial date is on or before the given
				// date, written as a literal in the same format as Segregationstatus.
				lcStrsql = lcStrsql + " AND gcallotment_main.dInitial_date <= '" + tdTransactiondate.ToString("dd-MMM-yyyy") + "'";
				lcStrsql += " ) t1  ";
				// Results are sorted by the fixed codes, so the order does not depend on which
				// counts matched.
				lcStrsql += " GROUP BY vBegindate, vEnddate, vTotransaction) TS ON TS.vBegindate = x.vBegindate AND TS.vEnddate = x.vEnddate AND TS.vTotransaction = x.vTotransaction  ORDER BY x.vBegindate,x.vEnddate,x.vTotransaction  ";
				
				loLdcommon.moDataadapter = new OracleDataAdapter(lcStrsql, loLdcommon.gcConn);
				// ODP.NET binds by position unless BindByName is set, so these two Adds must stay
				// in the order their placeholders appear in the SQL.
				loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("pFinancialyear", loLdcommon.gnFinancialyear.ToString()));
				loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("pFirmnumber", loLdcommon.gcFirmnumber));
				DataTable loTable = new DataTable();
				loLdcommon.moDataadapter.Fill(loTable);
				// The table name differs from the segregation table, so both can be held in one
				// DataSet without clashing.
				loTable.TableName = "payrelease";				
				if((loLdcommon.gcConn.State == ConnectionState.Open))
				{
					loLdcommon.gcConn.Close();
				}
				lcStrsql = null;
				loLdcommon.gcErrormessage = "Reports generated successfully";
				return loTable;
			}
			catch (System.Exception excep)
			{
				string lcCodeline = string.Empty;
				// Same code-line extraction as in Segregationstatus; the hint stays empty when no
				// path segment is found.
				if (System.Text.RegularExpressions.Regex.IsMatch(excep.StackTrace, @"\\([\w\d ]+)\.[[\w\d]*"))
				{
					if (System.Text.RegularExpressions.Regex.Match(excep.StackTrace, @"\\([\w\d ]+)\.[[\w\d]*").Index > 0)
					{
						lcCodeline = excep.StackTrace.Substring(excep.StackTrace.IndexOf(".", 0) + 6);
					}
				}
				loLdcommon.gcErrormessage = "Message :" + excep.Message + System.Environment.NewLine + " Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + @" code line : " + lcCodeline;
				loLdcommon.WriteToErrorLog("ldreports", excep.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, @"", lcStrsql);
				if((loLdcommon.gcConn.State == ConnectionState.Open))
				{
					loLdcommon.gcConn.Close();
				}
				return null;
			}
			finally
			{
				// As in Segregationstatus, the connection is disposed and cleared here whatever
				// the outcome.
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
