/*
 * Tests Clientdormant for 15 March 2024: it adds A1's closed and temporary repayment amounts,
 * unless setup profile 000 has a class, in which case the temporary amounts are left out.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class ClientdormantTests : DatabaseTest
    {
        private static object Amounts(string tcAccount, decimal tnPrincipal, decimal tnExchrate, int tnDormantyears = 800, int tnDay = 15) => new
        {
            firmnumber = "F1", branchnumber = 1, accountno = tcAccount, custname = "Client " + tcAccount, prodcode = "P1", dormantyears = tnDormantyears,
            beforecurrm = "M", applydatetime = Date(2024, 3, 1), transdate = Date(2024, 3, tnDay), adjprincipal = tnPrincipal, adjinterest = 10m,
            dormantprincipal = tnPrincipal / 10, exchrate = tnExchrate
        };

        /// <summary>Account A1 closed 200 at rate 2 and temporary 100 at rate 1; the others are left out.</summary>
        private DataTable Dormant(bool tlSetup)
        {
            // Only this extra profile 000 row with class C turns the temporary amounts off;
            // neither profile 001's class nor the null-class 000 row does.
            if (tlSetup) Insert("browse.icsetup", new { profileno = "000", corestclass = "C" });
            Insert("browse.icsetup", new { profileno = "001", corestclass = "C" }, new { profileno = "000", corestclass = (string)null });
            // A2, A3 and A4 each differ from A1 only in dormant years 730, day 14 or rate 0
            // respectively, and all three must be left out.
            Insert("browse.icclosedrepamts", Amounts("A1", 200m, 2m), Amounts("A2", 200m, 2m, tnDormantyears: 730), Amounts("A3", 200m, 2m, tnDay: 14),
                Amounts("A4", 200m, 0m));
            Insert("browse.ictemprepamts", Amounts("A1", 100m, 1m));
            Insert("browse.icrawdata", new { firmnumber = "F1", accountno = "A1", prodcode = "P1", cbuno = "77" });
            return Dashdetails.Clientdormant(Date(2024, 3, 15), Connect("F1"));
        }

        [Fact]
        public void AddsTheTemporaryAmountsWhenTheSetupHasNoCorestclass()
        {
            DataRow loRow = Assert.Single(Dormant(false).Rows.Cast<DataRow>());
            // Loan and principal are 200/2 + 100/1 = 200, savings are interest 10/2 + 10/1 = 15,
            // and the dormant principal is not divided: 20 + 10 = 30.
            Assert.Equal(new object[] { "A1", "Client A1", 200m, 200m, 15m, 30m, 77m },
                new[] { "accountno", "custname", "gbmonthlyloan", "adjprincipal", "gbmonthlysavings", "gbdormantprincipal", "cbuno" }.Select(c => loRow[c]));
        }

        [Fact]
        public void LeavesTheTemporaryAmountsOutWhenTheSetupHasACorestclass()
        {
            DataRow loRow = Assert.Single(Dormant(true).Rows.Cast<DataRow>());
            // Only the closed amounts remain: 200/2 = 100, 10/2 = 5, and the undivided 20.
            Assert.Equal(new object[] { 100m, 100m, 5m, 20m }, new[] { "gbmonthlyloan", "adjprincipal", "gbmonthlysavings", "gbdormantprincipal" }.Select(c => loRow[c]));
        }
    }
}
