/*
 * Tests Contractdetails' per-reserve balances and days remaining for one client. It also tests
 * that Contractdetails and MtfMarkup report a database failure in gcErrormessage, return null and
 * drop the connection. Contract builds a BL1, TC1 contract row for the given owner, by default for
 * client 021000401 and firm F1 on 15 March.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class ContractsTests : DatabaseTest
    {
        private static object Contract(string tcOwner, decimal tnReserve, decimal tnBalance, string tcClient = "021000401", string tcFirm = "F1", int tnDay = 15) => new
        {
            client_no = tcClient, firm_no = tcFirm, transaction_date = Date(2024, 3, tnDay), owner_no = tcOwner, business_line = "BL1",
            transaction_code = "TC1", reserve_daily_reserve = tnReserve, fin_reserve_balance = tnBalance
        };

        [Fact]
        public void ContractdetailsSumsTheClientsBalancesAndDividesByTheDailyReserves()
        {
            // O2's owner row has code TC9, so its TC1 contract must not count.
            Insert("fir_owner_vw",
                new { owner_no = "O1", business_line = "BL1", transaction_code = "TC1" },
                new { owner_no = "O2", business_line = "BL1", transaction_code = "TC9" });   // another transaction code
            Insert("pt_owner_contract_vw",
                Contract("O1", 150m, 1000m), Contract("O1", 150m, 2000m), Contract("O1", 50m, 1000m),
                Contract("O1", 150m, 9000m, tcClient: "021000402"), Contract("O1", 150m, 9000m, tcFirm: "F2"),
                Contract("O1", 150m, 9000m, tnDay: 14), Contract("O2", 150m, 9000m));

            // The 14:00 time does not keep out 15 March rows, while contracts of another client,
            // of firm F2 or dated 14 March stay out.
            DataTable loTable = Dashdetails.Contractdetails(Date(2024, 3, 15).AddHours(14), Connect("F1"));

            var loRows = loTable.Rows.Cast<DataRow>().OrderBy(r => (decimal)r["reserve_daily_reserve"]).ToList();
            Assert.Equal(new[] { 50m, 150m }, loRows.Select(r => (decimal)r["reserve_daily_reserve"]));
            Assert.Equal(new[] { 1000m, 3000m }, loRows.Select(r => (decimal)r["reserve_balance"]));
            // Reserve 50 gives 1000/50 = 20 days, and the two 150 rows give 3000 over their summed
            // reserves of 300, which is 10 days.
            Assert.Equal(new[] { 20m, 10m }, loRows.Select(r => (decimal)r["remaining_days"]));

            // a zero daily reserve divides by zero: null, with the error
            Insert("pt_owner_contract_vw", Contract("O1", 0m, 500m));
            var loLdcommon = Connect("F1");
            Assert.Null(Dashdetails.Contractdetails(Date(2024, 3, 15), loLdcommon));
            Assert.Contains("Procedure Name               : Contractdetails", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
        }

        [Fact]
        public void MtfMarkupFailsWithTheDatabasesErrorAndDropsTheConnection()
        {
            var loLdcommon = Connect("F1");
            Assert.Null(Dashdetails.MtfMarkup(Date(2024, 3, 15), loLdcommon));
            // The database error must be a non-blank line, followed on the next line by the method
            // name.
            Assert.Matches(@"Error Message   : \S.*\n.*: MtfMarkup", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
        }
    }
}
