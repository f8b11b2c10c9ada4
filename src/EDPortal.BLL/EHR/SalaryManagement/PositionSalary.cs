/*
 * Represents one position-salary grade in EHR_POSITIONSALARY. It holds an ID for the business-data
 * query, a rank for lookups, and an amount that GetPositionSalaryByRank fills in. Set
 * PositionSalaryRank before calling either lookup; the amount property holds the lookup result
 * instead of a return value. Each query skips rows with FLAG 2, while deletion removes rows
 * outright.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// 岗位工资支持类
    /// </summary>
    public class PositionSalary
    {
        /// <summary>
        /// 岗位工资Id
        /// </summary>
        public string PositionSalaryId { get; set; }

        /// <summary>
        /// 岗位工资等级
        /// </summary>
        public string PositionSalaryRank { get; set; }

        /// <summary>
        /// 岗位工资额度
        /// </summary>
        public int PositionSalaryAmount { get; set; }


        public PositionSalary()
        {

        }
        /// <summary>
        /// Stores the business ID that GetBusinessObjectData later reads.
        /// </summary>
        public PositionSalary(string bizId)
        {
            PositionSalaryId = bizId;
        }

        /// <summary>
        /// 初始化业务数据对象
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // Rows whose FLAG is 2 are left out, so for such an ID the dictionary query yields no
            // row.
            businessData.Add("EHR_POSITIONSALARY", string.Format("SELECT * FROM EHR_POSITIONSALARY WHERE POSITIONSALARYID='{0}' AND ISNULL(FLAG,0)<>2", (PositionSalaryId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }

        /// <summary>
        /// 根据ids删除对应的PositionSalary
        /// </summary>
        /// <param name="ids"></param>
        public void DeletePositionSalaryByIds(List<string> ids)
        {
            string updateSql = string.Empty;
            // Dapper expands the ids list into one parameter per element, and matching rows are
            // deleted physically.
            string sql = string.Format("DELETE FROM EHR_POSITIONSALARY WHERE POSITIONSALARYID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(sql, new { ids = ids });

            }
        }

        /// <summary>
        /// 根据岗位工资等级未查询岗位工资额度
        /// </summary>
        /// <returns></returns>
        public void GetPositionSalaryByRank()
        {
            // ISNULL turns a NULL salary into 0, and only rows with FLAG 1 count. There is no
            // ORDER BY, so if several rows share the rank, the amount comes from whichever row the
            // database returns first.
            string queryString = string.Format(@"SELECT ISNULL(POSITIONSALARY,0) AS POSITIONSALARY
                                              FROM EHR_POSITIONSALARY
                                              WHERE POSITIONSALARYRANK='{0}'
                                              AND ISNULL(FLAG,0)<>2
                                              AND FLAG =1", (PositionSalaryRank ?? string.Empty).Replace("'", "''"));
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, queryString.ToString()).Tables[0];
            // A missing row sets the amount to 0, the same value a NULL salary gives, so a result
            // of 0 cannot tell the two apart.
            if (dt.Rows.Count == 0)
                PositionSalaryAmount = 0;
            else
                PositionSalaryAmount = Convert.ToInt32(dt.Rows[0]["POSITIONSALARY"]);
        }

        /// <summary>
        /// 岗位工资中是否有该岗位工资等级
        /// </summary>
        /// <returns></returns>
        public bool IsHasPositionSalaryRank()
        {
            // Any FLAG other than 2 counts here, NULL included. A rank stored only with FLAG 0
            // therefore reports true, while GetPositionSalaryByRank, which requires FLAG 1, yields
            // 0 for it.
            string queryStr = string.Format(@"SELECT COUNT(*)
                                            FROM EHR_POSITIONSALARY 
                                            WHERE POSITIONSALARYRANK = '{0}'
                                            AND ISNULL(FLAG,0)<>2", (PositionSalaryRank ?? string.Empty).Replace("'", "''"));
            int num = (int)AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, queryStr);
            if (num == 0)
                return false;
            else
                return true;
        }
    }
}
