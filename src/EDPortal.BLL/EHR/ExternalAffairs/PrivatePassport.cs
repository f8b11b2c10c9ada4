/*
 * Loads, lists and deletes private passport records in EHR_PRIVATEPASSPORT. The id given to the
 * constructor or the property is read only by GetPrivateObjectData, which builds a keyed SELECT
 * that skips rows flagged Deleted. The list query adds an expiry marker, and the delete removes
 * rows by a bound id list.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Dapper;

namespace EDPortal.BLL.EHR.ExternalAffairs
{
    /// <summary>
    /// 因私护照
    /// </summary>
    public class PrivatePassport
    {
        /// <summary>
        /// 因私护照主键ID
        /// </summary>
        public string PrivatePassportId { get; set; }

        /// <summary>
        /// 默认构造方法
        /// </summary>
        public PrivatePassport() { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="id"></param>
        public PrivatePassport(string id)
        {
            PrivatePassportId = id;
        }

        /// <summary>
        ///  初始化因私护照业务数据表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetPrivateObjectData()
        {
            // A null id becomes an empty string and quotes are doubled before formatting. The
            // dictionary key is the name of the table the SELECT loads, and a NULL FLAG counts as
            // 0 in the Deleted test.
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_PRIVATEPASSPORT", string.Format(
@"SELECT * FROM EHR_PRIVATEPASSPORT WHERE PRIVATEPASSPORTID='{0}' AND ISNULL(FLAG,0)<>{1}", (PrivatePassportId ?? string.Empty).Replace("'", "''"), PortalDataFlag.Deleted.GetHashCode()));
            return dicData;
        }

        /// <summary>
        /// 抽取因私护照列表
        /// </summary>
        /// <param name="conditions">查询条件</param>
        /// <returns>包含因私护照信息的DataTable</returns>
        public DataTable GetPrivateByCondition(string conditions)
        {
            // ISOVERDUED is '是' when fewer than six month boundaries remain to PASSPORTENDDATE, so
            // 5 months or a past date gives '是' and exactly 6 gives '否'. A NULL end date makes the
            // test unknown and falls through to '否'. This differs from the official-passport rule,
            // where 6 months gives '是'. conditions must be empty or start with AND, and it may use
            // PP and OU.
            string strSql = string.Format(
                                      @" SELECT PP.*,PP.DEPTID,PP.SUBDEPTID,
                                           CASE WHEN DATEDIFF(MONTH,GETDATE(),PASSPORTENDDATE)<6 THEN '是' ELSE '否' END AS ISOVERDUED
                                             FROM EHR_PRIVATEPASSPORT PP
                                             ---LEFT JOIN V_OU_GroupAndDept GAD ON PP.DEPTID=GAD.OrgUnitId
                                             LEFT JOIN OrganizationUsers OU ON PP.USERID=OU.UserId
                                             WHERE ISNULL(PP.FLAG,0)<>{1}  {0}
                                             ORDER BY PASSPORTSTARTDATE DESC", conditions, PortalDataFlag.Deleted.GetHashCode());

            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 批量删除因私护照表数据
        /// </summary>
        /// <param name="ids"></param>
        public void DeletePrivateByIds(List<string> ids)
        {
            // Dapper expands ids into one parameter per element inside IN, and the matching rows
            // are physically deleted.
            string strSql = string.Format(@"DELETE FROM EHR_PRIVATEPASSPORT WHERE PRIVATEPASSPORTID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(strSql, new { ids = ids });
            }
        }

    }
}
