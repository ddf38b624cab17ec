/*
 * Tests four dashdetails queries that read the transfers in bcs_acc_trf_dtl_t and the acceptances
 * in bcs_accpt_t for firm F1. Transfer and Acceptance derive the sub-account and CAF code from the
 * ISIN, so a transfer and an acceptance of the same ISIN agree on both. Each test sorts its result
 * with Rows so that the expected values can be listed in a fixed order.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class MasterdataTests : DatabaseTest
    {
        private static readonly DateTime Day = Date(2024, 3, 15);

        /// <summary>
        /// The short name defaults to N plus the row id, so R3 gives NR3. The sub-account is S plus
        /// the ISIN and the CAF code is C plus the ISIN, e.g. SI1 and CI1.
        /// </summary>
        private static object Transfer(string tcRow, string tcCode, string tcIsin, DateTime tdDate, string tcFirm = "F1", string tcType = "D", decimal tnQty = 0m, string tcTable = null, string tcName = null) => new
        {
            accd_row_id = tcRow, accd_trf_cd = tcCode, accd_isin = tcIsin, accd_trd_rct_dt = tdDate, accd_com_cd = tcFirm, accd_trans_typ = tcType,
            accd_trf_qty = tnQty, accd_lst_tableid = tcTable, accd_sub_acc = "S" + tcIsin, accd_caf_cd = "C" + tcIsin, accd_short_name = tcName ?? "N" + tcRow
        };

        /// <summary>
        /// Always firm F1, with the same S and C prefixes as Transfer. tcPermitted sets the
        /// permission flag and tnDay the effective day in March 2024.
        /// </summary>
        private static object Acceptance(string tcIsin, string tcPermitted = "Y", int tnDay = 15) => new
        {
            accp_firm_no = "F1", accp_isin = tcIsin, accp_broker_no = "S" + tcIsin, accp_caf_cd = "C" + tcIsin, accp_isin_prms = tcPermitted, accp_eff_dt = Date(2024, 3, tnDay)
        };

        // ordered by the first column, ISIN and short name, then by the last column
        private static DataRow[] Rows(DataTable toTable) => toTable.Rows.Cast<DataRow>().OrderBy(r => r[0] + "" + r["accd_isin"] + r["accd_short_name"] + r[r.Table.Columns.Count - 1]).ToArray();

        [Fact]
        public void MasterdatadetailsSignsTheFirmsPledgeTransfersOfTheDayByTableId()
        {
            // R1 to R4 and R8 are F1 rows of the day; R3 still counts at 14:00. R5 is firm F2, R6
            // is the day before and R7 has code PO, and none of these three is expected.
            Insert("bcs_acc_trf_dtl_t",
                Transfer("R1", "PLGREP", "I1", Day, tnQty: 100m, tcTable: "BCS_FIRM_TRF_PLDGREPLMNT_T"),
                Transfer("R2", "XPLG", "I2", Day, tcType: "C", tnQty: 40m, tcTable: "BCS_FIRM_TRF_GIVE_PLDGREL_T"),
                Transfer("R3", "PLG", "I3", Day.AddHours(14), tnQty: 70m),
                Transfer("R4", "PLG", "I4", Day, tcType: "C", tnQty: 30m, tcTable: "OTHER"),
                Transfer("R5", "PLG", "I1", Day, tcFirm: "F2", tnQty: 1m),
                Transfer("R6", "PLG", "I1", Day.AddDays(-1), tnQty: 1m),
                Transfer("R7", "PO", "I1", Day, tnQty: 1m),
                Transfer("R8", "PLG", "I1", Day, tnQty: 5m, tcName: "NR1")); // a second transfer of I1: its name row is not repeated
            Insert("bcs_accpt_t", Acceptance("I1"), Acceptance("I1", tnDay: 16), Acceptance("I1", "N"));

            DataRow[] loRows = Rows(Dashdetails.Masterdatadetails(Day, Connect("F1")));

            Assert.Equal(new[] { "NR1", "NR1", "NR2", "NR3", "NR4" }, loRows.Select(r => (string)r["accd_short_name"]));
            // R1, under the replacement table id, is expected at +100. R2 under the give-release
            // table id and R4 (type C under OTHER) turn negative. R3 and R8, which have no table
            // id, are expected at 0.
            Assert.Equal(new[] { 0m, 100m, -40m, 0m, -30m }, loRows.Select(r => (decimal)r["accd_settled_qty"]));
            // Unsettled quantities are expected to equal the settled ones.
            Assert.Equal(new[] { 0m, 100m, -40m, 0m, -30m }, loRows.Select(r => (decimal)r["accd_unsettled_qty"]));
            // accd_com_cd1 echoes the connected firm on every row.
            Assert.All(loRows, r => Assert.Equal("F1", r["accd_com_cd1"]));
        }

        [Fact]
        public void MasternonsettledatadetailsSignsEveryPledgeTransferWithAPermittedAcceptance()
        {
            // R2 is an F2 row from 2023 and R5 is dated 2023, yet both are expected. Neither the
            // day nor the firm of a transfer keeps it out of this query.
            Insert("bcs_acc_trf_dtl_t",
                Transfer("R1", "PLG1", "I1", Day, tnQty: 100m, tcTable: "BCS_FIRM_TRF_PLDGREPLMNT_T"),
                Transfer("R2", "XPLG", "I2", Date(2023, 1, 2), tcFirm: "F2", tcType: "C", tnQty: 40m, tcTable: "OTHER"),
                Transfer("R3", "PO", "I3", Day, tnQty: 5m),
                Transfer("R4", "PLG", "I4", Day, tnQty: 5m),
                Transfer("R5", "PLG", "I1", Date(2023, 5, 5), tnQty: 7m, tcName: "NR1"));
            // R4 is a PLG of the day but its ISIN's only acceptance is not permitted, and it is
            // expected absent. R3 is left out by its PO code even though I3 is accepted.
            Insert("bcs_accpt_t", Acceptance("I1"), Acceptance("I2"), Acceptance("I3"), Acceptance("I4", "N"));

            DataRow[] loRows = Rows(Dashdetails.Masternonsettledatadetails(Day, Connect("F1")));

            Assert.Equal(new[] { "I1", "I1", "I2" }, loRows.Select(r => (string)r["accd_isin"]));
            Assert.Equal(new[] { "NR1", "NR1", "NR2" }, loRows.Select(r => (string)r["accd_short_name1"]));
            Assert.Equal(new[] { "SI1", "SI1", "SI2" }, loRows.Select(r => (string)r["accd_sub_acc"]));
            // R5 has no table id and is expected at 0. R1 is +100 and R2, type C, is −40.
            Assert.Equal(new[] { 0m, 100m, -40m }, loRows.Select(r => (decimal)r["accd_settled_qty"]));
        }

        [Fact]
        public void PoadetailsReturnsThePoTransfersOfTheDayWhateverTheCultureOfTheDate()
        {
            // 3 April is chosen because reading 03.04 day and month swapped gives 4 March, the
            // date of R4, which must not appear. R3's POX code must not match PO either.
            DateTime ldDay = Date(2024, 4, 3);
            Insert("bcs_acc_trf_dtl_t",
                Transfer("R1", "PO", "I1", ldDay), Transfer("R2", "PO", "I2", ldDay.AddHours(9)),
                Transfer("R3", "POX", "I3", ldDay), Transfer("R4", "PO", "I4", Date(2024, 3, 4)));
            // The thread culture is swapped and then restored in finally, so later tests on this
            // thread keep the original culture.
            CultureInfo loCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE"); // writes the date as 03.04.2024
            try
            {
                DataRow[] loRows = Rows(Dashdetails.Poadetails(ldDay, Connect("F1")));
                Assert.Equal(new[] { "NR1", "NR2" }, loRows.Select(r => (string)r["accd_short_name"]));
                Assert.Equal(new[] { "PO", "PO" }, loRows.Select(r => (string)r["accd_trf_cd"]));
                // The 09:00 receipt time comes back unchanged on R2.
                Assert.Equal(ldDay.AddHours(9), loRows[1]["accd_trd_rct_dt"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = loCulture;
            }
        }

        [Fact]
        public void PledgedetailsKeepsTheDaysPledgesWithOrWithoutAnAcceptance()
        {
            Insert("bcs_acc_trf_dtl_t",
                Transfer("R1", "PLG1", "I1", Day), Transfer("R2", "PLG2", "I2", Day),
                Transfer("R3", "XPLG", "I3", Day), Transfer("R4", "PLG", "I4", Day.AddDays(1)));
            // I1 has both a permitted and a non-permitted acceptance, yet only one NR1 row is
            // expected. I3 is accepted but its XPLG code keeps it out. R2 has no acceptance and is
            // still expected.
            Insert("bcs_accpt_t", Acceptance("I1"), Acceptance("I1", "N"), Acceptance("I3"));

            DataRow[] loRows = Rows(Dashdetails.Pledgedetails(Day, Connect("F1")));

            Assert.Equal(new[] { "NR1", "NR2" }, loRows.Select(r => (string)r["accd_short_name"]));
            Assert.Equal(new[] { "PLG1", "PLG2" }, loRows.Select(r => (string)r["accd_trf_cd"]));
        }
    }
}
