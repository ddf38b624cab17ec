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

