/*
 * Gives every database test the same start: the constructor empties every table the connected user
 * owns, then a test seeds its own rows with Insert and calls a dashdetails method with an
 * ldclasslibrary that Connect has already opened. Insert turns each anonymous object into one
 * parameterised insert statement and opens one connection per call. Execute runs raw SQL on a
 * connection the caller supplies. Every connection is built from Connectionstring.
 */
using System;
using System.Data;
using System.Linq;
using Ldcommon;
using mgmtdashboard;
using Oracle.ManagedDataAccess.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mgmtdashboard.Tests
{
    /// <summary>
    /// Base of the tests: every test starts from empty tables, inserts its own rows and calls
    /// dashdetails as a caller does, with a freshly opened connection.
    /// </summary>
    public abstract class DatabaseTest
    {
        /// <summary>
        /// The MGMTDASHBOARD_DB environment variable replaces the built-in local connection string.
        /// The fallback is used only when that variable is unset.
        /// </summary>
        public static readonly string Connectionstring = Environment.GetEnvironmentVariable("MGMTDASHBOARD_DB")
            ?? "Data Source=localhost:5432/mgmtdashboard;User Id=mgmtdashboard;Password=mgmtdashboard";

        protected readonly dashdetails Dashdetails = new dashdetails();

        /// <summary>
        /// xUnit builds a new test object for each test, so this runs before every test and also
        /// gives each test its own Dashdetails. All tests share one database and this wipes it,
        /// which is why the assembly attribute above turns off parallel test runs.
        /// </summary>
        protected DatabaseTest()
        {
            ldclasslibrary loLdcommon = Connect(null);
            var loTables = new DataTable();
            // Lists each owned table as schema.table, so the truncate below clears them all
            // without naming any table in the code.
            using (var loAdapter = new OracleDataAdapter("select schemaname || '.' || tablename from pg_tables where tableowner = current_user", loLdcommon.gcConn))
                loAdapter.Fill(loTables);
            // With no owned tables the joined list would be empty and the statement would have no
            // table, so the truncate is skipped. Otherwise one statement covers all tables, e.g.
            // truncate table s.a, s.b.
            if (loTables.Rows.Count > 0)
                Execute(loLdcommon, "truncate table " + string.Join(", ", loTables.Rows.Cast<DataRow>().Select(r => (string)r[0])));
            loLdcommon.gcConn.Dispose();
        }

        /// <summary>A caller's ldclasslibrary with its connection opened.</summary>
        protected static ldclasslibrary Connect(string tcFirmnumber, int tnFinancialyear = 0)
        {
            // Tests pass the firm under test here. The financial year defaults to 0, and the
            // opened connection is handed to the caller.
            var loLdcommon = new ldclasslibrary { gcFirmnumber = tcFirmnumber, gnFinancialyear = tnFinancialyear, gcConn = new OracleConnection(Connectionstring) };
            loLdcommon.gcConn.Open();
            return loLdcommon;
        }

        /// <summary>Inserts each row, an object whose properties name the columns.</summary>
        protected static void Insert(string tcTable, params object[] toRows) => Insert(tcTable, c => c, toRows);

        /// <summary>Inserts each row, tfColumn giving the column that each property fills.</summary>
        protected static void Insert(string tcTable, Func<string, string> tfColumn, params object[] toRows)
        {
            ldclasslibrary loLdcommon = Connect(null);
            foreach (object loRow in toRows)
            {
                var loColumns = loRow.GetType().GetProperties();
                // Column names and bind names come from the same loColumns array, so their order
                // always matches. For example, new { a = 1, b = "x" } gives insert into t (a, b)
                // values (:a, :b). tfColumn renames only the columns, never the bind names.
                var loCommand = new OracleCommand("insert into " + tcTable + " (" + string.Join(", ", loColumns.Select(c => tfColumn(c.Name)))
                    + ") values (" + string.Join(", ", loColumns.Select(c => ":" + c.Name)) + ")", loLdcommon.gcConn) { BindByName = true };
                // BindByName makes the parameters match :name rather than position. A null
                // property is sent as DBNull.Value, so its column gets NULL.
                foreach (var loColumn in loColumns)
                    loCommand.Parameters.Add(new OracleParameter(loColumn.Name, loColumn.GetValue(loRow) ?? DBNull.Value));
                loCommand.ExecuteNonQuery();
            }
            loLdcommon.gcConn.Dispose();
        }

        /// <summary>
        /// Leaves the given connection open; the caller still owns it.
        /// </summary>
        protected static void Execute(ldclasslibrary toLdcommon, string tcSql) => new OracleCommand(tcSql, toLdcommon.gcConn).ExecuteNonQuery();

        protected static DateTime Date(int tnYear, int tnMonth, int tnDay) => new DateTime(tnYear, tnMonth, tnDay);
    }
}
