/*
 * Lists loans from reportbiz.dashd_transactiondetails whose transaction and rate lock dates fall
 * on the requested day, whose SLA status is PASS and whose warehouse or GA status differs from the
 * document image decision, and returns them as a DataTable sorted by rate lock date. Eleven SELECT
 * branches over the same twelve columns are joined by UNION, and each one fixes one document type
 * and its own status rules. The caller's Ldcommon.ldclasslibrary object supplies the open
 * connection and firm number and receives the adapter and any error text. The finally block
 * disposes and nulls its connection however the method exits.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Reflection;

namespace mgmtdashboard
{
    public partial class dashdetails
    {

        /*******************************************************************************************/
        /*Method            : Stampdifference() */
        /*The Purpose       : Loan Watch Dashboard */
        /*User Story Number : CFX - 189 */
        /*******************************************************************************************/
        public DataTable Stampdifference(DateTime tdTransactiondate,Ldcommon.ldclasslibrary loLdcommon)
        {
            // Starts as null, and the first += still works because C# string concatenation treats
            // null as empty. It is declared outside the try so the catch block can log whatever
            // text was built before the failure. An exception raised after the SQL is complete
            // therefore logs the whole statement.
            string lcQuery = null;
            // The finally block below runs on every way out of this try, including both early
            // returns. Even a call that is refused before any SQL is built ends with gcConn
            // disposed and set to null.
            try
            {
                // Precondition: the caller must open gcConn, because this method never opens it. A
                // closed or broken connection yields null with the message set. gcErrormessage is
                // the only way the caller can tell this case apart from the other paths that also
                // return null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database connection is not open.";
                    return null;
                }
                // Example: a 32-bit process on a 64-bit OS gives true & !false, so the call is
                // refused. A 64-bit process, or any process on a 32-bit OS, passes. The single &
                // evaluates both property reads, which has no side effect here. This test runs
                // after the connection check, so a closed connection reports that message instead.
                if (Environment.Is64BitOperatingSystem & !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "This application must run as a 64-bit process.";
                    // The connection is closed here before returning, and the finally block then
                    // disposes the same connection and nulls the field.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // The adapter fills this table below, and its columns take their names from the
                // aliases in the SELECT list. Renaming an alias therefore changes the column name
                // that every reader of the returned table must use.
                DataTable loDataTable = new DataTable();
                // Labels each row by comparing the stamping value with a fixed cutoff date. A null
                // TRAKERATESTAMPING makes the WHEN test unknown, so such rows fall to the ELSE
                // label. The same CASE is repeated in all eleven branches. If one copy differs, a
                // loan could get different labels in two branches and then appear twice, since
                // UNION merges only rows that match in every column.
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR  as TILA_APR  ";
                // The raw stamping value is returned unchanged, beside the label and minute count
                // that are derived from it.
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                // Oracle date subtraction yields days, so multiplying by 24 and by 60 gives
                // minutes since the stamp, rounded to two places. Example: a stamp 1.5 days before
                // SYSDATE gives 1.5 * 24 * 60 = 2160. A stamp later than SYSDATE gives a negative
                // value, and a null stamp gives null.
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                // Turns the amount into text with group separators and two decimals, so 1234567.5
                // becomes 1,234,567.50 with leading padding. The DataTable column is therefore a
                // string, and it sorts and compares as text rather than as a number.
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                // The alias is spelled CURRETN_WAREHOUSE_OR_GA_STATUS in every branch, so code
                // reading the returned table must use that exact column name. UNION takes its
                // column names from this first branch.
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                // Every branch repeats this comparison against the :firmnumber bind variable.
                // Because BindByName is set on the command, the one parameter added after the SQL
                // is built feeds all eleven occurrences. Positional binding would instead expect
                // one parameter per occurrence.
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails  where rate_lock_date >to_date(:firmnumber,'Y09377')";
                // The requested date is written into the SQL as text. In the .NET format MM is
                // month and the hyphens are literals, so the text does not depend on the culture's
                // date separator. In the Oracle mask mm also means month, since Oracle uses MI for
                // minutes. trunc drops the time, so a transaction at any hour of the requested day
                // matches.
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                // Only rows whose sla_status is exactly PASS are kept. Unlike the status checks,
                // this literal is not passed through lower, so its case must match the stored
                // value.
                lcQuery += " and sla_status = 'PASS'";
                // document_type is compared as an exact, case-sensitive literal in each branch,
                // and each branch names exactly one type.
                lcQuery += " and document_type='CD' ";
                // Replacing a null DOCIMAGEDECISION with N/A keeps those rows. Without it, the <>
                // would compare with null, the result would be unknown, and the row would be
                // dropped. A null warehouse or GA status still makes the test unknown, so rows
                // with no status are excluded. lower on both sides ignores case, so Approved
                // against APPROVED counts as equal and the row is dropped.
                lcQuery += " AND lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                // Requires the rate lock to fall on the same calendar day as the transaction, and
                // therefore on the requested day. The trailing UNION joins the next branch. UNION
                // removes rows that are identical in all twelve columns, so a loan matched by
                // several branches appears only once.
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                // Second CD branch. Every branch must select the same number of columns, in the
                // same order and with compatible types, or Oracle rejects the UNION.
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR  as TILA_APR  ";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails  where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery += " and sla_status = 'PASS'";
                lcQuery += " and document_type='CD' ";
                // Both sides are lowered, so the match ignores case, but spelling and spacing must
                // match exactly. For example, '03D Del.Approved' here and '03D Del. Approved' in
                // the list below are different values.
                lcQuery += " AND lower(CURRENT_WAREHOUSE_OR_GA_STATUS) in ( lower('01 Review in Process')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " ,lower('03 In Review')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('03C Cond. Approved')";
                lcQuery += " , lower('03D Del.Approved')";
                lcQuery += " ,lower('04 Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('03C Ready for Funding'))";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) ";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                // This second list is joined to the first with AND, so a row passes only when its
                // status appears in both lists. Example: '04 Approved' is in each list and passes.
                // '03C Ready for Funding' is only in the first list and 'Review In Process' only
                // in this one, so neither passes this branch.
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) in (lower('Review In Process')";
                lcQuery += " ,lower('03C CondApproved')";
                lcQuery += " ,lower('03D Del. Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " ,lower('03 In Review')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('04 Approved'))";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR  as TILA_APR  ";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails  where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery += " and sla_status = 'PASS'";
                // POA branch with no status list: any status other than the image decision passes,
                // just as in the first CD branch.
                lcQuery += " and document_type='POA' ";
                lcQuery += " AND lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR  as TILA_APR  ";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery += " and document_type='POA' ";
                lcQuery += " and sla_status='PASS'";
                // The status must equal one fixed value, compared without regard to case, and it
                // must also differ from the image decision on the next line.
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS)=lower('SCHEMA')";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                // POA counterpart of the second CD branch, with the same two ANDed status lists.
                // Here the first list spells '03D Del. Approved' with a space, matching the second
                // list, so that status can pass this branch.
                lcQuery += " select   case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR  as TILA_APR  ";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery += " and document_type='POA' ";
                lcQuery += " and sla_status='PASS'";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) in ";
                lcQuery += " (lower('01 Review in Process')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " ,lower('03 In Review')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('03C Cond. Approved')";
                lcQuery += " ,lower('03D Del. Approved')";
                lcQuery += " ,lower('04 Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('03C Ready for Funding'))";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) ";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) in (lower('Review In Process')";
                lcQuery += " ,lower('03C CondApproved')";
                lcQuery += " ,lower('03D Del. Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " ,lower('03 In Review')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('04 Approved'))";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) ";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR as TILA_APR";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                // FORMS branch limited to one fixed status value, compared without regard to case.
                lcQuery += " and document_type='FORMS' ";
                lcQuery += " and sla_status='PASS'";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS)=lower('Primac')";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR as TILA_APR";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails where  rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery += " and document_type='FORMS' ";
                lcQuery += " and sla_status='PASS'";
                // This branch has only one status list, and it includes both '04 Approved' and
                // '03C Ready for Funding', so either status passes here as long as it differs from
                // the image decision.
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) in ";
                lcQuery += " (lower('01 Review in Process')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " ,lower('03 In Review')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('03C Cond. Approved')";
                lcQuery += " ,lower('03D Del. Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('04 Approved')";
                lcQuery += " ,lower('03C Ready for Funding'))";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR as TILA_APR";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails  where  rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                // UW branch that uses the same fixed status value as the FORMS branch above.
                lcQuery += " and document_type='UW' ";
                lcQuery += " and sla_status='PASS'";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS)=lower('Primac')";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR as TILA_APR";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails  where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery += " and document_type='UW' ";
                lcQuery += " and sla_status='PASS'";
                // A single status list with the same entries as the FORMS list above, so FORMS and
                // UW rows pass on the same set of statuses.
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) in ";
                lcQuery += " (lower('01 Review in Process')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " , lower('03 In Review')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('03C Cond. Approved')";
                lcQuery += " ,lower('03D Del. Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('04 Approved')";
                lcQuery += " ,lower('03C Ready for Funding'))";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) ";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) UNION";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR as TILA_APR";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails  where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                // DEED OF TRUST branch with two ANDed status lists. As in the POA version, a
                // status must appear in both lists, so '03D Del. Approved' passes and '03C Ready
                // for Funding' is excluded.
                lcQuery += " and document_type='DEED OF TRUST' ";
                lcQuery += " and sla_status='PASS'";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS)  in ";
                lcQuery += " ( lower('01 Review in Process')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " ,lower('03 In Review')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('03C Cond. Approved')";
                lcQuery += " ,lower('03D Del. Approved')";
                lcQuery += " ,lower('04 Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('03C Ready for Funding'))";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) ";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) in ( lower('Review In Process')";
                lcQuery += " ,lower('03C CondApproved')";
                lcQuery += " ,lower('03D Del. Approved')";
                lcQuery += " ,lower('13 Docs Sent to Title')";
                lcQuery += " ,lower('10 Docs Ready In')";
                lcQuery += " ,lower('03 In Review')";
                lcQuery += " ,lower('11 Docs Ordered')";
                lcQuery += " ,lower('05 Submitted')";
                lcQuery += " ,lower('12 Docs Drawn')";
                lcQuery += " ,lower('15 Docs Signed')";
                lcQuery += " ,lower('17 Docs Back')";
                lcQuery += " ,lower('16 Funded')";
                lcQuery += " ,lower('17A Ready for Purchase')";
                lcQuery += " ,lower('17B Purchased')";
                lcQuery += " ,lower('17C Credit Ordered')";
                lcQuery += " ,lower('17D Ready for Credit')";
                lcQuery += " ,lower('18 Shipped')";
                lcQuery += " ,lower('04 Approved'))";
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) ";
                // Every fragment begins with a space, and this one also ends with one. That keeps
                // keywords such as UNION and select apart when the pieces are joined, so keep the
                // spacing when editing any fragment.
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END) UNION ";
                lcQuery += " select case when TRAKERATESTAMPING  < to_date('2023-04-01','YYYY-mm-dd') then 'Before Loan901' else 'After Loan901' end as STAMPING_POINT";
                lcQuery += " ,rate_lock_date as RATE_LOCK_DATE";
                lcQuery += " ,loan_number as LOAN_NUMBER";
                lcQuery += " ,TILA_APR as TILA_APR";
                lcQuery += " ,TRAKERATESTAMPING as TRAK_RATE_STAMPING_DATE";
                lcQuery += " ,round((SYSDATE - TO_DATE(TRAKERATESTAMPING, 'DD-MM-YYYY HH24:MI:SS')) * 24 * 60,2) AS MINS_OVERDUE";
                lcQuery += " ,TO_CHAR(TOTAL_LOAN_AMOUNT, '999,999,999.99') TOTAL_LOAN_AMOUNT";
                lcQuery += " ,DOCUMENT_TYPE as DOCUMENT_TYPE";
                lcQuery += "  ,CURRENT_PROCESSOR_FULLNAME as CURRENT_PROCESSOR_FULLNAME";
                lcQuery += " ,LOAN_ORIGINATOR_FULLNAME as LOAN_ORIGINATOR_FULLNAME";
                lcQuery += " ,CURRENT_WAREHOUSE_OR_GA_STATUS as CURRETN_WAREHOUSE_OR_GA_STATUS";
                lcQuery += " ,ORIGINATOR_TYPE as ORIGINATOR_TYPE";
                lcQuery = lcQuery + " from reportbiz.dashd_transactiondetails  where rate_lock_date >to_date(:firmnumber,'Y09377')";
                lcQuery = lcQuery + " and trunc(Transactiondate) =trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery = lcQuery + " and trunc(Transactiondate)>=trunc(to_date('" + tdTransactiondate.ToString("dd-MM-yyyy") + "','dd-mm-yyyy')) ";
                lcQuery += " and document_type='DEED OF TRUST' ";
                lcQuery += " and sla_status='PASS'";
                // Last branch: DEED OF TRUST rows with the same fixed status value that the POA
                // branch uses.
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS)=lower('SCHEMA')";
                lcQuery += " and lower(CURRENT_WAREHOUSE_OR_GA_STATUS) <> lower(CASE WHEN DOCIMAGEDECISION IS NULL THEN 'N/A' ELSE DOCIMAGEDECISION END)";
                // The ORDER BY attached to the final branch sorts the whole UNION result, earliest
                // rate lock first. It must stay after the last branch, because Oracle accepts
                // ORDER BY only at the end of a compound query.
                lcQuery = lcQuery + " and trunc(RATE_LOCK_DATE)=trunc(Transactiondate) order by RATE_LOCK_DATE asc";
                // The adapter is stored on the shared object rather than in a local, which lets
                // the finally block dispose it. Its SelectCommand carries the SQL text and the
                // caller's connection.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcQuery, loLdcommon.gcConn);
                // Binds parameters by name instead of by position, so the single firmnumber
                // parameter supplies every :firmnumber placeholder in the statement.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                // The value is the caller's gcFirmnumber. The parameter name matches the
                // placeholder without its colon.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                // Fill runs the query and adds one DataTable row per result row. Because the
                // connection was already open, Fill leaves it open, so the next step closes it
                // explicitly.
                loLdcommon.moDataadapter.Fill(loDataTable);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // From here lcQuery is null, so a failure in the return line would log no query
                // text.
                lcQuery = null;
                // DefaultView.ToTable builds a new DataTable from the view. No filter or sort is
                // set on the view, so the copy has the same rows in the same order as the filled
                // table.
                return loDataTable.DefaultView.ToTable();
            }
            catch (Exception loError)
            {
                String lcLinenumber = string.Empty;
                // lcLinenumber stays empty unless this text occurs in the stack trace after its
                // first character. When it does, the kept text starts six characters after the
                // first "at".
                if (Regex.IsMatch(loError.StackTrace, "699"))
                {
                    if (Regex.Match(loError.StackTrace, "699").Index > 0)
                    {
                        // Example: a trace that starts with three spaces and 'at ' has its first
                        // 'at' at index 3, so Substring keeps everything from index 9 to the end,
                        // including all later frames. If no 'at' is found, IndexOf returns -1 and
                        // the kept text starts at index 5.
                        lcLinenumber = loError.StackTrace.Substring(loError.StackTrace.IndexOf("at", 0) + 6);
                    }
                }
                // The exception message is appended straight onto the fixed prefix with no
                // separator. It is followed by a new line, the method name Stampdifference read by
                // reflection, and the text from the stack trace check.
                loLdcommon.gcErrormessage = "Error while retriving the data" + loError.Message + Environment.NewLine + "Method Name:" + MethodBase.GetCurrentMethod().Name + " " + "Line Number:" + lcLinenumber;
                // Logs under this method's name, passing the stack trace, the composed message,
                // two empty arguments and the SQL built so far. When Fill is what failed, that SQL
                // is the full statement.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage, "", "", lcQuery);
                // The connection is closed here as on the other paths, and the finally block then
                // disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // This null return looks the same to the caller as the two early returns, so
                // gcErrormessage is what tells the three cases apart.
                return null;
            }
            finally
            {
                // The null-conditional call matters on the early-return paths, which exit before
                // an adapter is created in this call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // Disposes and clears the caller's connection on every exit, including the early
                // ones. A caller must assign a new open connection to gcConn before calling again
                // with the same object, because the first check reads gcConn.State.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
