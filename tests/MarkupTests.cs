/*
 * Tests ProductMarkup and SourceMarkup using chcls01 markups and aracs01/aracs03 sales of firm F1
 * on 15/03/2024. These tables name their columns pa$... and ar$..., so a hiding Insert maps each
 * underscore property to its dollar column; the bind names keep the property names. Sales seeds
 * one markup's sales rows.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class MarkupTests : DatabaseTest
    {
        /// <summary>
        /// Every markup has base amount 7, and pa_amttype decides how that amount is shown. The
        /// tests vary the delete flag, the direct flag and the firm to produce rows that must stay
        /// out.
        /// </summary>
        private static object Markup(decimal tnSysid, string tcDesc, string tcAmttype, string tcDelflag = null, string tcDirect = "Y", string tcFirm = "F1") => new
        {
            pa_sysid = tnSysid, pa_desc = tcDesc, pa_firno = tcFirm, pa_baseamt = 7m, pa_amttype = tcAmttype, pa_delflag = tcDelflag, pa_is_directmarkup = tcDirect
        };

        // the markup's ARACS01 row and its ARACS03 rows: two on the date, one the day before
        private static void Sales(string tcDesc, decimal tnAmount, string tcFirm = "F1")
        {
            // ar_amount is expected back as ar_srp, 100 for each markup here.
            Insert("aracs01", new { ar_firno = tcFirm, ar_desc = tcDesc, ar_amount = tnAmount });
            // The two rows on the day sum to ar_total 2500 and ar_invtotal 3000. The 9000 row of
            // 14/03 must not count.
            Insert("aracs03",
                new { ar_firno = tcFirm, ar_processor = tcDesc, ar_transdate = Date(2024, 3, 15), ar_total = 2000m, ar_invtotal = 2400m },
                new { ar_firno = tcFirm, ar_processor = tcDesc, ar_transdate = Date(2024, 3, 15), ar_total = 500m, ar_invtotal = 600m },
                new { ar_firno = tcFirm, ar_processor = tcDesc, ar_transdate = Date(2024, 3, 14), ar_total = 9000m, ar_invtotal = 9000m });
        }

        // Insert for these tables, whose columns are named pa$... and ar$...: a property pa_x fills pa$x
        private static new void Insert(string tcTable, params object[] toRows) => DatabaseTest.Insert(tcTable, c => c.Substring(0, 2) + "$" + c.Substring(3), toRows);

        [Fact]
        public void ProductMarkupGivesEachDirectMarkupItsBaseAmountByTypeAndTheDaysSums()
        {
            // Only OTH, TWO, DOL and PCT of F1 are expected: DEL is deleted, IND is not direct,
            // and sysid 70 belongs to F2. Each of these still gets sales rows, so they are left
            // out by their markup alone.
            Insert("chcls01", Markup(40, "PCT", "%"), Markup(30, "DOL", "$"), Markup(20, "TWO", "2"), Markup(10, "OTH", "X"),
                Markup(50, "DEL", "%", tcDelflag: "Y"), Markup(60, "IND", "%", tcDirect: "N"), Markup(70, "PCT", "%", tcFirm: "F2"));
            foreach (string lcDesc in new[] { "PCT", "DOL", "TWO", "OTH", "DEL", "IND" })
                Sales(lcDesc, 100m);
            Sales("PCT", 100m, "F2");

            DataTable loTable = Dashdetails.ProductMarkup(Date(2024, 3, 15), Connect("F1"));

            Assert.Equal("T1", loTable.TableName);
            // Row follows pa_sysid upwards (10, 20, 30, 40). By type, X keeps the base 7, 2 gives
            // the day's ar_total of 2500, and $ and % give 25.00, which equals 2500 / 100.
            Assert.Equal(new[] { "1 OTH 7", "2 TWO 2500", "3 DOL 25.00", "4 PCT 25.00" },
                loTable.Rows.Cast<DataRow>().OrderBy(r => r["Row"]).Select(r => r["Row"] + " " + r["pa$desc"] + " " + r["pa_baseamt"]));
            // Every row carries the day's sums and never the 9000 of the day before.
            Assert.All(loTable.Rows.Cast<DataRow>(), r => Assert.Equal(new object[] { 3000m, 2500m, 100m }, new[] { r["ar_invtotal"], r["ar_total"], r["ar_srp"] }));
        }

        [Fact]
        public void SourceMarkupLeavesOutDeletedSalesRowsAndTakesEachAmountOfTheLiveOnes()
        {
            Insert("chcls01", Markup(1, "SRC", "2"));
            Sales("SRC", 100m);
            // Besides the 100 row from Sales, this adds a live 80 row and a deleted 999 row. Only
            // the two live rows are expected, one result row each.
            Insert("aracs01", new { ar_firno = "F1", ar_desc = "SRC", ar_amount = 80m }, new { ar_firno = "F1", ar_desc = "SRC", ar_amount = 999m, ar_delflag = "Y" });

            DataTable loTable = Dashdetails.SourceMarkup(Date(2024, 3, 15), Connect("F1"));

            Assert.Equal("T2", loTable.TableName);
            // Sorting by length and then text puts 80 before 100, which a plain ordinal sort would
            // reverse.
            Assert.Equal(new[] { "80 80 2500", "100 100 2500" },
                loTable.Rows.Cast<DataRow>().Select(r => r["ar_srp"] + " " + r["outstanding"] + " " + r["pa_baseamt"]).OrderBy(s => s.Length).ThenBy(s => s));
        }
    }
}
