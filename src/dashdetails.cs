/*
 * Builds and runs one Oracle query that gathers a single day's dashboard figures for one firm and
 * returns them as a DataTable. The query is a UNION ALL of thirteen SELECT branches that all yield
 * the same six columns. The branches read ledger rows from lntxnview, tbtrans and lndisb, balances
 * from lnagentdetailsview, and one value from a database function. Transactiondetails takes its
 * connection, firm number, data adapter and error slot from the ldclasslibrary object passed in.
 * It reports its outcome through gcErrormessage and returns null on every failure. Whatever the
 * outcome, the finally block disposes the adapter and the connection and leaves both fields null.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Text.RegularExpressions;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        public dashdetails()
        {
        }

        /// <summary>
        /// Returns a table holding the rows of all branches, or null with an error code in
        /// gcErrormessage. The caller must pass in an open gcConn and a set gcFirmnumber. The
        /// finally block runs after every return, including the early 13501 and 13613 returns, so
        /// gcConn is always disposed and set to null, and the caller must set up a new connection
        /// before calling again.
        /// </summary>
        public DataTable Transactiondetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Stays empty until the SQL is assembled. The catch block logs this variable, so a
            // failure before assembly logs an empty query text.
            string lcSelectsql = string.Empty;

            try
            {
                // Returns before any SQL is built, with the error code as the only signal; the
                // finally block still disposes gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "13501";
                    return null;
                }


                // The bitness test runs only on a 64-bit operating system; on a 32-bit one the
                // query goes ahead without it. A 32-bit process on a 64-bit system stops here with
                // code 13613.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        // The Operating system and SQL Oracle Data anywhere is not on the same platform.
                        loLdcommon.gcErrormessage = "13613";

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }

                }

                lcSelectsql = string.Empty;

                // Branch one aggregates the day's lntxnview rows other than trancode 370. An
                // aggregate without GROUP BY always returns one row, so this branch yields exactly
                // one row even when nothing matches, and Coalesce turns the empty Sum into 0.
                // Example: moneyin of 500 and 300 with a moneyout of 100 give Cashin 800 and
                // Netcashin 700.
                lcSelectsql = lcSelectsql + "Select Coalesce(Sum(moneyin),0) As Cashin, ";
                lcSelectsql = lcSelectsql + "Coalesce(Sum(moneyin) - Sum(moneyout),0) As Netcashin, ";
                lcSelectsql = lcSelectsql + "Count(Distinct cuscode) As Customercount, ";
                // Counts each customer once if any of their rows has both a nonzero cuscode and a
                // nonzero loancode; rows that fail the test give null, which Count ignores.
                lcSelectsql = lcSelectsql + "Count(Distinct Case When cuscode != 0 And loancode != 0 Then cuscode Else Null End) As Loandisbcustomercount, ";
                lcSelectsql = lcSelectsql + "Count(acctcode) As Transactioncount, ";
                // The sixth column is text in every branch, mostly through to_char. Any new
                // branch must also give a type that can be combined at that position. For example,
                // to_char(1234.5,'9999999999999.00') gives ' 1234.50', padded with a leading space
                // for the sign.
                lcSelectsql = lcSelectsql + "To_char(Coalesce(0,0.00),'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " From lntxnview Where cmpcode = :firmnumber ";
                lcSelectsql = lcSelectsql + " And trancode != 370 And trandate = :trandate";
                lcSelectsql = lcSelectsql + " Union All ";
                // Branch two has no aggregate, so it adds one all-zero row for each tbtrans row
                // with trancode 370 on that date, and no row when there are none. The total row
                // count of the result therefore varies.
                lcSelectsql = lcSelectsql + " Select Coalesce(0,0) As Cashin, ";
                lcSelectsql = lcSelectsql + " Coalesce(0,0) As netcashin, ";
                // Total customer authorised
                lcSelectsql = lcSelectsql + " Coalesce(0,0) As Customercount, ";
                // Loan Disb customers
                lcSelectsql = lcSelectsql + " 0 as loandisbusintomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                lcSelectsql = lcSelectsql + " '0' As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " from tbtrans";
                // Where firm
                lcSelectsql = lcSelectsql + " Where cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And trancode = 370 And trandate = :trandate";
                lcSelectsql = lcSelectsql + " UNION ALL ";
                // Branch three puts the count of the day's lndisb rows in the Cashin position. It
                // puts the negated count of debit rows whose taccode is 15 or starts with 3 in the
                // Netcashin position. Example: four disbursement rows, three of them such debits,
                // give Cashin 4 and Netcashin -3.
                lcSelectsql = lcSelectsql + " Select count(rowid) as cashin, ";
                lcSelectsql = lcSelectsql + " 0-Sum((Case When  (tb.d_c='D' And (tb.taccode=15 Or tb.taccode Like '3%')) Then 1 Else 0 End)) as netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loaninbusinesscount, ";
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                lcSelectsql = lcSelectsql + " '0' as Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " From lndisb tb";
                lcSelectsql = lcSelectsql + " Where cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " and disbdate = :trandate";
                lcSelectsql = lcSelectsql + " UNION ALL ";
                // Branch four works only on the day's debit rows, and its Cashin keeps just those
                // with cashtran 2, 5 or 11.
                lcSelectsql = lcSelectsql + " Select Coalesce(Sum(Case When a.d_c='D' And a.cashtran In (2,5,11) Then a.moneyin else 0 end),0) As Cashin, ";
                // Netcashin is that cash total less the moneyin of debit rows whose taccode starts
                // with 10 or 20 or equals 15, with each Sum wrapped in Coalesce so an empty side
                // counts as 0. Example: cash debits of 1000 and a 250 row under taccode 15 give
                // 750.
                lcSelectsql = lcSelectsql + " Coalesce(Sum(Case When a.d_c = 'D' And a.cashtran In (2,5,11) Then moneyin Else 0 End),0) - Coalesce(SUM(Case when (((a.d_c='D' and (lower(taccode) like '10%' or lower(taccode) like '20%' or lower(taccode) = '15')) or (a.d_c = 'C' and TaccodeCr IN(15,30,32)))) THEN a.Moneyin ELSE 0 END), 0) As Netcashin, ";
                lcSelectsql = lcSelectsql + " Count(Distinct Case when cuscode != 0 And a.cashtran In (2,5,11) then cuscode end) as customercount,";
                lcSelectsql = lcSelectsql + " Count(Distinct Case When (a.d_c = 'D' And (a.taccode = 15 Or lower(a.taccode) Like '3%'))Then a.cuscode End) as loandisbcustomercount, ";

                // Transactions Authorised
                lcSelectsql = lcSelectsql + " Count(a.acctcode) As Transactioncount, ";
                // Sums moneyin of at least 100000 on cash debit rows that have a customer, no loan
                // and taccode 910; 150000 counts and 99999.99 does not. This Sum has no Coalesce,
                // so when no row passes the WHERE clause the column is null rather than zero text.
                lcSelectsql = lcSelectsql + " to_char(Sum(Case When (a.cuscode != 0 And a.loancode = 0 And a.cashtran In (2, 5, 11) And Moneyin >= 100000) And (a.taccode = 910) Then moneyin Else 0 end),'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " From lntxnview a";
                lcSelectsql = lcSelectsql + " Where cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And d_c = 'D' And trandate = :trandate";
                // Repayment
                lcSelectsql = lcSelectsql + " UNION ALL ";
                // Branch five covers debits with trancode 112 and accttype 12. Its Netcashin
                // subtracts the moneyin of partner rows that are credits under a taccode starting
                // with 25.
                lcSelectsql = lcSelectsql + " Select Coalesce(Sum(Case When a.d_c = 'D' And a.cashtran In (2,5,11) Then a.moneyin Else 0 End),0) As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " Coalesce(Sum(Case When a.d_c = 'D' And a.cashtran In (2,5,11) Then a.moneyin Else 0 End),0) - Sum(Case When (b.d_c = 'C' And b.taccode Like '25%') Then b.moneyin Else 0 End) As Netcashin, ";
                lcSelectsql = lcSelectsql + " Count(Distinct Case When a.cuscode != 0 And a.cashtran In (2,5,11) Then a.cuscode End) As Customercount, ";
                lcSelectsql = lcSelectsql + " Count(Distinct Case When (a.d_c = 'D' And (a.taccode = 15 Or lower(a.taccode) Like '3%'))Then a.cuscode End) as loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " count(a.acctcode) As Transactioncount, ";
                // Sums a.moneyin for rows with a customer and a loan and taccode 100 whose partner
                // b has a taccode starting with 25. It has no 100000 floor.
                lcSelectsql = lcSelectsql + " to_char(Sum(Case When (a.cuscode != 0 And a.loancode != 0 And a.TranCode = 112 And a.accttype = 12) And (a.taccode = 100) And b.taccode Like '25%' then a.moneyin Else 0 end),'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " From lntxnview a";
                // Each a row pairs with every b row that shares its transrowid and loan_num,
                // itself included, so sums and counts run over pairs. Example: a debit of 200 with
                // three such rows adds 600 to Cashin and 3 to Transactioncount.
                lcSelectsql = lcSelectsql + " Inner Join lntxnview b On (a.transrowid = b.transrowid And a.loan_num = b.loan_num)";
                lcSelectsql = lcSelectsql + " Where a.cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And a.Trancode = 112 And a.accttype = 12";
                lcSelectsql = lcSelectsql + " And a.d_c = 'D' And a.trandate = :trandate";
                // Bank Increment
                lcSelectsql = lcSelectsql + " UNION ALL ";
                // Branch six repeats the join and columns of branch five for accttype 13.
                lcSelectsql = lcSelectsql + " Select Coalesce(Sum(Case When a.d_c = 'D' And a.cashtran In (2,5,11) Then a.moneyin Else 0 End),0) As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " Coalesce(Sum(Case When a.d_c = 'D' And a.cashtran In (2,5,11) Then a.moneyin Else 0 End),0) - Sum(Case When (b.d_c = 'C' And b.taccode Like '25%') Then b.moneyin Else 0 End) As Netcashin, ";
                lcSelectsql = lcSelectsql + " Count(Distinct Case When a.cuscode != 0 And a.cashtran In (2,5,11) Then a.cuscode End) As Customercount, ";
                lcSelectsql = lcSelectsql + " Count(Distinct Case When (a.d_c = 'D' And (a.taccode = 15 Or lower(a.taccode) Like '3%'))Then a.cuscode End) as loandisbcustomercount,";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + "  Count(a.acctcode) As Transactioncount, ";
                // Adds a 100000 floor on a.Moneyin. The alias differs from the others, but Oracle
                // names UNION ALL columns from the first branch only, so the result column keeps
                // branch one's name.
                lcSelectsql = lcSelectsql + " to_char(Sum(Case When (a.cuscode != 0 And a.loancode != 0 And a.TranCode = 112 And a.accttype = 13) and (a.Moneyin >= 100000) And (a.taccode = 100) then a.moneyin Else 0 end),'9999999999999.00') As Morethanonehundredthousands ";
                lcSelectsql = lcSelectsql + " From lntxnview a";
                lcSelectsql = lcSelectsql + " Inner Join lntxnview b On (a.transrowid = b.transrowid And a.loan_num = b.loan_num)";
                lcSelectsql = lcSelectsql + " Where a.cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And a.trancode = 112 And a.accttype = 13";
                lcSelectsql = lcSelectsql + " And a.d_c = 'D' And a.trandate = :trandate";
                //Charge SMS fixed charge.
                lcSelectsql = lcSelectsql + " UNION ALL ";
                // Branches seven and eight each aggregate the day's debit rows into one row, with
                // figures only in the last columns.
                lcSelectsql = lcSelectsql + " SELECT 0 As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " 0 As Netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As Customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " count(acctcode) As Transactioncount, ";
                // Sums moneyin of rows with a customer, no loan, trancode 910, taccodecr 8060 and
                // taccode 100. Coalesce inside to_char gives zero text when nothing matches.
                lcSelectsql = lcSelectsql + " to_char(Coalesce(Sum(Case When (cuscode != 0) And (loancode = 0) And (a.TranCode = 910 And taccodecr In (8060)) And (taccode = 100) then Moneyin Else 0 end),0.00),'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " FROM lntxnview a";
                lcSelectsql = lcSelectsql + " WHERE cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " AND d_c = 'D'";
                lcSelectsql = lcSelectsql + " And trandate = :trandate";
                // SMS Mini statement
                lcSelectsql = lcSelectsql + " UNION ALL ";
                lcSelectsql = lcSelectsql + " SELECT 0 As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " 0 As Netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                // Same pattern as the branch above, with trancode 313 and taccodecr 3030 or 4030;
                // Transactioncount here is a literal 0.
                lcSelectsql = lcSelectsql + " to_char(Coalesce(Sum(Case When (a.cuscode != 0) And (loancode = 0) And (a.TranCode = 313 And a.taccodecr In (3030, 4030)) And (taccode = 100) then Moneyin Else 0 end),0),'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " FROM lntxnview a";
                lcSelectsql = lcSelectsql + " WHERE cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " AND d_c = 'D'";
                lcSelectsql = lcSelectsql + " And trandate = :trandate";
                //Airtime
                lcSelectsql = lcSelectsql + " UNION ALL ";
                // Branches nine to twelve each read agenbalance from lnagentdetailsview for one
                // methtype and put it in the Cashin position. They have no aggregate, so each adds
                // one row per matching record, which may be none or several.
                lcSelectsql = lcSelectsql + " SELECT agenbalance As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " 0 As Netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                lcSelectsql = lcSelectsql + " to_char(0,'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " FROM lnagentdetailsview";
                lcSelectsql = lcSelectsql + " WHERE cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And lndate = :trandate";
                lcSelectsql = lcSelectsql + " And methtype = 'AIRTIME'";
                //Tele Balance
                lcSelectsql = lcSelectsql + " UNION ALL ";
                lcSelectsql = lcSelectsql + " SELECT agenbalance As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " 0 As Netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                lcSelectsql = lcSelectsql + " to_char(0,'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " FROM lnagentdetailsview";
                lcSelectsql = lcSelectsql + " WHERE cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And lndate = :trandate";
                lcSelectsql = lcSelectsql + " And methtype = 'TELETAAW'";
                //Utility
                lcSelectsql = lcSelectsql + " UNION ALL ";
                lcSelectsql = lcSelectsql + " SELECT agenbalance As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " 0 As Netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                lcSelectsql = lcSelectsql + " to_char(0,'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " FROM lnagentdetailsview";
                lcSelectsql = lcSelectsql + " WHERE cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And lndate = :trandate";
                lcSelectsql = lcSelectsql + " And methtype = 'UTILITY'";
                //Ntys
                lcSelectsql = lcSelectsql + " UNION ALL ";
                lcSelectsql = lcSelectsql + " SELECT agenbalance As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " 0 As Netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                lcSelectsql = lcSelectsql + " to_char(0,'9999999999999.00') As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " FROM lnagentdetailsview";
                lcSelectsql = lcSelectsql + " WHERE cmpcode = :firmnumber";
                lcSelectsql = lcSelectsql + " And lndate = :trandate";
                lcSelectsql = lcSelectsql + " And methtype = 'NYSTUTILITY'";
                //Total settlement
                lcSelectsql = lcSelectsql + " UNION ALL ";
                lcSelectsql = lcSelectsql + " SELECT 0 As Cashin, ";
                // Netcash In
                lcSelectsql = lcSelectsql + " 0 As Netcashin, ";
                lcSelectsql = lcSelectsql + " 0 As customercount, ";
                lcSelectsql = lcSelectsql + " 0 As loandisbcustomercount, ";
                // Transactions Authorised
                lcSelectsql = lcSelectsql + " 0 As Transactioncount, ";
                // Branch thirteen selects from Dual, so it always adds exactly one row, holding
                // what the database function returns for the date. That value sits in the text
                // sixth column, and :trandate here is filled by the same named parameter.
                lcSelectsql = lcSelectsql + " GardaTroETLLIB.gettotalsettlement(:trandate) As Morethanonehundredthousand ";
                lcSelectsql = lcSelectsql + " FROM Dual";



                // The adapter is stored on loLdcommon so the finally block can dispose it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSelectsql, loLdcommon.gcConn);

                // ODP.NET binds parameters by position unless BindByName is set. With it set, the
                // two named parameters fill every repeated :firmnumber and :trandate placeholder;
                // by position, each occurrence would need its own parameter, in order.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                // Date drops the time of day, so a value carrying 14:30 becomes midnight of the
                // same day before the SQL equality tests compare against it.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("trandate", OracleDbType.Date).Value = tdTransactiondate.Date;

                DataTable lodatatable = new DataTable();

                // The connection is already open, so Fill leaves it open and the following step
                // closes it.
                loLdcommon.moDataadapter.Fill(lodatatable);

                lodatatable.TableName = "Transactiondetails";

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lcSelectsql = null;

                // Callers tell success from failure by this value together with a non-null table.
                loLdcommon.gcErrormessage = "Success";

                return lodatatable;

            }
            catch (Exception ex)
            {

                // The error text starts with 13625 followed directly by the exception message,
                // then the method name and this value; for example, a message of "Timeout" makes
                // it begin "13625Timeout". The log also receives lcSelectsql, which holds the full
                // query if the failure came after assembly.
                string lcLineofcodenumber = string.Empty;

                // The code tries to recover a line number from the stack trace. It takes the text
                // after the first "line" and the space that follows it. If nothing matches, the log line
                // ends with an empty number.
                if (Regex.IsMatch(ex.StackTrace, "(\\d){1,}"))
                {
                    // Match finds the first run of digits, and an Index greater than 0 only means
                    // that this run does not start the trace.
                    if (Regex.Match(ex.StackTrace, "(\\d){1,}").Index > 0)
                    {
                        // Everything after "line " up to the end of the trace is kept, not only
                        // the number. If "line" is absent, IndexOf gives -1, so the cut starts at
                        // index 4.
                        lcLineofcodenumber = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }
                // 13625 General error.                 
                // CHecks for the last known line of code number at the time general error occured.
                loLdcommon.gcErrormessage = "13625" + ex.Message + Environment.NewLine + "Initconnect - Gardatrolibrary.dll. Method name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + "Last known Code length number:" + lcLineofcodenumber;

                // Write details to Error log
                loLdcommon.WriteToErrorLog("Initcnnect.dll", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "Initializelogin ", lcSelectsql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // A null return with the 13625 text tells the caller that the query failed.
                return null;
            }
            finally
            {
                // Runs after every return above, including the early ones; the null-conditional
                // calls cover the case where no adapter or connection was set.
                loLdcommon.moDataadapter?.Dispose();

                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();

                // Leaves gcConn null for the caller, which must create and open a new connection
                // before the next call that uses it.
                loLdcommon.gcConn = null;

            }

        }

    }
}
