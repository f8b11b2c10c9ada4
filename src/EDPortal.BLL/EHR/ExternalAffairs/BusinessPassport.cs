/*
 * Queries and deletes official-passport data across three tables: EHR_BUSINESSPASSPORT holds the
 * holder record, EHR_PASSPORTINFO holds individual passports linked by BUSINESSPASSPORTID, and
 * EHR_EXITPROVEINFO holds exit documents linked the same way. BusinessPassportId must be set
 * before InitBusinessObjectData builds its keyed SELECT. The list methods take a raw condition
 * string that is appended to their WHERE clause, while the delete methods bind ids as parameters.
 * Each call opens its own database access through AppConfig.PortalDataBase, so no state is shared
 * beyond the id property.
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
    /// 因公护照
    /// </summary>
    public class BusinessPassport
    {
        /// <summary>
        /// 因公护照文档ID
        /// </summary>
        public string BusinessPassportId { get; set; }

        /// <summary>
        ///  初始化因公护照业务数据表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> InitBusinessObjectData()
        {
            // Unlike the other record loaders in this namespace, this one applies no FLAG filter,
            // so a holder record flagged Deleted is still returned. Quotes in the id are doubled
            // before it is placed in the literal, and a null id becomes an empty string.
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_BUSINESSPASSPORT", string.Format(
@"SELECT * FROM EHR_BUSINESSPASSPORT WHERE BUSINESSPASSPORTID='{0}'", (BusinessPassportId ?? string.Empty).Replace("'", "''")));
            return dicData;
        }

        /// <summary>
        /// 抽取因公护照列表
        /// </summary>
        /// <param name="conditions">查询条件</param>
        /// <returns>包含因公护照的DataTable</returns>
        public DataTable GetBusinessPassportByCondition(string conditions)
        {
            // The LEFT JOIN yields one row per passport-info record, and a holder with none still
            // appears once with NULL PI columns. ISOVERDUED counts month boundaries to
            // PASSPORTENDDATE: 8 gives '否', while 6, 2 or a past date gives '是', and a NULL end
            // date gives ''. conditions follows the flag test verbatim, so it must be empty or
            // start with AND, and it may reference BP, PI or OU.
            string strSql = string.Format(
                                      @"SELECT PI.PASSPORTINFOID,BP.USERNAME+BP.USERCODE,PI.PASSPORTNUMBER,BP.*,BP.USERNAME,BP.USERCODE,BP.DEPTID,BP.DEPTNAME,BP.SUBDEPTID,BP.SUBDEPTNAME
                                            ,PI.PASSPORTTYPE,PI.PASSPORTNUMBER,PI.PASSPORTSTARTDATE,PI.PASSPORTENDDATE,PI.LOANDATE,PI.ISLOAN,
                                            CASE 
                                            WHEN PASSPORTENDDATE IS NULL THEN ''
                                            WHEN DATEDIFF(MONTH,GETDATE(),PASSPORTENDDATE) > 6 THEN '否'  --是否过期
                                            ELSE '是' END AS ISOVERDUED                 
                                            FROM EHR_BUSINESSPASSPORT  BP
                                            LEFT JOIN EHR_PASSPORTINFO PI ON PI.BUSINESSPASSPORTID = BP.BUSINESSPASSPORTID
                                            ---LEFT JOIN V_OU_GroupAndDept GAD ON (BP.DEPTID = GAD.OrgUnitId OR BP.SUBDEPTID=GAD.OrgUnitId)
                                            LEFT JOIN OrganizationUsers OU ON OU.UserId = BP.USERID 
                                            WHERE ISNULL(BP.FLAG,0) <> {1} {0}
                                            ORDER BY PI.PASSPORTSTARTDATE DESC", conditions, PortalDataFlag.Deleted.GetHashCode());

            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 抽取因公护照信息表数据
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>包含因公护照信息表的DataTable</returns>
        public DataTable GetPassportInfo(string condition)
        {
            // WHERE 1=1 lets condition be empty or a run of AND clauses. No FLAG test is made
            // here, and ISOVERDUED follows the same six-month rule as the list query.
            string strSql = string.Format(
            @" SELECT PASSPORTINFOID,BUSINESSPASSPORTID,PASSPORTTYPE,PASSPORTNUMBER,
                                                                PASSPORTSTARTDATE,PASSPORTENDDATE,ISLOAN,LOANDATE,ISOVERDUE,
                                                                CASE 
                                                                WHEN PASSPORTENDDATE IS NULL THEN ''
                                                                WHEN DATEDIFF(MONTH,GETDATE(),PASSPORTENDDATE) > 6 THEN '否'  --是否过期
                                                                ELSE '是' END AS ISOVERDUED
                                                                FROM   EHR_PASSPORTINFO
                                                                WHERE  1=1 {0}", condition);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }

        /// <summary>
        /// 根据主键删除因公护照信息表数据
        /// </summary>
        /// <param name="id"></param>
        public void DeletePassportInfoById(string id)
        {
            // The placeholder name is built from the configured SQL dialect's prefix, so it
            // matches the parameter Dapper binds from the anonymous object's id member.
            string strSql = string.Format(@"DELETE FROM EHR_PASSPORTINFO WHERE PASSPORTINFOID={0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "id");
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(strSql, new { id = id });
            }
        }

        /// <summary>
        /// 抽取因私护照信息表数据
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>包含因私护照信息表的DataTable</returns>
        public DataTable GetExitProveInfo(string condition)
        {
            // ISOVERDUED is '是' for a single-entry (一次有效) document that is currently lent out, or
            // for a multiple-entry (多次有效) document whose end date falls in the current month or
            // earlier. Everything else, including any other KIND value, is '否'. For example, a
            // multiple-entry document ending next month gives DATEDIFF 1 and '否'.
            string strSql = string.Format(
            @" SELECT EXITPROVEINFOID,BUSINESSPASSPORTID,PASSPORTNUMBER,VISITNATION,STARTDATE,
                                                                                                 ENDDATE,KIND,ISLOAN,LOANDATE,ISOVERDUE,
                                                                                           CASE 
                                                                                           WHEN KIND = '一次有效' AND ISLOAN ='是'  THEN '是'
                                                                                           WHEN KIND = '多次有效' AND DATEDIFF(MONTH,GETDATE(),ENDDATE) <= 0 THEN '是'  --是否过期
                                                                                           ELSE '否' END AS ISOVERDUED
                                                                                           FROM   EHR_EXITPROVEINFO
                                                                                           WHERE  1=1 {0}", condition);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }
        /// <summary>
        /// 批量删除因公护照表数据
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteBusinessByIds(List<string> ids)
        {
            // Dapper expands ids into one parameter per element inside IN. This statement removes
            // holder rows only from EHR_BUSINESSPASSPORT and issues no delete against the linked
            // info tables.
            string strSql = string.Format(@"DELETE FROM EHR_BUSINESSPASSPORT WHERE BUSINESSPASSPORTID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(strSql, new { ids = ids });
            }
        }
    }

}
