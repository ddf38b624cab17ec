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

-- Institutiondetails, LogicalStockdetails, LogicalLimitdetails (dashdetails.10.cs)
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

CREATE TABLE firm (
    firm_code varchar2(20)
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
