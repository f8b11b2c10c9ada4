// Part of the Enterprise Library Data stand-in: a connection and a command over Npgsql that take the portal's T-SQL.
// Every command the project runs (its own and Dapper's on CreateConnection()) passes here: the text is split into
// statements, T-SQL variables are kept between them, parameters are written in as literals (so that PostgreSQL
// coerces them as SQL Server would), each statement is translated by TSql, and the results are answered with
// SQL Server's types (int where PostgreSQL answers bigint).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class TSqlConnection : DbConnection
    {
        internal readonly NpgsqlConnection Inner;
        private readonly string connectionString;
        private readonly bool borrowed;

        public TSqlConnection(string connectionString)
        {
            this.connectionString = connectionString;
            Inner = new NpgsqlConnection(ToNpgsql(connectionString));
        }

        /// <summary>The open connection of a transaction, lent for the commands run in that transaction.</summary>
        public TSqlConnection(DbTransaction transaction)
        {
            Inner = (NpgsqlConnection)transaction.Connection;
            connectionString = Inner.ConnectionString;
            borrowed = true;
        }

        /// <summary>Keeps the config's keywords (Server, Database, User ID, Password); EDPORTAL_DB, when set, names the database.</summary>
        public static string ToNpgsql(string connectionString)
        {
            var builder = new NpgsqlConnectionStringBuilder(connectionString);
            string database = Environment.GetEnvironmentVariable("EDPORTAL_DB");
            if (!string.IsNullOrEmpty(database))
                builder.Database = database;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Setting the connection string throws here, where SqlConnection accepts a new one while
        /// it is closed.
        /// </summary>
        public override string ConnectionString { get { return connectionString; } set { throw new NotSupportedException(); } }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Close() => Inner.Close();
        public override void Open() => Inner.Open();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new TSqlCommand { Connection = this };
        protected override void Dispose(bool disposing)
        {
            if (disposing && !borrowed) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class TSqlCommand : DbCommand
    {
        private readonly NpgsqlCommand parameterHolder = new NpgsqlCommand();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameterHolder.Parameters;
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Cancel and Prepare do nothing here, where SqlCommand asks the server to stop a running
        /// command or to prepare it; a long statement runs until CommandTimeout.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new NpgsqlParameter();

        public override int ExecuteNonQuery()
        {
            RunOnConnection(out int affected);
            return affected;
        }

        public override object ExecuteScalar()
        {
            return FirstValue(RunOnConnection(out int _));
        }

        /// <summary>The first value of the first result set, as ExecuteScalar answers; null when there is none.</summary>
        internal static object FirstValue(List<DataTable> results)
        {
            DataTable first = results.FirstOrDefault();
            return first == null || first.Rows.Count == 0 ? null : first.Rows[0][0];
        }

        /// <summary>
        /// The behavior argument is ignored, and unlike SqlCommand, which streams rows, every
        /// statement has already run and every row is in memory when the reader is returned; with
        /// no result set the reader covers one empty table.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new DataTableReader(RunOnConnection(out int _).DefaultIfEmpty(new DataTable()).ToArray());
        }

        private List<DataTable> RunOnConnection(out int affected)
        {
            var transaction = DbTransaction as NpgsqlTransaction;
            NpgsqlConnection connection = transaction?.Connection ?? (DbConnection as TSqlConnection)?.Inner;
            if (connection == null)
                throw new InvalidOperationException("The command has no connection.");
            // SqlCommand throws on a connection that is not open; this one opens a closed
            // connection itself and closes it again afterwards, so each call on a closed
            // connection gets a fresh open.
            bool opened = connection.State != ConnectionState.Open;
            if (opened) connection.Open();
            try { return Run(transaction, connection, out affected); }
            finally { if (opened) connection.Close(); }
        }

        /// <summary>Runs the whole command text, statement by statement, and answers every result set.</summary>
        internal List<DataTable> Run(NpgsqlTransaction transaction, NpgsqlConnection connection, out int affected)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DbParameter p in Parameters)
                values[p.ParameterName.TrimStart('@', ':', '?')] = p.Value;
            var types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var results = new List<DataTable>();
            affected = 0;
            string text = CommandType == CommandType.StoredProcedure
                ? "SELECT * FROM " + CommandText + "(" + string.Join(", ", Parameters.Cast<DbParameter>().Select(p => "@" + p.ParameterName.TrimStart('@', ':', '?'))) + ")"
                : CommandText;
            var statements = new Queue<string>(TSql.Split(text));
            while (statements.Count > 0)
            {
                string statement = statements.Dequeue();
                var branch = TSql.If(statement);
                if (branch != null)
                {
                    string test = "SELECT CASE WHEN (" + branch.Item1 + ") THEN 1 ELSE 0 END";
                    if (Equals(Execute(connection, transaction, TSql.Translate(Inline(test, values)), out int _)[0].Rows[0][0], 1))
                        statements = new Queue<string>(new[] { branch.Item2 }.Concat(statements));
                    continue;
                }
                var variable = TSql.Variables(statement);
                if (variable != null)
                {
                    foreach (var declared in variable.Declared)
                    {
                        values[declared.Key] = null;
                        types[declared.Key] = declared.Value;
                    }
                    string select = variable.Select(types);
                    if (select == null)
                        continue;
                    DataTable row = Execute(connection, transaction, TSql.Translate(Inline(select, values)), out int _).FirstOrDefault();
                    if (row != null && row.Rows.Count > 0)
                        for (int i = 0; i < variable.Assigned.Count; i++)
                            values[variable.Assigned[i]] = row.Rows[row.Rows.Count - 1][i];
                    continue;
                }
                results.AddRange(Execute(connection, transaction, TSql.Translate(Inline(statement, values)), out int count));
                if (count > 0) affected += count;
            }
            return results;
        }

        private List<DataTable> Execute(NpgsqlConnection connection, NpgsqlTransaction transaction, string sql, out int affected)
        {
            var tables = new List<DataTable>();
            using (var command = new NpgsqlCommand(sql, connection, transaction) { CommandTimeout = CommandTimeout })
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount > 0)
                        tables.Add(Read(reader));
                } while (reader.NextResult());
                reader.Close();
                affected = reader.RecordsAffected;
            }
            return tables;
        }

        /// <summary>A result set as a DataTable, bigint columns answered as int where every value fits (SQL Server's COUNT/SUM of int).</summary>
        private static DataTable Read(NpgsqlDataReader reader)
        {
            var table = new DataTable();
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            for (int i = 0; i < reader.FieldCount; i++)
            {
                Type type = reader.GetFieldType(i);
                if (type == typeof(long) && rows.All(r => r[i] is DBNull || ((long)r[i] >= int.MinValue && (long)r[i] <= int.MaxValue)))
                {
                    type = typeof(int);
                    foreach (var r in rows)
                        if (!(r[i] is DBNull)) r[i] = (int)(long)r[i];
                }
                string name = reader.GetName(i);
                // a name PostgreSQL folded to lower case is answered in upper case, as the product's tables declare their
                // columns and as the code compares DataColumn.ColumnName (ContractEntity.cs:1065, ContractMidChild.cs:440)
                // a column without a name is Column1, Column2 ..., as ADO.NET names it
                bool unnamed = name == "?column?";
                if (unnamed) name = "Column";
                else if (name == name.ToLowerInvariant()) name = name.ToUpperInvariant();
                int n = 1;
                string unique = unnamed ? name + n++ : name;
                while (table.Columns.Contains(unique))
                    unique = name + n++;
                table.Columns.Add(unique, type);
            }
            table.BeginLoadData();
            foreach (var row in rows)
                table.LoadDataRow(row, true);
            table.EndLoadData();
            table.AcceptChanges();
            return table;
        }

        private static readonly Regex ParameterName = new Regex(@"(?<![@\w])@(\w+)");

        /// <summary>Writes @name parameters and variables in as SQL literals, outside strings and comments.</summary>
        internal static string Inline(string sql, IDictionary<string, object> values)
        {
            if (values.Count == 0) return sql;
            return TSql.OutsideStrings(sql, part => ParameterName.Replace(part, m =>
                values.TryGetValue(m.Groups[1].Value, out object value) ? Literal(value) : m.Value));
        }

        public static string Literal(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case string s:
                    return "'" + s.Replace("'", "''") + "'";
                case bool b:
                    return b ? "1" : "0";
                case DateTime d:
                    return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.') + "'";
                case Guid g:
                    return "'" + g.ToString().ToUpperInvariant() + "'";
                case Enum e:
                    return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case byte[] bytes:
                    return "'\\x" + BitConverter.ToString(bytes).Replace("-", "") + "'::bytea";
                case IFormattable number:
                    string text = number.ToString(null, CultureInfo.InvariantCulture);
                    return text.StartsWith("-") ? "(" + text + ")" : text;
                default:
                    return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }
}
