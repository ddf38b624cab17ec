/*
 * Runs one Oracle query that compares two computed timestamps for a firm and transaction date and
 * returns their gap as day, hr, mm and Sec columns. The method checks the shared connection and
 * the process bitness first, then builds the SQL text and fills a DataTable through an adapter
 * kept on the ldclasslibrary object. Failures set gcErrormessage and return null. The finally
 * block disposes and nulls both the adapter and the connection on every path, so loLdcommon needs
 * a fresh open connection before each call.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;

namespace mgmtdashboard
{
    public partial class dashdetails
    {
        /// <summary>
        /// Returns the single row produced by the query over dual. Returns null with gcErrormessage
        /// set when a check fails or the query throws.
        /// </summary>
        public DataTable Sttdifference(DateTime tdTransactiondate, ldclasslibrary loLdcommon)
        {
            // Starts as null, which C# string concatenation treats as empty. It is also passed to
            // the error log, so the log holds the SQL only when the failure happens before it is
            // reset.
            string lsSql = null;

            try
            {
                // Early returns still run the finally block, so even this path disposes gcConn and
                // sets it to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database connection is not open for database manipulation, analysis, technical assistance etc...";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is turned away before any query is sent. The
                // connection is closed first.
                if (Environment.Is64BitOperatingSystem && !(Environment.Is64BitProcess))
                {
                    loLdcommon.gcErrormessage = "Analysis is only assisting database counseling, technical assistance, proof or hearing etc...";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                var loTable = new DataTable();

                // The date goes into the text as a timestamp literal in yyyy-MM-dd form, while the
                // firm number is bound. When the two timestamps from x compare equal after NVL,
                // hr, mm and Sec subtract a column from itself and so come out as zero.
                lsSql = lsSql + " SELECT ";
                lsSql = lsSql + " tran_selectfd19prtt4cr9be5y as wc_product_code, ";
                lsSql = lsSql + " nvl(X.tran_select6fw0xh07sn, 0) AS NW_product_code,";
                lsSql = lsSql + " case when NVL(x.tran_selectfd19prtt4cr9be5y, 0) = NVL(tran_selectvy6f46qk2knz26, 0) THEN (extract(hour FROM tran_selectfd19prtt4cr9be5y) - 0 ) else (Extract(hour FROM tran_selectfd19prtt4cr9be5y) - NVL(tran_selectvy6f46qk2knz26 - tran_selectfd19prtt4cr9be5y, 0)) END AS day , ";
                lsSql = lsSql + " case when NVL(x.tran_selectfd19prtt4cr9be5y, 0) = NVL(tran_selectvy6f46qk2knz26, 0) THEN (EXTRACT(HOUR FROM tran_selectfd19prtt4cr9be5y - tran_selectfd19prtt4cr9be5y)) ELSE (EXTRACT(HOUR FROM tran_selectvy6f46qk2knz26 - tran_selectfd19prtt4cr9be5y)) END AS hr , ";
                lsSql = lsSql + " case when NVL(x.tran_selectfd19prtt4cr9be5y, 0) = NVL(tran_selectvy6f46qk2knz26, 0) THEN (EXTRACT(MINUTE FROM tran_selectfd19prtt4cr9be5y - tran_selectfd19prtt4cr9be5y)) ELSE (EXTRACT(MINUTE FROM tran_selectvy6f46qk2knz26 - tran_selectfd19prtt4cr9be5y)) END AS mm , ";
                lsSql = lsSql + " case when NVL(x.tran_selectfd19prtt4cr9be5y, 0) = NVL(tran_selectvy6f46qk2knz26, 0) THEN ROUND(EXTRACT(SECOND FROM (tran_selectfd19prtt4cr9be5y - tran_selectfd19prtt4cr9be5y)),0) ELSE ROUND(EXTRACT(SECOND FROM (tran_selectvy6f46qk2knz26 - tran_selectfd19prtt4cr9be5y)) , 0)  END AS Sec ";
                // The inner select over dual builds tran_selectfd19prtt4cr9be5y from a sum over
                // rows with product code '01'. It falls back through NVL to a value built from the
                // headings table.
                lsSql = lsSql + " FROM ( SELECT Round(NVL(";
                lsSql = lsSql + " NVL( ";
                lsSql = lsSql + " (Select to_timestamp (TO_CHAR(TO_TIMESTAMP(:firmnumber, 'YYYY-MM-DD HH24:MI:SS.FF') as timestamp) || ' ' || to_char(sum(tran_selectfung1esbuk6vvgew),'999999')  ) as tran_select6fw0xh07sn ";
                lsSql = lsSql + " FROM (Select sum(tran_selectfung1esbuk6vvgew) as tran_selectfung1esbuk6vvgew from ";
                lsSql = lsSql + " (Select substr(tran_selectxztd7g2sfy4m21bl,1,2) WC_product_code , ";
                lsSql = lsSql + " 0 as tran_selectfung1esbuk6vvgew ";
                lsSql = lsSql + " From totals_d ";
                lsSql = lsSql + " where tran_selectmwwsigmlg8a7toop = timestamp'" + tdTransactiondate.ToString("yyyy-MM-dd") + "'  ";
                lsSql = lsSql + " And tran_select4g25a78oljousm86 = :firmnumber ";
                lsSql = lsSql + " And tran_selectxztd7g2sfy4m21bl = '01' ";
                lsSql = lsSql + " Union all ";
                lsSql = lsSql + " Select '01' WC_product_code, ";
                // Each Tran row adds 1 when its first timestamp is earlier than the second,
                // otherwise 0. The totals_d branch contributes only zeros, so the sum comes from
                // Tran rows alone.
                lsSql = lsSql + " (case When Tran_select0y1p9ezt3wjjjbwl_n < tran_select3rasr3ltk9w22 then 1 else 0 End ) as tran_selectfung1esbuk6vvgew ";
                lsSql = lsSql + " FROM Tran ";
                lsSql = lsSql + " where tran_selectmwwsigmlg8a7toop = timestamp'" + tdTransactiondate.ToString("yyyy-MM-dd") + "'  ";
                lsSql = lsSql + " And tran_select4g25a78oljousm86 = :firmnumber ";
                lsSql = lsSql + " ) ";
                lsSql = lsSql + " WHERE wc_product_code = '01' ";
                lsSql = lsSql + " Group By wc_product_code)) as tran_select3rasr3ltk9w22 , ";
                lsSql = lsSql + " ";
                lsSql = lsSql + " (select TO_TIMESTAMP(:firmnumber, 'YYYY-MM-DD HH24:MI:SS.FF') || ' ' || cast(tran_selectghb8n0vvy8wh1k3c as date ) || '23:59:59' as timestamp from headings )) as tran_selectfd19prtt4cr9be5y, ";
                lsSql = lsSql + " ";
                // The second timestamp, tran_selectvy6f46qk2knz26, is built the same way, but it
                // sums hour values instead of a count.
                lsSql = lsSql + " (Select to_timestamp (TO_CHAR(TO_TIMESTAMP(:firmnumber, 'YYYY-MM-DD HH24:MI:SS.FF') as timestamp) || ' ' || to_char(sum(tran_selectjsii89166tse9xus3),'999999')  ) as tran_select6fw0xh07sn ";
                lsSql = lsSql + " FROM ( ";
                lsSql = lsSql + " Select sum(tran_selectjsii89166tse9xus3)  as tran_selectjsii89166tse9xus3  from ";
                lsSql = lsSql + " (Select substr(tran_selectxztd7g2sfy4m21bl,1,2) WC_product_code , ";
                lsSql = lsSql + " 0 as tran_selectjsii89166tse9xus3 ";
                lsSql = lsSql + " From totals_d ";
                lsSql = lsSql + " where tran_selectmwwsigmlg8a7toop = timestamp'" + tdTransactiondate.ToString("yyyy-MM-dd") + "'  ";
                lsSql = lsSql + " And tran_select4g25a78oljousm86 = :firmnumber ";
                lsSql = lsSql + " And tran_selectxztd7g2sfy4m21bl = '01' ";
                lsSql = lsSql + " Union all ";
                lsSql = lsSql + " Select '01' WC_product_code, ";
                lsSql = lsSql + " (case When Tran_select0y1p9ezt3wjjjbwl_n >= tran_select3rasr3ltk9w22 then ";
                // A row whose first timestamp is at or past the second adds its own hour. Other
                // rows add the second hour minus the first; for example, hours 9 and 14 give 14 -
                // 9 = 5.
                lsSql = lsSql + " EXTRACT (HOUR FROM Tran_select0y1p9ezt3wjjjbwl_n) -0 else EXTRACT (HOUR FROM tran_select3rasr3ltk9w22) - EXTRACT (HOUR FROM Tran_select0y1p9ezt3wjjjbwl_n) End) " + " As tran_selectjsii89166tse9xus3 ";
                lsSql = lsSql + " FROM Tran ";
                lsSql = lsSql + " where tran_selectmwwsigmlg8a7toop = timestamp'" + tdTransactiondate.ToString("yyyy-MM-dd") + "'  ";
                lsSql = lsSql + " And tran_select4g25a78oljousm86 = :firmnumber ";
                lsSql = lsSql + " ) ";
                lsSql = lsSql + " WHERE wc_product_code = '01' ";
                lsSql = lsSql + " Group By wc_product_code)) as tran_selectvy6f46qk2knz26 ";
                lsSql = lsSql + " from dual ) x ";


                using (var loCommand = new OracleCommand(lsSql, loLdcommon.gcConn))
                {
                    // ODP.NET binds by position by default. Binding by name lets the one
                    // firmnumber parameter fill every :firmnumber placeholder in the text.
                    loCommand.BindByName = true;
                    loCommand.Parameters.Add("firmnumber", OracleDbType.Varchar2).Value = loLdcommon.gcFirmnumber;
                    // The adapter is stored on loLdcommon rather than in a using block, and the
                    // finally block is what disposes it.
                    loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                    loLdcommon.moDataadapter.Fill(loTable);
                }
                // From here on, a failure logs a null SQL text.
                lsSql = null;          
				
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Returns a new table copied through the default view rather than loTable itself.
                return loTable.DefaultView.ToTable();

            }
            catch (Exception exceptionObject)
            {
                string lsLinenumber = string.Empty;



                // lsLinenumber stays empty unless "lineNumber" appears in the stack trace after its
                // first character.
                if (System.Text.RegularExpressions.Regex.IsMatch(exceptionObject.StackTrace, "lineNumber"))
                {

                    if (System.Text.RegularExpressions.Regex.Match(exceptionObject.StackTrace, "lineNumber").Index > 0)
                    {
                        // The offset 10 is the length of "lineNumber", so the substring starts
                        // right after that word and runs to the end of the stack trace.
                        lsLinenumber = exceptionObject.StackTrace.Substring(exceptionObject.StackTrace.IndexOf("lineNumber", 0) + 10);
                    }
                }


                // GetCurrentMethod gives the name of this method, so the message reads "Method
                // Name:Sttdifference" followed by whatever line text was found.
                loLdcommon.gcErrormessage = "Selection Error!!! " + exceptionObject.Message + Environment.NewLine + "Method Name:" + System.Reflection.MethodBase.GetCurrentMethod().Name + "," + "Line Number:" + lsLinenumber;
                // Passes the stack trace, the composed message, and whatever lsSql holds at this
                // point.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exceptionObject.StackTrace, loLdcommon.gcErrormessage, "", "StackTrace", lsSql);

                // Closed here as well, because the exception may come after the connection was
                // opened and before the normal close.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return above, including the early ones. As a result, loLdcommon
                // never keeps the adapter or the connection once this method ends.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
