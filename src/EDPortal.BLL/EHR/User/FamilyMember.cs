/*
 * Reads and deletes EHR_FAMILYMEMBER rows. The read joins each row to its user and org unit for
 * display.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;
using Belbeto.Organization;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.User
{
    public class FamilyMember
    {
        /// <summary>
        /// 获取人员信息
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable GetFamilyMemberData(string query)
        {
            // query is inserted after WHERE 1=1, so it must be empty or begin with AND. The inner
            // joins drop family rows whose user or organization is missing, and no Flag filter is
            // applied.
            string sql = string.Format(@"SELECT A.*,C.OrgUnitName,B.UserName,B.UserCode
                                            FROM EHR_FAMILYMEMBER A
                                            JOIN OrganizationUsers B ON A.USERID=B.UserId
                                            JOIN OrganizationOfficial C ON C.OrgUnitId=B.OrganizationId

                                            WHERE 1=1 {0} ORDER BY A.CreateDate DESC"
                                            , query);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 删除人员信息
        /// </summary>
        /// <param name="listIds"></param>
        public static void DeleteData(List<string> listIds)
        {
            // An empty list runs no command. Otherwise the matching rows are removed outright
            // rather than flagged.
            if (listIds.Count > 0)
            {
                string sql = string.Format(@"DELETE FROM EHR_FAMILYMEMBER WHERE FAMILYMEMBERID IN ({1})", PortalDataFlag.Deleted.GetHashCode(), CommonHelper.FormatListToString(listIds));
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, sql);
            }
        }
    }
}
