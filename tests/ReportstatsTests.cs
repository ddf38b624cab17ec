/*
 * Tests three statistics methods for firm F1. UpdateReportgenstats writes and then updates a
 * report-generation row, Reportstatsdetails reads idmreportsgenstats back as formatted text, and
 * Globalmargin reads idmfrmaccountstatistics with default values. Every call gets a freshly opened
 * Connect, since a failed update is shown to leave gcConn null.
 */
using System;
using System.Data;
using System.Linq;
using Ldcommon;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class ReportstatsTests : DatabaseTest
    {
        /// <summary>
        /// Rows are sorted by sequence number so that multi-row assertions do not depend on the
        /// query's order.
        /// </summary>
        private DataRow[] Stats(string tcFirm) => Dashdetails.Reportstatsdetails(Date(2024, 3, 15), Connect(tcFirm)).Rows.Cast<DataRow>()
            .OrderBy(r => r["sequencenumber"]).ToArray();

        [Fact]
        public void UpdateReportgenstatsDrawsANumberOnTheFirstCallAndUpdatesThatRowLater()
        {
            // true with number 0 is expected to draw a new, positive sequence number.
            int lnFirst = Dashdetails.UpdateReportgenstats(Connect("F1"), true, "anna", Date(2024, 3, 15).AddHours(9), 10, 8, 2, 0, "Daily");
            Assert.True(lnFirst > 0);
            // the same number again: the padded report type matches the CHAR(30) row, user and printed number stay
            Assert.Equal(lnFirst, Dashdetails.UpdateReportgenstats(Connect("F1"), false, "bob", Date(2024, 3, 15), 12, 11, 1, lnFirst, "Daily"));
            DataRow loRow = Assert.Single(Stats("F1"));
            // The date (midnight, not 09:00) and the counts 12, 11 and 1 come from the second
            // call.
            Assert.Equal(new object[] { (decimal)lnFirst, Date(2024, 3, 15), 12m, 11m, 1m, (decimal)lnFirst, "anna" },
                new[] { "sequencenumber", "transactiondate", "accstatsfetched", "accstatssenttoidm", "recordsfailed", "printedseqnr", "userid" }.Select(c => loRow[c]));

            // true with another report type draws a larger number and adds a second row, leaving
            // the first row as it was.
            int lnSecond = Dashdetails.UpdateReportgenstats(Connect("F1"), true, "anna", Date(2024, 3, 15), 3, 3, 0, lnFirst, "Total Outstanding");
            Assert.True(lnSecond > lnFirst);
            // 12 is from the updated first row and 3 from the new one.
            Assert.Equal(new object[] { 12m, 3m }, Stats("F1").Select(r => r["accstatsfetched"]));
        }

        [Fact]
        public void UpdateReportgenstatsReturnsZeroWithTheMessageWhenTheMergeFails()
        {
            ldclasslibrary loLdcommon = Connect("F1");
            // a report type longer than the CHAR(30) column
            Assert.Equal(0, Dashdetails.UpdateReportgenstats(loLdcommon, true, "anna", Date(2024, 3, 15), 1, 1, 0, 0, new string('T', 31)));
            Assert.StartsWith("Error while viewing Dashboard statistics.", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
            Assert.Empty(Stats("F1"));
        }

        [Fact]
        public void ReportstatsdetailsReturnsTheStoredRowsOfTheFirmAndDate()
        {
            // One tcMemory fills all three memory and storage columns, and the token usage is
            // padded so that trimming can be seen.
            object Stat(int tnNumber, string tcFirm, DateTime tdDate, string tcMemory) => new
            {
                sequencenumber = tnNumber, firmnumber = tcFirm, transactiondate = tdDate, rectotal = 9, user_id = "anna",
                lastupdtimestamp = Date(2024, 3, 15).AddHours(14).AddMinutes(5), lastupddatetime = Date(2024, 3, 15).AddHours(14).AddMinutes(5),
                avlphymemory_mb = tcMemory, occupiedmemory_mb = tcMemory, availablestorage_gb = tcMemory, peritemtokenusage = " 12 "
            };
            // Only sequence numbers 1 and 2 belong to F1 on the day; 3 is F2 and 4 is dated the
            // 16th.
            Insert("idmreportsgenstats", Stat(1, "F1", Date(2024, 3, 15), "512"), Stat(2, "F1", Date(2024, 3, 15), null),
                Stat(3, "F2", Date(2024, 3, 15), "1"), Stat(4, "F1", Date(2024, 3, 16), "1"));

            DataRow[] loRows = Stats("F1");

            Assert.Equal(new object[] { 1m, 2m }, loRows.Select(r => r["sequencenumber"]));
            Assert.Equal(new object[] { "512", "512", "512" }, new[] { "avlphymemorymb", "occupiedmemorymb", "availablestoragegb" }.Select(c => loRows[0][c]));
            // A NULL memory value comes back as a single space.
            Assert.Equal(new object[] { " ", " ", " " }, new[] { "avlphymemorymb", "occupiedmemorymb", "availablestoragegb" }.Select(c => loRows[1][c]));
            // The same 14:05 appears in 12-hour form with PM and in 24-hour form.
            Assert.Equal("15-Mar-2024 02:05:00 PM", loRows[0]["lastupdtimestamp"]);
            Assert.Equal("15-Mar-2024 14:05:00", loRows[0]["lastupddatetime"]);
            Assert.Equal("12", loRows[0]["peritemtokenusage"]);
            // totaltokenutilized is never inserted and stays DBNull.
            Assert.Equal(DBNull.Value, loRows[0]["totaltokenutilized"]);
        }

        [Fact]
        public void GlobalmarginReturnsTheFirmsAccountStatisticsWithTheNvlDefaults()
        {
            // A bill number exists only when there is a statement date, and tnAmount fills every
            // amount column.
            object Account(string tcCase, string tcFirm, DateTime tdDate, decimal? tnAmount, DateTime? tdStatement) => new
            {
                firmnumber = tcFirm, transactiondate = tdDate, casenumber = tcCase, totaldue = tnAmount, totaloutstanding = tnAmount,
                statementdate = tdStatement, pa_billno = tdStatement == null ? null : "B1", pa_amount = tnAmount, pa_time = tdStatement
            };
            var loFull = Account("C1", "F1", Date(2024, 3, 15), 250m, Date(2024, 3, 1));
            // loFull is inserted twice, yet only one C1 row is expected. C3 (firm F2) and C4
            // (14/03) stay out.
            Insert("idmfrmaccountstatistics", loFull, loFull, Account("C2", "F1", Date(2024, 3, 15), null, null),
                Account("C3", "F2", Date(2024, 3, 15), 1m, null), Account("C4", "F1", Date(2024, 3, 14), 1m, null));

            DataRow[] loRows = Dashdetails.Globalmargin(Date(2024, 3, 15), Connect("F1")).Rows.Cast<DataRow>().OrderBy(r => r["casenumber"]).ToArray();

            Assert.Equal(new[] { "C1", "C2" }, loRows.Select(r => r["casenumber"]));
            var lcColumns = new[] { "totaldue", "totaloutstanding", "agencyfee", "statementdate", "pabillnumber", "paamount", "patime" };
            Assert.Equal(new object[] { 250m, 250m, 0m, Date(2024, 3, 1), "B1", 250m, Date(2024, 3, 1) }, lcColumns.Select(c => loRows[0][c]));
            // C2's NULLs come back as 0, a single space and a fixed default date. agencyfee is 0
            // in both rows although it is never inserted.
            Assert.Equal(new object[] { 0m, 0m, 0m, Date(9595, 6, 1), " ", 0m, Date(9595, 6, 1) }, lcColumns.Select(c => loRows[1][c]));
        }
    }
}
