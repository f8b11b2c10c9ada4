/*
 * Builds and runs SQL for cross-border insurance records in EHR_ABROADINSURANCE. It offers a keyed
 * SELECT that loads one record into a dictionary, a filtered list query with an expiry marker, and
 * a parameterised bulk delete. The record id, set through the constructor or the property, is read
 * only by InitAbroadObjectData. The list and delete methods take their input as arguments and run
 * against AppConfig.PortalDataBase.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Dapper;

namespace EDPortal.BLL.EHR.ExternalAffairs
{
    public class AbroadInsurance
    {
        /// <summary>
        /// 主键 ID
        /// </summary>
        public string AbroadInsuranceId { get; set; }

        /// <summary>
        /// 默认构造方法
        /// </summary>
        public AbroadInsurance() { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="id"></param>
        public AbroadInsurance(string id)
        {
            AbroadInsuranceId = id;
        }

        /// <summary>
        ///  初始化出国境保险业务数据表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> InitAbroadObjectData()
        {
            // The dictionary maps the table name to the SELECT that loads this record. A null id
            // becomes an empty string and each single quote is doubled, so an id O'X is written as
            // 'O''X' inside the literal. Rows whose FLAG equals the Deleted flag's GetHashCode
            // value are excluded, with a NULL FLAG counted as 0.
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_ABROADINSURANCE", string.Format(
@"SELECT * FROM EHR_ABROADINSURANCE WHERE ABROADINSURANCEID='{0}' AND ISNULL(FLAG,0)<>{1}", (AbroadInsuranceId ?? string.Empty).Replace("'", "''"), PortalDataFlag.Deleted.GetHashCode()));
            return dicData;
        }

        /// <summary>
        /// 抽取出国境保险列表
        /// </summary>
        /// <param name="conditions">查询条件</param>
        /// <returns>返回包含出国境保险信息的DataTable</returns>
        public DataTable GetAbroadByCondition(string conditions)
        {
            // conditions is appended verbatim after the flag test, so it must be empty or begin
            // with AND; it may use the AI and OU aliases, and OU is joined but not selected.
            // ISDATED counts SQL Server day boundaries: an end date 5 days ahead gives 5 and '否',
            // today or earlier gives 0 or less and '是'. An end date exactly one day ahead, or a
            // NULL end date, matches no branch and leaves ISDATED NULL.
            string strSql = string.Format(
                                      @"SELECT AI.*,CASE WHEN DATEDIFF(DAY,GETDATE(),INSURANCEENDDATE)>1 THEN '否' WHEN DATEDIFF(DAY,GETDATE(),INSURANCEENDDATE)<= 0 THEN '是' END AS ISDATED
                                            FROM EHR_ABROADINSURANCE AI
                                            ---LEFT JOIN V_OU_GroupAndDept GAD ON AI.DEPTID = GAD.OrgUnitId 
                                            LEFT JOIN OrganizationUsers OU ON AI.USERID = OU.UserId
                                            WHERE ISNULL(AI.FLAG,0) <> {1}  {0}
                                            ORDER BY INSURANCESTARTDATE DESC", conditions, PortalDataFlag.Deleted.GetHashCode());

            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 批量删除出国境保险表数据
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteAbroadByIds(List<string> ids)
        {
            // Dapper expands the list parameter in IN @ids into one parameter per element, which
            // is why no parentheses are written here. Rows are removed physically rather than
            // flagged Deleted.
            string strSql = string.Format(@"DELETE FROM EHR_ABROADINSURANCE WHERE ABROADINSURANCEID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(strSql, new { ids = ids });
            }
        }
    }

}
