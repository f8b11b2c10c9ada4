// Stand-in for the Belbeto platform's SQL dialects (Belbeto.SqlDialect): the portal runs the SQL Server dialect,
// whose parameters are written @name.
using System;
using System.Linq;

namespace Belbeto.SqlDialect
{
    public enum SqlType
    {
        SqlServer,
        Oracle,
        DB2,
    }

    public class SqlDialect
    {
        public SqlType SqlDialectType { get { return SqlType.SqlServer; } }

        public string ParameterPrefix { get { return "@"; } }

        /// <summary>The placeholder, and the parameter name, of a record's id.</summary>
        public string ParameterIdFlag { get { return "@ID"; } }

        public string NowDateFunction { get { return "GETDATE()"; } }

        /// <summary>Fills {0}, {1} ... of the SQL with the parameters' placeholders.</summary>
        public string FormatSql(string sql, params object[] paramNames)
        {
            return string.Format(sql, paramNames.Select(n => (object)(ParameterPrefix + Convert.ToString(n).TrimStart('@'))).ToArray());
        }
    }

    public static class SqlDialectFactory
    {
        public static SqlDialect DBDialectInstance { get; } = new SqlDialect();

        /// <summary>The text of an id as the portal's tables keep it.</summary>
        public static string ConvertGuidToId(Guid id)
        {
            return id.ToString().ToUpperInvariant();
        }
    }
}
