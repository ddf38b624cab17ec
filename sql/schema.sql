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

-- Billprocessdetails, Stampdetails, Sttdetails (dashdetails.3.cs)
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

CREATE TABLE firm (
    firmnumber numeric,
    firmname varchar2(60)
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
