/*
 * Returns the official organization units with Flag = 1 as id, name and parent id. A caller
 * condition is appended, which must be empty or begin with AND.
 */
using System.Data;

namespace EDPortal.BLL.EHR.Organization
{
    public class Organization
    {
        /// <summary>
        ///获取部门列表
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetOrganizationList(string condition)
        {
            // Units with no Sort value are ordered as 100, so units with Sort 5, NULL and 200 come
            // out in that order, and OrgUnitCode breaks ties.
            string sql = string.Format(@"SELECT OrgUnitId,OrgUnitName,ParentID 
                                                        FROM OrganizationOfficial
                                                        WHERE Flag=1 {0} 
                                                        ORDER BY ISNULL(Sort,100),OrgUnitCode", condition);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }
    }
}
