// Stand-in for the Belbeto platform's Belbeto.Configuration.PortalParamFactory: reads a parameter list by its key from
// the portal database (table PortalParamItem).
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.Configuration
{
    public static class PortalParamFactory
    {
        public static PortalParam GetPortalParam(string key)
        {
            var param = new PortalParam();
            string sql = "SELECT ItemValue, ItemText, Sort FROM PortalParamItem WHERE ParamKey = " + TSqlCommand.Literal(key);
            foreach (DataRow row in DatabaseFactory.CreateDatabase("PortalDataBase").ExecuteDataSet(CommandType.Text, sql).Tables[0].Rows)
                param.Items.Add(new PortalParamItem { Value = row["ItemValue"].ToString(), Text = row["ItemText"].ToString(), Sort = row["Sort"] is int sort ? sort : 0 });
            return param;
        }
    }
}
