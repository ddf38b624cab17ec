/*
 * Checks EarlyPayindeliveries for firm F1 on 15/03/2024 using one customer, two payment terms and
 * four invoices. Only the firm's invoices up to that date are expected, ordered by early-pay
 * discount, each with derived balance and discount columns.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class EarlyPayindeliveriesTests : DatabaseTest
    {
        /// <summary>
        /// Every invoice shares customer C1 and the same fixed amounts: original balance 1000,
        /// deposit 50, deposit paid 100, early-settle adjustment 20 and total excluding tax 2000.
        /// Only the number, firm, date, balance, ticket discount and pay term vary.
        /// </summary>
        private static object Invoice(string tcNumber, string tcFirm, DateTime tdDate, decimal tnBalance, decimal tnTicketdisc, string tcPayterm) => new
        {
            outstockout_number = tcNumber, outstockout_firmnumber = tcFirm, outstockout_entity = "C1", outstockout_invoicedate = tdDate,
            outstockout_balance = tnBalance, outstockout_originalbalance = 1000m, outstockout_depositamt = 50m, outstockout_depositpaid = 100m,
            outstockout_earlysettleadj = 20m, outstockout_ticketdisc = tnTicketdisc, outstockout_totalexctax = 2000m,
            outstockout_paytermcode = tcPayterm, outstockout_paicode = "3"
        };

        [Fact]
        public void ReturnsTheFirmsOpenCreditInvoicesUpToTheDateOrderedByEarlyPayDiscount()
        {
            Insert("ldbascust", new { bascust_number = "C1", bascust_name = "Alpha Ltd", bascust_entitynumber = "E1" });
            Insert("ldpayterm",
                new { payterm_code = "P30", payterm_desc = "30 days", payterm_earlydiscper = 2.5m, payterm_paicode = "3" },
                new { payterm_code = "P60", payterm_desc = "60 days", payterm_earlydiscper = 0.4m, payterm_paicode = "3" });
            Insert("ldoutstockout",
                Invoice("S1", "F1", Date(2024, 3, 10), 500m, 0m, "P30"),   // first half only: a balance remains
                Invoice("S2", "F1", Date(2024, 3, 15), 0m, 20m, "P60"),    // second half only: paid off, no ticket discount left
                Invoice("S3", "F1", Date(2024, 3, 16), 500m, 0m, "P30"),   // after the date
                Invoice("S4", "F2", Date(2024, 3, 10), 500m, 0m, "P30"));  // another firm

            // S3 is dated the day after and S4 belongs to F2, so neither should appear.
            DataTable loTable = Dashdetails.EarlyPayindeliveries(Date(2024, 3, 15), Connect("F1"));

            // S2 comes first because its discount is smaller: 2000 × 0.4% = 8 under P60, against
            // 2000 × 2.5% = 50 under P30.
            Assert.Equal(new[] { "S2", "S1" }, loTable.Rows.Cast<DataRow>().Select(r => (string)r["sales_number"]));
            DataRow loPaid = loTable.Rows[0], loOpen = loTable.Rows[1];
            Assert.Equal(0m, loPaid["realbalance"]);
            // The paid-off invoice shows its whole original balance of 1000 as received.
            Assert.Equal(1000m, loPaid["creditpayreceived"]);
            Assert.Equal(880m, loPaid["credit_earlypaydue"]);
            Assert.Equal(8m, Convert.ToDecimal(loPaid["earlypay_disc"]));
            // 330 matches the open balance of 500 less the fixed 50, 100 and 20.
            Assert.Equal(330m, loOpen["realbalance"]);
            Assert.Equal(50m, loOpen["initateddeposit"]);
            Assert.Equal(0m, loOpen["creditpayreceived"]);
            Assert.Equal(50m, Convert.ToDecimal(loOpen["earlypay_disc"]));
            // The customer name comes from ldbascust, whose number C1 equals the invoice's entity.
            Assert.Equal("Alpha Ltd", loOpen["custname"]);
        }
    }
}
