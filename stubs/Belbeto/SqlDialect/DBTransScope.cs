// Stand-in for the Belbeto platform's Belbeto.SqlDialect.DBTransScope: an ambient transaction; the Database calls made
// on this thread while it is open join it (Database.AmbientTransaction). Disposed without Commit, it rolls back.
using System;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.SqlDialect
{
    public class DBTransScope : IDisposable
    {
        private DbConnection connection;
        private DbTransaction transaction;
        private DbTransaction outer;

        public void BeginTrans()
        {
            BeginTrans(DatabaseFactory.CreateDatabase("PortalDataBase"));
        }

        public void BeginTrans(Database database)
        {
            connection = database.CreateConnection();
            connection.Open();
            transaction = connection.BeginTransaction();
            outer = Database.AmbientTransaction;
            Database.AmbientTransaction = transaction;
        }

        public void Commit()
        {
            transaction?.Commit();
            End();
        }

        public void Rollback()
        {
            transaction?.Rollback();
            End();
        }

        private void End()
        {
            if (transaction == null) return;
            Database.AmbientTransaction = outer;
            transaction.Dispose();
            connection.Dispose();
            transaction = null;
        }

        public void Dispose()
        {
            Rollback();
        }
    }
}
