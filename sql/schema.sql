-- The database objects that mgmtdashboard.dashdetails reads and writes, in their plainest form:
-- each table with only the columns its SQL names. Loaded by stubs/postgres.sh with the oracle
-- schema first on the search path, so date and varchar2 are Oracle's (orafce).

-- EarlyPayindeliveries (dashdetails.EarlyPayindeliveries.cs)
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

-- Institutiondetails, LogicalStockdetails, LogicalLimitdetails (dashdetails.Categorydetails.cs)
CREATE TABLE salebill (
    item_type varchar2(20),
    tran_dt date,
    due_date date,
    opening_stock_type varchar2(1),
    amount numeric,
    balance numeric,
    penalty_amount numeric,
    credit numeric,
    debit numeric,
    tag varchar2(10),
    lock_status varchar2(1),
    locked numeric,
    acnut varchar2(20),
    opening_stock_ref_no varchar2(20)
);

CREATE TABLE openingstock (
    firm_code varchar2(20),
    itemtype varchar2(20),
    item_type varchar2(20),
    smonth date,
    str_tdt date,
    opening_stock_type varchar2(1),
    amount numeric,
    kcttamountscn_tdt date,
    kcttamountscn_amt numeric
);

-- firm is read by Institutiondetails (dashdetails.Categorydetails.cs) and Billprocessdetails (dashdetails.Billdetails.cs)
CREATE TABLE firm (
    firm_code varchar2(20),
    firmnumber numeric,
    firmname varchar2(60)
);

CREATE TABLE transactionmaster (
    item_type varchar2(20)
);

CREATE TABLE customer (
    firm_code varchar2(20),
    item_type varchar2(20)
);

CREATE TABLE credit_limit (
    firm_code varchar2(20),
    item_type varchar2(20),
    locked_by varchar2(1),
    max_limit_amt numeric,
    limit_status varchar2(1)
);

-- Contractdetails (dashdetails.Contracts.cs)
CREATE TABLE pt_owner_contract_vw (
    client_no varchar2(20),
    transaction_date date,
    firm_no varchar2(10),
    owner_no varchar2(20),
    business_line varchar2(20),
    transaction_code varchar2(20),
    reserve_daily_reserve numeric,
    fin_reserve_balance numeric
);

CREATE TABLE fir_owner_vw (
    owner_no varchar2(20),
    business_line varchar2(20),
    transaction_code varchar2(20)
);

-- Masterdatadetails, Masternonsettledatadetails, Poadetails, Pledgedetails (dashdetails.Masterdata.cs)
CREATE TABLE bcs_acc_trf_dtl_t (
    accd_trf_cd varchar2(20),
    accd_com_cd varchar2(10),
    accd_accpt_no varchar2(20),
    accd_bo_accid varchar2(20),
    accd_sub_acc varchar2(20),
    accd_isin varchar2(12),
    accd_sb_type varchar2(10),
    accd_trf_qty numeric,
    accd_trans_typ char(1),
    accd_lst_tableid varchar2(40),
    accd_row_id varchar2(20),
    accd_rec_id varchar2(20),
    accd_dptype varchar2(10),
    accd_trd_rct_dt date,
    accd_short_name varchar2(60),
    accd_caf_cd varchar2(20)
);

CREATE TABLE bcs_accpt_t (
    accp_firm_no varchar2(10),
    accp_caf_cd varchar2(20),
    accp_isin varchar2(12),
    accp_group varchar2(10),
    accp_inst_cd varchar2(10),
    accp_broker_no varchar2(20),
    accp_stock_nm varchar2(60),
    accp_isin_prms char(1),
    accp_eff_dt date,
    tradeaccount varchar2(20)
);

-- Billprocessdetails, Stampdetails, Sttdetails (dashdetails.Billdetails.cs)
CREATE TABLE billnumbers (
    billnumberid numeric,
    firmid numeric,
    draftbilled char(1),
    hold char(1),
    printdate date,
    updatedts date,
    authorid varchar2(20)
);

CREATE TABLE bills (
    billnumberid numeric,
    firmid numeric,
    billingtype varchar2(20),
    draftbilled char(1),
    hold char(1),
    batch_id numeric,
    bill_stamp_date date,
    tl_modified_ts date
);

CREATE TABLE stamp (
    billnumberid numeric,
    firmid numeric
);

CREATE TABLE bill_misc_fees (
    billnumberid numeric,
    bmf_type_id numeric,
    stt_id numeric
);

CREATE TABLE trustinvoices (
    billnumberid numeric,
    xdate date
);

CREATE TABLE bills_active (
    billnumberid numeric,
    draftbilled char(1),
    hold char(1),
    batch_id numeric,
    bill_stamp_date date,
    tl_modified_ts date
);

CREATE TABLE trustinvoices_active (
    billnumberid numeric,
    xdate date
);

-- Transactiondetails (dashdetails.cs): taccode is compared with numbers and, in lower() and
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

-- Ps03details, Unpledgedetails, Mg13details (dashdetails.Salarydetails.cs)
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

-- ldtmploy holds staff in the same form as ldemployee
CREATE TABLE ldtmploy (LIKE ldemployee);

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

-- ObligationTally (dashdetails.ObligationTally.cs)
CREATE TABLE dashboardmgmt_summary (
    record_id numeric,
    firmno varchar2(10),
    transactiondt date,
    recoverable varchar2(1),
    source varchar2(10),
    isclaim varchar2(1),
    isinsurance varchar2(1),
    obligation_source varchar2(10),
    finaldestination varchar2(10),
    recoverableincurrency numeric,
    recoverableinusdollar numeric,
    exrate numeric
);

-- Top100payment, Top100receipt, Top100manualcredit, Clientopening (dashdetails.Top100andClientopening.cs)
CREATE TABLE acttransaction (
    firmnumber numeric,
    vouchernumber varchar2(20),
    vouchertypecode varchar2(10),
    moduleactcode varchar2(10),
    chequenumber varchar2(20),
    chequedate date,
    chequeamount numeric,
    portalcode varchar2(10),
    narration varchar2(200),
    drglcode varchar2(20),
    drsubleglcode varchar2(20),
    drsubleadjtype varchar2(10),
    drccode varchar2(10),
    drstationcode varchar2(10),
    drbillnumber varchar2(20),
    drbilldate date,
    transactionyear numeric,
    transactionmonth numeric,
    voucheramount numeric,
    receiptautonumber numeric,
    vouchertime date,
    financialyear numeric,
    paymentmodecode varchar2(10),
    receiptmodecode varchar2(10)
);

CREATE TABLE actglmaster (
    firmnumber numeric,
    glcode varchar2(20),
    glname varchar2(100),
    glgroupcode varchar2(20)
);

CREATE TABLE actglgroup (
    firmnumber numeric,
    glgroupcode varchar2(20),
    glgroupname varchar2(100)
);

CREATE TABLE actsubleglmaster (
    firmnumber numeric,
    glcode varchar2(20),
    subleglcode varchar2(20),
    subleglname varchar2(100)
);

CREATE TABLE actcostcentermaster (
    firmnumber numeric,
    costcentercode varchar2(10),
    costcentername varchar2(100)
);

CREATE TABLE actvouchertype (
    firmnumber numeric,
    vouchertypecode varchar2(10),
    vmodulecode varchar2(10),
    vouchertypename varchar2(100)
);

CREATE TABLE actportalmaster (
    firmnumber numeric,
    portalcode varchar2(10),
    portalname varchar2(100)
);

CREATE TABLE stationmaster (
    firmnumber numeric,
    stationcode varchar2(10),
    stationname varchar2(100),
    parentstationcode varchar2(10),
    isactive numeric
);

CREATE SCHEMA setup;

CREATE TABLE setup.external_paymentmodes (
    paymenttransmapcode varchar2(10),
    active numeric
);

CREATE TABLE setup.external_receiptmodes (
    receipttransmapcode varchar2(10),
    active numeric
);

CREATE TABLE actsubleadjustment (
    firmnumber numeric,
    vouchernumber varchar2(20),
    vouchertypecode varchar2(10),
    moduleactcode varchar2(10),
    chequenumber varchar2(20),
    chequedate date,
    portalcode varchar2(10),
    narration varchar2(200),
    drglcode varchar2(20),
    drsubleglcode varchar2(20),
    drsubleglamount numeric,
    drccode varchar2(10),
    crglcode varchar2(20),
    crsubleglcode varchar2(20),
    crsubleglamount numeric,
    crccode varchar2(10),
    sublactcode varchar2(20),
    subbillnumber varchar2(20),
    subbilldate date,
    transactionyear numeric,
    transactionmonth numeric,
    vouchertime date,
    financialyear numeric
);

CREATE TABLE actglsubleaccount (
    firmnumber numeric,
    glsubactcode varchar2(20),
    actdetailname varchar2(100)
);

CREATE TABLE actsubleglbalance (
    firmnumber numeric,
    organizationonlytypecode varchar2(5),
    transactiondate date,
    sublcode varchar2(20),
    subleglcode varchar2(20),
    drglcode varchar2(20),
    drsubleglcode varchar2(20),
    partialadvance numeric,
    cramount numeric,
    dramount numeric,
    droadjustment numeric,
    procboopeningamount numeric,
    droamount numeric
);

-- icnvl, a database function of the site: the number, or the default given when it is null
CREATE FUNCTION icnvl(numeric, numeric) RETURNS numeric
    AS $$ SELECT coalesce($1, $2) $$ LANGUAGE sql IMMUTABLE;

-- Clientdormant (dashdetails.Clientdormant.cs), schema browse
CREATE SCHEMA browse;

CREATE TABLE browse.icsetup (
    profileno varchar2(3),
    corestclass varchar2(10)
);

CREATE TABLE browse.icclosedrepamts (
    firmname varchar2(60),
    firmnumber varchar2(10),
    respcentername varchar2(60),
    mngcentercode varchar2(10),
    respbranchname varchar2(60),
    branchnumber numeric,
    arofficerabbrev varchar2(10),
    accountno varchar2(20),
    custname varchar2(60),
    prodcode varchar2(10),
    prodtype varchar2(10),
    dormantyears numeric,
    beforecurrm varchar2(1),
    applydatetime date,
    transdate date,
    cbuno numeric,
    numpassbook numeric,
    adjcontaminateloan numeric,
    adjprincipal numeric,
    adjaccruedint numeric,
    adjinterest numeric,
    adjserviceincome numeric,
    adjservicecharge numeric,
    dormantprincipal numeric,
    dormantinterest numeric,
    exchrate numeric
);

CREATE TABLE browse.ictemprepamts (LIKE browse.icclosedrepamts);

CREATE TABLE browse.icrawdata (
    firmnumber varchar2(10),
    accountno varchar2(20),
    prodcode varchar2(10),
    cbuno varchar2(20),
    numpassbook varchar2(20)
);

CREATE TABLE browse.icpartreportamts (
    accountno varchar2(20)
);

-- UpdateReportgenstats, Reportstatsdetails (dashdetails.Reportstats.cs)
CREATE SEQUENCE idmreportsgenstats_seq;

CREATE TABLE idmreportsgenstats (
    sequencenumber numeric,
    firmnumber varchar2(10),
    transactiondate date,
    reporttype char(30),
    printed_seqnr numeric,
    user_id varchar2(30),
    rectotal numeric,
    recsuccess numeric,
    recfailure numeric,
    lastupddatetime date,
    lastupdtimestamp date,
    macaddress varchar2(20),
    hostname varchar2(60),
    ipaddress varchar2(40),
    avlphymemory_mb varchar2(20),
    occupiedmemory_mb varchar2(20),
    availablestorage_gb varchar2(20),
    peritemtokenusage varchar2(20),
    totaltokenutilized varchar2(20)
);

-- Globalmargin (dashdetails.Reportstats.cs)
CREATE TABLE idmfrmaccountstatistics (
    firmnumber varchar2(10),
    firmname varchar2(60),
    casenumber varchar2(20),
    currency varchar2(3),
    acctype varchar2(20),
    collectionstatus varchar2(20),
    sourceacctype varchar2(20),
    totalexpenseamt numeric,
    totalintamt numeric,
    settlebalance numeric,
    totalowings numeric,
    agencyfee numeric,
    disbursementreceipts numeric,
    totaldue numeric,
    paymentreceipts numeric,
    openingbal numeric,
    closingbalance numeric,
    totaloutstanding numeric,
    productname varchar2(60),
    filenumber varchar2(20),
    clientmatterid varchar2(20),
    statementdate date,
    pa_billno varchar2(20),
    pa_amount numeric,
    pa_time date,
    clientid varchar2(20),
    clientname varchar2(60),
    developername varchar2(60),
    developeruncode varchar2(20),
    transactiondate date
);

-- Segregationstatus, PaymentReleasedetails (dashdetails.SegregationandPaymentRelease.cs); dTofinal_date is text, since the
-- SQL reads it with the mask 'dd-Mon-yyyy' (a DATE would first become DD/MM/YYYY text, which that
-- mask rejects: ORA-01843)
CREATE TABLE tblartradersregn (
    nfirmno numeric
);

CREATE TABLE gcallotment (
    nfirmno numeric,
    nschedulecode numeric,
    dfinal_date date,
    dtofinal_date varchar2(11),
    nordtype numeric,
    nfinyear numeric
);

CREATE TABLE gcallotment_main (
    nfirmno numeric,
    nschedulecode numeric,
    dfinal_date date,
    dtofinal_date varchar2(11),
    nordtype numeric,
    dinitial_date date
);

CREATE TABLE tblcommoditytransaction (
    nschedno numeric,
    noprdamt numeric,
    nschedtype numeric
);

CREATE TABLE tblledgerdetail (
    nschedno numeric,
    npurchtype numeric,
    ndamount numeric,
    dtran_date date,
    dlokoutdate date,
    ngateentryno numeric
);

CREATE TABLE psc_aan_tt (
    nfirmno numeric,
    nordertype numeric,
    namfls numeric
);

-- ProductMarkup, SourceMarkup (dashdetails.Markup.cs)
CREATE TABLE chcls01 (
    pa$sysid numeric,
    pa$desc varchar2(60),
    pa$firno varchar2(10),
    pa$dept varchar2(20),
    pa$baseamt numeric,
    pa$percamt numeric,
    pa$minamt numeric,
    pa$maxamt numeric,
    pa$currencycode varchar2(3),
    pa$saccode varchar2(20),
    pa$amttype varchar2(1),
    pa$delflag varchar2(1),
    pa$datecreated date,
    pa$dateupdate date,
    pa$is_directmarkup varchar2(1)
);

CREATE TABLE aracs01 (
    ar$firno varchar2(10),
    ar$desc varchar2(60),
    ar$amount numeric,
    ar$delflag varchar2(1)
);

CREATE TABLE aracs03 (
    ar$firno varchar2(10),
    ar$processor varchar2(60),
    ar$transdate date,
    ar$total numeric,
    ar$invtotal numeric
);

-- Stampdifference (dashdetails.Stampdifference.cs)
CREATE SCHEMA reportbiz;

CREATE TABLE reportbiz.dashd_transactiondetails (
    loan_number varchar2(20),
    transactiondate date,
    rate_lock_date date,
    trakeratestamping date,
    tila_apr numeric,
    total_loan_amount numeric,
    document_type varchar2(20),
    sla_status varchar2(10),
    current_warehouse_or_ga_status varchar2(40),
    docimagedecision varchar2(40),
    current_processor_fullname varchar2(60),
    loan_originator_fullname varchar2(60),
    originator_type varchar2(20)
);

-- ProbableShortagedeliveries (dashdetails.ProbableShortagedeliveries.cs)
CREATE TABLE mv_do_basic_with_status (
    coa_manifesta varchar2(20),
    current_system varchar2(10),
    coa_hocode varchar2(20),
    coa_hofirm varchar2(10),
    coa_hosostatus varchar2(30),
    coa_podate date,
    coa_itemcode varchar2(20),
    coa_gssize varchar2(10),
    coa_gscolorway varchar2(20),
    coa_ponumber varchar2(20),
    coa_polinenumber numeric,
    coa_desc varchar2(60),
    coa_freight numeric,
    coa_gss varchar2(20),
    coa_brgr varchar2(20),
    coa_dept varchar2(20),
    coa_secoldesc varchar2(40),
    prd_id varchar2(20),
    sor_mainstyle varchar2(20),
    a_status numeric,
    a_level date,
    orig_custitemcode varchar2(20),
    orig_key1 varchar2(20),
    orig_din varchar2(20),
    org_soldto varchar2(20),
    org_shipto varchar2(20),
    org_partcode varchar2(20),
    level_no numeric,
    sales_unit varchar2(20),
    soldto_num varchar2(20),
    ship_to varchar2(20),
    ord_date date,
    so_status varchar2(10),
    rec_status varchar2(10),
    od numeric,
    weeks numeric,
    delive numeric,
    deli_bal numeric,
    hoc_totalqty numeric,
    colorbal_qty numeric
);

CREATE TABLE tablinafall (
    lafip1_itemcode varchar2(20),
    lafip1_firmcode varchar2(10),
    lafip1_printfilename varchar2(60),
    lafip1_trxtype varchar2(10)
);

CREATE TABLE mis_sales_sor (
    itemcode varchar2(20),
    maintype varchar2(10),
    subtype varchar2(10),
    color varchar2(20),
    sor_new_brgr varchar2(20),
    sor_new_dept varchar2(20),
    sor_new_myntra_sec varchar2(40),
    sor_main varchar2(20),
    sor_sub varchar2(20),
    sor_mainstyle varchar2(20)
);

CREATE TABLE mis_sales_hierarchy (
    partcode varchar2(20),
    master varchar2(20),
    mst_003 varchar2(20),
    prdhier0_barcode varchar2(20),
    prdhier1_offer varchar2(20),
    prdhier2_pmix varchar2(20),
    prdhier3_pval varchar2(20),
    prdhier4_pmg varchar2(20),
    prdhier5_pcc varchar2(20),
    prdhier6_macromvgr varchar2(20)
);
