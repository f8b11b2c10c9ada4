using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using Npgsql;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>
    /// A fresh PostgreSQL database for the test run (named by EDPORTAL_DB, else by the config file), with the SQL Server
    /// compatibility and the portal's schema loaded; every connection name of App.config reaches it.
    /// </summary>
    public class DbFixture
    {
        public readonly string ConnectionString;

        public DbFixture()
        {
            // Every connection name of App.config is expected to reach the same server, so
            // PortalDataBase serves as the template for host and credentials.
            var builder = new NpgsqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["PortalDataBase"].ConnectionString);
            // Setting the variable when it is unset keeps the name fixed for the rest of the
            // process, so any later reader of EDPORTAL_DB sees the database created here.
            string name = Environment.GetEnvironmentVariable("EDPORTAL_DB");
            if (string.IsNullOrEmpty(name))
                Environment.SetEnvironmentVariable("EDPORTAL_DB", name = builder.Database);
            // The connection goes to the maintenance database because the target is dropped and
            // recreated and cannot be the database in use.
            builder.Database = "postgres";
            using (var connection = new NpgsqlConnection(builder.ConnectionString))
            {
                connection.Open();
                // FORCE ends sessions still attached from an earlier run. The name is concatenated
                // unquoted, so it must be a plain identifier, and PostgreSQL folds it to lower
                // case.
                Run(connection, "DROP DATABASE IF EXISTS " + name + " WITH (FORCE)");
                Run(connection, "CREATE DATABASE " + name);
                // This setting applies only to sessions opened afterwards, which is why every
                // later call opens a new connection.
                Run(connection, "ALTER DATABASE " + name + " SET search_path = dbo, public");
            }
            builder.Database = name;
            ConnectionString = builder.ConnectionString;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The loop walks up from the output folder to the solution root. If no EDPortal.sln is
            // found, GetDirectoryName returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "EDPortal.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            Exec(File.ReadAllText(Path.Combine(root, "stubs", "sqlserver-compat.sql")));
            Exec(File.ReadAllText(Path.Combine(root, "db", "schema.sql")));
        }

        /// <summary>Runs PostgreSQL text as it is (test rows, clean-up).</summary>
        public void Exec(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                Run(connection, sql);
            }
        }

        /// <summary>The rows of a PostgreSQL query.</summary>
        public DataTable Query(string sql)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                var table = new DataTable();
                using (var reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        /// <summary>The first value of a PostgreSQL query.</summary>
        public object Scalar(string sql)
        {
            // An empty result throws here, and a SQL NULL comes back as DBNull.Value, not null.
            return Query(sql).Rows[0][0];
        }

        /// <summary>The rows of the project's own SQL run on the portal database, as the workflow engine runs a form's
        /// business-object SQL.</summary>
        public DataTable PortalRows(string sql)
        {
            // Only the first result set is returned.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>Runs the work in a transaction of the portal database and commits it, as the portal pages do.</summary>
        public void InTransaction(Action<DbTransaction> work)
        {
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                // If the work throws, Commit is skipped and disposing the connection ends the
                // transaction without committing.
                DbTransaction transaction = connection.BeginTransaction();
                work(transaction);
                transaction.Commit();
            }
        }

        private static void Run(NpgsqlConnection connection, string sql)
        {
            using (var command = new NpgsqlCommand(sql, connection))
                command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// All classes in the "db" collection share one fixture instance and do not run in parallel, so
    /// the database is built once per run.
    /// </summary>
    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<DbFixture>
    {
    }
}
