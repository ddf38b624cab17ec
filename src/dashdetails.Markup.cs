/*
 * Fetches markup rows for one firm and one transaction date from Oracle into a DataTable, through
 * a connection and data adapter held on the shared ldclasslibrary object. ProductMarkup and
 * SourceMarkup run the same steps with the same query text; ProductMarkup names its table T1 and
 * SourceMarkup names its table T2. Each method needs gcConn to be open already, and reports status
 * through gcErrormessage, returning null on any failure. Both methods end by disposing gcConn and
 * setting it to null, even on early returns, so the caller must supply a newly opened connection
 * for every call.
 */
using System;
using System.Data;

using Oracle.ManagedDataAccess.Client;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns null with gcErrormessage set if the connection is closed, if a 32-bit process
        /// runs on a 64-bit OS, or if the query throws. On success it returns the filled table and
        /// sets gcErrormessage to FetchComplete.
        /// </summary>
        public DataTable ProductMarkup(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            String lcSql = String.Empty;

            try
            {
                // These early returns still run the finally block, so gcConn is disposed and
                // nulled here too.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "V1.1.1.1 (4642): " + Ldcommon.ldconstants.DataBaseNotOpen;
                    return null;
                }
                else
                {
                    // A 32-bit process on a 64-bit OS is refused before any query is run.
                    if (Environment.Is64BitOperatingSystem == true)
                    {
                        if (Environment.Is64BitProcess == false)
                        {
                            loLdcommon.gcErrormessage = "Error in Application configuration  : It is a 64bit Operating System but, the Process on which application is running, is 32 bit";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            return null;
                        }
                    }

                    lcSql = String.Empty;
                    lcSql += " ";
                    // The inner query joins CHCLS01 to ARACS01 rows that are not deleted (a null
                    // AR$DELFLAG counts as 'N') on firm and description, so ar_srp and Outstanding
                    // both carry U.AR$AMOUNT. The outer query joins ARACS03 on firm and processor,
                    // then keeps non-deleted direct-markup rows for :firno and :transdate. It
                    // groups per markup row to sum AR$TOTAL and AR$INVTOTAL. PA_Baseamt is 1% of
                    // the summed total for types '%' and '$', the full sum for '2', and PA$BASEAMT
                    // otherwise. For example, a summed total of 2500 gives 25 for '%' and 2500 for
                    // '2'.
                    lcSql += "SELECT ROW_NUMBER() OVER (ORDER BY T.PA$SYSID) as \"Row\" , T.PA$SYSID,T.PA$FIRNO,T.PA$DESC,T.PA$DEPT,(CASE WHEN T.PA$AMTTYPE = '%' THEN SUM(C.AR$TOTAL) * 0.01 WHEN T.PA$AMTTYPE ='$' THEN SUM(C.AR$TOTAL) * 0.01 WHEN  T.PA$AMTTYPE = '2' THEN SUM(C.AR$TOTAL)  ELSE T.PA$BASEAMT  END) AS PA_Baseamt,SUM(C.AR$INVTOTAL) as AR_Invtotal ,SUM(C.AR$TOTAL) as Ar_Total ,T.PA$PERCAMT,T.PA$MINAMT,T.PA$MAXAMT,T.PA$CURRENCYCODE,T.PA$SACCODE,T.PA$AMTTYPE,T.ar_srp as ar_srp,T.Outstanding as Outstanding, T.PA$DATECREATED  ,T.PA$DATEUPDATE ,T.PA$IS_DIRECTMARKUP FROM   (SELECT A.PA$SYSID,A.PA$DESC,A.PA$FIRNO,A.PA$DEPT,A.PA$BASEAMT,A.PA$PERCAMT,A.PA$MINAMT,A.PA$MAXAMT,A.PA$CURRENCYCODE ,A.PA$SACCODE ,A.PA$AMTTYPE ,A.PA$DELFLAG ,CASE WHEN U.AR$FIRNO=A.PA$FIRNO AND U.ar$desc=A.PA$DESC   THEN U.AR$AMOUNT  ELSE NULL END AS ar_srp  ,CASE WHEN U.AR$FIRNO=A.PA$FIRNO AND U.ar$desc=A.PA$DESC  THEN U.AR$AMOUNT ELSE NULL END AS Outstanding , A.PA$DATECREATED  ,A.PA$DATEUPDATE ,A.PA$IS_DIRECTMARKUP FROM CHCLS01 A INNER JOIN ARACS01 U  ON  U.ar$desc = A.PA$DESC and U.AR$FIRNO=A.PA$FIRNO and NVL(U.AR$DELFLAG ,'N') ='N' GROUP BY A.PA$SYSID,A.PA$DESC,A.PA$FIRNO,A.PA$DEPT,A.PA$BASEAMT,A.PA$PERCAMT,A.PA$MINAMT,A.PA$MAXAMT,A.PA$CURRENCYCODE, A.PA$SACCODE, A.PA$AMTTYPE ,U.AR$FIRNO , U.ar$desc ,U.AR$AMOUNT ,A.PA$DELFLAG ,A.PA$DATECREATED  ,A.PA$DATEUPDATE ,A.PA$IS_DIRECTMARKUP ORDER BY  A.PA$SYSID ) T INNER JOIN ARACS03 C ON  C.AR$FIRNO = T.PA$FIRNO and C.AR$PROCESSOR = T.PA$DESC WHERE NVL(T.PA$DELFLAG,'N')='N' AND T.PA$FIRNO = :firno AND T.PA$IS_DIRECTMARKUP='Y' AND C.AR$TRANSDATE = :transdate GROUP BY T.PA$SYSID,T.PA$FIRNO,T.PA$DESC,T.PA$DEPT,T.PA$BASEAMT,T.PA$PERCAMT,T.PA$MINAMT,T.PA$MAXAMT,T.PA$CURRENCYCODE,T.PA$SACCODE,T.PA$AMTTYPE ,T.ar_srp,T.Outstanding,T.PA$DATECREATED,T.PA$DATEUPDATE,T.PA$IS_DIRECTMARKUP";

                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                    // With name binding, the order of the Add calls below does not have to match
                    // the order of the placeholders in the SQL.
                    loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                    // A null firm number is sent as DBNull; PA$FIRNO = NULL is never true, so the
                    // table comes back empty.
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("firno", (object)loLdcommon.gcFirmnumber ?? DBNull.Value));
                    // The date is sent as a string in the DATA_FORMAT_DATE format, so any part of
                    // tdTransactiondate that this format leaves out has no effect on the match.
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("transdate", tdTransactiondate.ToString(Ldcommon.ldconstants.DATA_FORMAT_DATE)));
                    DataTable loDt = new DataTable();
                    loLdcommon.moDataadapter.Fill(loDt);
                    loDt.TableName = "T1";
                    // The connection is closed right after Fill; the finally block then disposes
                    // it.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // lcSql is cleared only on success, so on failure the error log below receives
                    // the full query text.
                    lcSql = null;
                    loLdcommon.gcErrormessage = Ldcommon.ldconstants.FetchComplete;
                    return loDt;
                }
            }
            catch (Exception exc)
            {
                #region exc.Handler
                String stackTrace = String.Empty;

                stackTrace = String.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(exc.StackTrace, @"line[ ]*\d+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(exc.StackTrace, @"line[ ]*\d+").Index > 0)
                    {
                        stackTrace = exc.StackTrace.Substring(exc.StackTrace.IndexOf("line", 0) + 5);
                    }
                }

                loLdcommon.gcErrormessage = "V1.1.1.1 (3747): Error : " + exc.Message + System.Environment.NewLine + "Function Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", " + stackTrace;
                // The log gets the raw stack trace, the composed message, the firm, the user code,
                // and the SQL that was being run.
                loLdcommon.WriteToErrorLog("V1.1.1.1 (4006): -", exc.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUsercode, lcSql);
                #endregion
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // The finally block runs on every path, so the adapter and connection are disposed
                // and nulled after each call, whatever its outcome.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }


        /// <summary>
        /// Uses the same query, parameters, checks and cleanup as ProductMarkup. The returned table
        /// is named T2, and the error codes in its messages differ.
        /// </summary>
        public DataTable SourceMarkup(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon)
        {
            String lcSql = String.Empty;

            try
            {
                // A closed connection returns null, but the finally block still disposes gcConn.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "V1.1.1.1 (4888): " + Ldcommon.ldconstants.DataBaseNotOpen;
                    return null;
                }
                else
                {
                    if (Environment.Is64BitOperatingSystem == true)
                    {
                        if (Environment.Is64BitProcess == false)
                        {
                            loLdcommon.gcErrormessage = "Error in Application configuration  : It is a 64bit Operating System but, the Process on which application is running, is 32 bit";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            return null;
                        }
                    }
                    lcSql = String.Empty;
                    lcSql += " ";
                    // Same query text as ProductMarkup. PA_Baseamt is 1% of the summed AR$TOTAL
                    // for '%' and '$', the full sum for '2', and PA$BASEAMT otherwise.
                    lcSql += "SELECT ROW_NUMBER() OVER (ORDER BY T.PA$SYSID) as \"Row\" , T.PA$SYSID,T.PA$FIRNO,T.PA$DESC,T.PA$DEPT,(CASE WHEN T.PA$AMTTYPE = '%' THEN SUM(C.AR$TOTAL) * 0.01 WHEN T.PA$AMTTYPE ='$' THEN SUM(C.AR$TOTAL) * 0.01 WHEN  T.PA$AMTTYPE = '2' THEN SUM(C.AR$TOTAL)  ELSE T.PA$BASEAMT  END) AS PA_Baseamt,SUM(C.AR$INVTOTAL) as AR_Invtotal ,SUM(C.AR$TOTAL) as Ar_Total ,T.PA$PERCAMT,T.PA$MINAMT,T.PA$MAXAMT,T.PA$CURRENCYCODE,T.PA$SACCODE,T.PA$AMTTYPE,T.ar_srp as ar_srp,T.Outstanding as Outstanding, T.PA$DATECREATED  ,T.PA$DATEUPDATE ,T.PA$IS_DIRECTMARKUP FROM   (SELECT A.PA$SYSID,A.PA$DESC,A.PA$FIRNO,A.PA$DEPT,A.PA$BASEAMT,A.PA$PERCAMT,A.PA$MINAMT,A.PA$MAXAMT,A.PA$CURRENCYCODE ,A.PA$SACCODE ,A.PA$AMTTYPE ,A.PA$DELFLAG ,CASE WHEN U.AR$FIRNO=A.PA$FIRNO AND U.ar$desc=A.PA$DESC   THEN U.AR$AMOUNT  ELSE NULL END AS ar_srp  ,CASE WHEN U.AR$FIRNO=A.PA$FIRNO AND U.ar$desc=A.PA$DESC  THEN U.AR$AMOUNT ELSE NULL END AS Outstanding , A.PA$DATECREATED  ,A.PA$DATEUPDATE ,A.PA$IS_DIRECTMARKUP FROM CHCLS01 A INNER JOIN ARACS01 U  ON  U.ar$desc = A.PA$DESC and U.AR$FIRNO=A.PA$FIRNO and NVL(U.AR$DELFLAG ,'N') ='N' GROUP BY A.PA$SYSID,A.PA$DESC,A.PA$FIRNO,A.PA$DEPT,A.PA$BASEAMT,A.PA$PERCAMT,A.PA$MINAMT,A.PA$MAXAMT,A.PA$CURRENCYCODE, A.PA$SACCODE, A.PA$AMTTYPE ,U.AR$FIRNO , U.ar$desc ,U.AR$AMOUNT ,A.PA$DELFLAG ,A.PA$DATECREATED  ,A.PA$DATEUPDATE ,A.PA$IS_DIRECTMARKUP ORDER BY  A.PA$SYSID ) T INNER JOIN ARACS03 C ON  C.AR$FIRNO = T.PA$FIRNO and C.AR$PROCESSOR = T.PA$DESC WHERE NVL(T.PA$DELFLAG,'N')='N' AND T.PA$FIRNO = :firno AND T.PA$IS_DIRECTMARKUP='Y' AND C.AR$TRANSDATE = :transdate GROUP BY T.PA$SYSID,T.PA$FIRNO,T.PA$DESC,T.PA$DEPT,T.PA$BASEAMT,T.PA$PERCAMT,T.PA$MINAMT,T.PA$MAXAMT,T.PA$CURRENCYCODE,T.PA$SACCODE,T.PA$AMTTYPE ,T.ar_srp,T.Outstanding,T.PA$DATECREATED,T.PA$DATEUPDATE,T.PA$IS_DIRECTMARKUP";

                    loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                    // A null firm number matches no rows, so the result is an empty table rather
                    // than null.
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("firno", (object)loLdcommon.gcFirmnumber ?? DBNull.Value));
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("transdate", tdTransactiondate.ToString(Ldcommon.ldconstants.DATA_FORMAT_DATE)));
                    DataTable loDt = new DataTable();
                    loLdcommon.moDataadapter.Fill(loDt);
                    // The table name T2 is the only thing that sets this result apart from
                    // ProductMarkup's T1.
                    loDt.TableName = "T2";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    lcSql = null;
                    loLdcommon.gcErrormessage = Ldcommon.ldconstants.FetchComplete;
                    return loDt;
                }
            }
            catch (Exception exc)
            {
                #region exc.Handler
                String stackTrace = String.Empty;

                stackTrace = String.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(exc.StackTrace, @"line[ ]*\d+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(exc.StackTrace, @"line[ ]*\d+").Index > 0)
                    {
                        stackTrace = exc.StackTrace.Substring(exc.StackTrace.IndexOf("line", 0) + 5);
                    }
                }

                loLdcommon.gcErrormessage = "V1.1.1.1 (5107): Error : " + exc.Message + System.Environment.NewLine + "Function Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + ", " + stackTrace;
                loLdcommon.WriteToErrorLog("V1.1.1.1 (5107): -", exc.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUsercode, lcSql);
                #endregion
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs on every return path and leaves gcConn null, so a caller must open a new
                // connection before calling either method again.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
