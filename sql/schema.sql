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

-- ObligationTally (dashdetails.14.cs)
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
