// Stand-in for the Belbeto platform's Belbeto.SqlDialect.DataBaseExtend: the "Scope" calls of a Database, which join the
// open DBTransScope (every Database call of the stand-in does), and Dapper's Execute/Query on the portal database.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Dapper;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.SqlDialect
{
    public static class DataBaseExtend
    {
        public static DataSet ExecuteScopeDataSet(this Database db, DbCommand command) => db.ExecuteDataSet(command);
        public static DataSet ExecuteScopeDataSet(this Database db, CommandType commandType, string commandText) => db.ExecuteDataSet(commandType, commandText);
        public static int ExecuteScopeNonQuery(this Database db, DbCommand command) => db.ExecuteNonQuery(command);
        public static int ExecuteScopeNonQuery(this Database db, CommandType commandType, string commandText) => db.ExecuteNonQuery(commandType, commandText);
        public static object ExecuteScopeScalar(this Database db, DbCommand command) => db.ExecuteScalar(command);
        public static void LoadScopeDataSet(this Database db, DbCommand command, DataSet dataSet, string[] tableNames) => db.LoadDataSet(command, dataSet, tableNames);
        public static void LoadScopeDataSet(this Database db, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames) => db.LoadDataSet(commandType, commandText, dataSet, tableNames);
        public static int UpdateScopeDataSet(this Database db, DataSet dataSet, string dbTableName, string dataTableName) => db.UpdateDataSet(dataSet, dbTableName, dataTableName);

        public static int UpdateScopeDataSet(this Database db, DataSet dataSet, string[] dbTableNames, string[] dataTableNames)
        {
            return UpdateDataSet(db, dataSet, dbTableNames, dataTableNames);
        }

        public static int UpdateDataSet(this Database db, DataSet dataSet, string[] dbTableNames, string[] dataTableNames)
        {
            int count = 0;
            for (int i = 0; i < dbTableNames.Length; i++)
                count += db.UpdateDataSet(dataSet, dbTableNames[i], dataTableNames[i]);
            return count;
        }

        public static int Execute(this Database db, string sql, object param = null)
        {
            using (DbConnection connection = Connection(db))
                return connection.Execute(sql, param, Database.AmbientTransaction);
        }

        public static IEnumerable<T> Query<T>(this Database db, string sql, object param = null)
        {
            using (DbConnection connection = Connection(db))
                return connection.Query<T>(sql, param, Database.AmbientTransaction);
        }

        private static DbConnection Connection(Database db)
        {
            return Database.AmbientTransaction != null ? new TSqlConnection(Database.AmbientTransaction) : db.CreateConnection();
        }
    }
}
