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

-- Top100payment, Top100receipt, Top100manualcredit, Clientopening (dashdetails.15.cs)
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

-- Clientdormant (dashdetails.16.cs), schema browse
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
