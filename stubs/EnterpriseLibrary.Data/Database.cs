// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Database (Enterprise Library Data), which no registry serves here.
// It keeps the members the portal code calls and runs their T-SQL on PostgreSQL (see TSqlCommand and TSql).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        /// <summary>The transaction of the innermost open transaction scope of this thread; every call made inside it joins it.</summary>
        [ThreadStatic]
        public static DbTransaction AmbientTransaction;

        /// <summary>
        /// The real Database is abstract and is built from a connection string and a
        /// DbProviderFactory; this one is concrete and takes only the string.
        /// </summary>
        public Database(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        public DbConnection CreateConnection()
        {
            return new TSqlConnection(ConnectionString);
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return new TSqlCommand { CommandText = query, CommandType = CommandType.Text };
        }

        /// <summary>
        /// The real method asks the database for the procedure's parameters and assigns the values
        /// to them in order; this one sends them as p0, p1 and so on with DbType.Object.
        /// </summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName, params object[] parameterValues)
        {
            var command = new TSqlCommand { CommandText = storedProcedureName, CommandType = CommandType.StoredProcedure };
            for (int i = 0; i < parameterValues.Length; i++)
                AddInParameter(command, "p" + i, DbType.Object, parameterValues[i]);
            return command;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            // an enum given as a string goes as its name, as SqlClient sends it
            parameter.Value = value is Enum && (dbType == DbType.String || dbType == DbType.AnsiString) ? value.ToString() : value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        // ---- DataSet ----
        public DataSet ExecuteDataSet(DbCommand command)
        {
            return ExecuteDataSet(command, null);
        }

        public DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            var ds = new DataSet();
            LoadDataSet(command, ds, new string[0], transaction);
            return ds;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            return ExecuteDataSet(Command(commandType, commandText), null);
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteDataSet(GetStoredProcCommand(storedProcedureName, parameterValues), null);
        }

        public void LoadDataSet(DbCommand command, DataSet dataSet, string tableName)
        {
            LoadDataSet(command, dataSet, new[] { tableName }, null);
        }

        public void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            LoadDataSet(command, dataSet, tableNames, null);
        }

        public void LoadDataSet(CommandType commandType, string commandText, DataSet dataSet, string[] tableNames)
        {
            LoadDataSet(Command(commandType, commandText), dataSet, tableNames, null);
        }

        public void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames, DbTransaction transaction)
        {
            List<DataTable> results = Run(command, transaction, out int _);
            for (int i = 0; i < results.Count; i++)
            {
                string name = i < tableNames.Length ? tableNames[i] : (i == 0 ? "Table" : "Table" + i);
                DataTable result = results[i];
                DataTable target = dataSet.Tables[name];
                if (target == null)
                {
                    result.TableName = name;
                    dataSet.Tables.Add(result);
                }
                else
                {
                    target.Merge(result, false, MissingSchemaAction.Add);
                    target.AcceptChanges();
                }
            }
            for (int i = results.Count; i < tableNames.Length; i++)
                if (dataSet.Tables[tableNames[i]] == null)
                    dataSet.Tables.Add(tableNames[i]);
        }

        // ---- NonQuery ----
        public int ExecuteNonQuery(DbCommand command)
        {
            return ExecuteNonQuery(command, null);
        }

        public int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            Run(command, transaction, out int affected);
            return affected;
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(Command(commandType, commandText), null);
        }

        public int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(Command(commandType, commandText), transaction);
        }

        // ---- Scalar ----
        public object ExecuteScalar(DbCommand command)
        {
            return TSqlCommand.FirstValue(Run(command, null, out int _));
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            return ExecuteScalar(Command(commandType, commandText));
        }

        public object ExecuteScalar(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteScalar(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        // ---- UpdateDataSet: writes the table's Added, Modified and Deleted rows to the database table ----
        public int UpdateDataSet(DataSet dataSet, string dbTableName, string dataTableName, DbTransaction transaction = null)
        {
            // The real UpdateDataSet takes the insert, update and delete commands from the caller;
            // this one builds its own SQL through TableWriter.
            return Using(transaction, t => TableWriter.Write(t, dataSet.Tables[dataTableName], dbTableName));
        }

        /// <summary>Runs the command on the given transaction, else the ambient one, else a connection of its own.</summary>
        internal List<DataTable> Run(DbCommand command, DbTransaction transaction, out int affected)
        {
            var own = command as TSqlCommand;
            if (own == null)
            {
                // a command of another provider (a SqlCommand built by the caller, MMParam.GetParam): its text and parameters
                own = new TSqlCommand { CommandText = command.CommandText, CommandType = command.CommandType };
                foreach (DbParameter p in command.Parameters)
                    AddInParameter(own, p.ParameterName, p.DbType, p.Value);
            }
            int count = 0;
            List<DataTable> result = Using(transaction, t => own.Run((NpgsqlTransaction)t, (NpgsqlConnection)t.Connection, out count));
            affected = count;
            return result;
        }

        private T Using<T>(DbTransaction transaction, Func<DbTransaction, T> work)
        {
            DbTransaction t = transaction ?? AmbientTransaction;
            if (t != null)
                return work(t);
            // Without a transaction the real Database only opens a connection; here such a call
            // runs in a transaction of its own, committed when the work returns and rolled back on
            // disposal if it throws.
            using (var connection = new NpgsqlConnection(TSqlConnection.ToNpgsql(ConnectionString)))
            {
                connection.Open();
                using (var own = connection.BeginTransaction())
                {
                    T result = work(own);
                    own.Commit();
                    return result;
                }
            }
        }

        private DbCommand Command(CommandType commandType, string commandText)
        {
            return new TSqlCommand { CommandText = commandText, CommandType = commandType };
        }
    }
}
