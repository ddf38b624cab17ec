// Stand-in for the Oracle client (Oracle.ManagedDataAccess), which can't be had here. It holds
// only the types and members that mgmtdashboard calls, and hands every command on to PostgreSQL
// with the orafce extension through Npgsql; OracleSql.cs rewrites the Oracle syntax that
// PostgreSQL lacks, and stubs/oracle_setup.sql gives the site's session and conversion rules.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using Npgsql.TypeMapping;
using NpgsqlTypes;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Date,
        Decimal,
        Int32,
        Int64,
        Varchar2
    }

    public sealed class OracleConnection : IDisposable
    {
        // the site's session settings: orafce's oracle schema first, DD/MM/YYYY dates
        private const string SessionSettings =
            "SET search_path = oracle, \"$user\", public, pg_catalog; SET DateStyle = 'ISO, DMY'; SET orafce.nls_date_format = 'DD/MM/YYYY'";

        internal readonly NpgsqlConnection Connection;

        static OracleConnection()
        {
            // orafce's varchar2 and nvarchar2 are read as text
            foreach (string lcType in new[] { "varchar2", "nvarchar2" })
                NpgsqlConnection.GlobalTypeMapper.AddMapping(new NpgsqlTypeMappingBuilder
                {
                    PgTypeName = lcType,
                    TypeHandlerFactory = new Npgsql.TypeHandlers.TextHandlerFactory()
                }.Build());
        }

        /// <summary>Takes an Oracle connection string: Data Source=host:port/database;User Id=..;Password=..</summary>
        public OracleConnection(string connectionString)
        {
            // Without a port in Data Source this uses PostgreSQL's 5432, where the Oracle client's
            // easy-connect default is 1521.
            var loBuilder = new NpgsqlConnectionStringBuilder { Port = 5432 };
            foreach (string lcPart in connectionString.Split(';'))
            {
                int lnEquals = lcPart.IndexOf('=');
                if (lnEquals < 0) continue;
                string lcKey = lcPart.Substring(0, lnEquals).Trim().ToLowerInvariant();
                string lcValue = lcPart.Substring(lnEquals + 1).Trim();
                // Only Data Source, User Id and Password are read here, and Data Source only as
                // host[:port]/database; the Oracle client also applies its other keys and resolves
                // TNS aliases and descriptors.
                if (lcKey == "data source")
                {
                    int lnSlash = lcValue.IndexOf('/');
                    string lcHost = lnSlash < 0 ? lcValue : lcValue.Substring(0, lnSlash);
                    if (lnSlash >= 0) loBuilder.Database = lcValue.Substring(lnSlash + 1);
                    int lnColon = lcHost.IndexOf(':');
                    if (lnColon >= 0)
                    {
                        loBuilder.Port = int.Parse(lcHost.Substring(lnColon + 1));
                        lcHost = lcHost.Substring(0, lnColon);
                    }
                    loBuilder.Host = lcHost;
                }
                else if (lcKey == "user id") loBuilder.Username = lcValue;
                else if (lcKey == "password") loBuilder.Password = lcValue;
            }
            Connection = new NpgsqlConnection(loBuilder.ConnectionString);
        }

        public ConnectionState State => Connection.State;

        public void Open()
        {
            Connection.Open();
            using (var loCommand = new NpgsqlCommand(SessionSettings, Connection))
                loCommand.ExecuteNonQuery();
        }

        public void Close() => Connection.Close();

        public OracleCommand CreateCommand() => new OracleCommand(null, this);

        public OracleTransaction BeginTransaction() => new OracleTransaction(Connection.BeginTransaction());

        public void Dispose() => Connection.Dispose();
    }

    public sealed class OracleTransaction : IDisposable
    {
        internal readonly NpgsqlTransaction Transaction;

        internal OracleTransaction(NpgsqlTransaction toTransaction)
        {
            Transaction = toTransaction;
        }

        public void Commit() => Transaction.Commit();

        public void Rollback() => Transaction.Rollback();

        public void Dispose() => Transaction.Dispose();
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string parameterName, object obj)
        {
            ParameterName = parameterName;
            Value = obj;
            // A double gets Decimal here, where the Oracle client infers Double from it.
            if (obj is DateTime) OracleDbType = OracleDbType.Date;
            else if (obj is int) OracleDbType = OracleDbType.Int32;
            else if (obj is long) OracleDbType = OracleDbType.Int64;
            else if (obj is decimal || obj is double) OracleDbType = OracleDbType.Decimal;
            else OracleDbType = OracleDbType.Varchar2;
        }

        public OracleParameter(string parameterName, OracleDbType oraDbType)
        {
            ParameterName = parameterName;
            OracleDbType = oraDbType;
        }

        public string ParameterName { get; set; }

        public OracleDbType OracleDbType { get; set; }

        public object Value { get; set; }

        /// <summary>The Npgsql parameter named tcName that carries this value.</summary>
        internal NpgsqlParameter ToNpgsql(string tcName)
        {
            object loValue = Value ?? DBNull.Value;
            switch (OracleDbType)
            {
                case OracleDbType.Date: return new NpgsqlParameter(tcName, NpgsqlDbType.Timestamp) { Value = loValue };
                case OracleDbType.Int32: return new NpgsqlParameter(tcName, NpgsqlDbType.Integer) { Value = loValue };
                case OracleDbType.Int64: return new NpgsqlParameter(tcName, NpgsqlDbType.Bigint) { Value = loValue };
                case OracleDbType.Decimal: return new NpgsqlParameter(tcName, NpgsqlDbType.Numeric) { Value = loValue };
                // text goes untyped, so the server converts it to what it is compared with, as
                // Oracle converts a character bind
                default: return new NpgsqlParameter(tcName, NpgsqlDbType.Unknown) { Value = loValue == DBNull.Value ? loValue : Convert.ToString(loValue) };
            }
        }
    }

    public sealed class OracleParameterCollection
    {
        internal readonly List<OracleParameter> Items = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter paramObj)
        {
            Items.Add(paramObj);
            return paramObj;
        }

        public OracleParameter Add(string name, OracleDbType dbType) => Add(new OracleParameter(name, dbType));

        public OracleParameter Add(string name, object val) => Add(new OracleParameter(name, val));

        public void Clear() => Items.Clear();
    }

    public sealed class OracleCommand : IDisposable
    {
        public OracleCommand(string cmdText, OracleConnection conn)
        {
            CommandText = cmdText;
            Connection = conn;
        }

        public string CommandText { get; set; }

        /// <summary>
        /// CommandType is never read here, so a procedure name is sent as SQL text, unlike the
        /// Oracle client, which calls the procedure when this is StoredProcedure.
        /// </summary>
        public CommandType CommandType { get; set; } = CommandType.Text;

        public OracleConnection Connection { get; set; }

        public OracleTransaction Transaction { get; set; }

        public bool BindByName { get; set; }

        /// <summary>
        /// Never read here; the Oracle client runs the statement once per array element when this
        /// is set.
        /// </summary>
        public int ArrayBindCount { get; set; }

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        /// <summary>The PostgreSQL command that runs this command's text and binds.</summary>
        internal NpgsqlCommand ToNpgsql()
        {
            var loCommand = new NpgsqlCommand(null, Connection.Connection, Transaction?.Transaction);
            loCommand.CommandText = OracleSql.Translate(CommandText, Parameters.Items, BindByName, loCommand.Parameters);
            return loCommand;
        }

        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand loCommand = ToNpgsql())
                return loCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Does nothing, unlike the Oracle client's Dispose, which frees the command's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class OracleDataAdapter : IDisposable
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
            : this(new OracleCommand(selectCommandText, selectConnection))
        {
        }

        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            using (NpgsqlCommand loCommand = SelectCommand.ToNpgsql())
            using (var loAdapter = new NpgsqlDataAdapter(loCommand))
                return loAdapter.Fill(dataTable);
        }

        /// <summary>
        /// Does nothing, unlike the Oracle client's adapter, whose Dispose releases its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
