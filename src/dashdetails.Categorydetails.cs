/*
 * Builds three dashboard tables from Oracle data as of a chosen transaction day: balances per
 * institution category, stock rows per item type, and credit limits beside overdue amounts. Each
 * method checks that the shared ldclasslibrary connection is open and that the process is 64-bit.
 * It then builds one SQL string, fills a named DataTable through the shared moDataadapter, and
 * stores a status message in gcErrormessage. It returns null on any failure. Every call disposes
 * gcConn and moDataadapter in its finally block and sets them to null, so the caller must assign
 * and open a new connection before each call.
 */
using System;
using System.Reflection;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns one row for each of eight fixed categories, with opening balance, closing
        /// balance and debit/credit movements up to tdTransactiondate. Categories with no data
        /// still appear, with null amounts. gcConn must be non-null and open, and gcFirmnumber
        /// picks the OPENINGSTOCK rows that mark where the period starts.
        /// </summary>
        public DataTable Institutiondetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can log whatever query text had been
            // built when the failure happened.
            string lcSql = string.Empty;
            try
            {
                // A closed connection gives null and an error message. The finally block still
                // disposes gcConn and sets it to null on this path.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "कनेक्शन नहीं खुला है";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is refused here. On a 32-bit OS the check
                // is skipped and the query runs.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "विधानसभा को x64 प्लेटफॉर्म पर सेट करें";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                lcSql = string.Empty;
                lcSql += " SELECT au.ITEM_TYPE AS ITEM_TYPE,au.NAME AS DESCRIPTION,au.ITEM_ORDER AS ITEM_ORDER,OPENING_BALANCE,CLOSING_BALANCE,NET_DEBIT,NET_CREDIT,NET_OPAMT" + Environment.NewLine;
                lcSql += " FROM" + Environment.NewLine;
                // AU is the fixed category list that every other part joins to. Oracle takes UNION
                // ALL column names from the first branch, so every row exposes ITEM_ORDER, NAME
                // and ITEM_TYPE, whatever the later branches alias.
                lcSql += " (SELECT 1 ITEM_ORDER, 'BOFFIRM' NAME,'BOFFIRM' ITEM_TYPE FROM DUAL" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                lcSql += " SELECT 2 ITEM_TYPE, 'Customer' NAME,'Customer' ITEM_TYPE FROM DUAL" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                lcSql += " SELECT 3 ITEM_TYPE, 'Commercial' NAME,'Commercial' ITEM_TYPE FROM DUAL" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                lcSql += " SELECT 4 ITEM_TYPE, 'Academic ' NAME,'Academic' ITEM_TYPE FROM DUAL" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                lcSql += " SELECT 5 ITEM_TYPE, 'Government' NAME,'Government' ITEM_TYPE FROM DUAL" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                lcSql += " SELECT 6 ITEM_TYPE, 'Patients' NAME, 'Patients' ITEM_TYPE FROM DUAL" + Environment.NewLine;
                lcSql += " UNION ALL" + Environment.NewLine;
                lcSql += " SELECT 7 ITEM_TYPE, 'Supplies' NAME, 'Supplies' ITEM_TYPE FROM DUAL" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                lcSql += " SELECT 8 ITEM_TYPE, 'Retailer' NAME,'Retailer' ITEM_TYPE FROM DUAL) AU" + Environment.NewLine;
                lcSql += " LEFT JOIN " + Environment.NewLine;
                // BD computes the opening balance: 'D' rows count positive and all other rows
                // negative. Only SALEBILL rows dated on the day of the latest STR_TDT for :firmno
                // count, and they must also fall before tdTransactiondate. For example, D 500 and
                // C 120 on that day give 380.
                lcSql += " ( SELECT ROUND(SUM(DECODE(A.OPENING_STOCK_TYPE,'D',AMOUNT,-AMOUNT)),2) AS OPENING_BALANCE,COALESCE(A.ITEM_TYPE,(A.ITEM_TYPE),'NA') AS ITEM_TYPE FROM SALEBILL A" + Environment.NewLine;
                lcSql += " WHERE to_date(to_char(A.TRAN_DT,'dd/MM/yyyy'),'dd/MM/yyyy')=" + Environment.NewLine;
                lcSql += " to_date((SELECT to_char(max(STR_TDT),'dd/MM/yyyy') dt FROM OPENINGSTOCK WHERE itemtype=:firmno),'dd/mm/yyyy')" + Environment.NewLine;
                // Only the day of tdTransactiondate is embedded, as dd/MM/yyyy text, so its time
                // of day has no effect. The comparison is strict, so a period start on that same
                // day yields no opening balance.
                lcSql += " AND to_date(to_char(A.tran_dt,'dd/MM/yyyy'),'dd/MM/yyyy')<to_date('"+ tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy') group by COALESCE(A.ITEM_TYPE,(A.ITEM_TYPE),'NA')" + Environment.NewLine;
                lcSql += " ) BD" + Environment.NewLine;
                lcSql += " ON BD.ITEM_TYPE=AU.ITEM_TYPE" + Environment.NewLine;
                lcSql += " LEFT JOIN (" + Environment.NewLine;

                // CB sums the four BALAMT sources below per item type to give the closing balance.
                lcSql += "  SELECT ROUND(SUM(D.BALAMT),2)AS CLOSING_BALANCE,COALESCE(E.ITEM_TYPE,E.ITEM_TYPE,'NA') AS ITEM_TYPE  FROM "+Environment.NewLine;
                // First source: opening-stock rows for firms listed in FIRM at the latest SMONTH
                // for :firmno, with 'D' amounts positive and all others negative.
                lcSql += "  ( SELECT ROUND(SUM(decode(OPENING_STOCK_TYPE,'D', AMOUNT,-AMOUNT)),2) AS BALAMT,COALESCE(ITEM_TYPE,ITEM_TYPE,'NA')AS ITEM_TYPE "+Environment.NewLine;
                lcSql += "  FROM OPENINGSTOCK  DD WHERE FIRM_CODE IN (SELECT FIRM_CODE FROM FIRM)and DD.SMONTH=((select max(SMONTH) SMONTH FROM OPENINGSTOCK WHERE itemtype=:firmno)) " + Environment.NewLine;
                lcSql += "  GROUP BY COALESCE(ITEM_TYPE,ITEM_TYPE,'NA')" + Environment.NewLine;
                lcSql += "  UNION ALL " + Environment.NewLine;
                // Second source: sale bills dated on the same calendar day as that latest SMONTH,
                // compared as DD/MM/YYYY strings.
                lcSql += "  SELECT ROUND(SUM(decode(OPENING_STOCK_TYPE,'D', AMOUNT,-AMOUNT)),2) AS BALAMT,COALESCE(ITEM_TYPE,ITEM_TYPE,'NA')AS ITEM_TYPE FROM "+Environment.NewLine;
                lcSql += "  SALEBILL DD WHERE (TO_CHAR(TRAN_DT,'DD/MM/YYYY')) = (TO_CHAR((SELECT MAX(SMONTH) STR_TDT FROM OPENINGSTOCK WHERE itemtype=:firmno),'DD/MM/YYYY'))" + Environment.NewLine;
                lcSql += "  GROUP BY COALESCE(ITEM_TYPE,ITEM_TYPE ,'NA')" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                // Third source: movements from the day of the latest STR_TDT through
                // tdTransactiondate, both ends inclusive because TRUNC drops the time.
                lcSql += " SELECT SUM(case WHEN OPENING_STOCK_TYPE = 'D' THEN AMOUNT ELSE -AMOUNT END)AS BALAMT,COALESCE(ITEM_TYPE,ITEM_TYPE,'NA')AS ITEM_TYPE  FROM"+Environment.NewLine;
                lcSql += " SALEBILL  WHERE (TRUNC(TRAN_DT)) >= (TRUNC((SELECT MAX(STR_TDT) STR_TDT FROM OPENINGSTOCK WHERE itemtype=:firmno))) " + Environment.NewLine;
                lcSql += " AND (TRUNC(TRAN_DT)) <= TO_DATE('"+ tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy')" + Environment.NewLine;
                lcSql += " group by COALESCE(item_type,item_type,'NA') " + Environment.NewLine;
                lcSql += " UNION ALL" + Environment.NewLine;
                // Fourth source: outstanding BALANCE of locked 'SBL' bills linked to opening-stock
                // rows of the latest SMONTH, dated after the latest STR_TDT up to
                // tdTransactiondate.
                lcSql += "  SELECT ROUND(SUM(SaleBill.BALANCE),2) AS BALAMT,COALESCE(SaleBill.ITEM_TYPE,SaleBill.ITEM_TYPE,'NA') AS ITEM_TYPE FROM SaleBill INNER JOIN "+Environment.NewLine;
                lcSql += " (SELECT  * FROM openingstock WHERE smonth IN (SELECT MAX(smonth)from openingstock where itemtype=:firmno)and itemtype=:firmno) OpeningStock " + Environment.NewLine;
                lcSql += " ON SaleBill.opening_stock_ref_no=OPeningstock.firm_code" + Environment.NewLine;
                lcSql += " WHERE(SALEBILL.tran_dt > (SELECT MAX(STR_TDT) DT FROM OPENINGSTOCK WHERE itemtype=:firmno))" + Environment.NewLine;
                lcSql += "  AND Salebill.tran_dt <= to_date('" + tdTransactiondate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy')" + Environment.NewLine;
                lcSql += "  AND SALEBILL.tag = 'SBL' AND Salebill.lock_status = 'L'"  + Environment.NewLine;
                lcSql += " GROUP BY COALESCE(Salebill.ITEM_TYPE,Salebill.ITEM_TYPE,'NA') " + Environment.NewLine;
                // The inner join to transactionmaster keeps only item types that appear there. Any
                // other type gets no closing balance and shows null after the left join.
                lcSql += "  )D inner join transactionmaster E on d.item_type=e.item_type group by E.ITEM_TYPE)CB ON CB.ITEM_TYPE=AU.ITEM_TYPE" + Environment.NewLine;

                // E sums the DB and SBL rows of each item type, so a category is listed once.
                lcSql += " LEFT JOIN( SELECT SUM(NET_DEBIT) AS NET_DEBIT,SUM(NET_CREDIT) AS NET_CREDIT,SUM(NET_OPAMT) AS NET_OPAMT,ITEM_TYPE FROM (" + Environment.NewLine;
                // DB rows: NET_DEBIT sums negated 'D' amounts and NET_CREDIT sums 'C' amounts; SUM
                // skips the nulls from the unmatched CASE. NET_OPAMT nets both. For example, D 100
                // and C 40 give NET_DEBIT -100, NET_CREDIT 40 and NET_OPAMT -60.
                lcSql += " SELECT ROUND(sum(case OPENING_STOCK_TYPE when 'D' then - Amount end),2) AS NET_DEBIT,ROUND(sum(case OPENING_STOCK_TYPE when 'C' then Amount end),2) AS NET_CREDIT,ROUND(SUM(case OPENING_STOCK_TYPE when 'D' then 0-amount else amount end),2) AS NET_OPAMT,COALESCE(item_type,(item_type),'NA') AS ITEM_TYPE" + Environment.NewLine;
                lcSql += " FROM SALEBILL WHERE upper(substr(Tag,1,2))='DB' and lock_status = 'L' and";
                lcSql +=" trunc(tran_Dt) <= to_date('" + tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy')"+ Environment.NewLine;
                lcSql += " and  trunc(tran_dt) >= to_date((SELECT to_char(MAX(STR_TDT),'DD/mm/YYYY') STR_TDT FROM OPENINGSTOCK WHERE itemtype=:firmno),'dd/mm/yyyy')" + Environment.NewLine;
                lcSql += "  GROUP BY COALESCE(item_type,(item_type),'NA')" + Environment.NewLine;

                lcSql += " UNION ALL " + Environment.NewLine;
                // SBL rows use the opposite signs, and each column counts every row. For example,
                // D 100 and C 40 give NET_DEBIT 60, NET_CREDIT -60 and NET_OPAMT 60.
                lcSql += " SELECT ROUND(sum(CASE OPENING_STOCK_TYPE WHEN 'D' THEN AMOUNT ELSE -AMOUNT END), 2) AS NET_DEBIT, ROUND(sum(CASE OPENING_STOCK_TYPE WHEN 'C' THEN AMOUNT ELSE -AMOUNT END), 2)AS NET_CREDIT,ROUND(sum(CASE OPENING_STOCK_TYPE WHEN 'D' THEN amount else 0-amount end), 2) as NET_OPAMT  ,COALESCE(ITEM_TYPE, (ITEM_TYPE), 'NA') AS ITEM_TYPE" + Environment.NewLine;
                lcSql += " FROM SALEBILL WHERE upper(substr(Tag,1,3))='SBL' and lock_status='L' and" + Environment.NewLine;
                lcSql += " trunc(tran_Dt) <= to_date('" + tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy')" + Environment.NewLine;
                lcSql += " and  trunc(tran_dt) >= to_date((SELECT to_char(MAX(STR_TDT),'DD/mm/YYYY') STR_TDT FROM OPENINGSTOCK WHERE itemtype=:firmno),'dd/mm/yyyy')" + Environment.NewLine;
                lcSql += "  GROUP BY COALESCE(ITEM_TYPE, (ITEM_TYPE), 'NA')" + Environment.NewLine;

                // Both movement windows run from the day of the latest STR_TDT for :firmno through
                // tdTransactiondate, inclusive.
                lcSql += ") GROUP BY ITEM_TYPE)E on e.item_type=au.item_type" + Environment.NewLine;

                // Rows sort by this rank, not by ITEM_ORDER. Of the AU categories, Retailer ranks
                // 5, Patients 3, BOFFIRM 2 and Customer 1. The other four rank 0 and come last, in
                // no guaranteed order among themselves.
                lcSql += " order by decode(au.item_type,'BLOCKED BILLS',12,'REDEEMED BILLS',11,'UNREALISED BILLS',10,'REALISED BILLS',9,'NET BILLS',8,'RECIEPTS',7,'PAYMENTS',6 ,'Retailer',5,'Distributor',4, 'Patients', 3 ,'BOFFIRM',2,'Customer',1,0) desc" + Environment.NewLine;

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // BindByName lets the single firmno parameter fill every :firmno placeholder in
                // the text. Positional binding would need one parameter per occurrence.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                // A null gcFirmnumber is sent as DBNull. Every itemtype=:firmno test then fails,
                // the MAX subqueries return null, and the date-bounded parts match no rows.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("firmno", OracleDbType.Varchar2).Value = (object)loLdcommon.gcFirmnumber ?? DBNull.Value;
                DataTable loDatatable = new DataTable();
                // Fill opens no connection itself here, because gcConn is already open, and it
                // leaves the connection open afterwards; the next lines close it.
                loLdcommon.moDataadapter.Fill(loDatatable);
                loDatatable.TableName = "Institutiondetails";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSql = null;
                // The success message is stored in gcErrormessage as well, so callers read that
                // field for the outcome of every call.
                loLdcommon.gcErrormessage = "तालिका सफलतापूर्वक भरी गई";
                return loDatatable;
            }
            catch (Exception ex)
            {
                string lcstackTrace = string.Empty;
                // A stack frame has " in path:line N" only when file and line information is
                // available. Without it, lcstackTrace stays empty.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @" in (.*):line (.*)"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @" in (.*):line (.*)").Index > 0)
                    {
                        lcstackTrace = ex.StackTrace.Substring(ex.StackTrace.IndexOf(" in ", 0) + 6);
                    }
                }
                // The message joins the exception text, the method name from reflection and the
                // path extracted above.
                loLdcommon.gcErrormessage = "त्रुटि: " + ex.Message
                    + Environment.NewLine + "कक्षा:" + MethodBase.GetCurrentMethod().Name.Trim()
                    + Environment.NewLine + "पथ: " + lcstackTrace;
                // The query text is logged together with gcFirmnumber so the failing statement can
                // be rerun.
                loLdcommon.WriteToErrorLog(mgmtdashboard.Properties.Resources.ProgramNameForLog, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "Query", lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // This runs on every exit, including the early null returns. That is why each call
                // consumes the shared connection and adapter.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Returns stock rows for each item type: one row per locked bill, plus totals of
        /// credit-type bills, debit bills and opening-stock amounts since the latest
        /// KCTTamountSCN_TDT for :firmno. All rows share the columns ITEM_TYPE, AMOUNT,
        /// PENALTY_AMOUNT, LOCK_STATUS, BALANCE and PAST_INVOICE_FLAG. The connection and platform
        /// rules are the same as in Institutiondetails.
        /// </summary>
        public DataTable LogicalStockdetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string lcSql = string.Empty;
            try
            {
                // Same open-connection precondition as Institutiondetails. The finally block below
                // also disposes gcConn on this path.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "कनेक्शन नहीं खुला है";
                    return null;
                }

                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "विधानसभा को x64 प्लेटफॉर्म पर सेट करें";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                lcSql = string.Empty;
                // First branch: one row per locked SALEBILL whose customer has an item type. It is
                // not aggregated and has no date bound.
                lcSql = "SELECT" + Environment.NewLine;
                lcSql += " CUSTOMER.ITEM_TYPE" + Environment.NewLine;
                // 'C' bills are negated, so for example a C bill of 200 shows AMOUNT -200.
                lcSql += " ,decode(SALEBILL.OPENING_STOCK_TYPE,'C',-SALEBILL.AMOUNT,SALEBILL.AMOUNT) AMOUNT" + Environment.NewLine;
                lcSql += " ,NVL(SALEBILL.PENALTY_AMOUNT, 0) PENALTY_AMOUNT" + Environment.NewLine;
                lcSql += " ,SALEBILL.LOCK_STATUS" + Environment.NewLine;
                lcSql += " ,SALEBILL.BALANCE" + Environment.NewLine;
                // :1 is the bound tdTransactiondate. Comparing YYYYMMDD strings works at whole-day
                // level, so a bill due on that day counts as past due. Past-due 'C' bills give -1,
                // other past-due bills give 1, and the rest give 0.
                lcSql += " ,CASE WHEN TO_CHAR(SALEBILL.DUE_DATE,'YYYYMMDD') <= TO_CHAR(:1,'YYYYMMDD') THEN decode(SALEBILL.OPENING_STOCK_TYPE,'C',-'1','1') ELSE 0 END PAST_INVOICE_FLAG" + Environment.NewLine;
                lcSql += " FROM SALEBILL" + Environment.NewLine;
                lcSql += " INNER JOIN CUSTOMER" + Environment.NewLine;
                lcSql += " ON SALEBILL.ACNUT=CUSTOMER.FIRM_CODE" + Environment.NewLine;
                lcSql += " WHERE  SALEBILL.LOCK_STATUS='L'" + Environment.NewLine;
                lcSql += " AND CUSTOMER.ITEM_TYPE IS NOT NULL" + Environment.NewLine;
                lcSql += " union all" + Environment.NewLine;
                // Second branch: totals of CREDIT on CR, RF and CC bills with LOCKED=1. AMOUNT
                // takes 'D' rows as positive, while PENALTY_AMOUNT and BALANCE carry the opposite
                // sign.
                lcSql += "SELECT COALESCE(a.Item_Type,(a.Item_Type),'NA') AS ITEM_TYPE,ROUND(SUM(DECODE(a.OPENING_STOCK_TYPE,'D',CREDIT,-CREDIT)),2)"+Environment.NewLine;
                lcSql += " AMOUNT,ROUND(SUM(DECODE(OPENING_STOCK_TYPE,'D',-CREDIT,CREDIT)),2) PENALTY_AMOUNT,'L' as LOCK_STATUS"+Environment.NewLine;
                lcSql += " ,ROUND(SUM(DECODE(OPENING_STOCK_TYPE,'D',-CREDIT,CREDIT)),2) BALANCE,0  PAST_INVOICE_FLAG"+Environment.NewLine;
                lcSql += " FROM SALEBILL A WHERE TRIM(TAG) in ('CR','RF','CC')"+Environment.NewLine;
                lcSql += " and A.LOCKED=1"+Environment.NewLine;
                lcSql += " and TO_DATE(TO_CHAR(A.TRAN_DT,'dd/MM/yyyy'),'dd/MM/yyyy')<=TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy')"+Environment.NewLine;
                // The window runs from the latest KCTTamountSCN_TDT for :firmno through
                // tdTransactiondate, both days inclusive. If the MAX is null, no rows pass.
                lcSql += " and TO_DATE(TO_CHAR(A.TRAN_DT,'dd/MM/yyyy'),'dd/MM/yyyy')>=(SELECT MAX(KCTTamountSCN_TDT) "+Environment.NewLine;
                lcSql += " FROM OPENINGSTOCK WHERE ITEMTYPE=:firmno)"+Environment.NewLine;
                lcSql += "  GROUP BY COALESCE(ITEM_TYPE,(ITEM_TYPE),'NA')" + Environment.NewLine;
                lcSql += " UNION ALL " + Environment.NewLine;
                lcSql += "  SELECT COALESCE(a.Item_Type,(a.Item_Type),'NA') AS ITEM_TYPE," + Environment.NewLine;
                // Third branch: totals of DEBIT on DB bills in the same window. AMOUNT counts 'D'
                // as positive, PENALTY_AMOUNT counts 'C' as positive, and BALANCE negates 'D'.
                lcSql += "  ROUND(SUM(DECODE(a.OPENING_STOCK_TYPE,'D',DEBIT,-DEBIT)),2) AMOUNT," + Environment.NewLine;
                lcSql += "  ROUND(SUM(DECODE(OPENING_STOCK_TYPE,'C',DEBIT,-DEBIT)),2) PENALTY_AMOUNT ," + Environment.NewLine;
                lcSql += "  'L' LOCK_STATUS,round(SUM(DECODE(OPENING_STOCK_TYPE,'D',-DEBIT,DEBIT)),2) BALANCE" + Environment.NewLine;
                // Here the flag is a sum, not a per-row value. Each past-due 'D' bill adds -1 and
                // each other past-due bill adds 1, so two D and one C give -1.
                lcSql += " ,SUM(CASE WHEN TO_CHAR(A.DUE_DATE,'YYYYMMDD')<= " + Environment.NewLine;
                lcSql += " TO_CHAR(TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy'),'YYYYMMDD') THEN decode(A.OPENING_STOCK_TYPE,'D',-1,1)else 0 END) PAST_INVOICE_FLAG" + Environment.NewLine;
                lcSql += " FROM SALEBILL A WHERE upper(substr(Tag,1,2))='DB'" + Environment.NewLine;
                lcSql += " and TO_DATE(TO_CHAR(A.TRAN_DT,'dd/MM/yyyy'),'dd/MM/yyyy')<=TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy')" + Environment.NewLine;
                lcSql += " AND TO_DATE(TO_CHAR(A.TRAN_DT,'dd/MM/yyyy'),'dd/MM/yyyy')>=(SELECT MAX(KCTTamountSCN_TDT)" + Environment.NewLine;
                lcSql += "  FROM OPENINGSTOCK WHERE ITEMTYPE=:firmno)" + Environment.NewLine;
                lcSql += "  GROUP BY COALESCE(ITEM_TYPE,(ITEM_TYPE),'NA')" + Environment.NewLine;
                lcSql += " UNION ALL" + Environment.NewLine;
                lcSql += " SELECT COALESCE(A.ITEM_TYPE,A.ITEM_TYPE,'NA') AS ITEM_TYPE,"+Environment.NewLine;
                // Fourth branch: positive KCTTAMOUNTSCN_AMT amounts from OPENINGSTOCK inside the
                // window, reported as both AMOUNT and BALANCE.
                lcSql += " round(sum(kcttAmountSCN_AMT),2) AMOUNT  ,0 PENALTY_AMOUNT,'L' as LOCK_STATUS"+Environment.NewLine;
                lcSql += " ,round(sum(kcttAmountSCN_AMT),2) BALANCE,0 PAST_INVOICE_FLAG FROM OPENINGSTOCK A"+Environment.NewLine;
                lcSql += " WHERE A.KCTTAMOUNTSCN_AMT>0 and TO_DATE(TO_CHAR(A.KCTTAMOUNTSCN_TDT,'dd/MM/yyyy'),'dd/MM/yyyy')<=TO_DATE('"+ tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy')" + Environment.NewLine;
                lcSql += " and TO_DATE(TO_CHAR(A.KCTTAMOUNTSCN_TDT,'dd/MM/yyyy'),'dd/MM/yyyy')>=(SELECT MAX(KCTTamountSCN_TDT)" + Environment.NewLine;
                lcSql += " FROM OPENINGSTOCK WHERE ITEMTYPE=:firmno)"+Environment.NewLine;
                // Grouping also by STR_TDT gives one row per item type and STR_TDT, so an item
                // type can appear more than once here.
                lcSql += " GROUP BY COALESCE(A.ITEM_TYPE,A.ITEM_TYPE,'NA'),A.STR_TDT"+Environment.NewLine;
                // Sorts by item type, then by amount, using column positions because the branches
                // alias differently.
                lcSql = lcSql + " Order By 1,2";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("firmno", OracleDbType.Varchar2).Value = (object)loLdcommon.gcFirmnumber ?? DBNull.Value;
                // The name "1" matches the :1 placeholder because BindByName is on. The Date type
                // keeps the TO_CHAR(:1,'YYYYMMDD') comparison working on a real date value.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("1", OracleDbType.Date).Value = tdTransactiondate;
                DataTable loDatatable = new DataTable();
                loLdcommon.moDataadapter.Fill(loDatatable);
                // Callers can find the table by this name, so keep it if the query changes.
                loDatatable.TableName = "Logicalstockdetails";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSql = null;
                loLdcommon.gcErrormessage = "तालिका सफलतापूर्वक भरी गई";
                return loDatatable;
            }
            catch (Exception ex)
            {
                string lcstackTrace = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @" in (.*):line (.*)"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @" in (.*):line (.*)").Index > 0)
                    {
                        lcstackTrace = ex.StackTrace.Substring(ex.StackTrace.IndexOf(" in ", 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = "त्रुटि: " + ex.Message
                    + Environment.NewLine + "कक्षा:" + MethodBase.GetCurrentMethod().Name.Trim()
                    + Environment.NewLine + "पथ: " + lcstackTrace;
                loLdcommon.WriteToErrorLog(mgmtdashboard.Properties.Resources.ProgramNameForLog, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "Query", lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // As in Institutiondetails, the adapter and connection are disposed and set to
                // null whatever the outcome.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Returns active credit limits per item type together with overdue sale-bill totals per
        /// item type, both labelled with LOCK_STATUS 'A'. Only tdTransactiondate goes into the
        /// query. gcFirmnumber is not used in the SQL, but it is logged if the query fails.
        /// </summary>
        public DataTable LogicalLimitdetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string lcSql = string.Empty;
            try
            {
                // Same open-connection precondition as the other two methods.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "कनेक्शन नहीं खुला है";
                    return null;
                }

                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "विधानसभा को x64 प्लेटफॉर्म पर सेट करें";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                lcSql = string.Empty;
                // Item type comes from the customer first, then the credit_limit row, then 'NA'. A
                // limit locked by 'K' is raised by one, so for example a limit of 5000 shows as
                // 5001.
                lcSql = "SELECT COALESCE(b.Item_Type,(a.ITEM_TYPE),'NA') AS ITEM_TYPE,decode(a.locked_by,'K',a.MAX_LIMIT_AMT+1,a.MAX_LIMIT_AMT) AMOUNT,a.LIMIT_STATUS AS LOCK_STATUS FROM credit_limit a" + Environment.NewLine;
                lcSql += " inner join customer b on a.firm_code=b.firm_code" + Environment.NewLine;
                lcSql += " WHERE a.LIMIT_STATUS='A'" + Environment.NewLine;
                lcSql += " union all" + Environment.NewLine;
                // Second branch: sums bills with a positive balance that were due strictly before
                // tdTransactiondate, with 'C' amounts negated. A bill due on that same day is not
                // counted.
                lcSql += " SELECT COALESCE(b.Item_Type,b.Item_Type,'NA') AS ITEM_TYPE," + Environment.NewLine;
                lcSql += " round(SUM(CASE a.OPENING_STOCK_TYPE WHEN 'C' THEN - a.AMOUNT ELSE a.AMOUNT END),2) AMOUNT," + Environment.NewLine;
                lcSql += " 'A' AS LOCK_STATUS FROM SALEBILL a" + Environment.NewLine;
                lcSql += " INNER JOIN CUSTOMER b on a.ACNUT=b.firm_code WHERE trunc(a.due_date)<to_date('" + tdTransactiondate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy')" + Environment.NewLine;
                lcSql += " and a.balance>0" + Environment.NewLine;
                lcSql += " GROUP BY COALESCE(b.Item_Type,b.Item_Type,'NA')" + Environment.NewLine;
                // Sorts by item type and then amount, so each item type's limit rows and overdue
                // total sit together.
                lcSql = lcSql + " Order By 1,2";

                // No parameters are added because the text has no placeholders. The date is
                // embedded as a dd/MM/yyyy literal.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                DataTable loDatatable = new DataTable();
                loLdcommon.moDataadapter.Fill(loDatatable);
                // Callers can find the table by this name, as with the other two tables.
                loDatatable.TableName = "Logicallimitdetails";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                lcSql = null;
                loLdcommon.gcErrormessage = "तालिका सफलतापूर्वक भरी गई";
                return loDatatable;
            }
            catch (Exception ex)
            {
                string lcstackTrace = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @" in (.*):line (.*)"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @" in (.*):line (.*)").Index > 0)
                    {
                        lcstackTrace = ex.StackTrace.Substring(ex.StackTrace.IndexOf(" in ", 0) + 6);
                    }
                }
                loLdcommon.gcErrormessage = "त्रुटि: " + ex.Message
                    + Environment.NewLine + "कक्षा:" + MethodBase.GetCurrentMethod().Name.Trim()
                    + Environment.NewLine + "पथ: " + lcstackTrace;
                loLdcommon.WriteToErrorLog(mgmtdashboard.Properties.Resources.ProgramNameForLog, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "Query", lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // The adapter and connection are cleaned up the same way as in the other methods,
                // so the next call needs a new open connection.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
