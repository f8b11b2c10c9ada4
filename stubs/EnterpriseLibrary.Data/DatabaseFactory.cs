// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory: a Database for a connection string named in
// the config file's <connectionStrings>.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
                throw new ConfigurationErrorsException("No connection string named " + name + " in the config file.");
            return new Database(settings.ConnectionString);
        }
    }
}
