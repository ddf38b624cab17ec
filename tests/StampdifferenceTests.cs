/*
 * Checks that Stampdifference for 15 March 2024 returns only that day's loans whose warehouse
 * status disagrees with the image decision. Each returned stamp is marked Before or After Loan901
 * around midnight of 1 April 2023, and the test also checks the formatted loan amount and the
 * minutes overdue.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class StampdifferenceTests : DatabaseTest
    {
        /// <summary>
        /// Every loan carries the same amount and is dated on day tnDay, the queried 15th unless
        /// given, so only the arguments decide whether a row is kept.
        /// </summary>
        private static object Loan(string tcLoan, string tcType, string tcStatus, string tcDecision, DateTime tdStamped, int tnDay = 15) => new
        {
            loan_number = tcLoan, document_type = tcType, current_warehouse_or_ga_status = tcStatus, docimagedecision = tcDecision,
            trakeratestamping = tdStamped, transactiondate = Date(2024, 3, tnDay).AddHours(9), rate_lock_date = Date(2024, 3, tnDay).AddHours(8),
            sla_status = "PASS", total_loan_amount = 1234567.5m
        };

        [Fact]
        public void StampdifferenceGivesTheDaysLoansWhoseStatusDisagreesWithTheDecisionOncePerLoan()
        {
            // Late on 31 March 2023, so L1 lands on the Before side, while L2, stamped at midnight
            // of 1 April, is already After.
            DateTime ldStamped = new DateTime(2023, 3, 31, 22, 30, 0);
            Insert("reportbiz.dashd_transactiondetails",
                Loan("L1", "CD", "03 In Review", "Approved", ldStamped),       // in the CD branch and in its status lists
                Loan("L2", "POA", "Waiting", null, Date(2023, 4, 1)),           // POA: any status against 'N/A'
                Loan("L3", "FORMS", "16 Funded", "Declined", Date(2023, 5, 2)),
                Loan("L4", "UW", "Primac", "PRIMAC", Date(2023, 5, 2)),          // status matches the decision
                Loan("L5", "CD", "03 In Review", "Approved", ldStamped, 14));   // another day

            // Read before the call, so the two-minute window also absorbs the time the query
            // takes.
            DateTime ldNow = DateTime.Now;
            DataTable loTable = Dashdetails.Stampdifference(Date(2024, 3, 15), Connect("1"));

            Assert.Equal(new[] { "L1 CD Before Loan901", "L2 POA After Loan901", "L3 FORMS After Loan901" },
                loTable.Rows.Cast<DataRow>().Select(r => r["loan_number"] + " " + r["document_type"] + " " + r["stamping_point"]).OrderBy(s => s));
            DataRow loRow = loTable.Rows.Cast<DataRow>().Single(r => (string)r["loan_number"] == "L1");
            Assert.Equal("   1,234,567.50", loRow["total_loan_amount"]);
            // TO_DATE of the DATE reads it back through DD/MM/YYYY: the minutes count from its midnight
            Assert.InRange((ldNow - ldStamped.Date).TotalMinutes - Convert.ToDouble(loRow["mins_overdue"]), -2, 2);
        }
    }
}
