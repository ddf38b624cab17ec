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
