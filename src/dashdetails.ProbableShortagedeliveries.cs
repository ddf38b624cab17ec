/*
 * Builds and runs one Oracle query that lists grouped order lines from the mv_do_basic_with_status
 * view for one firm and one transaction date, with their summed quantities, and returns them as a
 * DataTable. It works through the shared loLdcommon object. It reads the open connection and the
 * firm number from it, keeps the data adapter on it, and writes any error text to gcErrormessage.
 * The SQL is seven SELECT branches joined by UNION ALL, and all of them use nearly the same base
 * filters. Only the first branch computes order figures; the others add rows from other item
 * groups, with nulls in those columns. On every exit the connection is disposed and cleared from
 * loLdcommon, so each call needs a fresh connection.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;


namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns null in three cases: the connection is not open, the process is 32-bit on a
        /// 64-bit OS, or any exception occurs. In each null case gcErrormessage says why.
        /// loLdcommon.gcConn must be set before the call. The finally block disposes it and sets it
        /// to null on every exit, early returns included.
        /// </summary>
        public DataTable ProbableShortagedeliveries(DateTime tdTransactiondate, ldclasslibrary loLdcommon, DateTime tdPoadate)
        {

            // Declared outside the try so the catch block can send the SQL built so far to the
            // error log.
            string lcSqlstatement = null;
            try
            {



                // The method never opens a connection itself; it refuses to run unless the one it
                // is given is already open. The finally block still disposes that connection on
                // this early return.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Unable to Connect";
                    return null;
                }

                // On a 64-bit OS, a 32-bit process is rejected with "Platform mismatch". On a
                // 32-bit OS this check does nothing.
                if ((Environment.Is64BitOperatingSystem))
                {
                    if ((!Environment.Is64BitProcess))
                    {
                        loLdcommon.gcErrormessage = "Platform mismatch";
                        if ((loLdcommon.gcConn.State == ConnectionState.Open))
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                DataTable loDataTable = new DataTable();

                lcSqlstatement = "";

                // The first branch fixes the result's column names and count: 27 columns. Every
                // later branch must return the same number of columns in the same order and with
                // compatible types. The later branches put nulls where this branch computes
                // figures.
                lcSqlstatement = lcSqlstatement + " select distinct Coa_Manifesta,Current_System System,Coa_Hocode,Coa_Podate  PO_Date, Coa_Itemcode ,Coa_Gssize GSSize,Coa_Gscolorway GSColorway,Coa_Ponumber,Coa_Polinenumber ,Coa_Desc,Coa_Freight,Coa_Gss ,prd_id,";
                // Positions 14 to 16 hold Coa_Brgr, Coa_Dept and Coa_Secoldesc here. Later
                // branches fill these positions from MIS_SALES_SOR or mis_sales_hierarchy, but the
                // values still come out under these column names.
                lcSqlstatement = lcSqlstatement + " Coa_Brgr,Coa_Dept,Coa_Secoldesc,";

                // OD averages OD over distinct (orig_din, ORD_DATE, OD) rows that meet all of
                // these tests: SO_STATUS is null or BOOK; level_no, Sales_Unit, Soldto_Num and
                // Ship_To equal A_status, Orig_key1, Org_Soldto and org_shipto; Ord_Date is the
                // latest for those matches; and orig_din has no CA record. decode turns a zero sum
                // into null and the case turns a zero count into null, so the division never
                // divides by zero. Example: OD 4 and 7 on two dins give 11 / 2 = 5.5. Two zeros
                // give null.
                lcSqlstatement = lcSqlstatement + " (select round(decode(sum(OD),0,null,sum(od))/case when count(od)=0 then null else count(od) end,2) sumod from (select distinct orig_din,ORD_DATE,OD from mv_do_basic_with_status where (SO_STATUS Is Null Or SO_STATUS ='BOOK') and level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto ) and orig_din Not In  (select Orig_din from mv_do_basic_with_status where rec_status='CA' and (SO_STATUS Is  Null Or SO_STATUS ='BOOK') and level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date  In (select Max(Ord_Date) from mv_do_basic_with_status where level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto )))) OD,";

                // dinnum counts distinct orig_din and ORD_DATE pairs under the same SO_STATUS and
                // matching tests, without excluding CA records. The date is pinned to a single
                // maximum, so this equals the number of distinct non-null orig_din values on that
                // date.
                lcSqlstatement = lcSqlstatement + " (select count(orig_din) from (select distinct orig_din,ORD_DATE  from mv_do_basic_with_status where (SO_STATUS Is Null Or SO_STATUS ='BOOK') and level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto )) ) dinnum,";

                // nod_as_on_ooh is the smallest Weeks among rows whose Rec_status is not CA and
                // whose SO_STATUS is null or BOOK, at the latest Ord_Date. A null Rec_status also
                // fails the != test, so those rows are left out.
                lcSqlstatement = lcSqlstatement + " (select min(Weeks) from mv_do_basic_with_status where Rec_status !='CA' and (SO_STATUS Is  Null Or SO_STATUS ='BOOK') and level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Soldto_Num=Org_Soldto and Ship_To=org_shipto )) nod_as_on_ooh,";
                // nod_as_on_bly uses the opposite set: rows that are CA, or that have DEL anywhere
                // in SO_STATUS. From here on, each subquery also requires Org_partcode to equal
                // Orig_custitemcode, in both the row test and the latest-date lookup. Its latest
                // date can therefore differ from the one used by the three columns above.
                lcSqlstatement = lcSqlstatement + " (select min(Weeks) from mv_do_basic_with_status where (Rec_status ='CA' or SO_STATUS like '%DEL%') and level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode =Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto )) nod_as_on_bly,";



                // The rows are already limited to the latest Ord_Date, and max is taken again, so
                // this returns that latest date itself. It is null when no row matches.
                lcSqlstatement = lcSqlstatement + " (select max(Ord_Date) from MV_DO_BASIC_WITH_STATUS where     level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from MV_DO_BASIC_WITH_STATUS where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto )) Ord_date_as_on,";

                // Oracle date arithmetic counts in days, so this is the latest Ord_Date minus one
                // day.
                lcSqlstatement = lcSqlstatement + " (select max(Ord_Date)-1 from MV_DO_BASIC_WITH_STATUS where   level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from MV_DO_BASIC_WITH_STATUS where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto )) Ordatelastweek,";



                // as_DO_SO is the smallest Weeks among rows whose SO_STATUS is exactly SO at the
                // latest date.
                lcSqlstatement = lcSqlstatement + " (select min(Weeks) from mv_do_basic_with_status where (SO_STATUS='SO' /*or SO_STATUS like '%SO%'*/) and level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto /*and Orig_din=Orig_orderno*/)) as_DO_SO,";


                // Only positive Delive values count, so rows with zero or negative Delive never
                // set as_Delivered. With no such row the column is null.
                lcSqlstatement = lcSqlstatement + " (select min(Delive) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto) and delive>0) as_Delivered,";




                // as_Pending has no sign test, so a zero or negative deli_bal can be its result.
                lcSqlstatement = lcSqlstatement + " (select min(deli_bal) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto and Ord_Date In (select Max(Ord_Date) from mv_do_basic_with_status where  level_no= A_status and Sales_Unit=Orig_key1 and Org_partcode=Orig_custitemcode and Soldto_Num=Org_Soldto and Ship_To=org_shipto)) as_Pending,";


                // These two sums are the only aggregates over the grouped rows. Every branch
                // computes them the same way, so the quantity columns hold data even where the
                // figure columns are null.
                lcSqlstatement = lcSqlstatement + " SUM (Hoc_Totalqty) Hoc_Totalqty,SUM (Colorbal_Qty) Colorbal_Qty";



                // Every branch repeats nearly this same base filter: Coa_Freight 999, the bound
                // firm, GT or PL system, a_status 0 to 4, non-null orig_custitemcode, an allowed
                // coa_hosostatus and the bound date. A change here has to be copied into all seven
                // branches.
                lcSqlstatement = lcSqlstatement + " from mv_do_basic_with_status  where Coa_Freight=999  ";

                // :pfirm appears once in each branch. With by-name binding, every occurrence takes
                // the single pfirm parameter added below.
                lcSqlstatement = lcSqlstatement + "  and coa_hofirm=:pfirm ";

                // Only GT and PL pass, so any other Current_System value, or a null one, is
                // dropped.
                lcSqlstatement = lcSqlstatement + " and (Current_System='GT' or Current_System='PL') and  a_status  !=5 and orig_custitemcode is not null";




                // A null coa_hosostatus is let through explicitly, because NOT IN against null is
                // unknown. Other values are upper-cased first, so lower-case forms of the listed
                // codes are excluded too. In this branch a_level must equal the bound midnight
                // date exactly; a stored time of day would not match.
                lcSqlstatement = lcSqlstatement + " and (coa_hosostatus is null or upper(coa_hosostatus) not in ('PPC','BOM','INVENTORY ISSUE','SCN','DNP','CNP','NS1','NS2')) and a_level=:ptrxdate and a_status between 0 and 4 ";

                // Branch one keeps only item codes absent from this tablinafall list. Branch two
                // takes exactly the codes in it, and branches three to seven exclude them again.
                lcSqlstatement = lcSqlstatement + "  and Coa_Itemcode Not In (select distinct lafip1_itemcode from tablinafall where lafip1_firmcode='20GG' and lafip1_printfilename is Not Null and lafip1_trxtype In ('LAFPD','LAFBULKD','LAFACCD'))";

                // A_status is grouped but not selected. Groups that differ only in A_status stay
                // separate until SELECT DISTINCT merges rows that are identical in all 27 columns.
                lcSqlstatement = lcSqlstatement + "  group by  prd_id,Coa_Hocode,Coa_Itemcode,Coa_Ponumber,Coa_Gssize,Coa_Gscolorway,Coa_Polinenumber,Coa_Podate,Coa_Freight,Coa_Desc,Coa_Brgr,Coa_Dept,Coa_Secoldesc,A_status,Current_system,Coa_Manifesta,Coa_Gss";






                // UNION ALL keeps duplicates. Branch six applies exactly the same filters as
                // branch one, so every group from branch one appears again there with null
                // figures. A group can also come back from other branches whose tests it meets.
                lcSqlstatement = lcSqlstatement + " union all";


                // From here on every branch returns nulls in the nine figure columns and computes
                // only the two sums. Each null must stay at the same position as its figure column
                // in branch one.
                lcSqlstatement = lcSqlstatement + " select distinct Coa_Manifesta,Current_System System,Coa_Hocode,Coa_Podate  PO_Date,Coa_Itemcode ,Coa_Gssize GSSize,Coa_Gscolorway GSColorway,Coa_Ponumber,Coa_Polinenumber ,Coa_Desc,Coa_Freight,Coa_Gss ,prd_id,";
                lcSqlstatement = lcSqlstatement + " Coa_Brgr,Coa_Dept,Coa_Secoldesc,";

                lcSqlstatement = lcSqlstatement + " null OD,";

                lcSqlstatement = lcSqlstatement + " null  as dinnum,";

                lcSqlstatement = lcSqlstatement + " null as nod_as_on_ooh,";
                lcSqlstatement = lcSqlstatement + " null  as nod_as_on_bly,";



                lcSqlstatement = lcSqlstatement + "null as Ord_date_as_on,";

                lcSqlstatement = lcSqlstatement + "null Ordatelastweek,";



                lcSqlstatement = lcSqlstatement + " null as_DO_SO,";


                lcSqlstatement = lcSqlstatement + " null as_Delivered,";




                lcSqlstatement = lcSqlstatement + " null as_Pending,";


                lcSqlstatement = lcSqlstatement + " SUM (Hoc_Totalqty) Hoc_Totalqty,SUM (Colorbal_Qty) Colorbal_Qty";



                lcSqlstatement = lcSqlstatement + " from mv_do_basic_with_status  where Coa_Freight=999  and coa_hofirm=:pfirm ";

                lcSqlstatement = lcSqlstatement + " and (Current_System='GT' or Current_System='PL') and  a_status  !=5 and orig_custitemcode is not null";

                lcSqlstatement = lcSqlstatement + " and (coa_hosostatus is null or upper(coa_hosostatus) not in ('PPC','BOM','INVENTORY ISSUE','SCN','DNP','CNP','NS1','NS2')) and a_level=:ptrxdate and a_status between 0 and 4";

                // Branch two is the only branch that takes items inside the tablinafall list.
                lcSqlstatement = lcSqlstatement + "  and Coa_Itemcode In (select distinct lafip1_itemcode from tablinafall where lafip1_firmcode='20GG' and lafip1_printfilename is Not Null and lafip1_trxtype In ('LAFPD','LAFBULKD','LAFACCD'))";

                // Either test admits a group: Coa_Brgr equal to one of the four listed values, or
                // SOC anywhere in Coa_Secoldesc.
                lcSqlstatement = lcSqlstatement + "  and (Coa_Brgr In ('ACCESSORIES','TOPS','WOVENS','OTHERS ') or Coa_Secoldesc Like '%SOC%') ";

                lcSqlstatement = lcSqlstatement + " group by  prd_id,Coa_Hocode,Coa_Itemcode,Coa_Ponumber,Coa_Gssize,Coa_Gscolorway,Coa_Polinenumber,Coa_Podate,Coa_Freight,Coa_Desc,Coa_Brgr,Coa_Dept,Coa_Secoldesc,A_status,Current_system,Coa_Manifesta,Coa_Gss";




                lcSqlstatement = lcSqlstatement + " union all";

                lcSqlstatement = lcSqlstatement + " select distinct Coa_Manifesta,Current_System System,Coa_Hocode,Coa_Podate  PO_Date,Coa_Itemcode ,Coa_Gssize GSSize,Coa_Gscolorway GSColorway,Coa_Ponumber,Coa_Polinenumber ,Coa_Desc,Coa_Freight,Coa_Gss ,prd_id,";
                lcSqlstatement = lcSqlstatement + " Coa_Brgr,Coa_Dept,Coa_Secoldesc,";

                lcSqlstatement = lcSqlstatement + " null OD,";

                lcSqlstatement = lcSqlstatement + " null  as dinnum,";

                lcSqlstatement = lcSqlstatement + " null as nod_as_on_ooh,";
                lcSqlstatement = lcSqlstatement + " null  as nod_as_on_bly,";



                lcSqlstatement = lcSqlstatement + "null as Ord_date_as_on,";

                lcSqlstatement = lcSqlstatement + "null Ordatelastweek,";



                lcSqlstatement = lcSqlstatement + " null as_DO_SO,";


                lcSqlstatement = lcSqlstatement + " null as_Delivered,";




                lcSqlstatement = lcSqlstatement + " null as_Pending,";


                lcSqlstatement = lcSqlstatement + " SUM (Hoc_Totalqty) Hoc_Totalqty,SUM (Colorbal_Qty) Colorbal_Qty";



                lcSqlstatement = lcSqlstatement + " from mv_do_basic_with_status  where Coa_Freight=999 and coa_hofirm=:pfirm ";

                // Branch three needs the item code to appear in MIS_SALES_SOR with MAINTYPE PRIM.
                // A further test below limits it to groups with BULK in Coa_Secoldesc.
                lcSqlstatement = lcSqlstatement + " and (Current_System='GT' or Current_System='PL') and  a_status  !=5 and orig_custitemcode is not null and Coa_Itemcode In (Select Distinct Itemcode From    MIS_SALES_SOR Where MAINTYPE='PRIM')";

                lcSqlstatement = lcSqlstatement + " and (coa_hosostatus is null or upper(coa_hosostatus) not in ('PPC','BOM','INVENTORY ISSUE','SCN','DNP','CNP','NS1','NS2')) and a_level=:ptrxdate and a_status between 0 and 4";

                lcSqlstatement = lcSqlstatement + "  and Coa_Itemcode Not In (select distinct lafip1_itemcode from tablinafall where lafip1_firmcode='20GG' and lafip1_printfilename is Not Null and lafip1_trxtype In ('LAFPD','LAFBULKD','LAFACCD'))";

                lcSqlstatement = lcSqlstatement + "  and Coa_Secoldesc Like '%BULK%' ";

                lcSqlstatement = lcSqlstatement + " group by  prd_id,Coa_Hocode,Coa_Itemcode,Coa_Ponumber,Coa_Gssize,Coa_Gscolorway,Coa_Polinenumber,Coa_Podate,Coa_Freight,Coa_Desc,Coa_Brgr,Coa_Dept,Coa_Secoldesc,A_status,Current_system,Coa_Manifesta,Coa_Gss";








                lcSqlstatement = lcSqlstatement + " union all";

                lcSqlstatement = lcSqlstatement + " select distinct Coa_Manifesta,Current_System System,Coa_Hocode,Coa_Podate  PO_Date,Coa_Itemcode ,Coa_Gssize GSSize,Coa_Gscolorway GSColorway,Coa_Ponumber,Coa_Polinenumber ,Coa_Desc,Coa_Freight,Coa_Gss ,prd_id,";
                lcSqlstatement = lcSqlstatement + " Coa_Brgr,Coa_Dept,Coa_Secoldesc,";

                lcSqlstatement = lcSqlstatement + " null OD,";

                lcSqlstatement = lcSqlstatement + " null  as dinnum,";

                lcSqlstatement = lcSqlstatement + " null as nod_as_on_ooh,";
                lcSqlstatement = lcSqlstatement + " null  as nod_as_on_bly,";



                lcSqlstatement = lcSqlstatement + "null as Ord_date_as_on,";

                lcSqlstatement = lcSqlstatement + "null Ordatelastweek,";



                lcSqlstatement = lcSqlstatement + " null as_DO_SO,";


                lcSqlstatement = lcSqlstatement + " null as_Delivered,";




                lcSqlstatement = lcSqlstatement + " null as_Pending,";


                lcSqlstatement = lcSqlstatement + " SUM (Hoc_Totalqty) Hoc_Totalqty,SUM (Colorbal_Qty) Colorbal_Qty";



                lcSqlstatement = lcSqlstatement + " from mv_do_basic_with_status  where Coa_Freight=999 and coa_hofirm=:pfirm ";

                lcSqlstatement = lcSqlstatement + " and (Current_System='GT' or Current_System='PL') and  a_status  !=5 and orig_custitemcode is not null and Coa_Itemcode In (Select Distinct Itemcode From    MIS_SALES_SOR Where MAINTYPE='PRIM')";

                lcSqlstatement = lcSqlstatement + " and (coa_hosostatus is null or upper(coa_hosostatus) not in ('PPC','BOM','INVENTORY ISSUE','SCN','DNP','CNP','NS1','NS2')) and a_level=:ptrxdate and a_status between 0 and 4";

                lcSqlstatement = lcSqlstatement + "  and Coa_Itemcode Not In (select distinct lafip1_itemcode from tablinafall where lafip1_firmcode='20GG' and lafip1_printfilename is Not Null and lafip1_trxtype In ('LAFPD','LAFBULKD','LAFACCD'))";

                // Branch four requires PRIM items with subtype PRINT and no BULK in Coa_Secoldesc.
                // Branch three requires BULK, so the two never share a group, and a null
                // Coa_Secoldesc fits neither.
                lcSqlstatement = lcSqlstatement + "  and Coa_Secoldesc Not Like '%BULK%' and Coa_Itemcode In (Select Distinct Itemcode From    MIS_SALES_SOR Where MAINTYPE='PRIM' and subtype='PRINT') ";

                lcSqlstatement = lcSqlstatement + " group by  prd_id,Coa_Hocode,Coa_Itemcode,Coa_Ponumber,Coa_Gssize,Coa_Gscolorway,Coa_Polinenumber,Coa_Podate,Coa_Freight,Coa_Desc,Coa_Brgr,Coa_Dept,Coa_Secoldesc,A_status,Current_system,Coa_Manifesta,Coa_Gss";




                lcSqlstatement = lcSqlstatement + " union all";

                // Branch five puts Sor_Mainstyle at position 12, where it appears under the
                // Coa_Gss name. It fills positions 14 to 16 with scalar lookups in MIS_SALES_SOR
                // where ITEMCODE equals Coa_Itemcode. Each lookup must find at most one row, or
                // Oracle raises an error for the whole query.
                lcSqlstatement = lcSqlstatement + " select distinct Coa_Manifesta,Current_System System,Coa_Hocode,Coa_Podate  PO_Date,Coa_Itemcode ,Coa_Gssize GSSize,Coa_Gscolorway GSColorway,Coa_Ponumber,Coa_Polinenumber ,Coa_Desc,Coa_Freight,Sor_Mainstyle ,prd_id,";
                lcSqlstatement = lcSqlstatement + " (Select SOR_NEW_BRGR from MIS_SALES_SOR where ITEMCODE=Coa_Itemcode) brgr,(Select SOR_NEW_DEPT from MIS_SALES_SOR where ITEMCODE=Coa_Itemcode) Dept,(Select SOR_NEW_MYNTRA_SEC from MIS_SALES_SOR where ITEMCODE=Coa_Itemcode) Secoldesc,";

                lcSqlstatement = lcSqlstatement + " null OD,";

                lcSqlstatement = lcSqlstatement + " null  as dinnum,";

                lcSqlstatement = lcSqlstatement + " null as nod_as_on_ooh,";
                lcSqlstatement = lcSqlstatement + " null  as nod_as_on_bly,";



                lcSqlstatement = lcSqlstatement + "null as Ord_date_as_on,";

                lcSqlstatement = lcSqlstatement + "null Ordatelastweek,";



                lcSqlstatement = lcSqlstatement + " null as_DO_SO,";


                lcSqlstatement = lcSqlstatement + " null as_Delivered,";




                lcSqlstatement = lcSqlstatement + " null as_Pending,";


                lcSqlstatement = lcSqlstatement + " SUM (Hoc_Totalqty) Hoc_Totalqty,SUM (Colorbal_Qty) Colorbal_Qty";



                // instr returns 0 when A01 does not occur, so item codes that contain A01 anywhere
                // are left out of this branch.
                lcSqlstatement = lcSqlstatement + " from mv_do_basic_with_status  where Coa_Freight=999 and instr(Coa_Itemcode,'A01')=0 and coa_hofirm=:pfirm ";

                lcSqlstatement = lcSqlstatement + " and (Current_System='GT' or Current_System='PL') and  a_status  !=5 and orig_custitemcode is not null";

                // Keeps a group only when Coa_Gscolorway is not among the COLOR values that
                // MIS_SALES_SOR lists where ITEMCODE equals Coa_Itemcode. An empty list keeps the
                // group. A null COLOR in the list makes the test unknown and drops it.
                lcSqlstatement = lcSqlstatement + " and Coa_Gscolorway NOT in (select  distinct COLOR from MIS_SALES_SOR where ITEMCODE=Coa_Itemcode) and (coa_hosostatus is null or upper(coa_hosostatus) not in ('PPC','BOM','INVENTORY ISSUE','SCN','DNP','CNP','NS1','NS2')) and a_level=:ptrxdate and a_status between 0 and 4";

                lcSqlstatement = lcSqlstatement + "  and Coa_Itemcode Not In (select distinct lafip1_itemcode from tablinafall where lafip1_firmcode='20GG' and lafip1_printfilename is Not Null and lafip1_trxtype In ('LAFPD','LAFBULKD','LAFACCD'))";



                // Sor_Mainstyle is grouped because it is selected. Coa_Gss is neither grouped nor
                // selected in this branch.
                lcSqlstatement = lcSqlstatement + " group by  prd_id,Coa_Hocode,Coa_Itemcode,Coa_Ponumber,Coa_Gssize,Coa_Gscolorway,Coa_Polinenumber,Coa_Podate,Coa_Freight,Coa_Desc,Coa_Brgr,Coa_Dept,Coa_Secoldesc,Sor_Mainstyle,A_status,Current_system,Coa_Manifesta";




                lcSqlstatement = lcSqlstatement + " union all";

                lcSqlstatement = lcSqlstatement + " select distinct Coa_Manifesta,Current_System System,Coa_Hocode,Coa_Podate  PO_Date,Coa_Itemcode ,Coa_Gssize GSSize,Coa_Gscolorway GSColorway,Coa_Ponumber,Coa_Polinenumber ,Coa_Desc,Coa_Freight,Coa_Gss,prd_id,";
                // Branch six places sor_main, sor_sub and sor_mainstyle at positions 14 to 16.
                // Because of the left join, these are null for items with no MIS_SALES_SOR row.
                lcSqlstatement = lcSqlstatement + " s.sor_main,s.sor_sub,s.sor_mainstyle";


                // The SOR column text above ends without a comma, so this piece supplies the
                // separator before the null columns.
                lcSqlstatement = lcSqlstatement + " , ";

                lcSqlstatement = lcSqlstatement + " null OD,";

                lcSqlstatement = lcSqlstatement + " null  as dinnum,";

                lcSqlstatement = lcSqlstatement + " null as nod_as_on_ooh,";
                lcSqlstatement = lcSqlstatement + " null  as nod_as_on_bly,";



                lcSqlstatement = lcSqlstatement + "null as Ord_date_as_on,";

                lcSqlstatement = lcSqlstatement + "null Ordatelastweek,";



                lcSqlstatement = lcSqlstatement + " null as_DO_SO,";


                lcSqlstatement = lcSqlstatement + " null as_Delivered,";




                lcSqlstatement = lcSqlstatement + " null as_Pending,";

                lcSqlstatement = lcSqlstatement + " SUM (Hoc_Totalqty) Hoc_Totalqty,SUM (Colorbal_Qty) Colorbal_Qty";



                // The join repeats Coa_Freight=999 beside the item-code match. The WHERE clause
                // applies the same test, so only 999 rows reach the result. Every matching
                // MIS_SALES_SOR row is joined in, and the sums count each joined row.
                lcSqlstatement = lcSqlstatement + " from mv_do_basic_with_status a left join MIS_SALES_SOR s on a.Coa_Freight=999 and s.itemcode=a.coa_itemcode  where a.Coa_Freight=999 and coa_hofirm=:pfirm ";

                lcSqlstatement = lcSqlstatement + "and (a.Current_System='GT' or a.Current_System='PL') and  a.a_status !=5 and a.orig_custitemcode is not null";


                lcSqlstatement = lcSqlstatement + " and (a.coa_hosostatus is null or upper(a.coa_hosostatus) not in ('PPC','BOM','INVENTORY ISSUE','SCN','DNP','CNP','NS1','NS2')) and a_level=:ptrxdate and a.a_status between 0 and 4";

                lcSqlstatement = lcSqlstatement + "  and Coa_Itemcode Not In (select distinct lafip1_itemcode from tablinafall where lafip1_firmcode='20GG' and lafip1_printfilename is Not Null and lafip1_trxtype In ('LAFPD','LAFBULKD','LAFACCD'))";


                // The SOR_NEW and SOR main, sub and style columns are grouped, so different SOR
                // values for one item stay in separate groups.
                lcSqlstatement = lcSqlstatement + " group by prd_id,Coa_Hocode,Coa_Itemcode,Coa_Ponumber,Coa_Gssize,Coa_Gscolorway,Coa_Polinenumber,Coa_Podate,Coa_Freight,Coa_Desc,Coa_Brgr,Coa_Dept,Coa_Secoldesc,SOR_NEW_BRGR,SOR_NEW_DEPT,SOR_NEW_MYNTRA_SEC,s.SOR_MAIN,s.SOR_SUB,s.SOR_MAINSTYLE,A_status,Current_system,Coa_Manifesta,Coa_Gss";




                lcSqlstatement = lcSqlstatement + " UNION ALL";

                // Branch seven takes positions 14 to 16 from mis_sales_hierarchy. The join only
                // accepts hierarchy rows where master equals mst_003 and partcode equals the item
                // code.
                lcSqlstatement = lcSqlstatement + " SELECT DISTINCT";

                lcSqlstatement = lcSqlstatement + " a.Coa_Manifesta,";
                lcSqlstatement = lcSqlstatement + " a.Current_System System,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Hocode,";
                // The POD_Date alias has no effect. A union takes its column names from the first
                // branch, so this column still comes out as PO_Date.
                lcSqlstatement = lcSqlstatement + " a.Coa_Podate POD_Date,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Itemcode,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Gssize GSSize,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Gscolorway GSColorway,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Ponumber,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Polinenumber,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Desc,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Freight,";
                lcSqlstatement = lcSqlstatement + " a.Coa_Gss,";
                lcSqlstatement = lcSqlstatement + " a.prd_id,";

                lcSqlstatement = lcSqlstatement + " PRDHIER0_BARCODE brgr,";
                lcSqlstatement = lcSqlstatement + " PRDHIER1_OFFER Dept,";
                lcSqlstatement = lcSqlstatement + " PRDHIER2_PMIX Secoldesc,";
                lcSqlstatement = lcSqlstatement + " null OD,";
                lcSqlstatement = lcSqlstatement + " null dinnum,";
                lcSqlstatement = lcSqlstatement + " null nod_as_on_ooh,";
                lcSqlstatement = lcSqlstatement + " null nod_as_on_bly,";
                lcSqlstatement = lcSqlstatement + " null Ord_date_as_on,";
                lcSqlstatement = lcSqlstatement + " null Ordatelastweek,";
                lcSqlstatement = lcSqlstatement + " null as_DO_SO,";
                lcSqlstatement = lcSqlstatement + " null as_Delivered,";
                lcSqlstatement = lcSqlstatement + " null as_Pending,";
                lcSqlstatement = lcSqlstatement + " SUM (Hoc_Totalqty) Hoc_Totalqty,";
                lcSqlstatement = lcSqlstatement + " SUM (Colorbal_Qty) Colorbal_Qty";
                lcSqlstatement = lcSqlstatement + " FROM mv_do_basic_with_status a";
                lcSqlstatement = lcSqlstatement + " LEFT JOIN mis_sales_hierarchy b";
                lcSqlstatement = lcSqlstatement + "      ON a.Coa_Freight=999";
                lcSqlstatement = lcSqlstatement + "     AND b.master = b.mst_003";
                lcSqlstatement = lcSqlstatement + "     AND b.partcode = a.coa_itemcode";
                lcSqlstatement = lcSqlstatement + " WHERE a.Coa_Freight = 999";
                lcSqlstatement = lcSqlstatement + "  AND a.coa_hofirm = :pfirm ";
                lcSqlstatement = lcSqlstatement + " AND (a.Current_System = 'GT' Or a.Current_System = 'PL')";
                lcSqlstatement = lcSqlstatement + " AND a.a_status != 5";
                lcSqlstatement = lcSqlstatement + " AND a.orig_custitemcode IS NOT NULL";
                lcSqlstatement = lcSqlstatement + " AND (a.coa_hosostatus IS NULL Or Upper(a.coa_hosostatus) NOT In";
                lcSqlstatement = lcSqlstatement + "    ('PPC','BOM','INVENTORY ISSUE','SCN','DNP','CNP','NS1','NS2')";
                lcSqlstatement = lcSqlstatement + "  )";
                // Only this branch compares TRUNC(a_level), so an a_level that carries a time of
                // day still matches the bound date here.
                lcSqlstatement = lcSqlstatement + " AND TRUNC (a.a_level) = :ptrxdate";
                lcSqlstatement = lcSqlstatement + " AND a.a_status BETWEEN 0 And 4";
                lcSqlstatement = lcSqlstatement + " AND a.Coa_Itemcode Not In";
                lcSqlstatement = lcSqlstatement + "   (SELECT  DISTINCT lafip1_itemcode";
                lcSqlstatement = lcSqlstatement + "   FROM tablinafall";
                lcSqlstatement = lcSqlstatement + " Where     lafip1_firmcode = '20GG'";
                lcSqlstatement = lcSqlstatement + " AND lafip1_printfilename Is Not NULL";
                lcSqlstatement = lcSqlstatement + " AND lafip1_trxtype IN ('LAFPD','LAFBULKD','LAFACCD'))";
                // An unmatched row has a null PRDHIER1_OFFER, which the != test does not pass.
                // This branch therefore returns only items found in mis_sales_hierarchy, and only
                // those whose offer is not INTIMATE.
                lcSqlstatement = lcSqlstatement + "    and PRDHIER1_OFFER != 'INTIMATE'";
                // PRDHIER3 to PRDHIER6 are grouped but not selected. Rows that differ only in
                // those columns stay apart until DISTINCT merges identical output rows.
                lcSqlstatement = lcSqlstatement + " GROUP BY prd_id,Coa_Gss,";
                lcSqlstatement = lcSqlstatement + "         Coa_Hocode,";
                lcSqlstatement = lcSqlstatement + "         Coa_Itemcode,";
                lcSqlstatement = lcSqlstatement + "         Coa_Ponumber,";
                lcSqlstatement = lcSqlstatement + "         Coa_Gssize,";
                lcSqlstatement = lcSqlstatement + "         Coa_Gscolorway,";
                lcSqlstatement = lcSqlstatement + "         Coa_Polinenumber,";
                lcSqlstatement = lcSqlstatement + "         Coa_Podate,";
                lcSqlstatement = lcSqlstatement + "         Coa_Freight,";
                lcSqlstatement = lcSqlstatement + "         Coa_Desc,";
                lcSqlstatement = lcSqlstatement + "         Coa_Brgr,";
                lcSqlstatement = lcSqlstatement + "         Coa_Dept,";
                lcSqlstatement = lcSqlstatement + "         Coa_Secoldesc,";
                lcSqlstatement = lcSqlstatement + "         A_status,";
                lcSqlstatement = lcSqlstatement + "         Current_system,";
                lcSqlstatement = lcSqlstatement + "         Coa_Manifesta,";
                lcSqlstatement = lcSqlstatement + "         PRDHIER0_BARCODE,";
                lcSqlstatement = lcSqlstatement + "         PRDHIER1_OFFER,";
                lcSqlstatement = lcSqlstatement + "         PRDHIER2_PMIX,";
                lcSqlstatement = lcSqlstatement + "         PRDHIER3_PVAL,";
                lcSqlstatement = lcSqlstatement + "         PRDHIER4_PMG,";
                lcSqlstatement = lcSqlstatement + "         PRDHIER5_PCC,";
                lcSqlstatement = lcSqlstatement + "         PRDHIER6_MACROMVGR";



                // ORDER BY uses positions in the union's select list. Position 1 is Coa_Manifesta,
                // 2 is System, 21 to 25 are Ord_date_as_on through as_Pending, and 26 and 27 are
                // the two sums. Inserting a column before these positions changes what gets
                // sorted. Oracle sorts nulls last in ascending order, so branch-one rows that
                // carry figures come before null rows with the same Coa_Manifesta and System.
                lcSqlstatement = lcSqlstatement + " ORDER BY 1,";

                lcSqlstatement = lcSqlstatement + "         2,";
                lcSqlstatement = lcSqlstatement + "         21 asc,";
                lcSqlstatement = lcSqlstatement + "         22,";
                lcSqlstatement = lcSqlstatement + "         23,";
                lcSqlstatement = lcSqlstatement + "         24,";
                lcSqlstatement = lcSqlstatement + "         25,";
                lcSqlstatement = lcSqlstatement + "         26,";
                lcSqlstatement = lcSqlstatement + "         27 asc";



                // The adapter is kept on loLdcommon, and the finally block disposes it however the
                // method exits.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                // By-name binding lets the single pfirm and ptrxdate parameters serve all seven
                // occurrences of each placeholder. Positional binding, the ODP.NET default, would
                // need one parameter per occurrence.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                // A null gcFirmnumber is sent as DBNull. coa_hofirm = NULL is never true, so the
                // query then returns no rows rather than failing.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pfirm", OracleDbType.Varchar2).Value = (object)loLdcommon.gcFirmnumber ?? DBNull.Value;
                // Date drops the time of day, so a value at 15:30 is bound as 00:00 of the same
                // day.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("ptrxdate", OracleDbType.Date).Value = tdTransactiondate.Date;
                // Fill runs on the already open connection and leaves it open, so it is closed
                // just below.
                loLdcommon.moDataadapter.Fill(loDataTable);


                // After this, the catch block logs no SQL text for a failure in the remaining
                // steps.
                lcSqlstatement = null;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // DefaultView.ToTable copies the view into a new DataTable. No sort or filter is
                // set on the view, so it holds the same rows in the query's order.
                return loDataTable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcLinenumber = string.Empty;
                if ((Regex.IsMatch(ex.StackTrace, "line")))
                {
                    if ((Regex.Match(ex.StackTrace, "line").Index > 0))
                    {
                        lcLinenumber = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }
                // Reflection supplies the method name, so the message reads
                // ProbableShortagedeliveries.
                loLdcommon.gcErrormessage = "From catch: " + ex.Message + Environment.NewLine + "Method Level:" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "/Errorat" + lcLinenumber;
                // The log gets the method name, the stack trace, the composed message, an empty
                // field, the page name, and whatever SQL text existed when the exception struck.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "frmmanagementdashboard.aspx", lcSqlstatement);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // The null-conditional skips disposal when the failure came before the adapter was
                // created.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // The connection is disposed and set to null on every exit, early returns
                // included. loLdcommon needs a new connection before anything uses gcConn again.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
