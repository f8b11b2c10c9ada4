// Stand-in for the Belbeto platform's Belbeto.Portal.UI.Controls.TreeGridView, a GridView that shows its rows as a tree.
using System.Data;
using System.Web;
using System.Web.UI.WebControls;

namespace Belbeto.Portal.UI.Controls
{
    public class TreeGridView : GridView
    {
        /// <summary>The tree cell text of a row: its first column.</summary>
        public string CreateHeader(DataRowView row)
        {
            return HttpUtility.HtmlEncode(System.Convert.ToString(row[0]));
        }
    }
}
