/*
 * Represents a project-level organization unit that also acts as a workflow participant provider.
 * Static helpers query the project tables: one returns the first info row for a project, and
 * others collect the user ids that hold a named project role, or every configured member of the
 * project. These ids are turned into a Users collection through UserFactory. IsUserInProjectRole
 * builds on GetProjectUsersByRole and compares login ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Belbeto.SqlDialect;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;

namespace EDPortal.BLL.EPMS
{
    /// <summary>
    /// 项目级实体
    /// </summary>
    public class EPMSProject : OrganizationUnit, IParticipantProvider
    {
        /// <summary>
        /// The id is passed straight to the OrganizationUnit base constructor.
        /// </summary>
        public EPMSProject(string epmsId)
            : base(epmsId)
        {

        }

        public EPMSProject()
            : base()
        {

        }

        #region IParticipantProvider 成员

        /// <summary>
        /// 工作流测试
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public List<IParticipant> ResolveParticipant(object args)
        {
            // The result always holds exactly one participant, whose fields are fixed constants;
            // args is not used.
            List<IParticipant> rtnValue = new List<IParticipant>();
            Participant item = new Participant();
            item.Id = "9CA643E9-9E1E-4E29-9A70-89CBA0EF8147";
            item.Name = "王小明";
            item.OwnerOrgId = "7822109A-F977-4311-9847-5217684A47D2";
            item.OwnerOrgName = "技术部";
            rtnValue.Add(item);

            return rtnValue;
        }

        #endregion

        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <returns></returns>
        public static DataRow GetProjectInfo(string projectId)
        {
            DataRow item = null;

            // An empty or null id returns null without querying the database.
            if (!string.IsNullOrEmpty(projectId))
            {
                //查询项目信息
                string strSql = string.Format("SELECT * FROM PROJECTPHASEENTITY WHERE ORGANIZATIONID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
                AppConfig.PortalDataBase.AddInParameter(PortalCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, projectId);
                using (DataSet objDataSet = AppConfig.PortalDataBase.ExecuteDataSet(PortalCommand))
                {
                    if (objDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Only the first matching row is returned; when nothing matches, the
                        // result stays null.
                        item = objDataSet.Tables[0].Rows[0];
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// 判断当前用户是否为项目角色
        /// </summary>
        /// <param name="roleName">角色名称</param>
        /// <returns></returns>
        public static bool IsUserInProjectRole(User CurUser, string organizationId, string roleName, string specialtyId)
        {
            // An empty organizationId, or a role with no users, gives false. Otherwise the user is
            // matched by LoginId.
            if (!string.IsNullOrEmpty(organizationId))
            {
                //查询项目角色人员信息
                Users projectRoleUsers = GetProjectUsersByRole(organizationId, roleName, specialtyId);
                if (projectRoleUsers != null && projectRoleUsers.Count > 0)
                {
                    foreach (User user in projectRoleUsers)
                    {
                        if (user.LoginId == CurUser.LoginId)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 根据项目角色查询人员
        /// </summary>
        /// <param name="organizationId">项目ID</param>
        /// <param name="strRole">角色名称</param>
        /// <returns>用户</returns>
        public static Users GetProjectUsersByRole(string organizationId, string roleName, string specialty)
        {
            Users users = null;

            List<Guid> userIds = new List<Guid>();
            string orgParam = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "organizationId";
            string roleParam = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "roleName";
            string specialtyParam = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "specialty";
            bool useRoleParam = false;
            bool useSpecialtyParam = false;
            string specialtyFilter = string.Empty;
            // The base SELECT never returns rows (1>2), so every result comes from the UNION
            // branch that the role name selects.
            string strSql = " SELECT USERID FROM ORGANIZATIONUSERSINROLES WHERE 1>2 ";
            if (roleName == "分管院领导")
            {
                strSql += string.Format("UNION SELECT PRIORID AS USERID FROM PROJECTPHASEENTITY WHERE ORGANIZATIONID={0} AND PRIORID IS NOT NULL ", orgParam);
            }
            else if (roleName == "项目经理")
            {
                strSql += string.Format("UNION SELECT DESIGNID AS USERID FROM PROJECTPHASEDESIGNMASTER WHERE ORGANIZATIONID={0} ", orgParam);
            }
            else if (roleName == "主管总工")
            {
                // The doubled braces survive string.Format as the literal {SPECIALTY}, which is
                // replaced further down. This gives the first SELECT the specialty filter, while
                // the filter appended at the end applies to the second.
                strSql += string.Format(@"UNION SELECT SUBMASTERDESIGNID AS USERID FROM PROJECTPHASEENTITY WHERE ORGANIZATIONID={0} AND SUBMASTERDESIGNID IS NOT NULL {{SPECIALTY}}
                        UNION SELECT SUBMASTERDESIGNBID AS USERID FROM PROJECTPHASEENTITY WHERE ORGANIZATIONID={0} AND SUBMASTERDESIGNBID IS NOT NULL ", orgParam);
            }
            else
            {
                // Any other role name is matched against ORGANIZATIONROLES with ROLESCOPE 2 and
                // covers only members whose LEAVEDATE is null. This is the only branch that uses
                // the role parameter.
                strSql += string.Format(@"UNION SELECT DISTINCT USERID FROM ORGANIZATIONUSERSINROLES A JOIN ORGANIZATIONROLES B ON A.ROLEID=B.ROLEID 
                        WHERE B.ROLENAME={1} AND A.ORGANIZATIONID={0} AND LEAVEDATE IS NULL AND B.ROLESCOPE=2",
                        orgParam, roleParam);
                useRoleParam = true;
            }

            if (!string.IsNullOrEmpty(specialty))
            {
                try
                {
                    // A value that parses as a Guid is formatted into the SQL as hex digits and
                    // hyphens against SPECIALTYOFPROJECTENTITYID. Any other value throws here and
                    // falls through to the parameterized SPECIALTYID filter below.
                    Guid id = new Guid(specialty);
                    specialtyFilter = string.Format(" AND SPECIALTYOFPROJECTENTITYID='{0}'", id);
                    strSql += specialtyFilter;

                }
                catch (Exception)
                {
                    specialtyFilter = string.Format(" AND SPECIALTYID={0}", specialtyParam);
                    strSql += specialtyFilter;
                    useSpecialtyParam = true;
                }

            }
            // When no specialty is given, the placeholder becomes empty, so the 主管总工 branch runs
            // without a filter.
            strSql = strSql.Replace("{SPECIALTY}", specialtyFilter);

            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // The organization id is upper-cased before binding, and a null id throws here.
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, orgParam, DbType.String, organizationId.ToUpper());
            // Each parameter is added only when the SQL text refers to it.
            if (useRoleParam)
            {
                AppConfig.PortalDataBase.AddInParameter(PortalCommand, roleParam, DbType.String, roleName ?? string.Empty);
            }
            if (useSpecialtyParam)
            {
                AppConfig.PortalDataBase.AddInParameter(PortalCommand, specialtyParam, DbType.String, specialty);
            }
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(PortalCommand).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                // Each USERID must parse as a Guid. The UNION has already removed duplicate ids.
                userIds.Add(new Guid(dr["USERID"].ToString()));
            }
            // A Users object is built even when the id list is empty.
            users = new UserFactory().CreateUsers<Guid>(userIds);

            return users;
        }

        /// <summary>
        /// 获取项目所有人
        /// </summary>
        /// <param name="organizationId">项目级ID</param>
        /// <param name="isSpecialty">是否角色必须含有专业负责人</param>
        /// <returns></returns>
        public static Users GetProjectAllUsers(string organizationId, bool isSpecialty)
        {
            Users users = null;

            // The {0} placeholder appears in both parts of the query. Both are replaced by the
            // same parameter name, so one bound value serves both.
            string strSql = "SELECT DISTINCT USERID FROM ORGANIZATIONUSERSINROLES WHERE ORGANIZATIONID={0} AND CONFIGSTATE=1";
            if (isSpecialty)
            {
                strSql += " AND SPECIALTYID IN(SELECT SPECIALTYID FROM SPECIALTYOFPROJECTENTITY WHERE ORGANIZATIONID={0} AND FLAG=1)";
            }

            strSql = string.Format(strSql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // organizationId must be a valid Guid string, otherwise the Guid constructor throws.
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(new Guid(organizationId)));
            DataSet ds = new DataSet();
            AppConfig.PortalDataBase.LoadDataSet(PortalCommand, ds, "project");

            List<Guid> lstUsers = new List<Guid>();
            foreach (DataRow dr in ds.Tables["project"].Rows)
            {
                lstUsers.Add(new Guid(Convert.ToString(dr["USERID"])));
            }

            // The result is null rather than an empty collection when the project has no matching
            // users.
            if (lstUsers.Count > 0)
            {
                users = new UserFactory().CreateUsers<Guid>(lstUsers);
            }

            return users;
        }
    }
}
