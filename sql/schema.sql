-- The database objects that mgmtdashboard.dashdetails reads and writes, in their plainest form:
-- each table with only the columns its SQL names. Loaded by stubs/postgres.sh with the oracle
-- schema first on the search path, so date and varchar2 are Oracle's (orafce).

-- EarlyPayindeliveries (dashdetails.13.cs)
CREATE TABLE ldoutstockout (
    outstockout_number varchar2(20),
    outstockout_firmnumber varchar2(10),
    outstockout_entity varchar2(20),
    outstockout_invoicedate date,
    outstockout_balance numeric,
    outstockout_originalbalance numeric,
    outstockout_depositamt numeric,
    outstockout_depositpaid numeric,
    outstockout_earlysettleadj numeric,
    outstockout_ticketdisc numeric,
    outstockout_totalexctax numeric,
    outstockout_paytermcode varchar2(10),
    outstockout_paicode varchar2(2)
);

CREATE TABLE ldbascust (
    bascust_number varchar2(20),
    bascust_name varchar2(60),
    bascust_entitynumber varchar2(20)
);

CREATE TABLE ldpayterm (
    payterm_code varchar2(10),
    payterm_desc varchar2(60),
    payterm_earlydiscper numeric,
    payterm_paicode varchar2(2)
);

-- Transactiondetails (DashDetails.cs): taccode is compared with numbers and, in lower() and
-- LIKE, read as text
CREATE TABLE lntxnview (
    cmpcode varchar2(10),
    trandate date,
    trancode numeric,
    d_c char(1),
    cashtran numeric,
    cuscode numeric,
    loancode numeric,
    acctcode varchar2(20),
    accttype numeric,
    moneyin numeric,
    moneyout numeric,
    taccode numeric,
    taccodecr numeric,
    transrowid varchar2(20),
    loan_num varchar2(20)
);

CREATE TABLE tbtrans (
    cmpcode varchar2(10),
    trandate date,
    trancode numeric
);

CREATE TABLE lndisb (
    cmpcode varchar2(10),
    disbdate date,
    d_c char(1),
    taccode numeric
);

CREATE TABLE lnagentdetailsview (
    cmpcode varchar2(10),
    lndate date,
    methtype varchar2(20),
    agenbalance numeric
);

-- Ps03details, Unpledgedetails, Mg13details (dashdetails.2.cs)
CREATE TABLE ldemployee (
    firm_number varchar2(20),
    emp_no varchar2(20),
    f_name varchar2(100),
    category numeric,
    nationality varchar2(40),
    doj date,
    doj_company date,
    report_date date,
    organisation_code varchar2(10),
    inventorychangedate date,
    ard varchar2(20),
    prl_number varchar2(20),
    payroll_code varchar2(10),
    fax varchar2(40)
);

CREATE TABLE ldtmploy (
    firm_number varchar2(20),
    emp_no varchar2(20),
    f_name varchar2(100),
    category numeric,
    nationality varchar2(40),
    doj date,
    doj_company date,
    report_date date,
    organisation_code varchar2(10),
    inventorychangedate date,
    ard varchar2(20),
    prl_number varchar2(20),
    payroll_code varchar2(10),
    fax varchar2(40)
);

CREATE TABLE ldcodemaster (
    chr_codetype varchar2(10),
    lng_codevalue numeric,
    chr_description1 varchar2(100)
);

CREATE TABLE pay_setup (
    pay_code varchar2(10),
    country varchar2(40)
);

CREATE TABLE emp_salary_detail_light (
    emp_no varchar2(20),
    salarychangedate date,
    salarydate date,
    emp_salary numeric,
    basic_comm numeric,
    arrears numeric,
    relocation_cost numeric,
    mz_cost numeric,
    gel_cost numeric,
    mv_cost numeric,
    hkg_costpay numeric,
    salaryadvance numeric,
    htl_cost numeric,
    od_amt numeric,
    asset_amt numeric,
    hva numeric,
    oad numeric,
    annualsalary numeric,
    expatedu numeric,
    nonexpatedu numeric,
    hard_living numeric,
    csl_amt numeric,
    contract_benefit numeric,
    emp_other_reason_for_change varchar2(200)
);

CREATE TABLE unpledged_details_light (
    emp_no varchar2(20),
    salarychangedate date,
    salarydate date,
    od_amt numeric,
    asset_amt numeric,
    hva numeric,
    oad numeric,
    annualsalary numeric,
    expatedu numeric,
    nonexpatedu numeric,
    hard_living numeric,
    csl_amt numeric,
    contract_benefit numeric,
    emp_other_reason_for_change varchar2(200)
);

CREATE TABLE emplight (
    emp_no varchar2(20),
    salarychangedate date,
    salarydate date,
    remark varchar2(200)
);

CREATE TABLE historyemployee (
    emp_no varchar2(20),
    chequedate date,
    salarydate date,
    amt_basic numeric,
    commision numeric,
    arrears numeric,
    relts_cost numeric,
    mz_cost numeric,
    gel_cost numeric,
    mv_cost numeric,
    hkg_cost numeric,
    htl_cost numeric,
    salary_advance numeric,
    amt_od numeric,
    amt_excess_emp numeric,
    amt_excess_emp_2 numeric,
    amt_asset numeric,
    amt_hva numeric,
    amt_oad numeric,
    amt_grosssalary numeric,
    amt_expatedu numeric,
    amt_nonexpatedu numeric,
    amt_hard_living numeric,
    amt_csl numeric,
    amt_contract_benefit numeric
);
