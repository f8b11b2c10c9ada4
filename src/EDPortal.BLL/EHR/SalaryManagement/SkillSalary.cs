/*
 * Follows the same shape as position salaries, but for EHR_SKILLSALARY. SkillSalaryId drives the
 * business-data query, and SkillSalaryRank drives the two lookups. GetSkillSalaryByRank writes its
 * answer into SkillSalaryAmount instead of returning it. Queries hide rows with FLAG 2, while
 * DeleteSkillSalaryByIds removes rows physically.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// 技能工资支持类
    /// </summary>
    public class SkillSalary
    {
        /// <summary>
        /// 技能工资Id
        /// </summary>
        public string SkillSalaryId { get; set; }

        /// <summary>
        /// 技能工资等级
        /// </summary>
        public string SkillSalaryRank { get; set; }

        /// <summary>
        /// 技能工资额度
        /// </summary>
        public int SkillSalaryAmount { get; set; }


        public SkillSalary()
        {

        }
        /// <summary>
        /// Keeps bizId as SkillSalaryId for GetBusinessObjectData.
        /// </summary>
        public SkillSalary(string bizId)
        {
            SkillSalaryId = bizId;
        }

        /// <summary>
        /// 初始化业务数据对象
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // Single quotes in the ID are doubled, and a row with FLAG 2 is not returned.
            businessData.Add("EHR_SKILLSALARY", string.Format("SELECT * FROM EHR_SKILLSALARY WHERE SKILLSALARYID='{0}' AND ISNULL(FLAG,0)<>2", (SkillSalaryId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }

        /// <summary>
        /// 根据ids删除对应的SkillSalary
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteSkillSalaryByIds(List<string> ids)
        {
            // The {1} slot receives the prefixed ids parameter name. When the command runs, Dapper
            // expands the list into one parameter per element.
            string sqltext = string.Format("DELETE FROM EHR_SKILLSALARY WHERE SKILLSALARYID IN {1}", 2, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(sqltext, new { ids = ids });

            }
        }

        /// <summary>
        /// 根据技能工资等级未查询技能工资额度
        /// </summary>
        /// <returns></returns>
        public void GetSkillSalaryByRank()
        {
            // A rank matches only rows with FLAG 1, and a NULL salary reads as 0. There is no
            // ORDER BY, so with several matching rows the first one returned is used.
            string queryString = string.Format(@"SELECT ISNULL(SKILLSALARY,0) AS SKILLSALARY
                                              FROM EHR_SKILLSALARY
                                              WHERE SKILLSALARYRANK='{0}'
                                              AND ISNULL(FLAG,0)<>2
                                              AND FLAG =1", (SkillSalaryRank ?? string.Empty).Replace("'", "''"));
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, queryString.ToString()).Tables[0];
            // A missing rank and a NULL salary both end as a SkillSalaryAmount of 0.
            if (dt.Rows.Count == 0)
                SkillSalaryAmount = 0;
            else
                SkillSalaryAmount = Convert.ToInt32(dt.Rows[0]["SKILLSALARY"]);
        }

        /// <summary>
        /// 技能工资中是否有该技能工资等级
        /// </summary>
        /// <returns></returns>
        public bool IsHasSkillSalaryRank()
        {
            // Counts rows whose FLAG is anything but 2, NULL included. A rank present only with
            // FLAG 0 still returns true, though the amount lookup gives 0 for it.
            string queryStr = string.Format(@"SELECT COUNT(*)
                                            FROM EHR_SKILLSALARY 
                                            WHERE SKILLSALARYRANK = '{0}'
                                            AND ISNULL(FLAG,0)<>2", (SkillSalaryRank ?? string.Empty).Replace("'", "''"));
            // Any count above zero returns true, for example 3 rows sharing the rank.
            int num = (int)AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, queryStr);
            if (num == 0)
                return false;
            else
                return true;
        }
    }
}
