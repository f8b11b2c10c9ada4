// Stand-in for the Belbeto platform's Belbeto.Portal.CommonHelper: the small helpers of the portal pages that the
// business classes call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belbeto.Portal
{
    public static class CommonHelper
    {
        /// <summary>The list as quoted SQL values for an IN (...): 'a','b'.</summary>
        public static string FormatListToString<T>(List<T> list)
        {
            return string.Join(",", list.Select(item => "'" + (item == null ? "" : item.ToString().Replace("'", "''")) + "'"));
        }

        /// <summary>An amount in yuan as ten-thousands of yuan with the given number of decimals ("" stays "").</summary>
        public static string ChangeToViewNumber(string originalValue, int decimals)
        {
            if (string.IsNullOrEmpty(originalValue))
            {
                return originalValue;
            }
            return Math.Round(Convert.ToDecimal(originalValue) / 10000, decimals).ToString("F" + decimals);
        }
    }
}
