/*
 * Tests Billprocessdetails, Stampdetails and Sttdetails against rows inserted into the test
 * database for the day in Day and firm 1. Each test inserts its rows, calls the query and compares
 * the result rows as formatted strings, sorted so that the query's row order does not matter. Bill
 * writes matching billnumbers and bills rows. StampAndSttRows builds the shared bills, stamps,
 * fees and trust invoices that both stamp tests read, so the Sttdetails expectation is the
 * Stampdetails one plus one active-bill fee row.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class BilldetailsTests : DatabaseTest
    {
        private static readonly DateTime Day = Date(2024, 3, 15);

        /// <summary>
        /// Writes a billnumbers row with the draft, hold and author flags, the update stamp and a
        /// print date of Day, and a bills row with the same id and firm holding the billing type
        /// and the modified stamp, so a bill can fall on the day through either stamp.
        /// </summary>
        private static void Bill(int tnId, string tcType, string tcDraft, string tcHold, DateTime tdUpdated, DateTime tdModified, int tnFirm = 1, string tcAuthor = null)
        {
            Insert("billnumbers", new { billnumberid = tnId, firmid = tnFirm, draftbilled = tcDraft, hold = tcHold, printdate = Day, updatedts = tdUpdated, authorid = tcAuthor });
            Insert("bills", new { billnumberid = tnId, firmid = tnFirm, billingtype = tcType, tl_modified_ts = tdModified });
        }

        [Fact]
        public void BillprocessdetailsReturnsTheBillsUpdatedOrModifiedOnTheDateOnceForEach()
        {
            Insert("firm", new { firmnumber = 1, firmname = "Alpha" }, new { firmnumber = 0, firmname = "Head office" });
            Bill(1, "Bills", "F", "F", Day.AddHours(17.5), Day.AddDays(-9));
            Bill(2, "ToBill", "F", "F", Day.AddDays(-9), Day.AddHours(8));
            Bill(3, "Bills", "F", "F", Day, Day);                            // both: once from each branch
            Bill(4, "Bills", "F", "F", Day.AddDays(1), Day.AddDays(1));      // another day
            Bill(5, "Bills", "F", "F", Day, Day, tnFirm: 0);                 // firm 0
            Bill(0, "Bills", "F", "F", Day, Day);                            // bill number 0

            // Bill 4 is dated the next day and bill 5 belongs to firm 0, so both must be absent
            // from firm 1's result.
            DataTable loTable = Dashdetails.Billprocessdetails(Day, Connect("1"));

            // Bill 3 matches on both stamps and so appears twice. The status prints as the text
            // NULL, not as a database null, since DBNull formats as empty text. Bill 2's ToBill
            // type gives Credit.
            Assert.Equal(new[] { "1 Alpha NULL", "2 Alpha Credit", "3 Alpha NULL", "3 Alpha NULL" },
                loTable.Rows.Cast<DataRow>().Select(r => $"{r["idbbillsno"]} {r["firmname"]} {r["idbstatus"]}").OrderBy(s => s));
            // Every billnumbers row has print date Day, so the first row, whichever bill it is,
            // must carry it.
            Assert.Equal(Day, loTable.Rows[0]["printdate"]);
        }

        [Fact]
        public void BillprocessdetailsDerivesTheStatusAndGivesUenidOnlyForNonDraftBills()
        {
            Insert("firm", new { firmnumber = 1, firmname = "Alpha" });
            foreach (var loBill in new[] {
                new { Id = 11, Type = "Bills", Draft = "F", Hold = "F", Author = "A11" },
                new { Id = 12, Type = "Bills", Draft = "F", Hold = "T", Author = "A12" },
                new { Id = 13, Type = "Bills", Draft = "T", Hold = "F", Author = "A13" },
                new { Id = 14, Type = "BillInEstimate", Draft = "F", Hold = "F", Author = (string)null },
                new { Id = 15, Type = "InBill", Draft = "T", Hold = "F", Author = (string)null },
                new { Id = 16, Type = "ToBill", Draft = "F", Hold = "F", Author = (string)null },
                new { Id = 17, Type = "ToEstimate", Draft = "F", Hold = "F", Author = (string)null },
                new { Id = 18, Type = "ToEstimate", Draft = "T", Hold = "F", Author = (string)null },
                new { Id = 19, Type = "Other", Draft = "F", Hold = "F", Author = (string)null } })
                Bill(loBill.Id, loBill.Type, loBill.Draft, loBill.Hold, Day, Day.AddDays(-1), tcAuthor: loBill.Author);

            DataTable loTable = Dashdetails.Billprocessdetails(Day, Connect("1"));

            // Hold T gives OnHold and a draft Bills bill gives Billed. BillInEstimate and InBill
            // give Estimate, ToBill gives Credit, ToEstimate gives Invoice or, as a draft, Batch,
            // and Other gives NULL. Of the bills with an author, only draft bill 13 comes back
            // without uenid.
            Assert.Equal(new[] { "11 NULL A11", "12 OnHold A12", "13 Billed -", "14 Estimate -", "15 Estimate -", "16 Credit -", "17 Invoice -", "18 Batch -", "19 NULL -" },
                loTable.Rows.Cast<DataRow>().Select(r => $"{r["idbbillsno"]} {r["idbstatus"]} {(r["uenid"] is DBNull ? "-" : r["uenid"])}").OrderBy(s => s));
        }

        /// <summary>
        /// Bills of firm 1 for Stampdetails and Sttdetails on Day: 1 stamped on the day, 2 modified on
        /// the day with no trust invoice, 7 active and stamped on the day; 5 invoiced on the day with
        /// fees of types 1, 18 and 5; left out: 3 (stamp of firm 2), 4 (another day), 6 (no invoice).
        /// </summary>
        private static void StampAndSttRows()
        {
            DateTime ldBefore = Day.AddDays(-5);
            Insert("bills",
                new { billnumberid = 1, billingtype = "Bills", draftbilled = "F", hold = "F", bill_stamp_date = Day.AddHours(10), tl_modified_ts = ldBefore },
                new { billnumberid = 2, billingtype = "InBills", draftbilled = "F", hold = "F", bill_stamp_date = Date(2024, 3, 1), tl_modified_ts = Day.AddHours(9) },
                new { billnumberid = 3, billingtype = "Bills", draftbilled = "F", hold = "F", bill_stamp_date = Day, tl_modified_ts = ldBefore },
                new { billnumberid = 4, billingtype = "Bills", draftbilled = "F", hold = "F", bill_stamp_date = Day.AddDays(1), tl_modified_ts = Day.AddDays(1) },
                new { billnumberid = 5, billingtype = "Bills", draftbilled = "F", hold = "F", bill_stamp_date = Date(2024, 3, 2), tl_modified_ts = ldBefore },
                new { billnumberid = 6, billingtype = "Bills", draftbilled = "F", hold = "F", bill_stamp_date = ldBefore, tl_modified_ts = ldBefore });
            // Bill 7 exists only in the active tables, with its trust invoice in
            // trustinvoices_active.
            Insert("bills_active", new { billnumberid = 7, draftbilled = "F", hold = "F", bill_stamp_date = Day.AddHours(11), tl_modified_ts = ldBefore });
            Insert("stamp", new { billnumberid = 1, firmid = 1 }, new { billnumberid = 2, firmid = 1 }, new { billnumberid = 3, firmid = 2 },
                new { billnumberid = 4, firmid = 1 }, new { billnumberid = 7, firmid = 1 });
            Insert("bill_misc_fees", new { billnumberid = 1, bmf_type_id = 1, stt_id = 11 }, new { billnumberid = 2, bmf_type_id = 5, stt_id = 21 },
                new { billnumberid = 3, bmf_type_id = 1, stt_id = 31 }, new { billnumberid = 4, bmf_type_id = 1, stt_id = 41 },
                new { billnumberid = 5, bmf_type_id = 1, stt_id = 51 }, new { billnumberid = 5, bmf_type_id = 18, stt_id = 52 },
                new { billnumberid = 5, bmf_type_id = 5, stt_id = 53 }, new { billnumberid = 6, bmf_type_id = 1, stt_id = 61 },
                new { billnumberid = 7, bmf_type_id = 18, stt_id = 71 });
            // Bill 5's invoice at 12:00 on Day brings in its type 1 and 18 fees but not its type 5
            // fee. Bill 1's invoice the day before only fills the invoice date of its STAMP row.
            Insert("trustinvoices", new { billnumberid = 1, xdate = Day.AddDays(-1) }, new { billnumberid = 3, xdate = Day.AddDays(-1) },
                new { billnumberid = 4, xdate = Day.AddDays(1) }, new { billnumberid = 5, xdate = Day.AddHours(12) });
            Insert("trustinvoices_active", new { billnumberid = 7, xdate = Day.AddHours(12) });
        }

        // status, stamp, stamp date (day and hour), stt_id, invoice date (day and hour)
        private static string[] Rows(DataTable toTable) => toTable.Rows.Cast<DataRow>()
            .Select(r => string.Format("{0} {1} {2:dd HH} {3} {4:dd HH}", r["idbstatus"], r["stamp"] is DBNull ? "-" : r["stamp"], r["stampbillingdate"], r["stt_id"], r["stt_updateddate"]))
            .OrderBy(s => s).ToArray();

        [Fact]
        public void StampdetailsReturnsTheFirmsStampRowsAndTheSttFeesInvoicedOnTheDate()
        {
            StampAndSttRows();

            DataTable loTable = Dashdetails.Stampdetails(Day, Connect("1"));

            // STAMP rows have no stamp text and stt_id 0. Bill 2 enters by its modified time even
            // though it was stamped on 1 March, and bill 5 gives one STT row per matching fee.
            Assert.Equal(new[] { "STAMP - 01 00 0 ", "STAMP - 15 10 0 14 00", "STAMP - 15 11 0 15 12", "STT STT 02 00 51 15 12", "STT STT 02 00 52 15 12" }, Rows(loTable));
        }

        [Fact]
        public void SttdetailsAlsoTakesTheSttFeesOfActiveBills()
        {
            StampAndSttRows();

            DataTable loTable = Dashdetails.Sttdetails(Day, Connect("1"));

            // The only extra row is bill 7's type 18 fee 71, which comes from the active tables.
            Assert.Equal(new[] { "STAMP - 01 00 0 ", "STAMP - 15 10 0 14 00", "STAMP - 15 11 0 15 12", "STT STT 02 00 51 15 12", "STT STT 02 00 52 15 12", "STT STT 15 11 71 15 12" }, Rows(loTable));
        }
    }
}
