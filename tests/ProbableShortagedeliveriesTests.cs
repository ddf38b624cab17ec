/*
 * Tests ProbableShortagedeliveries, which is expected to return F1's order lines of
 * mv_do_basic_with_status across seven branches. Which branches take a line depends on its entries
 * in tablinafall, mis_sales_sor and mis_sales_hierarchy. Every Line passes the shared filters
 * unless a parameter breaks one. The test compares six result columns of every row, sorted
 * ordinally, with an expected list grouped by branch.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class ProbableShortagedeliveriesTests : DatabaseTest
    {
        // an order line of firm F1 on 15/03/2024 that passes the filters all branches share
        private static object Line(string tcItem, decimal tnQty = 1, string tcBrgr = "B", string tcSecoldesc = "S", string tcFirm = "F1",
            DateTime? tdLevel = null, string tcDin = null, DateTime? tdOrdered = null, decimal? tnOd = null) => new
        {
            coa_manifesta = "M", current_system = "GT", coa_hofirm = tcFirm, coa_itemcode = tcItem, coa_gss = "G", coa_brgr = tcBrgr,
            coa_secoldesc = tcSecoldesc, coa_gscolorway = "RED", coa_freight = 999m, a_status = 1m, a_level = tdLevel ?? Date(2024, 3, 15),
            orig_custitemcode = "C", sor_mainstyle = "MS", hoc_totalqty = tnQty, colorbal_qty = 1m,
            level_no = 1m, sales_unit = "U", orig_key1 = "U", soldto_num = "S", org_soldto = "S", ship_to = "T", org_shipto = "T",
            orig_din = tcDin, ord_date = tdOrdered, od = tnOd
        };

        [Fact]
        public void ProbableShortagedeliveriesSendsEachLineToTheBranchesItsFiltersSelectWithSummedQuantities()
        {
            // I1's 10 and 5 sum to 15 in every branch that takes it, while the F2 line and the
            // 14/03 line, both 100, stay out. D0's 100 is on an earlier order date, so OD is the
            // average of 3 and 6, 4.50, over two DINs. The D lines themselves belong to F2 and
            // appear in no branch.
            Insert("mv_do_basic_with_status",
                Line("I1", 10m), Line("I1", 5m),                                  // plain item: branches 1, 5, 6 and 7
                Line("I1", 100m, tcFirm: "F2"), Line("I1", 100m, tdLevel: Date(2024, 3, 14)),
                Line("L1", tcBrgr: "TOPS"), Line("L2"),                             // in the tablinafall list: branch 2 takes TOPS only
                Line("P1", tcSecoldesc: "BULK"), Line("P2"),                        // PRIM BULK: branch 3; PRIM PRINT: branch 4
                Line("XA01"),                                                       // A01: not in branch 5
                Line("T1", tdLevel: Date(2024, 3, 15).AddHours(10)),                 // timed a_level: branch 7 only
                // the OD average of the latest order date, from any firm
                Line("D", tcFirm: "F2", tcDin: "D1", tdOrdered: Date(2024, 3, 10), tnOd: 3m),
                Line("D", tcFirm: "F2", tcDin: "D2", tdOrdered: Date(2024, 3, 10), tnOd: 6m),
                Line("D", tcFirm: "F2", tcDin: "D0", tdOrdered: Date(2024, 3, 1), tnOd: 100m));
            // Both items carry firm code 20GG with different trx types. L1's TOPS brgr puts it in
            // branch 2, and L2 is expected in no branch.
            Insert("tablinafall",
                new { lafip1_itemcode = "L1", lafip1_firmcode = "20GG", lafip1_printfilename = "f", lafip1_trxtype = "LAFPD" },
                new { lafip1_itemcode = "L2", lafip1_firmcode = "20GG", lafip1_printfilename = "f", lafip1_trxtype = "LAFACCD" });
            // PRIM lines are split by subtype, sending P1 to branch 3 and P2 (PRINT) to branch 4.
            // sor_new_brgr and sor_main supply the third compared column in branches 5 and 6.
            Insert("mis_sales_sor",
                new { itemcode = "P1", maintype = "PRIM", subtype = "X", color = "BLUE", sor_new_brgr = "NB", sor_main = "SM1" },
                new { itemcode = "P2", maintype = "PRIM", subtype = "PRINT", color = "RED", sor_main = "SM2" });   // its own colour: not in branch 5
            // prdhier0_barcode supplies that column in branch 7, which takes only I1 and T1. P1's
            // mst_003 of B and P2's INTIMATE offer are what set them apart from the kept rows.
            Insert("mis_sales_hierarchy",
                new { partcode = "I1", master = "A", mst_003 = "A", prdhier0_barcode = "H1", prdhier1_offer = "O" },
                new { partcode = "T1", master = "A", mst_003 = "A", prdhier0_barcode = "H2", prdhier1_offer = "O" },
                new { partcode = "P1", master = "A", mst_003 = "B", prdhier0_barcode = "H3", prdhier1_offer = "O" },
                new { partcode = "P2", master = "A", mst_003 = "A", prdhier0_barcode = "H4", prdhier1_offer = "INTIMATE" });

            DataTable loTable = Dashdetails.ProbableShortagedeliveries(Date(2024, 3, 15), Connect("F1"), Date(2000, 1, 1));

            // Each string gives result columns 4, 11, 13, 16, 17 and 25: item code, G or main
            // style, the branch's lookup value, OD, DIN count and summed quantity.
            var loExpected = new[]
            {
                "I1 G B 4.50 2 15", "P1 G B 4.50 2 1", "P2 G B 4.50 2 1", "XA01 G B 4.50 2 1",   // 1: OD and dinnum
                "L1 G TOPS - - 1", "P1 G B - - 1", "P2 G B - - 1",                               // 2, 3, 4
                "I1 MS - - - 15", "P1 MS NB - - 1",                                              // 5
                "I1 G - - - 15", "P1 G SM1 - - 1", "P2 G SM2 - - 1", "XA01 G - - - 1",          // 6
                "I1 G H1 - - 15", "T1 G H2 - - 1",                                               // 7
            };
            // Both sides are sorted ordinally and DBNull is shown as -, so neither the query's row
            // order nor its nulls affect the comparison.
            Assert.Equal(loExpected.OrderBy(s => s, StringComparer.Ordinal), loTable.Rows.Cast<DataRow>()
                .Select(r => string.Join(" ", new[] { 4, 11, 13, 16, 17, 25 }.Select(i => r[i] == DBNull.Value ? "-" : r[i]))).OrderBy(s => s, StringComparer.Ordinal));
        }
    }
}
