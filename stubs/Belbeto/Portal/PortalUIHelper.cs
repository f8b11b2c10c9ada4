// Stand-in for the Belbeto platform's Belbeto.Portal.PortalUIHelper: fills the portal's list controls from data.
using System.Data;
using System.Web.UI.WebControls;

namespace Belbeto.Portal
{
    public static class PortalUIHelper
    {
        /// <summary>Replaces the items of the control by the first item (if any) and one item per row.</summary>
        public static void FillControlByData(ListControl target, DataTable data, string textField, string valueField, ListItem firstItem)
        {
            target.Items.Clear();
            if (firstItem != null)
                target.Items.Add(firstItem);
            foreach (DataRow row in data.Rows)
                target.Items.Add(new ListItem(row[textField].ToString(), row[valueField].ToString()));
        }
    }
}
