using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class SegregationandPaymentReleaseTests : DatabaseTest
    {
        private static object Ledger(int tnFirm, decimal tnAmount, DateTime? tdLockout) => new
        {
            nSchedno = tnFirm, nPurchtype = 3, ngateentryno = tnFirm, nDamount = tnAmount, dTran_date = Date(2024, 3, 15), dLokoutdate = tdLockout
        };

        // an allotment (financial year 2024), or with an initial date a main allotment
        private static object Allotment(int tnFirm, int tnSchedule, DateTime? tdInitial = null) => tdInitial == null
            ? (object)new { nFirmno = tnFirm, nSchedulecode = tnSchedule, nOrdtype = 10, nFinyear = 2024, dFinal_date = Date(2024, 3, 10), dTofinal_date = "20-Mar-2024" }
            : new { nFirmno = tnFirm, nSchedulecode = tnSchedule, nOrdtype = 10, dInitial_date = tdInitial, dFinal_date = Date(2024, 3, 10), dTofinal_date = "20-Mar-2024" };

        private static string[] Rows(DataTable toTable) => toTable.Rows.Cast<DataRow>()
            .Select(r => string.Join(" ", r.ItemArray.Select(v => v == DBNull.Value ? "null" : Convert.ToString(v)))).ToArray();

        // schedules 501-506 of firms 101 and 102: 504 has schedule type 4, 505 a main allotment after the date
        private static void Schedules()
        {
            Insert("tblartradersregn", new { nFirmno = 101 }, new { nFirmno = 102 });
            Insert("tblcommoditytransaction", new[] { 501, 502, 503, 505, 506 }.Select(n => (object)new { nSchedno = n, nOprdamt = 5, nschedtype = 3 })
                .Append(new { nSchedno = 504, nOprdamt = 5, nschedtype = 4 }).ToArray());
            Insert("gcallotment", Allotment(101, 501), Allotment(101, 502), Allotment(101, 504), Allotment(102, 506));
            Insert("gcallotment_main", Allotment(101, 501, Date(2024, 3, 1)), Allotment(102, 503, Date(2024, 3, 15)), Allotment(102, 505, Date(2024, 3, 16)));
            // two locked ledger rows of firm 101 (each schedule still counts once), one with no amount
            Insert("tblledgerdetail", Ledger(101, 7m, Date(2024, 3, 1)), Ledger(101, 3m, Date(2024, 3, 2)), Ledger(102, 4m, Date(2024, 3, 1)),
                Ledger(102, 0m, null));
            Insert("psc_aan_tt", new { nFirmno = 101, nOrdertype = 10, nAmfls = 5 });
        }

        [Fact]
        public void SegregationstatusListsItsFixedBucketRowsWhichNoScheduleMatches()
        {
            Schedules();

            DataTable loTable = Dashdetails.Segregationstatus(Date(2024, 3, 15), Connect("101"));

            // each count comes back null: the fixed rows all have vEnddate 'MG', the schedules only 'ME' or 'MF'
            Assert.Equal(new[] { "MA MG MH MI null", "MB MG MA MC null", "MC MG MC MF null", "MD MG MD MH null", "ME MG ME MH null" },
                Rows(loTable).OrderBy(r => r));
            Assert.Equal("tblDashboard", loTable.TableName);
        }

        [Fact]
        public void PaymentReleasedetailsCountsTheLockedSchedulesOfTheFirmAndTheMainAllotmentsUpToTheDate()
        {
            Schedules();

            // financial year and firm are bound by position, as text against number columns
            DataTable loTable = Dashdetails.PaymentReleasedetails(Date(2024, 3, 15), Connect("101", 2024));

            // 501 and 502 of firm 101, 503 through its main allotment; the second fixed row matches nothing
            Assert.Equal(new[] { "MJ MK MH 3", "MK MK MI null" }, Rows(loTable));
            Assert.Equal("payrelease", loTable.TableName);
        }
    }
}
