/*
 * Tests Institutiondetails, LogicalStockdetails and LogicalLimitdetails for 15 March 2024 with a
 * connection for F1, against salebill, openingstock, customer and credit_limit rows. Bill builds a
 * locked salebill row keyed by category and transaction date, and Dues builds one keyed by account
 * and due date. Row picks named columns so whole rows can be compared as object arrays. Each null
 * check reports the connection's error message, and expected rows are compared in the order the
 * query returns them.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class CategorydetailsTests : DatabaseTest
    {
        /// <summary>
        /// Unless given, the balance is zero and there is no opening-stock reference.
        /// </summary>
        private static object Bill(string tcType, DateTime tdTran, string tcOst, decimal tnAmount, string tcTag, decimal tnBalance = 0m, string tcRef = null) => new
        {
            item_type = tcType, tran_dt = tdTran, opening_stock_type = tcOst, amount = tnAmount, tag = tcTag, balance = tnBalance, lock_status = "L", opening_stock_ref_no = tcRef
        };

        private static object Dues(string tcAcnut, DateTime tdDue, string tcOst, decimal tnAmount, decimal tnBalance) => new
        {
            acnut = tcAcnut, due_date = tdDue, opening_stock_type = tcOst, amount = tnAmount, balance = tnBalance
        };

        private static object[] Row(DataRow toRow, params string[] toColumns) => toColumns.Select(c => toRow[c]).ToArray();

        [Fact]
        public void InstitutiondetailsGivesOpeningClosingAndNetBalancesPerCategoryInItsOrder()
        {
            Insert("firm", new { firm_code = "W1" }, new { firm_code = "W2" });
            Insert("transactionmaster", new { item_type = "Retailer" }, new { item_type = "Customer" });
            // Only the latest opening-stock month counts, so January's 5000 must stay out of
            // Retailer's figures.
            Insert("openingstock",
                new { firm_code = "W1", itemtype = "F1", item_type = "Retailer", smonth = Date(2024, 2, 10), str_tdt = Date(2024, 2, 10), opening_stock_type = "D", amount = 1000m },
                new { firm_code = "W2", itemtype = "F1", item_type = "Customer", smonth = Date(2024, 2, 10), str_tdt = Date(2024, 2, 10), opening_stock_type = "C", amount = 300m },
                new { firm_code = "W1", itemtype = "F1", item_type = "Retailer", smonth = Date(2024, 1, 10), str_tdt = Date(2024, 1, 10), opening_stock_type = "D", amount = 5000m }); // an older month
            Insert("salebill",
                Bill("Retailer", Date(2024, 2, 10), "D", 200m, "X"),                  // on the opening-stock date
                Bill("Retailer", Date(2024, 3, 5), "C", 50m, "SBL", 30m, tcRef: "W1"),  // later, though its dd/mm/yyyy text sorts first
                Bill("Retailer", Date(2024, 3, 20), "D", 999m, "SBL", 999m, tcRef: "W1"), // after the date
                Bill("Retailer", Date(2024, 3, 10), "D", 10m, "DB"),                    // a DB row beside the SBL one: still one Retailer row
                Bill("Customer", Date(2024, 3, 1), "D", 80m, "DB1"),
                Bill("Customer", Date(2024, 3, 2), "C", 20m, "DB2"));

            var loLdcommon = Connect("F1");
            DataTable loTable = Dashdetails.Institutiondetails(Date(2024, 3, 15), loLdcommon);

            Assert.True(loTable != null, loLdcommon.gcErrormessage);
            var loRows = loTable.Rows.Cast<DataRow>().ToList();
            // Patients and BOFFIRM come back even though no rows name them, and the checked
            // item_order values 8, 6 and 2 fall as the list goes down.
            Assert.Equal(new[] { "Retailer", "Patients", "BOFFIRM", "Customer" }, loRows.Take(4).Select(r => (string)r["item_type"]));
            Assert.Equal(8, loRows.Count);
            string[] laColumns = { "item_order", "opening_balance", "closing_balance", "net_debit", "net_credit", "net_opamt" };
            // closing: opening stock 1000, bills on its date 200, bills from it to the date 200 - 50 + 10, locked SBL balance 30
            Assert.Equal(new object[] { 8, 200m, 1390m, -60m, 50m, -60m }, Row(loRows[0], laColumns));
            // A category with no data still gets a row, with every figure null.
            Assert.Equal(new object[] { 6, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value }, Row(loRows[1], laColumns));
            // Closing -240 is the credit opening stock of 300 taken as -300, plus the 80 debit,
            // less the 20 credit. No bill falls on the opening-stock day, so the opening balance
            // is null.
            Assert.Equal(new object[] { 2, DBNull.Value, -240m, -80m, 20m, -60m }, Row(loRows[3], laColumns));
        }

        [Fact]
        public void InstitutiondetailsAndLogicalLimitdetailsReadTheirDatesWhateverTheSessionDateFormat()
        {
            Insert("openingstock", new { itemtype = "F1", item_type = "Retailer", str_tdt = Date(2024, 2, 10) });
            Insert("customer", new { firm_code = "A1", item_type = "Retailer" });
            Insert("salebill", Bill("Retailer", Date(2024, 3, 1), "D", 80m, "DB1"), Dues("A1", Date(2024, 3, 1), "D", 400m, 100m));
            // Each call gets a fresh connection whose session date format is YYYY-MM-DD, so any
            // date read through the session format would change the result.
            Func<Ldcommon.ldclasslibrary> lfConnect = () =>
            {
                var loLdcommon = Connect("F1");
                Execute(loLdcommon, "SET orafce.nls_date_format = 'YYYY-MM-DD'");
                return loLdcommon;
            };

            // These are the values the default format gives: -80 from the DB1 debit, and 400 from
            // A1's debit due on 1 March.
            Assert.Equal(-80m, Dashdetails.Institutiondetails(Date(2024, 3, 15), lfConnect()).Rows[0]["net_debit"]);
            Assert.Equal(400m, Dashdetails.LogicalLimitdetails(Date(2024, 3, 15), lfConnect()).Rows[0]["amount"]);
        }

        [Fact]
        public void LogicalStockdetailsGivesLockedBillsAndCreditDebitAndOpeningStockTotals()
        {
            Insert("customer", new { firm_code = "A1", item_type = "Retailer" }, new { firm_code = "A2", item_type = (string)null });
            // Only the latest opening-stock date counts: 500 from 1 March appears and 900 from 1
            // February does not.
            Insert("openingstock",
                new { itemtype = "F1", item_type = "Retailer", str_tdt = Date(2024, 3, 1), kcttamountscn_tdt = Date(2024, 3, 1), kcttamountscn_amt = 500m },
                new { itemtype = "F1", item_type = "Retailer", str_tdt = Date(2024, 2, 1), kcttamountscn_tdt = Date(2024, 2, 1), kcttamountscn_amt = 900m });
            // Locked Customer rows net the CR credit of 30, trailing space and all, against the RF
            // debit of 10 to give -20, and CC with locked 0 is ignored. Supplies nets lower-case
            // db1's 40 against 15 to give 25 and leaves out the 1000 dated 29 February. The
            // unlocked bill and A2's uncategorised bill are also left out.
            Insert("salebill",
                new { acnut = "A1", lock_status = "L", opening_stock_type = "C", amount = 100m, balance = 40m, due_date = Date(2024, 3, 10) },
                new { acnut = "A1", lock_status = "L", opening_stock_type = "D", amount = 70m, penalty_amount = 5m, balance = 70m, due_date = Date(2024, 3, 15) },
                new { acnut = "A1", lock_status = "L", opening_stock_type = "D", amount = 60m, balance = 60m, due_date = Date(2024, 3, 16) },
                new { acnut = "A1", lock_status = "U", opening_stock_type = "D", amount = 1m, balance = 1m, due_date = Date(2024, 3, 1) },
                new { acnut = "A2", lock_status = "L", opening_stock_type = "D", amount = 2m, balance = 2m, due_date = Date(2024, 3, 1) },
                new { item_type = "Customer", tag = "CR ", locked = 1m, opening_stock_type = "C", credit = 30m, tran_dt = Date(2024, 3, 5) },
                new { item_type = "Customer", tag = "RF", locked = 1m, opening_stock_type = "D", credit = 10m, tran_dt = Date(2024, 3, 15) },
                new { item_type = "Customer", tag = "CC", locked = 0m, opening_stock_type = "D", credit = 1000m, tran_dt = Date(2024, 3, 5) },
                new { item_type = "Supplies", tag = "db1", opening_stock_type = "D", debit = 40m, tran_dt = Date(2024, 3, 2), due_date = Date(2024, 3, 1) },
                new { item_type = "Supplies", tag = "DB", opening_stock_type = "C", debit = 15m, tran_dt = Date(2024, 3, 3), due_date = Date(2024, 3, 31) },
                new { item_type = "Supplies", tag = "DB", opening_stock_type = "D", debit = 1000m, tran_dt = Date(2024, 2, 29), due_date = Date(2024, 3, 1) });

            var loLdcommon = Connect("F1");
            DataTable loTable = Dashdetails.LogicalStockdetails(Date(2024, 3, 15), loLdcommon);

            Assert.True(loTable != null, loLdcommon.gcErrormessage);
            string[] laColumns = { "item_type", "amount", "penalty_amount", "lock_status", "balance", "past_invoice_flag" };
            // For Retailer bills, past_invoice_flag is -1, 0 or 1 for a due date before, after or
            // on the date. The Customer and Supplies rows give penalty_amount and balance the
            // opposite sign of amount.
            Assert.Equal(new[]
            {
                new object[] { "Customer", -20m, 20m, "L", 20m, 0m },     // credit tags, locked
                new object[] { "Retailer", -100m, 0m, "L", 40m, -1m },    // locked bills: due before the date
                new object[] { "Retailer", 60m, 0m, "L", 60m, 0m },       // due after it
                new object[] { "Retailer", 70m, 5m, "L", 70m, 1m },       // due on it
                new object[] { "Retailer", 500m, 0m, "L", 500m, 0m },     // opening stock since its latest date
                new object[] { "Supplies", 25m, -25m, "L", -25m, -1m },   // debit tags
            }, loTable.Rows.Cast<DataRow>().Select(r => Row(r, laColumns)));
        }

        [Fact]
        public void LogicalLimitdetailsGivesActiveLimitsAndOverdueUnpaidBillsPerCategory()
        {
            Insert("customer", new { firm_code = "A1", item_type = "Retailer" }, new { firm_code = "A2", item_type = (string)null });
            // A1's limit names category X yet comes back as Retailer, A1's customer category. The
            // inactive 800 limit, with status I, must not appear.
            Insert("credit_limit",
                new { firm_code = "A1", item_type = "X", locked_by = "K", max_limit_amt = 5000m, limit_status = "A" },
                new { firm_code = "A2", item_type = "Patients", max_limit_amt = 300m, limit_status = "A" },
                new { firm_code = "A1", item_type = "X", max_limit_amt = 800m, limit_status = "I" });
            // A1's overdue unpaid dues net a 400 debit less a 50 credit into Retailer's 350. The
            // bill due on 15 March counts as not yet due, and the zero-balance bill counts as
            // paid.
            Insert("salebill",
                Dues("A1", Date(2024, 3, 1), "D", 400m, 100m),
                Dues("A1", Date(2024, 3, 14), "C", 50m, 50m),
                Dues("A1", Date(2024, 3, 15), "D", 999m, 999m),   // not yet due
                Dues("A1", Date(2024, 3, 1), "D", 777m, 0m));                  // paid

            var loLdcommon = Connect("F1");
            DataTable loTable = Dashdetails.LogicalLimitdetails(Date(2024, 3, 15), loLdcommon);

            Assert.True(loTable != null, loLdcommon.gcErrormessage);
            // A2 has no customer category and comes back as Patients, the category on its limit.
            Assert.Equal(new[]
            {
                new object[] { "Patients", 300m, "A" },
                new object[] { "Retailer", 350m, "A" },
                new object[] { "Retailer", 5001m, "A" },
            }, loTable.Rows.Cast<DataRow>().Select(r => Row(r, "item_type", "amount", "lock_status")));
        }
    }
}
