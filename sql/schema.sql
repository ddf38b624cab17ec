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

-- ProductMarkup, SourceMarkup (dashdetails.5.cs)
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

-- Stampdifference (DashDetails.6.cs)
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

-- ProbableShortagedeliveries (Dashdetails.7.cs)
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
