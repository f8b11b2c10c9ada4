/*
 * Returns the customer types with FLAG=1, ordered by SORT, as the first table of the portal query.
 */
#region

using Belbeto.Framework;

#endregion

namespace EDPortal.BLL.MM
{
    public class ParamCustomerType
    {
        public System.Data.DataTable GetAllCustomerType()
        {
            string sql = "SELECT * FROM CRM_PARAMCUSTOMERTYPE WHERE FLAG=1 ORDER BY SORT";
            return AppConfig.PortalDataBase.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];
        }
    }
}
