/*
 * Runs one table method of dashdetails, chosen by name on the command line, and prints its result.
 * The arguments fill an ldclasslibrary whose connection is opened before the method is found by
 * reflection. That object is passed as the method's second argument and carries back any error
 * text. Exit code 0 is success, 1 a connection failure or null table, and 2 bad usage or an
 * unknown method.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Oracle.ManagedDataAccess.Client;

namespace example
{
    /// <summary>
    /// Prints one dashboard table: example.exe METHOD DD/MM/YYYY FIRMNUMBER
    /// [FINANCIALYEAR [INCLUDECUSTODIAN]], with the connection string in MGMTDASHBOARD_DB.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: example.exe METHOD DD/MM/YYYY FIRMNUMBER [FINANCIALYEAR [INCLUDECUSTODIAN]]");
                return 2;
            }
            string lcConnectionstring = Environment.GetEnvironmentVariable("MGMTDASHBOARD_DB")
                ?? "Data Source=localhost:5432/mgmtdashboard;User Id=mgmtdashboard;Password=mgmtdashboard";
            var loLdcommon = new Ldcommon.ldclasslibrary { gcFirmnumber = args[2] };
            if (args.Length > 3) loLdcommon.gnFinancialyear = int.Parse(args[3]);
            // Day and month need two digits each: 05/03/2024 is 5 March, while 5/3/2024 throws a
            // FormatException that is not caught here.
            DateTime ldTransactiondate = DateTime.ParseExact(args[1], "dd/MM/yyyy", CultureInfo.InvariantCulture);

            try
            {
                loLdcommon.gcConn = new OracleConnection(lcConnectionstring);
                loLdcommon.gcConn.Open();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Database connection failed: " + ex.Message);
                return 1;
            }
            var loDashdetails = new mgmtdashboard.dashdetails();
            // Only public methods match, by exact case-sensitive name, so the private ErrorCode
            // can't be reached; a name with several overloads throws AmbiguousMatchException.
            var loMethod = typeof(mgmtdashboard.dashdetails).GetMethod(args[0]);
            if (loMethod == null || loMethod.ReturnType != typeof(DataTable))
            {
                Console.Error.WriteLine("no such table method: " + args[0]);
                return 2;
            }
            // a further date (ProbableShortagedeliveries' tdPoadate) is the transaction date; the
            // custodian switch of ObligationTally is the fifth argument, 0 when not given
            object[] loArguments = loMethod.GetParameters()
                .Select(p => p.ParameterType == typeof(int) ? (object)(args.Length > 4 ? int.Parse(args[4]) : 0) : ldTransactiondate).ToArray();
            // Whatever the Select put in the second slot is replaced by the shared state object,
            // from which the method reads the firm, year and open connection.
            loArguments[1] = loLdcommon;
            var loTable = (DataTable)loMethod.Invoke(loDashdetails, loArguments);
            if (loTable == null)
            {
                Console.Error.WriteLine(loLdcommon.gcErrormessage);
                return 1;
            }
            Console.WriteLine(string.Join(" | ", loTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow loRow in loTable.Rows)
                Console.WriteLine(string.Join(" | ", loRow.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
            Console.WriteLine(loTable.Rows.Count + " row(s)");
            return 0;
        }
    }
}
