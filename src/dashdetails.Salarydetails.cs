/*
 * Builds and runs three Oracle report queries, each returning one DataTable of per-employee salary
 * and service details for a single transaction date and for the firm number held on the shared
 * ldclasslibrary object. Each method first checks that loLdcommon.gcConn is open and that a 64-bit
 * OS is not running a 32-bit process. It then assembles a two-branch UNION query: one branch reads
 * ldemployee and the other reads ldtmploy aliased as LDEMPLOYEE, so both branches use the same
 * column references. The three methods differ only in the salary source: emp_salary_detail_light,
 * unpledged_details_light, or emplight outer joined to historyemployee. Failures return null with
 * the reason in gcErrormessage, and the finally block disposes and nulls moDataadapter and gcConn
 * on every path, so the caller must supply a newly opened connection before each call.
 */
using System;
using System.Data;

using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Reflection;



namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns the rows named PS03DETAILS: salary components from emp_salary_detail_light where
        /// both salarychangedate and salarydate equal tdTransactiondate. Preconditions:
        /// loLdcommon.gcConn is non-null and open, and gcFirmnumber holds the firm number to filter
        /// on. Returns null on a closed connection, on a 32-bit process under a 64-bit OS, or on
        /// any exception, with gcErrormessage holding the reason. On success gcErrormessage holds
        /// ErrorCode(860).
        /// </summary>
        public DataTable  Ps03details(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can log the query text built so far; it
            // is still empty if the failure comes before the query is assembled.
            string cmdstr = string.Empty;
            try
            {
                // A closed connection ends the call with null. Even on this early return the
                // finally block runs and disposes gcConn, so the connection object cannot be used
                // again afterwards.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ErrorCode(1);
                    return null;
                }

                // Only a 64-bit OS running a 32-bit process is refused; on a 32-bit OS the check
                // passes. The connection is closed here and then disposed by the finally block.
                if (Environment.Is64BitOperatingSystem)
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = ErrorCode(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                cmdstr = string.Empty;

                // First UNION branch: employees from ldemployee. The date literal spliced in below
                // is tdTransactiondate formatted in C#, where '/' in the format string is the
                // current culture's date separator. Oracle then turns the quoted text into a date
                // using the session date format, so that format has to read the text as day,
                // month, year.
                cmdstr = cmdstr + "  select ldemployee.firm_number as Firm_Number,ldemployee.emp_no as Gtpp_Code,ldemployee.f_name as Employee_Name,j1.Category as Staff_Category,ldemployee.nationality as Nationality, ";
                // Effective_Date converts the literal to a date and back to text as DD-MM-YYYY;
                // for 5 March 2024 the literal '05/03/2024' comes out as '05-03-2024'.
                cmdstr = cmdstr + "  ldemployee.doj_company as Joining_date,to_char(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),'DD-MM-YYYY') as Effective_Date," ;
                // Effective_Month is whole months of service, rounded. It counts from doj when
                // ORGANISATION_CODE trims to 'K' or the name contains 'NAJM EXTERNAL', and from
                // doj_company for any other code. The final ELSE is reached only when
                // ORGANISATION_CODE is null, because both comparisons are then unknown, and it
                // uses doj. Example: doj 15 Jan 2020 and date 5 Mar 2024 give months_between = 50
                // + (5 - 15)/31 = 49.68, which rounds to 50.
                cmdstr = cmdstr + "  CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN round(months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",ldemployee.doj))" +
                    " WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) <> 'K' THEN Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN round(months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",ldemployee.doj)) else round(months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",ldemployee.doj_company)) End else round(months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",ldemployee.doj)) END AS Effective_Month,";

                // Basic_Salary adds ten salary columns; under Oracle arithmetic a null in any one
                // of them makes the whole sum null.
                cmdstr = cmdstr + "  (emp_salary_detail_light.emp_salary + emp_salary_detail_light.BASIC_COMM + emp_salary_detail_light.arrears+emp_salary_detail_light.relocation_cost+emp_salary_detail_light.MZ_COST+emp_salary_detail_light.gel_cost+emp_salary_detail_light.MV_COST+emp_salary_detail_light.hkg_costpay+emp_salary_detail_light.salaryadvance+emp_salary_detail_light.HTL_COST) as Basic_Salary,";
                cmdstr = cmdstr + "  emp_salary_detail_light.od_amt as Leave_Salary,emp_salary_detail_light.asset_amt as Bonus,emp_salary_detail_light.hva as House_Rent,emp_salary_detail_light.oad as Overhead,";
                // Earnings is annualsalary unchanged. Basic_Pay is annualsalary less the five
                // allowances that are also returned on their own in the next two lines; for
                // example, 120000 - (10000 + 0 + 5000 + 3000 + 2000) = 100000.
                cmdstr = cmdstr + "  emp_salary_detail_light.annualsalary as Earnings,emp_salary_detail_light.annualsalary - (emp_salary_detail_light.expatedu+emp_salary_detail_light.nonexpatedu+emp_salary_detail_light.hard_living+ emp_salary_detail_light.csl_amt+emp_salary_detail_light.contract_benefit)  as Basic_Pay,";
                cmdstr = cmdstr + "  emp_salary_detail_light.expatedu as Children_Education,emp_salary_detail_light.nonexpatedu as Nonexpatriate_Children_Education,emp_salary_detail_light.hard_living as Hard_Area_Allowance,emp_salary_detail_light.csl_amt as Cost_Of_Living,";
                cmdstr = cmdstr + "  emp_salary_detail_light.contract_benefit as Bonus_for_Government_Employees,ldemployee.inventorychangedate as Last_Increment_Date,ldemployee.ard as ARD,";
                // Experience is built as one text column. The years part always counts from doj,
                // whatever the organisation code: 49.68 months gives trunc(4.14) = 4 Years.
                cmdstr = cmdstr + "  to_char( trunc( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj)/12)) || ' Years, ' || ";
                // Months left over after whole years, again counted from doj: mod(49.68, 12) =
                // 1.68, which truncates to 1 Months.
                cmdstr = cmdstr + "  to_char( trunc(mod( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj),12))) || ' Months, ' || ";
                // Days since the last whole-month anniversary of the start date, rounded. The
                // start date is doj when ORGANISATION_CODE is 'K' or the name contains 'NAJM
                // EXTERNAL', and doj_company otherwise; unlike Effective_Month, a null
                // ORGANISATION_CODE falls into the name test here. From doj 15 Jan 2020 to 5 Mar
                // 2024, add_months(doj, 49) is 15 Feb 2024, and 5 Mar minus 15 Feb 2024 is 19
                // days, giving '4 Years, 1 Months, 19 Days'. Years and months can therefore come
                // from doj while days come from doj_company.
                cmdstr = cmdstr + "  to_char(round(CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN" +
                    " (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ")  - add_months(LDEMPLOYEE.doj, trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj))))" +
                    " ELSE Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ")- add_months(LDEMPLOYEE.doj, trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj)))) else (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ")- add_months(LDEMPLOYEE.doj_company," +
                    "  trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj_company)))) END  END))" + "|| ' Days' As Experience ,emp_salary_detail_light.emp_other_reason_for_change as Remarks,";
                // Oracle treats null as empty text in ||, so a null prl_number leaves the name
                // with a trailing underscore.
                cmdstr = cmdstr + "  ldemployee.f_name || '_'|| ldemployee.prl_number As Emp_Name,";
                // Country: a payroll_code of 'SX' gives 'UAE ' with a trailing space. Any other
                // non-blank code gives the country of one pay_setup row for that code (rownum=1
                // takes whichever match comes first), or 'MC' when there is none. A null or blank
                // code falls through to the fax column, and to 'UAE' without the space if fax is
                // also null.
                cmdstr = cmdstr + "   CASE WHEN nvl(LDEMPLOYEE.payroll_code,'MC') = 'SX' THEN " + "'" +  "UAE "  + "'" + " WHEN trim(LDEMPLOYEE.payroll_code) is not null THEN  nvl((select country from pay_setup where pay_code = LDEMPLOYEE.payroll_code and rownum=1),'MC') WHEN LDEMPLOYEE.fax is not null then LDEMPLOYEE.fax ELSE " + "'" + "UAE" + "'" + " END as Country ";
                // Comma-separated sources act as inner joins, so an employee lacking a salary row
                // or a matching category row is left out.
                cmdstr = cmdstr + "  from emp_salary_detail_light,ldemployee,";
                // j1 holds only the ldcodemaster rows of code type 'PGCA'; their description
                // becomes Staff_Category.
                cmdstr = cmdstr + "  (select lng_codevalue,chr_description1 as Category from ldcodemaster where chr_codetype='PGCA') j1";
                cmdstr = cmdstr + "  where ldemployee.firm_number= emp_salary_detail_light.emp_no ";
                // The only bind placeholder in this branch; its value comes from gcFirmnumber when
                // the command is built below.
                cmdstr = cmdstr + "  and ldemployee.firm_number= :firmnumber";
                // Both date columns must equal the transaction date, so a row whose
                // salarychangedate and salarydate differ is not returned.
                cmdstr = cmdstr +"  and emp_salary_detail_light.salarychangedate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";
                cmdstr = cmdstr + "  and emp_salary_detail_light.salarydate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";  
                cmdstr = cmdstr + "  and j1.lng_codevalue = ldemployee.category ";
                // BETWEEN is inclusive at both ends; a null doj or report_Date removes the row.
                cmdstr = cmdstr + "  and emp_salary_detail_light.salarydate between ldemployee.doj and ldemployee.report_Date ";
                // UNION, not UNION ALL, drops rows that are identical in every column, so an
                // employee present in both sources with the same values appears once. Both
                // branches must keep the same number, order and types of columns.
                cmdstr = cmdstr + " union ";
                // Second branch: the same columns from ldtmploy. Here months_between receives
                // to_date(...) rather than the bare literal, which gives the same result when the
                // session format parses the text.
                cmdstr = cmdstr + "  select ldemployee.firm_number as Firm_Number,ldemployee.emp_no as Gtpp_Code,ldemployee.f_name as Employee_Name,j1.Category as Staff_Category,ldemployee.nationality as Nationality, ";
                cmdstr = cmdstr + "  ldemployee.doj_company as Joining_date,to_char(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),'DD-MM-YYYY') as Effective_Date," ;
                cmdstr = cmdstr + "  CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj))" +
                    " WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) <> 'K' THEN Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),ldemployee.doj_company)) END else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) END AS Effective_Month,";

                cmdstr = cmdstr + "  (emp_salary_detail_light.emp_salary + emp_salary_detail_light.BASIC_COMM + emp_salary_detail_light.arrears+emp_salary_detail_light.relocation_cost+emp_salary_detail_light.MZ_COST+emp_salary_detail_light.gel_cost+emp_salary_detail_light.MV_COST+emp_salary_detail_light.hkg_costpay+emp_salary_detail_light.salaryadvance+emp_salary_detail_light.HTL_COST) as Basic_Salary,";
                cmdstr = cmdstr + "  emp_salary_detail_light.od_amt as Leave_Salary,emp_salary_detail_light.asset_amt as Bonus,emp_salary_detail_light.hva as House_Rent,emp_salary_detail_light.oad as Overhead,";
                cmdstr = cmdstr + "  emp_salary_detail_light.annualsalary as Earnings,emp_salary_detail_light.annualsalary - (emp_salary_detail_light.expatedu+emp_salary_detail_light.nonexpatedu+emp_salary_detail_light.hard_living+ emp_salary_detail_light.csl_amt+emp_salary_detail_light.contract_benefit)  as Basic_Pay,";
                cmdstr = cmdstr + "  emp_salary_detail_light.expatedu as Children_Education,emp_salary_detail_light.nonexpatedu as Nonexpatriate_Children_Education,emp_salary_detail_light.hard_living as Hard_Area_Allowance,emp_salary_detail_light.csl_amt as Cost_Of_Living,";
                cmdstr = cmdstr + "  emp_salary_detail_light.contract_benefit as Bonus_for_Government_Employees,ldemployee.inventorychangedate as Last_Increment_Date,ldemployee.ard as ARD,";
                cmdstr = cmdstr + "  to_char( trunc( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj)/12)) || ' Years, ' || ";
                cmdstr = cmdstr + "  to_char( trunc(mod( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj),12))) || ' Months, ' || ";
                cmdstr = cmdstr + "  to_char(round(CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN" +
                    " (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj))))" +
                    " ELSE Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)))) else (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj_company," +
                    " trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj_company)))) END  END))" + "|| ' Days' As Experience ,emp_salary_detail_light.emp_other_reason_for_change as Remarks,";
                cmdstr = cmdstr + "  ldemployee.f_name || '_'|| ldemployee.prl_number As Emp_Name,";
                cmdstr = cmdstr + "   CASE WHEN nvl(LDEMPLOYEE.payroll_code,'MC') = 'SX' THEN " + "'" + "UAE " + "'" + " WHEN trim(LDEMPLOYEE.payroll_code) is not null THEN  nvl((select country from pay_setup where pay_code = LDEMPLOYEE.payroll_code and rownum=1),'MC') WHEN LDEMPLOYEE.fax is not null then LDEMPLOYEE.fax ELSE " + "'" + "UAE" + "'" + " END as Country ";
                // ldtmploy takes the alias LDEMPLOYEE so every column reference reads as in the
                // first branch. Unquoted Oracle names are case-insensitive, so the lower-case
                // ldemployee references in this branch also resolve to this alias.
                cmdstr = cmdstr + "  from emp_salary_detail_light,ldtmploy LDEMPLOYEE,";
                cmdstr = cmdstr + "  (select lng_codevalue,chr_description1 as Category from ldcodemaster where chr_codetype='PGCA') j1";
                cmdstr = cmdstr + "  where LDEMPLOYEE.firm_number= emp_salary_detail_light.emp_no ";
                // Second occurrence of :firmnumber; see the parameter binding below.
                cmdstr = cmdstr + "  and LDEMPLOYEE.firm_number= :firmnumber";
                cmdstr = cmdstr + "  and emp_salary_detail_light.salarychangedate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";  
                cmdstr = cmdstr + "  and emp_salary_detail_light.salarydate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";
                cmdstr = cmdstr + "  and j1.lng_codevalue = LDEMPLOYEE.category "; 
                cmdstr = cmdstr + "  and emp_salary_detail_light.salarydate between LDEMPLOYEE.doj and LDEMPLOYEE.report_Date";
            

                // The adapter is stored on the shared loLdcommon object rather than in a local,
                // and the finally block disposes it.
                loLdcommon.moDataadapter = new OracleDataAdapter(cmdstr, loLdcommon.gcConn);
                OracleCommand loCommand = loLdcommon.moDataadapter.SelectCommand;
                // ODP.NET binds by position unless BindByName is set on the command, so these two
                // values fill the two :firmnumber occurrences in the order they appear in the
                // text; the name firmnumber2 is not matched against the SQL. Both carry
                // gcFirmnumber, so both branches filter on the same firm.
                loCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("firmnumber2", loLdcommon.gcFirmnumber);
                System.Data.DataTable loDatatable = new System.Data.DataTable();
                // Fill finds the connection already open and leaves it open; the next line closes
                // it.
                loLdcommon.moDataadapter.Fill(loDatatable);
                // Callers tell the three result tables apart by this name.
                loDatatable.TableName = "PS03DETAILS";
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                cmdstr = null;
                // The success code is set only after the table has been filled.
                loLdcommon.gcErrormessage = ErrorCode(860);
                return (loDatatable);
            }

            #region Catch
            catch (Exception e)
            {
                string lcLineno = string.Empty;
                // The line text is taken from the first ':line' in the stack trace to the end of
                // the trace. The +6 skips ':line' and the space that follows it. If the trace has
                // no ':line' marker, lcLineno stays empty.
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, @":line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, @":line").Index > 0)
                    {
                        lcLineno = e.StackTrace.Substring(e.StackTrace.IndexOf(":line", 0) + 6);
                    }


                }
                // The message joins the text for code 861, the exception message, the method name
                // from reflection, and whatever stack-trace text followed the first ':line'.
                loLdcommon.gcErrormessage = ErrorCode(861) + e.Message + Environment.NewLine + " on Line no : " + MethodBase.GetCurrentMethod().Name + ":Line:" + lcLineno;
                // When Fill fails, cmdstr holds the full query, so the log carries the exact SQL
                // text that was sent.
                loLdcommon.WriteToErrorLog("mgmtdashboard.dashdetails", e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, string.Empty, cmdstr);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                // A null return does not say why; callers read gcErrormessage for the reason.
                return null;
            }

            #endregion
            #region Finally
            finally
            {
                // Runs after every return above, including the early null returns, and leaves both
                // shared fields null. A later call on the same loLdcommon needs a new connection
                // assigned and opened first.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
            #endregion
        }

        /// <summary>
        /// Returns the rows named UNPLEDGE, built like Ps03details but from
        /// unpledged_details_light. Only SALARYCHANGEDATE is matched to the transaction date here,
        /// with salarydate used only for the employment-range check. Basic_Salary is annualsalary
        /// itself, so it equals Earnings. Preconditions, null returns and gcErrormessage codes are
        /// the same as in Ps03details.
        /// </summary>
        public DataTable Unpledgedetails(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string cmdstr = string.Empty;
            try
            {
                // A closed connection returns null, and the finally block still disposes gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ErrorCode(1);
                    return null;
                }

                // Same check as in Ps03details: only a 32-bit process on a 64-bit OS is refused.
                if (Environment.Is64BitOperatingSystem)
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = ErrorCode(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                cmdstr = string.Empty;

                // First branch from ldemployee. The date literal depends on the culture's date
                // separator and the Oracle session date format, as in Ps03details.
                cmdstr = cmdstr + "  select ldemployee.firm_number as Firm_Number,ldemployee.emp_no as Gtpp_Code,ldemployee.f_name as Employee_Name,j1.Category as Staff_Category,ldemployee.nationality as Nationality, ";
                cmdstr = cmdstr + "  ldemployee.doj_company as Joining_date,to_char(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),'DD-MM-YYYY') as Effective_Date," ;
                // Effective_Month follows the same rules as in Ps03details: doj for code 'K' or
                // for names containing 'NAJM EXTERNAL', doj_company for other codes, and doj when
                // ORGANISATION_CODE is null.
                cmdstr = cmdstr + "  CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj))" + 
                    " WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) <> 'K' THEN Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj_company)) END ELSE round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) END AS Effective_Month,";
                // Basic_Salary and Earnings both read annualsalary, so Basic_Pay equals
                // Basic_Salary less the five allowances.
                cmdstr = cmdstr + "  unpledged_details_light.annualsalary as Basic_Salary,";
                cmdstr = cmdstr + "  unpledged_details_light.od_amt as Leave_Salary,unpledged_details_light.asset_amt as Bonus,unpledged_details_light.hva as House_Rent,unpledged_details_light.oad as Overhead,";
                cmdstr = cmdstr + "  unpledged_details_light.annualsalary as Earnings,unpledged_details_light.annualsalary - (unpledged_details_light.expatedu+unpledged_details_light.nonexpatedu+unpledged_details_light.hard_living+ unpledged_details_light.csl_amt+unpledged_details_light.contract_benefit)  as Basic_Pay,";
                cmdstr = cmdstr + "  unpledged_details_light.expatedu as Children_Education,unpledged_details_light.nonexpatedu as Nonexpatriate_Children_Education,unpledged_details_light.hard_living as Hard_Area_Allowance,unpledged_details_light.csl_amt as Cost_Of_Living,";
                cmdstr = cmdstr + "  unpledged_details_light.contract_benefit as Bonus_for_Government_Employees,LDEMPLOYEE.inventorychangedate as Last_Increment_Date,LDEMPLOYEE.ard as ARD,";
                cmdstr = cmdstr + "  to_char( trunc( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj)/12)) || ' Years, ' || ";
                cmdstr = cmdstr + "  to_char( trunc(mod( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj),12))) || ' Months, ' || ";
                // The days part picks its start date with the same CASE as Ps03details, so a null
                // ORGANISATION_CODE goes to the name test. The ')' that ends the first THEN is
                // followed directly by ELSE with no space, which Oracle still parses as separate
                // tokens.
                cmdstr = cmdstr + "  to_char(round(CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN (" +
                    "to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj))))" +
                    "ELSE Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)))) else (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj_company,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj_company)))) END END))" + "|| ' Days' As Experience ,unpledged_details_light.emp_other_reason_for_change as Remarks,";
                cmdstr = cmdstr + "  ldemployee.f_name || '_'|| ldemployee.prl_number As Emp_Name,";
                // Country resolves as in Ps03details, including the trailing space in 'UAE ' for
                // code 'SX'.
                cmdstr = cmdstr + "   CASE WHEN nvl(LDEMPLOYEE.payroll_code,'MC') = 'SX' THEN " + "'" + "UAE " + "'" + " WHEN trim(LDEMPLOYEE.payroll_code) is not null THEN  nvl((select country from pay_setup where pay_code = LDEMPLOYEE.payroll_code and rownum=1),'MC') WHEN LDEMPLOYEE.fax is not null then LDEMPLOYEE.fax ELSE " + "'" + "UAE" + "'" + " END as Country ";
                cmdstr = cmdstr + "  from unpledged_details_light,ldemployee,";
                cmdstr = cmdstr + "  (select lng_codevalue,chr_description1 as Category from ldcodemaster where chr_codetype='PGCA') j1";
                cmdstr = cmdstr + "  where ldemployee.firm_number= unpledged_details_light.emp_no ";
                cmdstr = cmdstr + "  and ldemployee.firm_number= :firmnumber";
                // Only the change date is tied to the transaction date; unlike the other two
                // methods, salarydate may differ from it.
                cmdstr = cmdstr + "  and unpledged_details_light.SALARYCHANGEDATE = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";  
                cmdstr = cmdstr + "  and j1.lng_codevalue = ldemployee.category ";
                // salarydate only has to fall between doj and report_Date, both ends included.
                cmdstr = cmdstr + "  and unpledged_details_light.salarydate between ldemployee.doj and ldemployee.report_Date";
                
                // Rows identical across the two branches collapse into one.
                cmdstr = cmdstr + " union ";
                cmdstr = cmdstr + "  select LDEMPLOYEE.firm_number as Firm_Number,LDEMPLOYEE.emp_no as Gtpp_Code,LDEMPLOYEE.f_name as Employee_Name,j1.Category as Staff_Category,LDEMPLOYEE.nationality as Nationality,";
                cmdstr = cmdstr + "  LDEMPLOYEE.doj_company as Joining_date,to_char(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),'DD-MM-YYYY') as Effective_Date," ;
                cmdstr = cmdstr + "  CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj))" +
                    " WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) <> 'K' THEN Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj_company)) end else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) END AS Effective_Month,";
                cmdstr = cmdstr + "  unpledged_details_light.annualsalary as Basic_Salary,";
                cmdstr = cmdstr + "  unpledged_details_light.od_amt as Leave_Salary,unpledged_details_light.asset_amt as Bonus,unpledged_details_light.hva as House_Rent,unpledged_details_light.oad as Overhead,";
                cmdstr = cmdstr + "  unpledged_details_light.annualsalary as Earnings,unpledged_details_light.annualsalary - (unpledged_details_light.expatedu+unpledged_details_light.nonexpatedu+unpledged_details_light.hard_living+ unpledged_details_light.csl_amt+unpledged_details_light.contract_benefit)  as Basic_Pay,";
                cmdstr = cmdstr + "  unpledged_details_light.expatedu as Children_Education,unpledged_details_light.nonexpatedu as Nonexpatriate_Children_Education,unpledged_details_light.hard_living as Hard_Area_Allowance,unpledged_details_light.csl_amt as Cost_Of_Living,";
                cmdstr = cmdstr + "  unpledged_details_light.contract_benefit as Bonus_for_Government_Employees,LDEMPLOYEE.inventorychangedate as Last_Increment_Date,LDEMPLOYEE.ard as ARD,";
                cmdstr = cmdstr + "  to_char( trunc( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj)/12)) || ' Years, ' || ";
                cmdstr = cmdstr + "  to_char( trunc(mod( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj),12))) || ' Months, ' || ";
                cmdstr = cmdstr + "  to_char(round(CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ")  - add_months(LDEMPLOYEE.doj,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj))))" +
                    "ELSE Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ")  - add_months(LDEMPLOYEE.doj,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)))) else (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ")  - add_months(LDEMPLOYEE.doj_company,trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj_company)))) END END))" + "|| ' Days' As Experience ,unpledged_details_light.emp_other_reason_for_change as Remarks,";
                cmdstr = cmdstr + "  LDEMPLOYEE.f_name || '_'|| LDEMPLOYEE.prl_number As Emp_Name,";
                cmdstr = cmdstr + "   CASE WHEN nvl(LDEMPLOYEE.payroll_code,'MC') = 'SX' THEN " + "'" + "UAE " + "'" + " WHEN trim(LDEMPLOYEE.payroll_code) is not null THEN  nvl((select country from pay_setup where pay_code = LDEMPLOYEE.payroll_code and rownum=1),'MC') WHEN LDEMPLOYEE.fax is not null then LDEMPLOYEE.fax ELSE " + "'" + "UAE" + "'" + " END as Country ";
                // ldtmploy again takes the alias LDEMPLOYEE; the lower-case ldemployee in the
                // category join resolves to this alias too.
                cmdstr = cmdstr + "  from unpledged_details_light,LDTMPLOY LDEMPLOYEE,";
                cmdstr = cmdstr + "  (select lng_codevalue,chr_description1 as Category from ldcodemaster where chr_codetype='PGCA') j1";
                cmdstr = cmdstr + "  where LDEMPLOYEE.firm_number= unpledged_details_light.emp_no ";
                cmdstr = cmdstr + "  and LDEMPLOYEE.firm_number= :firmnumber";
                cmdstr = cmdstr + "  and unpledged_details_light.salarychangedate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";
                cmdstr = cmdstr + "  and j1.lng_codevalue = ldemployee.category ";
                cmdstr = cmdstr + "  and unpledged_details_light.salarydate between LDEMPLOYEE.doj and LDEMPLOYEE.report_Date";
            

                loLdcommon.moDataadapter = new OracleDataAdapter(cmdstr, loLdcommon.gcConn);
                OracleCommand loCommand = loLdcommon.moDataadapter.SelectCommand;
                // Positional binding: these two values fill the two :firmnumber placeholders in
                // order.
                loCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("firmnumber2", loLdcommon.gcFirmnumber);
                System.Data.DataTable loDatatable = new System.Data.DataTable();
                loLdcommon.moDataadapter.Fill(loDatatable);
                // UNPLEDGE is the name callers use for this table.
                loDatatable.TableName = "UNPLEDGE";
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                cmdstr = null;
                loLdcommon.gcErrormessage = ErrorCode(860);
                return (loDatatable);
            }

            #region Catch
            catch (Exception e)
            {
                string lcLineno = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, @":line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, @":line").Index > 0)
                    {
                        lcLineno = e.StackTrace.Substring(e.StackTrace.IndexOf(":line", 0) + 6);
                    }


                }
                loLdcommon.gcErrormessage = ErrorCode(861) + e.Message + Environment.NewLine + " on Line no : " + MethodBase.GetCurrentMethod().Name + ":Line:" + lcLineno;
                // Logged under the same source name as the other methods; the method name inside
                // gcErrormessage tells them apart.
                loLdcommon.WriteToErrorLog("mgmtdashboard.dashdetails", e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, string.Empty, cmdstr);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                return null;
            }

            #endregion
            #region Finally
            finally
            {
                // Disposes and nulls the shared adapter and connection on every exit, as in the
                // other methods.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
            #endregion
        }

        /// <summary>
        /// Returns the rows named MG13DETAILS: employees with an emplight row whose
        /// salarychangedate and salarydate equal the transaction date. Money columns come from
        /// historyemployee and Remarks from emplight.remark. historyemployee is outer joined, so an
        /// employee with no history row for the date is still returned, but every money column is
        /// then null. Preconditions, null returns and gcErrormessage codes are as in Ps03details.
        /// </summary>
        public DataTable Mg13details(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            string cmdstr = string.Empty;
            try
            {
                // A closed connection returns null; gcConn is still disposed by the finally block.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ErrorCode(1);
                    return null;
                }

                if (Environment.Is64BitOperatingSystem)
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = ErrorCode(205);
                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                cmdstr = string.Empty;


                cmdstr = cmdstr + " select ldemployee.firm_number as Firm_Number,ldemployee.emp_no as Gtpp_Code,ldemployee.f_name as Employee_Name,j1.Category as Staff_Category,ldemployee.nationality as Nationality,";
                cmdstr = cmdstr + "  ldemployee.doj_company as Joining_date,to_char(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),'DD-MM-YYYY') as Effective_Date," ;
                cmdstr = cmdstr + "  CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj))" +
                    " WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) <> 'K' THEN Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj_company)) END else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),LDEMPLOYEE.doj)) END AS Effective_Month,";
                // Basic_Salary adds ten historyemployee amounts; a null in any one of them,
                // including the nulls of an unmatched outer join, makes the sum null.
                cmdstr = cmdstr + "  (HISTORYEMPLOYEE.amt_basic + HISTORYEMPLOYEE.COMMISION + HISTORYEMPLOYEE.ARREARS+HISTORYEMPLOYEE.RELTS_COST+HISTORYEMPLOYEE.MZ_COST+HISTORYEMPLOYEE.GEL_COST+HISTORYEMPLOYEE.MV_COST+HISTORYEMPLOYEE.HKG_COST+HISTORYEMPLOYEE.HTL_COST+HISTORYEMPLOYEE.SALARY_ADVANCE) as Basic_Salary,";
                // Leave_Salary adds four columns. MV_COST is one of them and is also part of
                // Basic_Salary, so that amount is counted in both columns.
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_od + HISTORYEMPLOYEE.AMT_EXCESS_EMP + HISTORYEMPLOYEE.AMT_EXCESS_EMP_2 +HISTORYEMPLOYEE.MV_COST as Leave_Salary,HISTORYEMPLOYEE.amt_asset as Bonus,HISTORYEMPLOYEE.amt_hva as House_Rent,HISTORYEMPLOYEE.amt_oad as Overhead,";
                // Earnings is amt_grosssalary; Basic_Pay subtracts from it the five allowances
                // that are returned on their own in the next two lines.
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_grosssalary as Earnings,HISTORYEMPLOYEE.amt_grosssalary - (HISTORYEMPLOYEE.amt_expatedu + HISTORYEMPLOYEE.amt_nonexpatedu + HISTORYEMPLOYEE.amt_hard_living + HISTORYEMPLOYEE.AMT_CSL + HISTORYEMPLOYEE.amt_contract_benefit)  as Basic_Pay,";
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_expatedu as Children_Education,HISTORYEMPLOYEE.amt_nonexpatedu as Nonexpatriate_Children_Education,HISTORYEMPLOYEE.amt_hard_living as Hard_Area_Allowance,HISTORYEMPLOYEE.amt_csl as Cost_Of_Living,";
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_contract_benefit as Bonus_for_Government_Employees,ldemployee.inventorychangedate as Last_Increment_Date,ldemployee.ard as ARD,";
                cmdstr = cmdstr + "  to_char( trunc( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj)/12)) || ' Years, ' || ";
                cmdstr = cmdstr + "  to_char( trunc(mod( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj),12))) || ' Months, ' || ";
                // The days part follows the same start-date rules as in Ps03details. Remarks comes
                // from emplight rather than from the history table.
                cmdstr = cmdstr + "  to_char(round(CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj, trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj))))" +
                    " ELSE Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj, trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj)))) else (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj_company," +
                    " trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj_company)))) END END))" + "|| ' Days' As Experience ,emplight.remark as Remarks,";
                cmdstr = cmdstr + "  ldemployee.f_name || '_'|| ldemployee.prl_number As Emp_Name,";
                cmdstr = cmdstr + "   CASE WHEN nvl(LDEMPLOYEE.payroll_code,'MC') = 'SX' THEN " + "'" + "UAE " + "'" + " WHEN trim(LDEMPLOYEE.payroll_code) is not null THEN  nvl((select country from pay_setup where pay_code = LDEMPLOYEE.payroll_code and rownum=1),'MC') WHEN LDEMPLOYEE.fax is not null then LDEMPLOYEE.fax ELSE " + "'" + "UAE" + "'" + " END as Country ";
                // emplight and j1 are inner joined; historyemployee is joined through the (+)
                // outer-join markers below.
                cmdstr = cmdstr + "  from emplight,ldemployee,historyemployee,";
                cmdstr = cmdstr + "  (select lng_codevalue,chr_description1 as Category from ldcodemaster where chr_codetype='PGCA') j1";
                cmdstr = cmdstr + "  where ldemployee.firm_number= emplight.emp_no ";
                cmdstr = cmdstr + "  and ldemployee.firm_number= :firmnumber";
                // The (+) on the historyemployee side keeps the ldemployee row when no history row
                // matches.
                cmdstr = cmdstr + "  and ldemployee.firm_number = historyemployee.emp_no(+)";
                cmdstr = cmdstr + "  and emplight.salarychangedate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";  
                cmdstr = cmdstr + "  and emplight.salarydate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";  
                // The history row is outer joined on both chequedate and salarydate as well, so an
                // employee with no history row of the transaction date keeps a row.
                cmdstr = cmdstr + "  and historyemployee.chequedate(+) = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + " ";
                cmdstr = cmdstr + "  and historyemployee.salarydate(+) = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + " ";               
                cmdstr = cmdstr + "  and j1.lng_codevalue = ldemployee.category ";
                // The employment range is checked against emplight.salarydate, not against the
                // history date.
                cmdstr = cmdstr + "  and emplight.salarydate between ldemployee.doj and ldemployee.report_Date";
                // Rows identical across the two branches collapse, so an employee in both
                // ldemployee and ldtmploy with identical values shows once.
                cmdstr = cmdstr + "  union ";
                cmdstr = cmdstr + "  select LDEMPLOYEE.firm_number as Firm_Number,LDEMPLOYEE.emp_no as Gtpp_Code,LDEMPLOYEE.f_name as Employee_Name,j1.Category as Staff_Category,LDEMPLOYEE.nationality as Nationality,";
                cmdstr = cmdstr + "  LDEMPLOYEE.doj_company as Joining_date,to_char(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "),'DD-MM-YYYY') as Effective_Date," ;
                cmdstr = cmdstr + "  CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj))" +
                    " WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) <> 'K' THEN Case When LDEMPLOYEE.f_name like '%NAJM EXTERNAL%' THEN round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj)) else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj_company)) end else round(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj)) END AS Effective_Month,";
                cmdstr = cmdstr + "  (HISTORYEMPLOYEE.amt_basic + HISTORYEMPLOYEE.COMMISION + HISTORYEMPLOYEE.ARREARS+HISTORYEMPLOYEE.RELTS_COST+HISTORYEMPLOYEE.MZ_COST+HISTORYEMPLOYEE.GEL_COST+HISTORYEMPLOYEE.MV_COST+HISTORYEMPLOYEE.HKG_COST+HISTORYEMPLOYEE.HTL_COST+HISTORYEMPLOYEE.SALARY_ADVANCE) as Basic_Salary,";
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_od + HISTORYEMPLOYEE.AMT_EXCESS_EMP + HISTORYEMPLOYEE.AMT_EXCESS_EMP_2 +HISTORYEMPLOYEE.MV_COST as Leave_Salary,HISTORYEMPLOYEE.amt_asset as Bonus,HISTORYEMPLOYEE.amt_hva as House_Rent,HISTORYEMPLOYEE.amt_oad as Overhead,";
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_grosssalary as Earnings,HISTORYEMPLOYEE.amt_grosssalary - (HISTORYEMPLOYEE.amt_expatedu + HISTORYEMPLOYEE.amt_nonexpatedu + HISTORYEMPLOYEE.amt_hard_living + HISTORYEMPLOYEE.AMT_CSL + HISTORYEMPLOYEE.amt_contract_benefit)  as Basic_Pay,";
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_expatedu as Children_Education,HISTORYEMPLOYEE.amt_nonexpatedu as Nonexpatriate_Children_Education,HISTORYEMPLOYEE.amt_hard_living as Hard_Area_Allowance,HISTORYEMPLOYEE.amt_csl as Cost_Of_Living,";
                cmdstr = cmdstr + "  HISTORYEMPLOYEE.amt_contract_benefit as Bonus_for_Government_Employees,LDEMPLOYEE.inventorychangedate as Last_Increment_Date,LDEMPLOYEE.ard as ARD,";
                cmdstr = cmdstr + "  to_char( trunc( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj)/12)) || ' Years, ' || ";
                cmdstr = cmdstr + "  to_char( trunc(mod( months_between(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ",LDEMPLOYEE.doj),12))) || ' Months, ' || ";
                cmdstr = cmdstr + "  to_char(round(CASE WHEN TRIM(LDEMPLOYEE.ORGANISATION_CODE) = 'K' THEN" +
                    " (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj, trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj))))" + 
                    " ELSE Case When ldemployee.f_name like '%NAJM EXTERNAL%' THEN (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj, trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj)))) else (to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ") - add_months(LDEMPLOYEE.doj_company," +
                    "trunc(months_between(to_date(" + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "), LDEMPLOYEE.doj_company)))) END END))" + "|| ' Days' As Experience ,emplight.remark as Remarks,";
                cmdstr = cmdstr + "  LDEMPLOYEE.f_name || '_'|| ldemployee.prl_number As Emp_Name,";
                cmdstr = cmdstr + "  CASE WHEN nvl(LDEMPLOYEE.payroll_code,'MC') = 'SX' THEN " + "'" + "UAE " + "'" + " WHEN trim(LDEMPLOYEE.payroll_code) is not null THEN  nvl((select country from pay_setup where pay_code = LDEMPLOYEE.payroll_code and rownum=1),'MC') WHEN LDEMPLOYEE.fax is not null then LDEMPLOYEE.fax ELSE " + "'" + "UAE" + "'" + " END as Country ";
                // Second branch over ldtmploy under the alias LDEMPLOYEE, with the same outer join
                // to historyemployee.
                cmdstr = cmdstr + "  from emplight,LDTMPLOY LDEMPLOYEE,historyemployee,";
                cmdstr = cmdstr + "  (select lng_codevalue,chr_description1 as Category from ldcodemaster where chr_codetype='PGCA') j1";
                cmdstr = cmdstr + "  where LDEMPLOYEE.firm_number= emplight.emp_no ";
                cmdstr = cmdstr + "  and LDEMPLOYEE.firm_number= :firmnumber";
                cmdstr = cmdstr + "  and LDEMPLOYEE.firm_number = historyemployee.emp_no(+)";
                cmdstr = cmdstr + "  and emplight.salarychangedate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";  
                cmdstr = cmdstr + "  and emplight.salarydate = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + "";
                // Every condition on historyemployee carries (+). A condition without it would
                // filter out the null-extended rows and make the join behave as an inner join.
                cmdstr = cmdstr + "  and historyemployee.chequedate(+) = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + " ";
                cmdstr = cmdstr + "  and historyemployee.salarydate(+) = " + "'" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + " ";
                
                cmdstr = cmdstr + "  and j1.lng_codevalue = ldemployee.category ";
                cmdstr = cmdstr + "  and emplight.salarydate between LDEMPLOYEE.doj and LDEMPLOYEE.report_Date";
                
                

                loLdcommon.moDataadapter = new OracleDataAdapter(cmdstr, loLdcommon.gcConn);
                OracleCommand loCommand = loLdcommon.moDataadapter.SelectCommand;
                // As in the other methods, positional binding fills both :firmnumber placeholders
                // with gcFirmnumber.
                loCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("firmnumber2", loLdcommon.gcFirmnumber);
                System.Data.DataTable loDatatable = new System.Data.DataTable();
                loLdcommon.moDataadapter.Fill(loDatatable);
                // MG13DETAILS is the name callers use for this table.
                loDatatable.TableName = "MG13DETAILS";
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                cmdstr = null;
                // The success code is set only once the table holds the query result.
                loLdcommon.gcErrormessage = ErrorCode(860);
                return (loDatatable);
            }

            #region Catch
            catch (Exception e)
            {
                string lcLineno = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, @":line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, @":line").Index > 0)
                    {
                        lcLineno = e.StackTrace.Substring(e.StackTrace.IndexOf(":line", 0) + 6);
                    }


                }
                loLdcommon.gcErrormessage = ErrorCode(861) + e.Message + Environment.NewLine + " on Line no : " + MethodBase.GetCurrentMethod().Name + ":Line:" + lcLineno;
                // Logged under the shared source name; the method name inside gcErrormessage
                // identifies Mg13details.
                loLdcommon.WriteToErrorLog("mgmtdashboard.dashdetails", e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, string.Empty, cmdstr);
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                return null;
            }

            #endregion
            #region Finally
            finally
            {
                // As in the other two methods, this runs on every exit and leaves moDataadapter
                // and gcConn null for the next caller to replace.
                if (loLdcommon.moDataadapter != null) loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
            #endregion
        }




    }
}
