/*
 * Reads degree education forms, plus the INCORPDATE value of a single user, from the portal
 * database. The instance's form id is used by GetBusinessObjectData to build one keyed query. The
 * list and date methods run their SQL at once through AppConfig.PortalDataBase and read the first
 * result table. Rows with FLAG 2 are excluded from every query, and a null FLAG is treated as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace EDPortal.BLL.EHR.TrainManagement
{
    /// <summary>
    /// 学历教育 业务实体类
    /// </summary>
    public class DegreeEducation
    {
        /// <summary>
        /// 学历教育表ID
        /// </summary>
        public string DegreeEducationFormId { get; set; }

        public DegreeEducation(){ }
        public DegreeEducation(string formId)
        {
            // Key used by GetBusinessObjectData; the other methods ignore it.
            DegreeEducationFormId = formId;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var sqlTextDictionary = new Dictionary<string, string>();

            // Maps the table name to a query for this one form; the id is quote-escaped first.
            sqlTextDictionary.Add("EHR_DEGREEEDUCATIONFORM", string.Format(@"SELECT * FROM EHR_DEGREEEDUCATIONFORM WHERE DEGREEEDUCATIONFORMID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSql(DegreeEducationFormId)));

            return sqlTextDictionary;
        }

        /// <summary>
        /// 获取学历教育列表
        /// </summary>
        /// <param name="strCondition">条件</param>
        /// <returns></returns>
        public DataTable GetDegreeEducationList(string strCondition)
        {
            // strCondition is appended verbatim after the FLAG test, so it must be empty or start
            // with AND. Rows are ordered by department code, then fill date, and PId and FId come
            // from database functions over EXTENDEDATTRIBUTE.
            var sb = string.Format(@"SELECT TS.*,
                                            DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId 
                                            FROM EHR_DEGREEEDUCATIONFORM TS
                                            LEFT JOIN V_OU_GroupAndDept GAD ON TS.DEPTID = GAD.OrgUnitId 
                                            WHERE ISNULL(TS.FLAG,0) <> 2
                                            {0}
                                            ORDER BY TS.DEPTCODE,TS.FILLDATE", strCondition);

            using (var dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取用户入职日期
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns></returns>
        public string GetInCorpDate(string userId)
        {
            // The user id is quote-escaped before it goes into the literal; flagged-2 users in
            // V_EHR_USERS are ignored.
            var sb = string.Format(@"SELECT INCORPDATE 
                                            FROM V_EHR_USERS
                                            WHERE ISNULL(FLAG,0) <> 2
                                            AND USERID = '{0}' ", EscapeSql(userId));

            using (var dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                // The u format prints a DateTime in the pattern yyyy-MM-dd HH:mm:ssZ. Only the
                // first row is read, and with no matching user Rows[0] throws.
                return string.Format("{0:u}", dt.Rows[0]["INCORPDATE"]);
            }
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside one SQL literal; null is returned
        /// unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }    
}
