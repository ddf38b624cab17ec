/*
 * Tests Ps03details, Unpledgedetails and Mg13details on employees in ldemployee or ldtmploy joined
 * to salary rows of 15/03/2024. The constructor seeds the code master and pay setup after the base
 * constructor has emptied every table. Employee and Salary build rows with fixed amounts, and Ps03
 * inserts one employee with a salary row and returns the single row that comes back. The expected
 * figures below trace from those fixed amounts.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace mgmtdashboard.Tests
{
    /// <summary>Ps03details, Unpledgedetails and Mg13details: one employee's salary row for 15/03/2024.</summary>
    public class SalarydetailsTests : DatabaseTest
    {
        private static readonly DateTime Day = Date(2024, 3, 15);

        // joined on 01/01/2020 (4 years, 2 months and 14 days before the day), to the company on 10/06/2021
        private static object Employee(string tcFirm, string tcOrganisation = "K", string tcName = "ALI", string tcPayroll = null, string tcFax = null) => new
        {
            firm_number = tcFirm, emp_no = "G" + tcFirm, f_name = tcName, category = 1, doj = Date(2020, 1, 1), doj_company = Date(2021, 6, 10),
            report_date = Date(2030, 12, 31), organisation_code = tcOrganisation, payroll_code = tcPayroll, fax = tcFax, prl_number = (string)null
        };

        /// <summary>
        /// Only emp_no, the change date and the base salary vary; every other amount is fixed.
        /// </summary>
        private static object Salary(string tcEmployee, DateTime tdChanged, decimal tnBase) => new
        {
            emp_no = tcEmployee, salarychangedate = tdChanged, salarydate = Day, emp_salary = tnBase, basic_comm = 1m, arrears = 2m, relocation_cost = 3m,
            mz_cost = 4m, gel_cost = 5m, mv_cost = 6m, hkg_costpay = 7m, salaryadvance = 8m, htl_cost = 9m, annualsalary = 120000m, expatedu = 10000m,
            nonexpatedu = 0m, hard_living = 5000m, csl_amt = 3000m, contract_benefit = 2000m
        };

        /// <summary>The one row Ps03details gives tcFirm's employee, who is in tcTable.</summary>
        private DataRow Ps03(string tcTable, object toEmployee, string tcFirm)
        {
            Insert(tcTable, toEmployee);
            // The employee's firm number is also the firm passed to Connect and the salary row's
            // emp_no. The employee's own emp_no is G plus that number.
            Insert("emp_salary_detail_light", Salary(tcFirm, Day, 1000m));
            DataTable loTable = Dashdetails.Ps03details(Day, Connect(tcFirm));
            // Exactly one row is expected, so salary rows from other days or for other emp_no must
            // add nothing.
            Assert.Equal(1, loTable.Rows.Count);
            return loTable.Rows[0];
        }

        public SalarydetailsTests()
        {
            // The base constructor has already truncated the tables, so these are the only code
            // and pay rows. The expected Staff comes from PGCA 1, not from OTHER 1, which holds
            // the same value under another code type.
            Insert("ldcodemaster", new { chr_codetype = "PGCA", lng_codevalue = 1, chr_description1 = "Staff" },
                new { chr_codetype = "OTHER", lng_codevalue = 1, chr_description1 = "Not a staff category" });
            // P1 is the only payroll code that has a country.
            Insert("pay_setup", new { pay_code = "P1", country = "OMAN" });
        }

        [Fact]
        public void Ps03detailsGivesTheEmployeesSalaryRowOfTheDay()
        {
            // E1's row changed on 14/03 and E9's row must both stay out, so basic_salary reflects
            // the 1000 row and not the 5000.
            Insert("emp_salary_detail_light", Salary("E1", Date(2024, 3, 14), 5000m), Salary("E9", Day, 7000m)); // changed another day; another employee
            DataRow loRow = Ps03("ldemployee", Employee("E1", tcPayroll: "P1"), "E1");

            Assert.Equal("15-03-2024", loRow["effective_date"]);
            // 50 months is 4 years and 2 months, from doj 01/01/2020 to 15/03/2024.
            Assert.Equal(50m, loRow["effective_month"]);   // from doj, organisation K
            // 1045 is emp_salary 1000 plus the fixed costs 1 to 9, which sum to 45.
            Assert.Equal(1045m, loRow["basic_salary"]);
            // 100000 is the annual 120000 less expat education 10000, hard living 5000, CSL 3000
            // and contract benefit 2000.
            Assert.Equal(100000m, loRow["basic_pay"]);
            Assert.Equal("4 Years, 2 Months, 14 Days", loRow["experience"]);
            Assert.Equal("OMAN", loRow["country"]);
            Assert.Equal("Staff", loRow["staff_category"]);
            Assert.Equal("ALI_", loRow["emp_name"]);          // Oracle's || takes the NULL prl_number as empty
        }

        [Fact]
        public void Ps03detailsCountsMonthsAndDaysFromTheCompanyJoiningDateOnlyForOtherOrganisationsExceptNajmExternal()
        {
            // ldtmploy staff, organisation X: from doj_company 10/06/2021, years and months still from doj
            DataRow loRow = Ps03("ldtmploy", Employee("E2", "X"), "E2");
            // 33 months is 2 years and 9 months, from 10/06/2021 to 15/03/2024, and the 5 days run
            // from the 10th to the 15th.
            Assert.Equal(33m, loRow["effective_month"]);
            Assert.Equal("4 Years, 2 Months, 5 Days", loRow["experience"]);
            // The third argument sets the name, not the organisation. This name keeps the count
            // from doj at 50 months, and so does a null organisation in ldemployee.
            Assert.Equal(50m, Ps03("ldtmploy", Employee("E3", "X", "NAJM EXTERNAL 1"), "E3")["effective_month"]);
            Assert.Equal(50m, Ps03("ldemployee", Employee("E4", null), "E4")["effective_month"]);
        }

        [Fact]
        public void Ps03detailsCountryFallsBackToMcThenFaxThenUae()
        {
            // SX and P2 are both missing from pay_setup but are expected to give different values,
            // UAE with a trailing space and MC, so the assertions tell those paths apart.
            Assert.Equal("UAE ", Ps03("ldemployee", Employee("E1", tcPayroll: "SX"), "E1")["country"]);
            Assert.Equal("MC", Ps03("ldemployee", Employee("E2", tcPayroll: "P2"), "E2")["country"]);
            // With no payroll code the fax value is used; with neither, the result is plain UAE.
            Assert.Equal("QATAR", Ps03("ldemployee", Employee("E3", tcFax: "QATAR"), "E3")["country"]);
            Assert.Equal("UAE", Ps03("ldemployee", Employee("E4"), "E4")["country"]);
        }

        [Fact]
        public void Ps03detailsTakesBlankCodesAsNull()
        {
            // TRIM of blanks is NULL in Oracle: a blank organisation code counts from doj, a blank payroll code falls through to fax
            Assert.Equal(50m, Ps03("ldemployee", Employee("E1", "  "), "E1")["effective_month"]);
            Assert.Equal("FAX-7", Ps03("ldemployee", Employee("E2", tcPayroll: "  ", tcFax: "FAX-7"), "E2")["country"]);
        }

        [Fact]
        public void UnpledgedetailsMatchesOnlyTheChangeDate()
        {
            // Organisation X, so effective_month counts from doj_company and comes to 33.
            Insert("ldtmploy", Employee("E1", "X"));
            // The first row's change date is the day, so it is kept. The second row has only its
            // salarydate on the day and is expected to be left out.
            Insert("unpledged_details_light",
                new { emp_no = "E1", salarychangedate = Day, salarydate = Date(2024, 3, 1), annualsalary = 60000m, expatedu = 1000m, nonexpatedu = 2000m, hard_living = 0m, csl_amt = 0m, contract_benefit = 500m, emp_other_reason_for_change = "Promoted" },
                new { emp_no = "E1", salarychangedate = Date(2024, 3, 1), salarydate = Day, annualsalary = 90000m, expatedu = 0m, nonexpatedu = 0m, hard_living = 0m, csl_amt = 0m, contract_benefit = 0m, emp_other_reason_for_change = "Old" });

            DataTable loTable = Dashdetails.Unpledgedetails(Day, Connect("E1"));

            DataRow loRow = Assert.Single(loTable.Rows.Cast<DataRow>());
            Assert.Equal(60000m, loRow["basic_salary"]);
            // 56500 is 60000 less 1000, 2000 and 500.
            Assert.Equal(56500m, loRow["basic_pay"]);
            Assert.Equal("Promoted", loRow["remarks"]);
            Assert.Equal(33m, loRow["effective_month"]);
        }

        [Fact]
        public void Mg13detailsTakesTheAmountsFromTheDaysPayrollHistory()
        {
            // The default organisation K makes the experience count from doj.
            Insert("ldemployee", Employee("E1"));
            Insert("emplight", new { emp_no = "E1", salarychangedate = Day, salarydate = Day, remark = "March run" });
            Func<DateTime, decimal, object> loHistory = (tdCheque, tnBasic) => new
            {
                emp_no = "E1", chequedate = tdCheque, salarydate = Day, amt_basic = tnBasic, commision = 1m, arrears = 2m, relts_cost = 3m, mz_cost = 4m,
                gel_cost = 5m, mv_cost = 6m, hkg_cost = 7m, htl_cost = 8m, salary_advance = 9m, amt_od = 100m, amt_excess_emp = 10m, amt_excess_emp_2 = 20m,
                amt_grosssalary = 50000m, amt_expatedu = 1000m, amt_nonexpatedu = 1000m, amt_hard_living = 1000m, amt_csl = 1000m, amt_contract_benefit = 1000m
            };
            // Only the history row whose cheque date is the day is expected; February's basic of
            // 9000 must not appear.
            Insert("historyemployee", loHistory(Day, 2000m), loHistory(Date(2024, 2, 15), 9000m));

            DataTable loTable = Dashdetails.Mg13details(Day, Connect("E1"));

            DataRow loRow = Assert.Single(loTable.Rows.Cast<DataRow>());
            // 2045 is amt_basic 2000 plus the fixed costs 1 to 9.
            Assert.Equal(2045m, loRow["basic_salary"]);
            Assert.Equal(136m, loRow["leave_salary"]);
            // 45000 is the gross 50000 less the five allowances of 1000 each.
            Assert.Equal(45000m, loRow["basic_pay"]);
            Assert.Equal("March run", loRow["remarks"]);
            Assert.Equal("15-03-2024", loRow["effective_date"]);
            Assert.Equal("4 Years, 2 Months, 14 Days", loRow["experience"]);
        }
    }
}
