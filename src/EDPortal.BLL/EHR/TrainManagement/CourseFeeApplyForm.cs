/*
 * Reads course fee application forms from the portal database. An instance holds one form id, and
 * GetBusinessObjectData builds the SQL that loads that form. GetCourseFeeApplyForm runs a list
 * query narrowed by a caller clause and returns its first result table. Both queries skip rows
 * whose FLAG is 2, and a null FLAG counts as 0, so unflagged rows are kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace EDPortal.BLL.EHR.TrainManagement
{
    /// <summary>
    /// 培训申请 业务实体类
    /// </summary>
    public class CourseFeeApplyForm
    {
        /// <summary>
        /// 课程费用ID
        /// </summary>
        public string CourseFeeApplyFormId { get; set; }

        public CourseFeeApplyForm(){ }
        public CourseFeeApplyForm(string formId)
        {
            CourseFeeApplyFormId = formId;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var sqlTextDictionary = new Dictionary<string, string>();

            //培训基本信息
            sqlTextDictionary.Add("EHR_COURSEFEEAPPLYFORM", string.Format(@"SELECT * FROM EHR_COURSEFEEAPPLYFORM WHERE COURSEFEEAPPLYFORMID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSql(CourseFeeApplyFormId)));

            return sqlTextDictionary;
        }
        /// <summary>
        /// 获课程费用报批单列表
        /// </summary>
        /// <param name="strCondition">条件</param>
        /// <returns></returns>
        public DataTable GetCourseFeeApplyForm(string strCondition)
        {
            // strCondition is pasted in verbatim after the FLAG test, so it must be empty or begin
            // with AND, such as "AND TS.DEPTCODE='01'". PId and FId are computed by database
            // functions from EXTENDEDATTRIBUTE.
            var sb = string.Format(@"SELECT TS.*,
                                            DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId 
                                            FROM EHR_COURSEFEEAPPLYFORM TS
                                            LEFT JOIN V_OU_GroupAndDept GAD ON TS.DEPTID = GAD.OrgUnitId 
                                            WHERE ISNULL(TS.FLAG,0) <> 2
                                            {0}
                                            ORDER BY TS.DEPTCODE,TS.FILLDATE", strCondition);
     
            // Only the first table of the returned data set holds rows for this single SELECT.
            using (var dt =AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value stays one T-SQL string literal, e.g. a'b becomes
        /// a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }    
}
