/*
 * Seeds account, voucher-type, station and mode masters, then checks firm 1's voucher lists and
 * client opening balances for 15 March 2024. In the shared voucher set, each voucher differs from
 * V1 in one field, so each kept or dropped voucher shows a single filter. The manual-credit and
 * opening tests add their own rows on the same masters.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    public class Top100andClientopeningTests : DatabaseTest
    {
        /// <summary>
        /// Every voucher is 100 at 23:00 of day tnDay; the station stays null unless given, which
        /// the second returned row relies on.
        /// </summary>
        private static object Voucher(string tcNumber, string tcPaymode, string tcReceiptmode, string tcStation = null, int tnDay = 15, int tnYear = 2024) => new
        {
            firmnumber = 1, vouchernumber = tcNumber, vouchertypecode = "PV", moduleactcode = "AC", drglcode = "G1", drsubleglcode = "D1",
            drstationcode = tcStation, vouchertime = Date(2024, 3, tnDay).AddHours(23), financialyear = tnYear,
            paymentmodecode = tcPaymode, receiptmodecode = tcReceiptmode, voucheramount = 100m
        };

        private static void InsertMasters()
        {
            Insert("actglmaster", new { firmnumber = 1, glcode = "G1", glname = "Cash", glgroupcode = "GR1" }, new { firmnumber = 1, glcode = "G2", glname = "Bank", glgroupcode = "GR1" });
            Insert("actglgroup", new { firmnumber = 1, glgroupcode = "GR1", glgroupname = "Assets" });
            Insert("actsubleglmaster", new { firmnumber = 1, glcode = "G1", subleglcode = "D1", subleglname = "Debtor one" },
                new { firmnumber = 1, glcode = "G2", subleglcode = "C1", subleglname = "Creditor one" });
            Insert("actvouchertype", new { firmnumber = 1, vouchertypecode = "PV", vmodulecode = "AC", vouchertypename = "Voucher" });
        }

        private static void InsertVouchers()
        {
            InsertMasters();
            Insert("stationmaster", new { firmnumber = 1, stationcode = "S1", stationname = "Branch", parentstationcode = "S0", isactive = 1 },
                new { firmnumber = 1, stationcode = "S0", stationname = "Head office", isactive = 1 });
            // Each mode table holds one active and one inactive code, so V3, using only the
            // inactive ones, is dropped from both lists.
            Insert("setup.external_paymentmodes", new { paymenttransmapcode = "CHQ", active = 1 }, new { paymenttransmapcode = "OLD", active = 0 });
            Insert("setup.external_receiptmodes", new { receipttransmapcode = "NEFT", active = 1 }, new { receipttransmapcode = "OLDR", active = 0 });
            // Compared with V1, V2 and V5 change the financial year, V4 the day, and V6 and V7
            // each leave one mode null.
            Insert("acttransaction", Voucher("V1", "CHQ", "NEFT", "S1"), Voucher("V2", "CHQ", "NEFT", tnYear: 2023),
                Voucher("V3", "OLD", "OLDR"), Voucher("V4", "CHQ", "NEFT", tnDay: 14), Voucher("V5", "CHQ", "NEFT", tnYear: 2025),
                Voucher("V6", "CHQ", null), Voucher("V7", null, "NEFT"));
        }

        private static void AssertVouchers(DataTable toTable, params string[] toNumbers)
        {
            Assert.Equal(toNumbers, toTable.Rows.Cast<DataRow>().Select(r => (string)r["vouchernumber"]));
            DataRow loFirst = toTable.Rows[0];
            Assert.Equal(new object[] { "Voucher", "Cash", "Assets", "Debtor one", "Branch", "Head office" },
                new[] { "vouchertype", "drglname", "drglgroupname", "drsubleglname", "drstationname", "drparentstationname" }.Select(c => loFirst[c]));
            // V2 has no station, yet its row is kept with its GL name, so the station lookup must
            // not filter vouchers out.
            Assert.Equal(DBNull.Value, toTable.Rows[1]["drstationname"]);
            Assert.Equal("Cash", toTable.Rows[1]["drglname"]);
        }

        [Fact]
        public void Top100paymentReturnsTheDaysVouchersInActivePaymentModesWithTheirNames()
        {
            InsertVouchers();
            // The date carries 10:00 while the vouchers are stamped 23:00, so the whole calendar
            // day matches; V2 of year 2023 is listed, V5 of 2025 is not, and V6 passes with no
            // receipt mode.
            AssertVouchers(Dashdetails.Top100payment(Date(2024, 3, 15).AddHours(10), Connect("1", 2024)), "V1", "V2", "V6");
        }

        [Fact]
        public void Top100receiptReturnsTheDaysVouchersInActiveReceiptModesWithTheirNames()
        {
            InsertVouchers();
            // Mirror of the payment case: V7, with no payment mode, is listed and V6 is not.
            AssertVouchers(Dashdetails.Top100receipt(Date(2024, 3, 15), Connect("1", 2024)), "V1", "V2", "V7");
        }

        [Fact]
        public void Top100manualcreditNamesTheDebitAndCreditSides()
        {
            InsertMasters();
            Insert("actcostcentermaster", new { firmnumber = 1, costcentercode = "CC1", costcentername = "Centre one" },
                new { firmnumber = 1, costcentercode = "CC2", costcentername = "Centre two" });
            Insert("actglsubleaccount", new { firmnumber = 1, glsubactcode = "SA1", actdetailname = "Sub account" });
            Func<string, string, int, object> loAdjustment = (tcNumber, tcType, tnDay) => new
            {
                firmnumber = 1, vouchernumber = tcNumber, vouchertypecode = tcType, moduleactcode = "AC", drglcode = "G1", drsubleglcode = "D1",
                drsubleglamount = 750m, drccode = "CC1", crglcode = "G2", crsubleglcode = "C1", crsubleglamount = 0m, crccode = "CC2",
                sublactcode = "SA1", vouchertime = Date(2024, 3, tnDay), financialyear = 2024
            };
            // J2 is dated the day before and J3 uses a type code with no actvouchertype row; only
            // J1 is expected back.
            Insert("actsubleadjustment", loAdjustment("J1", "PV", 15), loAdjustment("J2", "PV", 14), loAdjustment("J3", "XX", 15));

            DataTable loTable = Dashdetails.Top100manualcredit(Date(2024, 3, 15), Connect("1", 2024));

            DataRow loRow = Assert.Single(loTable.Rows.Cast<DataRow>());
            Assert.Equal(new object[] { "J1", "Cash", "Debtor one", "Centre one", "Bank", "Creditor one", "Centre two", "Sub account" },
                new[] { "vouchernumber", "drglname", "drsubleglname", "drcostcentername", "crglname", "crsubleglname", "crcostcentername", "sublaccountname" }
                    .Select(c => loRow[c]));
            // The credit amount was stored as 0 but comes back as 750, equal to the debit amount,
            // as does voucheramount.
            Assert.Equal(new object[] { 750m, 750m, 750m }, new[] { "drsubleglamount", "crsubleglamount", "voucheramount" }.Select(c => loRow[c]));
        }

        [Fact]
        public void ClientopeningSplitsTheClientOpeningBalancesIntoDebitAndCredit()
        {
            InsertMasters();
            // The codes F2, OT and LATE switch on firm 2, organisation type OT and a 16 March
            // date; only X gets a subledger code, so only X can be named.
            Func<string, decimal?, decimal?, decimal?, decimal?, object> loBalance = (tcCode, tnAdvance, tnDebit, tnOpening, tnDroamount) => new
            {
                firmnumber = tcCode == "F2" ? 2 : 1, organizationonlytypecode = tcCode == "OT" ? "OT" : "EM", transactiondate = Date(2024, 3, tcCode == "LATE" ? 16 : 1),
                sublcode = tcCode, drglcode = "G1", drsubleglcode = tcCode == "X" ? "D1" : null, partialadvance = tnAdvance, cramount = 100m,
                dramount = tnDebit, droadjustment = 50m, procboopeningamount = tnOpening, droamount = tnDroamount
            };
            Insert("actsubleglbalance", loBalance("X", 500m, 250m, 300m, 450m), loBalance("Y", null, 100m, 450m, null), loBalance("Z", 250m, 100m, 80m, 80m),
                loBalance("LATE", 500m, 0m, 0m, 0m), loBalance("OT", 500m, 0m, 0m, 0m), loBalance("F2", 500m, 0m, 0m, 0m));

            DataTable loTable = Dashdetails.Clientopening(Date(2024, 3, 15), Connect("1"));

            Func<string, object[]> loValues = tcCode => new[] { "advancedebit", "advancecredit", "boopeningdebit", "boopeningcredit" }
                .Select(c => loTable.Select("sublcode = '" + tcCode + "'").Single()[c]).ToArray();
            Assert.Equal(3, loTable.Rows.Count);
            // X's droamount 450 exceeds its opening 300 by 150, reported as a debit, while its
            // advance figures give a 100 credit.
            Assert.Equal(new object[] { 0m, 100m, 150m, 0m }, loValues("X"));
            // Y has no droamount, so its opening 450 comes back entirely as credit; its null
            // advance still yields a 250 debit.
            Assert.Equal(new object[] { 250m, 0m, 0m, 450m }, loValues("Y"));
            // Z's equal opening and droamount of 80 cancel, and its advance figures give zero on
            // both sides.
            Assert.Equal(new object[] { 0m, 0m, 0m, 0m }, loValues("Z"));
            Assert.Equal("Debtor one", loTable.Select("sublcode = 'X'")[0]["subleglname"]);
        }

        [Fact]
        public void ClientopeningReturnsNullWithTheErrorWhenItsQueryFails()
        {
            // A firm value that is not a number makes the query fail.
            var loLdcommon = Connect("not a firm number");
            Assert.Null(Dashdetails.Clientopening(Date(2024, 3, 15), loLdcommon));
            Assert.Contains("Clientopening", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
        }
    }
}
