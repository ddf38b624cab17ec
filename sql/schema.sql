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

