/*
 * Reads department training needs survey forms from the portal database. The instance's form id
 * drives GetBusinessObjectData, which returns a table-name-to-query map for that one form.
 * GetDepartmentTrainSurvey runs a list query with a caller-supplied clause and returns the first
 * result table. Both queries leave out rows with FLAG 2, counting a null FLAG as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace EDPortal.BLL.EHR.TrainManagement
{
    /// <summary>
    /// 部门培训需求调查 业务实体类
    /// </summary>
    public class DepartmentTrainSurvey
    {
        /// <summary>
        /// 部门培训需求调查表ID
        /// </summary>
        public string DepartmentTrainSurveyFormId { get; set; }

        public DepartmentTrainSurvey(){ }
        public DepartmentTrainSurvey(string formId)
        {
            // Stored for GetBusinessObjectData; the list query does not use it.
            DepartmentTrainSurveyFormId = formId;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var sqlTextDictionary = new Dictionary<string, string>();

            //培训基本信息
            sqlTextDictionary.Add("EHR_DEPARTMENTTRAINSURVEYFORM", string.Format(@"SELECT * FROM EHR_DEPARTMENTTRAINSURVEYFORM WHERE DEPARTMENTTRAINSURVEYFORMID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSql(DepartmentTrainSurveyFormId)));

            return sqlTextDictionary;
        }
        /// <summary>
        /// 获部门培训需求调查列表
        /// </summary>
        /// <param name="strCondition">条件</param>
        /// <returns></returns>
        public DataTable GetDepartmentTrainSurvey(string strCondition)
        {
            // strCondition is inserted verbatim, so it must be empty or start with AND. The join
            // to V_OU_GroupAndDept lets that clause filter on GAD columns, and results are ordered
            // by department code, then fill date.
            var sb = string.Format(@"SELECT TS.*,
                                            DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId 
                                            FROM EHR_DEPARTMENTTRAINSURVEYFORM TS
                                            LEFT JOIN V_OU_GroupAndDept GAD ON TS.DEPTID = GAD.OrgUnitId 
                                            WHERE ISNULL(TS.FLAG,0) <> 2
                                            {0}
                                            ORDER BY TS.DEPTCODE,TS.FILLDATE", strCondition);
     
            using (var dt =AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// Doubles each single quote, e.g. a'b becomes a''b, so the value cannot end the literal
        /// early; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }    
}
