/*
 * Represents a member row in MBM_LEADINGGROUPMEMBERS, keyed by GroupId. Rows are soft-deleted by
 * setting FLAG to 2, and both reads here skip FLAG 2 rows, so a deleted member drops out of the
 * member list and the membership check. GetMember also rewrites ISLEADER from its stored code into
 * labels the caller supplies.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.Portal.UI.Controls;
using Belbeto.SqlDialect;
using EDPortal.DAL;
using EDPortal.DAL.MM.MBM;
using EDPortal.BLL;
using Belbeto.SOA;
using Dapper;
using System.Data.Common;
using System.Collections.Generic;
namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 项目成员表
    /// </summary>
    public class LeadingGroupMember
    {
        #region 实体属性

        #region  公共属性

        /// <summary>
        /// 流水号
        /// </summary>
        public string GroupId 
        {
            get;
            set;
        }

        #endregion       
        #endregion

        #region 公共接口

        /// <summary>
        /// 根据流水号取工作流需要的业务信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjData()
        {
            var dict = new Dictionary<string, string>();
            // The id is quote-doubled into the literal, and the SQL text is returned keyed by
            // table name for the workflow to run.
            dict.Add("MBM_LEADINGGROUPMEMBERS",string.Format(@"SELECT * FROM MBM_LEADINGGROUPMEMBERS 
                                         WHERE GROUPID='{0}'", (GroupId ?? string.Empty).Replace("'", "''")));
            return dict;
        }

        #region 取得项目成员相关信息
        /// <summary>
        /// 取得项目成员相关信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMember(string condition,int state,string leader, string member)
        {
            // The condition is inserted verbatim between FLAG<>2 and ORDER BY, so it must be empty
            // or start with AND.
            string strSql = string.Format("SELECT * FROM MBM_LEADINGGROUPMEMBERS WHERE FLAG<>2 {0} ORDER BY MEMBERCODE", condition);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            var dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // ISLEADER is compared as text with the state number: with state 1, a row
                    // holding "1" gets the leader label and anything else, null included, the
                    // member label. The ISLEADER column must accept these label strings.
                    if (dt.Rows[i]["ISLEADER"].ToString() == Convert.ToString(state))
                    {
                        dt.Rows[i]["ISLEADER"] = leader;//"组长"
                    }
                    else
                        dt.Rows[i]["ISLEADER"] = member;//普通成员
                }
            }
            return dt;
        }

        /// <summary>
        /// Reports whether the user appears in any non-deleted member row; a count of 0 gives
        /// false.
        /// </summary>
        public bool IsHave(string userId)
        {
            var flag = false;
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT COUNT(GROUPID) FROM MBM_LEADINGGROUPMEMBERS WHERE FLAG<>2 AND MEMBERID={0}", "MEMBERID");

            DbCommand Cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(Cmd, "MEMBERID", DbType.String, userId);
            string num = AppConfig.PortalDataBase.ExecuteScalar(Cmd).ToString();
            if (!string.IsNullOrEmpty(num) && num != "0")
            {
                flag = true;
            }
            return flag;
        }

        #endregion

        #region 工作流接口
        /// <summary>
        /// 删除人员
        /// </summary>
        /// <param name="id"></param>
        public void DeleteMember(string id)
        {
            // Only FLAG changes to 2, which the reads above filter out. Dapper fills the {0} slot
            // from the anonymous object's GROUPID.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE MBM_LEADINGGROUPMEMBERS SET FLAG=2 WHERE GROUPID={0}", "GROUPID");
            using (DbConnection con = AppConfig.PortalDataBase.CreateConnection())
            {
                con.Open();
                con.Execute(strSql, new { GROUPID = id });
            }
        }
        #endregion
        #endregion
    }
}
