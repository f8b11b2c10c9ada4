// Stand-in for the Belbeto platform's Belbeto.Portal.CommonHelper: the small helpers of the portal pages that the
// business classes call.
using System;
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

        /// <summary>A database value as a decimal; NULL and empty text are 0.</summary>
        public static decimal FormatDataToDecimal(object value)
        {
            if (value == null || value is DBNull || string.IsNullOrEmpty(value.ToString()))
                return 0;
            return Convert.ToDecimal(value);
        }

        /// <summary>An amount in yuan as the pages show it, in ten thousands (万元), without trailing zeros.</summary>
        public static string ChangeToViewNumber(string originalValue)
        {
            if (string.IsNullOrEmpty(originalValue))
                return originalValue ?? string.Empty;
            string view = string.Format("{0:0.000000}", Convert.ToDecimal(originalValue) / 10000);
            return view.TrimEnd('0').TrimEnd('.');
        }

        /// <summary>An empty table with the columns of the database table, held in a DataSet.</summary>
        public static DataTable GetTableStruct(string tableName)
        {
            return DatabaseFactory.CreateDatabase("PortalDataBase").ExecuteDataSet(CommandType.Text, "SELECT * FROM " + tableName + " WHERE 1=0").Tables[0];
        }

        /// <summary>An amount in yuan as ten-thousands of yuan with the given number of decimals ("" stays "").</summary>
        public static string ChangeToViewNumber(string originalValue, int decimals)
        {
            if (string.IsNullOrEmpty(originalValue))
                return originalValue ?? string.Empty;
            return Math.Round(Convert.ToDecimal(originalValue) / 10000, decimals).ToString("F" + decimals);
        }
    }
}
