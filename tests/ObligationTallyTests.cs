/*
 * Tests ObligationTally on dashboardmgmt_summary for firm F1 on 15/03/2024. Each seeded row
 * differs from a passing claim row in one field, and the test checks the single summary row's
 * recoverable, non-recoverable and total amounts in currency and US dollars. It also checks how
 * the third argument admits the destination YYYYY.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class ObligationTallyTests : DatabaseTest
    {
        /// <summary>
        /// record_id reuses the amount, the dollar value is half the currency amount under exrate
        /// 2, and every transaction falls at 10:00 on the March day tnDay.
        /// </summary>
        private static object Obligation(string tcRecoverable, string tcSource, decimal tnAmount, string tcDestination = "ZZZZZ", string tcFirm = "F1",
            int tnDay = 15, string tcClaim = "T", string tcInsurance = "0", string tcObligationsource = "OBL") => new
        {
            record_id = tnAmount, firmno = tcFirm, transactiondt = Date(2024, 3, tnDay).AddHours(10), recoverable = tcRecoverable, source = tcSource,
            isclaim = tcClaim, isinsurance = tcInsurance, obligation_source = tcObligationsource, finaldestination = tcDestination,
            recoverableincurrency = tnAmount, recoverableinusdollar = tnAmount / 2, exrate = 2m
        };

        [Fact]
        public void SplitsTheDaysClaimObligationsIntoRecoverableAndNonRecoverableOverTheFourBranches()
        {
            // Five rows pass: 40 + 40 recoverable and 15 + 10 + 10 non-recoverable. Each other row
            // breaks one condition: the firm, the day, the claim flag, insurance, obligation
            // source REC, destination RXXXX, or YYYYY under switch 0.
            Insert("dashboardmgmt_summary",
                Obligation("1", "XX", 40m), Obligation("1", "SB", 40m),   // recoverable, the two branches' rows alike
                Obligation("0", "XX", 15m), Obligation("0", "XX", 10m), Obligation("0", "SB", 10m),
                Obligation("1", "XX", 1m, tcFirm: "F2"), Obligation("1", "XX", 2m, tnDay: 14), Obligation("1", "XX", 3m, tcClaim: "F"),
                Obligation("1", "XX", 4m, tcInsurance: "1"), Obligation("0", "SB", 5m, tcObligationsource: "REC"),
                Obligation("0", "XX", 6m, tcDestination: "RXXXX"), Obligation("1", "SB", 7m, tcDestination: "YYYYY"));

            DataTable loTable = Dashdetails.ObligationTally(Date(2024, 3, 15), Connect("F1"), 0);

            DataRow loRow = Assert.Single(loTable.Rows.Cast<DataRow>());
            Assert.Equal("All", loRow["award_id"]);
            // hit counts the five passing rows.
            Assert.Equal(5m, loRow["hit"]);
            Assert.Equal(80m, loRow["recoverableincurrency"]);
            Assert.Equal(35m, loRow["nonrecoble_incurrency"]);
            Assert.Equal(115m, loRow["total_incurrency"]);
            Assert.Equal(40m, loRow["recoverableinusdollar"]);
            Assert.Equal(17.5m, loRow["nonrecoble_inusdollar"]);
            Assert.Equal(57.5m, loRow["total_inusdollar"]);
            // 10 is the exrate of 2 summed over the five rows.
            Assert.Equal(10m, loRow["exrate"]);
        }

        [Fact]
        public void TakesTheCustodianDestinationOnlyWhenTheSwitchIsOne()
        {
            Insert("dashboardmgmt_summary", Obligation("1", "XX", 100m), Obligation("0", "SB", 30m, tcDestination: "YYYYY"),
                Obligation("1", "XX", 9m, tcDestination: null), Obligation("1", "XX", 8m, tcDestination: "RXXXX"));

            // With switch 1 the YYYYY row joins as non-recoverable 30. The null and RXXXX
            // destinations stay out in both calls.
            DataRow loWith = Dashdetails.ObligationTally(Date(2024, 3, 15), Connect("F1"), 1).Rows[0];
            Assert.Equal(100m, loWith["recoverableincurrency"]);
            Assert.Equal(30m, loWith["nonrecoble_incurrency"]);
            Assert.Equal(130m, loWith["total_incurrency"]);
            // With switch 0 the same data lose the YYYYY row, leaving only the recoverable 100.
            DataRow loWithout = Dashdetails.ObligationTally(Date(2024, 3, 15), Connect("F1"), 0).Rows[0];
            Assert.Equal(100m, loWithout["total_incurrency"]);
            Assert.Equal(0m, loWithout["nonrecoble_incurrency"]);
        }
    }
}
