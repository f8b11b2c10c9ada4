// Part of the Enterprise Library Data stand-in: what a DataAdapter with a command builder does for UpdateDataSet.
// Inserts the Added rows, updates the Modified rows and deletes the Deleted rows by the table's primary key,
// writing only the columns that the database table has.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class TableWriter
    {
        public static int Write(DbTransaction transaction, DataTable table, string dbTableName)
        {
            if (table == null) return 0;
            var t = (NpgsqlTransaction)transaction;
            string name = TSql.Translate(dbTableName).Trim();
            List<string> columns = Names(t, "SELECT attname FROM pg_attribute WHERE attrelid = {0}::regclass AND attnum > 0 AND NOT attisdropped", name);
            List<string> keys = Names(t, "SELECT a.attname FROM pg_index i JOIN pg_attribute a ON a.attrelid = i.indrelid AND a.attnum = ANY(i.indkey) WHERE i.indrelid = {0}::regclass AND i.indisprimary", name);
            List<DataColumn> written = table.Columns.Cast<DataColumn>().Where(c => columns.Contains(c.ColumnName.ToLowerInvariant())).ToList();
            List<DataColumn> keyColumns = written.Where(c => keys.Contains(c.ColumnName.ToLowerInvariant())).ToList();
            int count = 0;
            foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
            {
                string sql;
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", name,
                            string.Join(", ", written.Select(c => c.ColumnName)),
                            string.Join(", ", written.Select(c => TSqlCommand.Literal(row[c]))));
                        break;
                    case DataRowState.Modified:
                        sql = string.Format("UPDATE {0} SET {1} WHERE {2}", name,
                            string.Join(", ", written.Select(c => c.ColumnName + " = " + TSqlCommand.Literal(row[c]))),
                            Where(row, keyColumns));
                        break;
                    case DataRowState.Deleted:
                        sql = string.Format("DELETE FROM {0} WHERE {1}", name, Where(row, keyColumns));
                        break;
                    default:
                        continue;
                }
                // A row whose UPDATE or DELETE matches nothing just adds 0 to the count here,
                // unlike DbDataAdapter.Update, which throws DBConcurrencyException when such a
                // command affects no rows.
                using (var command = new NpgsqlCommand(sql, t.Connection, t))
                    count += command.ExecuteNonQuery();
            }
            table.AcceptChanges();
            return count;
        }

        private static string Where(DataRow row, List<DataColumn> keyColumns)
        {
            if (keyColumns.Count == 0)
                throw new InvalidOperationException("The table " + row.Table.TableName + " has no primary key to update by.");
            // Only the original key values are compared, unlike a DbCommandBuilder with its
            // default ConflictOption, which also compares the other searchable original values.
            return string.Join(" AND ", keyColumns.Select(c => c.ColumnName + " = " + TSqlCommand.Literal(row[c, DataRowVersion.Original])));
        }

        private static List<string> Names(NpgsqlTransaction t, string sql, string table)
        {
            var names = new List<string>();
            using (var command = new NpgsqlCommand(string.Format(sql, TSqlCommand.Literal(table)), t.Connection, t))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    names.Add(reader.GetString(0));
            return names;
        }
    }
}
