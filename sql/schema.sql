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

-- UpdateReportgenstats, Reportstatsdetails (dashdetails.11.cs)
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

-- Globalmargin (dashdetails.11.cs)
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

-- Segregationstatus, PaymentReleasedetails (dashdetails.12.cs); dTofinal_date is text, since the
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
