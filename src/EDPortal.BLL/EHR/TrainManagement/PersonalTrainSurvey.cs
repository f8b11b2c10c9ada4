/*
 * Reads personal training needs survey forms and fills in a user's age and education. The form id
 * feeds the keyed query in GetBusinessObjectData, and the list method runs a query filtered by a
 * caller clause. GetUserInfoByUserCode reads UserCode and writes Age and Education on the same
 * instance, so UserCode must be set before the call. Rows with FLAG 2 are left out of the form
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace EDPortal.BLL.EHR.TrainManagement
{
    /// <summary>
    /// 个人培训需求调查 业务实体类
    /// </summary>
    public class PersonalTrainSurvey
    {
        /// <summary>
        /// 个人培训调查表ID
        /// </summary>
        public string PersonalTrainSurveyFormId { get; set; }
        /// <summary>
        /// Input to GetUserInfoByUserCode.
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// Output of GetUserInfoByUserCode; 0 means no user or no age was found.
        /// </summary>
        public int Age { get; set; }
        /// <summary>
        /// Output of GetUserInfoByUserCode; empty when no user matches.
        /// </summary>
        public string Education { get; set; }
        public string PersonnelCategory { get; set; }

        public PersonalTrainSurvey() { }
        public PersonalTrainSurvey(string formId)
        {
            PersonalTrainSurveyFormId = formId;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var sqlTextDictionary = new Dictionary<string, string>();

            //培训基本信息
            sqlTextDictionary.Add("EHR_PERSONALTRAINSURVEYFORM", string.Format(@"SELECT * FROM EHR_PERSONALTRAINSURVEYFORM WHERE PERSONALTRAINSURVEYFORMID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSql(PersonalTrainSurveyFormId)));

            return sqlTextDictionary;
        }
        /// <summary>
        /// 获个人培训需求调查列表
        /// </summary>
        /// <param name="strCondition">条件</param>
        /// <returns></returns>
        public DataTable GetPersonalTrainSurvey(string strCondition)
        {
            // The joins to V_OU_GroupAndDept and OrganizationUsers let strCondition, appended
            // verbatim and starting with AND, filter on GAD and OU columns. Rows are ordered by
            // department code, then user code.
            var sb = string.Format(@"SELECT TS.*,
                                            DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId 
                                            FROM EHR_PERSONALTRAINSURVEYFORM TS
                                            LEFT JOIN V_OU_GroupAndDept GAD ON TS.DEPTID = GAD.OrgUnitId 
                                            LEFT JOIN OrganizationUsers OU ON TS.USERID = OU.UserId
                                            WHERE ISNULL(TS.FLAG,0) <> 2
                                            {0}
                                            ORDER BY TS.DEPTCODE,TS.USERCODE", strCondition);
     
            using (var dt =AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 根据用户名获取年龄和学历信息
        /// </summary>
        public void GetUserInfoByUserCode()
        {
            // Only users whose V_EHR_USERS Flag is 1 match. The profile join is LEFT, so a user
            // without a profile row still returns, with Age and Degree null.
            var sb = string.Format(@"SELECT Age,Degree as EDUCATION
                                              FROM V_EHR_USERS VU
                                              LEFT JOIN OrganizationUserProfile OUP ON VU.UserId = OUP.UserId
                                              WHERE UserCode='{0}' AND VU.Flag = 1", EscapeSql(UserCode));
            var dataSet = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb.ToString());
            var dt = dataSet.Tables[0];
            // When no user matches, both outputs are reset so that values from an earlier call do
            // not remain.
            if (dt.Rows.Count == 0)
            {
                Age = 0;
                Education = string.Empty;
                return;
            }
            // Only the first row is read. Example: Age text 35 becomes 35, DBNull or empty text
            // gives 0, and non-numeric text makes Convert.ToInt32 throw FormatException.
            var strAge = dt.Rows[0]["Age"].ToString();
            if (dt.Rows[0]["Age"] != DBNull.Value && !string.IsNullOrEmpty(strAge))
                Age = Convert.ToInt32(strAge);
            else
                Age = 0;
            // A null Degree becomes an empty string, because DBNull.ToString returns empty.
            Education = dt.Rows[0]["EDUCATION"].ToString();
        }

        /// <summary>
        /// Doubles single quotes so the user code stays one literal; null passes through.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }    
}
