// Stand-in for the Belbeto platform's Belbeto.Portal.CommonHelper: the small helpers of the portal pages that the
// business classes call.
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
    }
}
