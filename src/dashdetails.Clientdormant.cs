/*
 * Builds a dashboard table of dormant client accounts for one firm on one transaction date by
 * running a single Oracle query over the shared connection held in the ldclasslibrary object. A
 * setup lookup first decides whether rows from the temporary amounts table are added to those from
 * the closed amounts table. The main query then combines per-account aggregates, a lookup of
 * raw-data identifiers and per-account dormant balances. Status text, the data adapter in use and
 * the connection all live on the same ldclasslibrary instance: gcConn must be open on entry,
 * gcErrormessage reports the outcome, and on every exit the adapter and connection are disposed
 * and set to null.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

using Ldcommon;
namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns the report rows, or null when the connection is not open, the process is 32-bit
        /// on a 64-bit OS, or any exception occurs; in each null case gcErrormessage says why. The
        /// firm comes from loLdcommon.gcFirmnumber rather than a parameter, and tdTransactiondate
        /// is matched against the transdate column.
        /// </summary>
        public DataTable Clientdormant(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can hand whatever SQL text was built at
            // the moment of failure to the error log; it is still null if the failure comes before
            // the first query is built.
            string lcSqlstatement = null;
            try
            {
                // Early exit; the finally block still runs, so even on this path gcConn is
                // disposed and set to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection is not open";
                    return null;
                }
                // Add checking for proper .net framework
                if (Environment.Is64BitOperatingSystem &&
                    Environment.Is64BitProcess == false)
                {
                    // A 64-bit OS running this as a 32-bit process is rejected with this message,
                    // and the connection is closed before returning null.
                    loLdcommon.gcErrormessage = "In computer, need to install .NET Framework 4.6.1.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                // Compared against the dormantyears column in the outer WHERE and concatenated
                // into the SQL as a literal, so a row needs dormantyears strictly greater than
                // 730.
                int lnDormantProdDays = 730;
                DataTable loTemp = new DataTable();
                // Setup probe whose row count is the only thing used: if profile '000' has no
                // non-null corestclass rows, lbUseTemp is true and the temporary amounts table is
                // included below.
                lcSqlstatement = "SELECT b.corestclass FROM browse.icsetup b WHERE ";
                lcSqlstatement += "b.profileno = '000' ";
                lcSqlstatement += "AND b.corestclass IS NOT NULL ";
                // The adapter is stored on loLdcommon and replaced for the main query; the finally
                // block disposes whichever one it then holds.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTemp);
                Boolean lbUseTemp = loTemp.Rows.Count == 0;
                DataTable loBrowseData = new DataTable();
                lcSqlstatement = string.Empty;

                // closedcurr aggregates this firm's closed-report rows that have an applydatetime.
                // Each amount is divided by exchrate, and the exchrate != 0 filter keeps that
                // division from failing. Grouping is on every selected detail column, raw amounts
                // included, so identical rows collapse into one and their converted amounts add
                // up. 'B' rows feed the current pair of columns and 'M' rows the monthly pair;
                // each row contributes 0 to the other pair.
                lcSqlstatement += "WITH closedcurr AS (SELECT Firmname, a.firmnumber as Firmnumber, respcentername as Respcentername, a.mngcentercode as Mngcentername , respbranchname as Respbranchname, a.branchnumber as Branchnumber,  ";
                lcSqlstatement += " a.arofficerabbrev AS arofficerabbrev, SUM(CASE WHEN beforecurrm = 'B' THEN Adjcontaminateloan/exchrate ELSE 0 END) AS gbCurrentloan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'B' THEN adjaccruedint/exchrate ELSE 0 END) AS gbCurrentsavings, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN Adjprincipal/exchrate ELSE 0 END) AS gbMonthlyloan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN adjinterest/exchrate ELSE 0 END) AS gbMonthlysavings, ";
                lcSqlstatement += " a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, a.cbuno, a.numpassbook, ";
                lcSqlstatement += " a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate ";
                lcSqlstatement += " FROM browse.ICClosedRepAmts a  ";
                lcSqlstatement += " WHERE  ";
                lcSqlstatement += " a.accountno IS NOT NULL ";
                lcSqlstatement += " AND a.dormantyears IS NOT NULL ";
                lcSqlstatement += " AND a.exchrate != 0 ";
                lcSqlstatement += " AND a.firmnumber = :firmnumber ";
                lcSqlstatement += " AND a.beforecurrm IN ('B', 'M') ";
                lcSqlstatement += " AND a.applydatetime IS NOT NULL ";
                lcSqlstatement += " GROUP BY Firmname,a.firmnumber, respcentername, a.mngcentercode, respbranchname,a.branchnumber,a.arofficerabbrev, a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, ";
                lcSqlstatement += " a.cbuno, a.numpassbook, a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate) ";
                lcSqlstatement += ", ";
                // closedall is the same as closedcurr without the applydatetime filter; it feeds
                // only the balances CTE, so dormant balances also count rows that have no
                // applydatetime.
                lcSqlstatement += "closedall AS (SELECT Firmname, a.firmnumber as Firmnumber, respcentername as Respcentername, a.mngcentercode as Mngcentername , respbranchname as Respbranchname, a.branchnumber as Branchnumber,  ";
                lcSqlstatement += " a.arofficerabbrev AS arofficerabbrev, SUM(CASE WHEN beforecurrm = 'B' THEN Adjcontaminateloan/exchrate ELSE 0 END) AS gbCurrentloan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'B' THEN adjaccruedint/exchrate ELSE 0 END) AS gbCurrentsavings, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN Adjprincipal/exchrate ELSE 0 END) AS gbMonthlyloan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN adjinterest/exchrate ELSE 0 END) AS gbMonthlysavings, ";
                lcSqlstatement += " a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, a.cbuno, a.numpassbook, ";
                lcSqlstatement += " a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate ";
                lcSqlstatement += " FROM browse.ICClosedRepAmts a  ";
                lcSqlstatement += " WHERE  ";
                lcSqlstatement += " a.accountno IS NOT NULL ";
                lcSqlstatement += " AND a.dormantyears IS NOT NULL ";
                lcSqlstatement += " AND a.exchrate != 0 ";
                lcSqlstatement += " AND a.firmnumber = :firmnumber ";
                lcSqlstatement += " AND a.beforecurrm IN ('B', 'M') ";
                lcSqlstatement += " GROUP BY a.firmnumber, Firmname, respcentername, a.mngcentercode, respbranchname,a.branchnumber,a.arofficerabbrev, a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, ";
                lcSqlstatement += " a.cbuno, a.numpassbook, a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate) ";
                lcSqlstatement += ", ";
                // rawinfo takes, per account, the largest cbuno and numpassbook from the raw data,
                // limited to accounts found in the partial report table or in this firm's closed
                // amounts. The final select uses these values only where the aggregated row's own
                // value is null.
                lcSqlstatement += "rawinfo AS (SELECT b.accountno, MAX(b.cbuno) AS rawcbuno, MAX(b.numpassbook) AS rawnumpassbook ";
                lcSqlstatement += " FROM browse.icrawdata b ";
                lcSqlstatement += " WHERE b.accountno IS NOT NULL ";
                lcSqlstatement += " AND b.prodcode IS NOT NULL AND ";
                lcSqlstatement += " b.firmnumber = :firmnumber ";
                lcSqlstatement += " AND b.accountno IN (SELECT c.accountno FROM browse.icpartreportamts c ";
                lcSqlstatement += " WHERE c.accountno IS NOT NULL ";
                lcSqlstatement += " UNION ";
                lcSqlstatement += " SELECT d.accountno FROM browse.ICClosedRepAmts d ";
                lcSqlstatement += " WHERE d.accountno IS NOT NULL ";
                lcSqlstatement += " AND d.prodcode IS NOT NULL AND ";
                lcSqlstatement += " d.firmnumber = :firmnumber ";
                lcSqlstatement += " ) ";
                lcSqlstatement += " GROUP BY b.accountno";
                lcSqlstatement += ") ";
                // tempcurr and tempall repeat closedcurr and closedall over the temporary amounts
                // table, with the same filters and grouping.
                lcSqlstatement += ", tempcurr AS (SELECT Firmname, a.firmnumber as Firmnumber, respcentername as Respcentername, a.mngcentercode as Mngcentername , respbranchname as Respbranchname, a.branchnumber as Branchnumber,  ";
                lcSqlstatement += " a.arofficerabbrev AS arofficerabbrev, SUM(CASE WHEN beforecurrm = 'B' THEN Adjcontaminateloan/exchrate ELSE 0 END) AS gbCurrentloan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'B' THEN adjaccruedint/exchrate ELSE 0 END) AS gbCurrentsavings, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN Adjprincipal/exchrate ELSE 0 END) AS gbMonthlyLoan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN adjinterest/exchrate ELSE 0 END) AS gbMonthlySavings, ";
                lcSqlstatement += " a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, a.cbuno, a.numpassbook, ";
                lcSqlstatement += " a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate ";
                lcSqlstatement += " FROM browse.ictemprepamts a  ";
                lcSqlstatement += " WHERE  ";
                lcSqlstatement += " a.accountno IS NOT NULL ";
                lcSqlstatement += " AND a.dormantyears IS NOT NULL ";
                lcSqlstatement += " AND a.exchrate != 0 ";
                lcSqlstatement += " AND a.firmnumber = :firmnumber ";
                lcSqlstatement += " AND a.beforecurrm IN ('B', 'M') ";
                lcSqlstatement += " AND a.applydatetime IS NOT NULL ";
                // Gate driven by the setup probe. With no setup rows this appends AND 0 = 0 and
                // temp rows pass; with, say, 3 setup rows it appends AND 0 = 1, so tempcurr (and
                // tempall below) return nothing and only closed rows reach the report.
                lcSqlstatement += " AND 0 = " + (lbUseTemp ? 0 : 1).ToString();
                lcSqlstatement += " GROUP BY Firmname,a.firmnumber, respcentername, a.mngcentercode, respbranchname,a.branchnumber,a.arofficerabbrev, a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, ";
                lcSqlstatement += " a.cbuno, a.numpassbook, a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate) ";
                lcSqlstatement += ", ";
                lcSqlstatement += "tempall AS (SELECT Firmname, a.firmnumber as Firmnumber, respcentername as Respcentername, a.mngcentercode as Mngcentername , respbranchname as Respbranchname, a.branchnumber as Branchnumber,  ";
                lcSqlstatement += " a.arofficerabbrev AS arofficerabbrev, SUM(CASE WHEN beforecurrm = 'B' THEN Adjcontaminateloan/exchrate ELSE 0 END) AS gbCurrentloan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'B' THEN adjaccruedint/exchrate ELSE 0 END) AS gbCurrentsavings, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN Adjprincipal/exchrate ELSE 0 END) AS gbMonthlyLoan, ";
                lcSqlstatement += " SUM(CASE WHEN beforecurrm = 'M' THEN adjinterest/exchrate ELSE 0 END) AS gbMonthlySavings, ";
                lcSqlstatement += " a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, a.cbuno, a.numpassbook, ";
                lcSqlstatement += " a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate ";
                lcSqlstatement += " FROM browse.ictemprepamts a  ";
                lcSqlstatement += " WHERE  ";
                lcSqlstatement += " a.accountno IS NOT NULL ";
                lcSqlstatement += " AND a.dormantyears IS NOT NULL ";
                lcSqlstatement += " AND a.exchrate != 0 ";
                lcSqlstatement += " AND a.firmnumber = :firmnumber ";
                lcSqlstatement += " AND a.beforecurrm IN ('B', 'M') ";
                lcSqlstatement += " AND 0 = " + (lbUseTemp ? 0 : 1).ToString();
                lcSqlstatement += " GROUP BY a.firmnumber, Firmname, respcentername, a.mngcentercode, respbranchname,a.branchnumber,a.arofficerabbrev, a.accountno, a.custname, a.prodcode, a.prodtype, a.dormantyears, a.beforecurrm, a.applydatetime, a.transdate, ";
                lcSqlstatement += " a.cbuno, a.numpassbook, a.adjcontaminateloan, a.adjprincipal, a.adjaccruedint, a.adjinterest, a.adjserviceincome, a.adjservicecharge, a.dormantprincipal, a.dormantinterest, a.exchrate) ";
                // balances totals dormantprincipal and dormantinterest per firm and account across
                // closedall and tempall; these two are summed as stored, without the exchrate
                // division. The HAVING keeps an account only if at least one of six converted sums
                // (two 'B', four 'M') is nonzero, so an account whose amounts are all zero drops
                // out here and, through the inner join below, from the report.
                lcSqlstatement += ", balances AS (";
                lcSqlstatement += " SELECT x.Firmnumber, ";
                lcSqlstatement += " x.accountno, ";
                lcSqlstatement += " SUM(x.dormantprincipal) AS gbDormantPrincipal, ";
                lcSqlstatement += " SUM(x.dormantinterest) AS gbDormantInterest ";
                lcSqlstatement += " FROM ";
                lcSqlstatement += " (SELECT * FROM closedall ";
                lcSqlstatement += " UNION ALL ";
                lcSqlstatement += " SELECT * FROM tempall) x ";
                lcSqlstatement += " WHERE ";
                lcSqlstatement += " x.accountno IS NOT NULL ";
                lcSqlstatement += " GROUP BY x.Firmnumber, ";
                lcSqlstatement += " x.accountno ";
                lcSqlstatement += " HAVING ";
                lcSqlstatement += " (SUM(CASE WHEN beforecurrm = 'B' THEN Adjcontaminateloan/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR ";
                lcSqlstatement += "SUM(CASE WHEN beforecurrm = 'B' THEN adjaccruedint/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR SUM(CASE WHEN beforecurrm = 'M' THEN Adjprincipal/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR ";
                lcSqlstatement += "SUM(CASE WHEN beforecurrm = 'M' THEN adjinterest/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR ";
                lcSqlstatement += "SUM(CASE WHEN beforecurrm = 'M' THEN Adjservicecharge/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR SUM(CASE WHEN beforecurrm = 'M' THEN Adjserviceincome/exchrate ELSE 0 END) != 0)";
                lcSqlstatement += ") ";
                // Outer projection over the alloutput subquery; its column list fixes the names
                // and order of the columns in the returned DataTable.
                lcSqlstatement += "SELECT ";
                lcSqlstatement += "Firmname, FirmNumber, RespCenterName,MngCenterCode,RespBranchName,BranchNumber,  ";
                lcSqlstatement += " ARoffICerabbrEV, gbDormantPrincipal, gbDormantInterest, ";
                lcSqlstatement += " gbCurrentLoan, ";
                lcSqlstatement += " gbCurrentSavings, ";
                lcSqlstatement += " gbMonthlyLoan, ";
                lcSqlstatement += " gbMonthlySavings, ";
                lcSqlstatement += " accountno, ";
                lcSqlstatement += " custname, ";
                lcSqlstatement += " prodcode, ";
                lcSqlstatement += " prodtype, ";
                lcSqlstatement += " dormantyears, ";
                lcSqlstatement += " beforecurrm, ";
                lcSqlstatement += " applydatetime, ";
                lcSqlstatement += " transdate, ";
                lcSqlstatement += " adjcontaminateloan, ";
                lcSqlstatement += " adjprincipal, ";
                lcSqlstatement += " adjaccruedint,";
                lcSqlstatement += " adjinterest, ";
                lcSqlstatement += " adjserviceincome, ";
                lcSqlstatement += " adjservicecharge,cbuno, ";
                lcSqlstatement += " numpassbook ";
                lcSqlstatement += " FROM";
                // Inner aggregate producing one row per account and its descriptive columns,
                // adding the closedcurr and tempcurr rows together. The adj* columns are summed
                // again after dividing by exchrate. MAX over balances simply picks its single
                // value, because the join on account and firm matches at most one balances row.
                lcSqlstatement += " (SELECT a.Firmname, a.Firmnumber AS FirmNumber, a.Respcentername AS RespCenterName, a.Mngcentername AS MngCenterCode, a.Respbranchname AS RespBranchName, a.Branchnumber AS BranchNumber, a.arofficerabbrev AS ARoffICerabbrEV, ";
                lcSqlstatement += " SUM(a.gbCurrentloan) AS gbCurrentLoan, SUM(a.gbCurrentsavings) AS gbCurrentSavings, ";
                lcSqlstatement += " SUM(a.gbMonthlyloan) AS gbMonthlyLoan, SUM(a.gbMonthlysavings) AS gbMonthlySavings, ";
                lcSqlstatement += " a.ACCOUNTNO, a.CUSTNAME, a.PRODCODE, a.PRODTYPE, a.DORMANTYEARS, a.BEFORECURRM, a.APPLYDATETIME, a.transdate, ";
                lcSqlstatement += " SUM(A.ADJCONTAMINATELOAN/a.exchrate) AS  ADJCONTAMINATELOAN, SUM(A.ADJPRINCIPAL/a.exchrate) AS ADJPRINCIPAL, SUM(A.ADJACCRUEDINT/a.exchrate) AS ADJACCRUEDINT , ";
                lcSqlstatement += " SUM(A.ADJINTEREST/a.exchrate) AS  ADJINTEREST, SUM(A.ADJSERVICEINCOME/a.exchrate) AS ADJSERVICEINCOME, SUM(A.ADJSERVICECHARGE/a.exchrate) AS  ADJSERVICECHARGE, ";
                lcSqlstatement += " MAX(c.gbDormantPrincipal) AS gbDormantPrincipal, MAX(c.gbDormantInterest) AS gbDormantInterest, ";
                lcSqlstatement += " NVL(a.cbuno, MAX(b.rawcbuno)) AS cbuno, NVL(a.NumPassbook, MAX(b.rawnumpassbook)) AS NumPassbook ";
                lcSqlstatement += " FROM (SELECT * FROM closedcurr UNION ALL SELECT * FROM tempcurr) a ";
                // The LEFT join keeps accounts that have no raw data, whose cbuno and NumPassbook
                // then stay as they are in the row. The INNER join to balances removes every
                // account that balances filtered out.
                lcSqlstatement += " LEFT OUTER JOIN rawinfo b ON a.accountno = b.accountno INNER JOIN balances c ON a.accountno = c.accountno AND a.Firmnumber = c.Firmnumber WHERE ";
                lcSqlstatement += " a.firmnumber = :firmnumber ";
                lcSqlstatement += " GROUP BY a.ACCOUNTNO,a.CUSTNAME, ";
                lcSqlstatement += " A.PRODCODE,A.PRODTYPE,A.DORMANTYEARS,A.BEFORECURRM, ";
                lcSqlstatement += " A.APPLYDATETIME,A.firmname,A.firmnumber, ";
                lcSqlstatement += " A.respcentername,a.Mngcentername, ";
                lcSqlstatement += " A.respbranchname,A.branchnumber,A.arofficerabbrev, ";
                lcSqlstatement += " a.transdate,a.cbuno,a.NumPassbook ";
                lcSqlstatement += " HAVING ";
                // Same nonzero test as in balances, but applied to each output group, so a group
                // whose converted amounts all sum to 0 is dropped even if the account as a whole
                // passed.
                lcSqlstatement += " (SUM(CASE WHEN beforecurrm = 'B' THEN Adjcontaminateloan/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR ";
                lcSqlstatement += "SUM(CASE WHEN beforecurrm = 'B' THEN adjaccruedint/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR SUM(CASE WHEN beforecurrm = 'M' THEN Adjprincipal/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR ";
                lcSqlstatement += "SUM(CASE WHEN beforecurrm = 'M' THEN adjinterest/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR ";
                lcSqlstatement += "SUM(CASE WHEN beforecurrm = 'M' THEN Adjservicecharge/exchrate ELSE 0 END) != 0 ";
                lcSqlstatement += " OR SUM(CASE WHEN beforecurrm = 'M' THEN Adjserviceincome/exchrate ELSE 0 END) != 0)";
                // The dormancy and date filters act on the already aggregated rows, after the
                // HAVING.
                lcSqlstatement += ") alloutput WHERE alloutput.DORMANTYEARS > " + lnDormantProdDays.ToString() + " ";
                // The date is inserted as a quoted text literal, and the comparison relies on
                // Oracle converting that text when it compares it with transdate. For 5 March 2024
                // under an English culture it becomes '05-Mar-2024'; the yyy specifier still
                // writes all four year digits, and the month abbreviation follows the current
                // culture.
                lcSqlstatement += " AND alloutput.transdate =  '" + tdTransactiondate.ToString("dd-MMM-yyy") + "' ";
                lcSqlstatement += " ORDER BY alloutput.BranchNumber, ";
                lcSqlstatement += " alloutput.custname ";

                Oracle.ManagedDataAccess.Client.OracleCommand loCommand = new Oracle.ManagedDataAccess.Client.OracleCommand(lcSqlstatement, loLdcommon.gcConn);
                // With BindByName, the single firmnumber parameter fills every :firmnumber
                // placeholder in the statement; ODP.NET's default positional binding would expect
                // one parameter per occurrence.
                loCommand.BindByName = true;
                loCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loCommand);
                loLdcommon.moDataadapter.Fill(loBrowseData);

                // Names the result table; the table actually returned is a copy built from this
                // table's default view.
                loBrowseData.TableName = "browse.cloneoutput";

                // gcErrormessage is overwritten even on success, here with a row count; for
                // example, 12 rows gives 'Filling loBrowseData Grid with 12'.
                loLdcommon.gcErrormessage = "Filling loBrowseData Grid with " + loBrowseData.Rows.Count.ToString();

                // The connection is closed before returning, and the finally block then disposes
                // it and nulls the reference, so a caller must supply a fresh open connection
                // before the next call.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                lcSqlstatement = null;
                // loTemp was needed only for the setup row count.
                loTemp?.Rows?.Clear();
                loTemp?.Dispose();

                // DefaultView.ToTable() returns a new DataTable copied from the view; no sort or
                // row filter is set on the view here, so the copy keeps the same rows in the order
                // the SQL produced.
                return loBrowseData.DefaultView.ToTable();

            }
            catch (Exception Ex)
            {
                // Best-effort location text: if the stack trace matches dashdetails.cs at a
                // position after its start, lcErrorLineNo takes the trace from six characters past
                // the literal match to its end; otherwise it stays empty. The pattern is a regex,
                // so its dot matches any character.
                string lcErrorLineNo = string.Empty;
                if (Regex.IsMatch(Ex.StackTrace, "dashdetails.cs"))
                {
                    if (Regex.Match(Ex.StackTrace, "dashdetails.cs").Index > 0)
                        lcErrorLineNo = Ex.StackTrace.Substring(Ex.StackTrace.IndexOf("dashdetails.cs", 0) + 6);
                }
                loLdcommon.gcErrormessage = "Error Encountered: " + Ex.Message + Environment.NewLine + "Error Source: " +
                    MethodInfo.GetCurrentMethod().Name + " - Line No: " + lcErrorLineNo;
                // The log receives whatever lcSqlstatement held at the point of failure: null, the
                // setup query, or the main report query in full or partly built.
                loLdcommon.WriteToErrorLog(MethodInfo.GetCurrentMethod().Name, Ex.StackTrace, loLdcommon.gcErrormessage, "", "dashdetails.cs", lcSqlstatement);
                // The connection is closed here as on the success path, and the finally block then
                // disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                return null;
            }
            finally
            {
                // Runs after every return above, including the early null returns. The shared
                // adapter and connection on loLdcommon are disposed and set to null, so loLdcommon
                // cannot run another query until the caller assigns a new connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
