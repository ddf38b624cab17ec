/*
 * Seeds loan transactions, disbursements and agent balances for firm F1 on 15 March 2024,
 * alongside rows of another firm and another day. It then checks the summary rows that
 * Transactiondetails returns, column by column in their fixed row order. loColumn turns each
 * column into nullable decimals so that empty cells compare as null.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class TransactiondetailsTests : DatabaseTest
    {
        /// <summary>
        /// acctcode is built from moneyin, so each leg with a different amount gets its own account
        /// code.
        /// </summary>
        private static object Txn(string tcFirm, int tnDay, int tnTrancode, string tcDc, int tnCashtran, int tnCuscode, int tnLoancode,
            int tnAccttype, decimal tnMoneyin, decimal tnMoneyout, int tnTaccode, string tcTransrowid) => new
        {
            cmpcode = tcFirm, trandate = Date(2024, 3, tnDay), trancode = tnTrancode, d_c = tcDc, cashtran = tnCashtran, cuscode = tnCuscode,
            loancode = tnLoancode, acctcode = "A" + tnMoneyin, accttype = tnAccttype, moneyin = tnMoneyin, moneyout = tnMoneyout,
            taccode = tnTaccode, taccodecr = 0, transrowid = tcTransrowid, loan_num = "L1"
        };

        private static object Agent(string tcFirm, int tnDay, string tcMethtype, decimal tnBalance) =>
            new { cmpcode = tcFirm, lndate = Date(2024, 3, tnDay), methtype = tcMethtype, agenbalance = tnBalance };

        [Fact]
        public void GivesTheFirmsDaySummaryRowsInBranchOrder()
        {
            Insert("lntxnview",
                Txn("F1", 15, 100, "D", 2, 7, 0, 0, 150000m, 0m, 910, "T1"),   // a large cash credit
                Txn("F1", 15, 112, "D", 5, 8, 3, 12, 500m, 200m, 100, "T2"),   // a repayment's debit leg ...
                Txn("F1", 15, 112, "C", 0, 8, 3, 12, 300m, 0m, 2501, "T2"),    // ... and its credit leg
                Txn("F2", 15, 100, "D", 2, 9, 0, 0, 999m, 0m, 910, "T3"),      // another firm
                Txn("F1", 14, 100, "D", 2, 9, 0, 0, 888m, 0m, 910, "T4"));     // another day
            Insert("tbtrans", new { cmpcode = "F1", trandate = Date(2024, 3, 15), trancode = 370 }, new { cmpcode = "F2", trandate = Date(2024, 3, 15), trancode = 370 });
            Insert("lndisb",
                new { cmpcode = "F1", disbdate = Date(2024, 3, 15), d_c = "D", taccode = 15 },
                new { cmpcode = "F1", disbdate = Date(2024, 3, 15), d_c = "D", taccode = 310 },
                new { cmpcode = "F1", disbdate = Date(2024, 3, 15), d_c = "C", taccode = 15 },
                new { cmpcode = "F1", disbdate = Date(2024, 3, 14), d_c = "D", taccode = 15 });
            // Only the four F1 rows of the 15th should reach the output, as 11, 22, 33 and 44;
            // F2's 99 and the 14th's 77 fall outside.
            Insert("lnagentdetailsview", Agent("F1", 15, "NYSTUTILITY", 44m), Agent("F1", 15, "UTILITY", 33m), Agent("F1", 15, "AIRTIME", 11m),
                Agent("F1", 15, "TELETAAW", 22m), Agent("F2", 15, "AIRTIME", 99m), Agent("F1", 14, "UTILITY", 77m));

            DataTable loTable = Dashdetails.Transactiondetails(Date(2024, 3, 15), Connect("F1"));

            Func<string, decimal?[]> loColumn = tcName => loTable.Rows.Cast<DataRow>().Select(r => r[tcName] is DBNull ? null : (decimal?)Convert.ToDecimal(r[tcName])).ToArray();
            // all of the day, a tbtrans row, lndisb, debits, repayment (joined to its two legs), bank
            // increment, SMS charge, mini statement, four agent balances, total settlement
            Assert.Equal(new decimal?[] { 150800, 0, 3, 150500, 1000, 0, 0, 0, 11, 22, 33, 44, 0 }, loColumn("cashin"));
            // In the first row, cashin 150800 sums F1's moneyin on the 15th (150000 + 500 + 300),
            // and netcashin 150600 takes off the 200 moneyout; F2's 999 and the 14th's 888 are
            // left out.
            Assert.Equal(new decimal?[] { 150600, 0, -2, 150000, 700, null, 0, 0, 0, 0, 0, 0, 0 }, loColumn("netcashin"));
            // Customers 7 and 8 give the first row's count of 2, while its three transaction rows
            // give the count of 3 in the next line.
            Assert.Equal(new decimal?[] { 2, 0, 0, 2, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, loColumn("customercount"));
            Assert.Equal(new decimal?[] { 3, 0, 0, 2, 2, 0, 2, 0, 0, 0, 0, 0, 0 }, loColumn("transactioncount"));
            Assert.Equal(1m, loColumn("loandisbcustomercount")[0]);
            // The cell is text, trimmed before comparison; the first row shows .00 although it
            // holds a 150000 credit, while the debits row shows 150000.00.
            Assert.Equal(new[] { ".00", "0", "0", "150000.00", "500.00", null, ".00", ".00", ".00", ".00", ".00", ".00", ".00" },
                loTable.Rows.Cast<DataRow>().Select(r => (r["morethanonehundredthousand"] as string)?.Trim()));
        }
    }
}
