/*
 * Lists who holds given roles in given organizations, using one SQL text run on the portal
 * database. Each filter list is inlined as quoted literals. Optional limits narrow it to some
 * users, to current holders, or to distinct rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace EDPortal.DAL
{
    /// <summary>
    /// 数据访问公共方法
    /// </summary>
    public static class BaseDALHelper
    {
        /// <summary>
        /// 取指定组织中担任指定角色的人员（UserId,UserCode,UserName,RoleId,RoleName,OrganizationId）
        /// </summary>
        /// <param name="roleNames">角色名称</param>
        /// <param name="organizationIds">组织（部门、项目）ID</param>
        /// <param name="userIds">限定人员ID，null 不限定</param>
        /// <param name="orderBy">排序，null 按组织、人员编号</param>
        /// <param name="includeLeft">是否包括已离开该角色的人员</param>
        /// <param name="distinct">是否去掉重复行</param>
        public static DataTable GetOrgRoleUsersCommon(List<string> roleNames, List<string> organizationIds, List<string> userIds, string orderBy, bool includeLeft, bool distinct)
        {
            // LEFT JOIN keeps assignments whose user row is missing, giving null code and name.
            // includeLeft false adds OU.LeaveDate IS NULL. An empty (not null) userIds list adds
            // IN (NULL), which returns no rows.
            string sql = string.Format(@"SELECT {0}OU.UserId,U.UserCode,U.UserName,R.RoleId,R.RoleName,OU.OrganizationId
                                         FROM OrganizationUsersInRoles OU
                                         JOIN OrganizationRoles R ON OU.RoleId=R.RoleId
                                         LEFT JOIN OrganizationUsers U ON OU.UserId=U.UserId
                                         WHERE R.RoleName IN ({1}) AND OU.OrganizationId IN ({2}){3}{4}
                                         ORDER BY {5}",
                distinct ? "DISTINCT " : "", InList(roleNames), InList(organizationIds),
                userIds == null ? "" : string.Format(" AND OU.UserId IN ({0})", InList(userIds)),
                includeLeft ? "" : " AND OU.LeaveDate IS NULL", orderBy ?? "OU.OrganizationId,U.UserCode");
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        private static string InList(List<string> values)
        {
            // Null or empty gives NULL, which IN matches to no row. Otherwise each value is
            // single-quoted with inner quotes doubled, so ["a", "it's"] gives 'a','it''s' and a
            // null item gives ''.
            return values == null || values.Count == 0 ? "NULL" : string.Join(",", values.Select(v => "'" + (v ?? "").Replace("'", "''") + "'"));
        }
    }
}
