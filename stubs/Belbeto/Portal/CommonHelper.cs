// Stand-in for the Belbeto platform's Belbeto.Portal.CommonHelper: the small helpers of the portal pages that the
// business classes call.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.Portal
{
    public static class CommonHelper
    {
        /// <summary>The list as quoted SQL values for an IN (...): 'a','b'.</summary>
        public static string FormatListToString<T>(List<T> list)
        {
            return string.Join(",", list.Select(item => "'" + (item == null ? "" : item.ToString().Replace("'", "''")) + "'"));
        }

        /// <summary>An empty table with the columns of the database table, held in a DataSet (for UpdateDataSet).</summary>
        public static DataTable GetTableStruct(string dbTableName)
        {
            DataSet dataSet = DatabaseFactory.CreateDatabase("PortalDataBase")
                .ExecuteDataSet(CommandType.Text, "SELECT * FROM " + dbTableName + " WHERE 1=0");
            dataSet.Tables[0].TableName = dbTableName;
            return dataSet.Tables[0];
        }
    }
}
