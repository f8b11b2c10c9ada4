/*
 * Reads and removes department training requirement declarations and their detail rows. The
 * instance's DeptTrainReqDeclareFormId keys the form query, the plan form query, the detail list
 * by form and both form-wide deletes. The other methods take their key as an argument. Detail rows
 * are removed either by setting FLAG to 2, which every read here then skips, or by a physical
 * DELETE. Only DeleteDeptTrainReqDeclareDetailByFormId joins a caller's transaction; the other
 * statements run on their own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace EDPortal.BLL.EHR.TrainManagement
{
    public class DeptTrainReqDeclare
    {
        /// <summary>
        /// Declaration form key. GetBusinessObjectDataOfYearTrain also uses it as the key of
        /// EHR_TRAINPLANREQDECLAREFORM.
        /// </summary>
        public string DeptTrainReqDeclareFormId { get; set; }
        public DeptTrainReqDeclare(){}

        public DeptTrainReqDeclare(string formId)
        {
            DeptTrainReqDeclareFormId = formId;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var sqlTextDictionary = new Dictionary<string, string>();
            // The dictionary key is the table name and the value the query for this form, with the
            // id quote-escaped.
            sqlTextDictionary.Add("EHR_DEPTTRAINREQDECLAREFORM", string.Format(@"SELECT * FROM EHR_DEPTTRAINREQDECLAREFORM WHERE DEPTTRAINREQDECLAREFORMID='{0}' 
                                                                    AND ISNULL(FLAG,0)<>2", EscapeSql(DeptTrainReqDeclareFormId)));
            return sqlTextDictionary;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectDataOfYearTrain()
        {
            var sqlTextDictionary = new Dictionary<string, string>();
            // Reads a different table with the same id and adds a TYPE filter, so a plan form with
            // any other TYPE value yields no row.
            sqlTextDictionary.Add("EHR_TRAINPLANREQDECLAREFORM", string.Format(@"SELECT * FROM EHR_TRAINPLANREQDECLAREFORM WHERE TRAINPLANREQDECLAREFORMID='{0}' 
                                                                    AND ISNULL(FLAG,0)<>2
                                                                    AND TYPE = '计划内'", EscapeSql(DeptTrainReqDeclareFormId)));
            return sqlTextDictionary;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectDataDetail(string detailId)
        {
            var sqlTextDictionary = new Dictionary<string, string>();
            // Looks up one detail row by its own id, not by the form id held on the instance.
            sqlTextDictionary.Add("EHR_DEPTTRAINREQDECLAREDT", string.Format(@"SELECT * FROM EHR_DEPTTRAINREQDECLAREDT WHERE DEPTTRAINREQDECLAREDTID='{0}'
                                                                AND ISNULL(FLAG,0)<>2", EscapeSql(detailId)));
            return sqlTextDictionary;
        }

        /// <summary>
        /// 获取部门级培训需求申报列表明细
        /// </summary>
        /// <param name="strCondition">条件</param>
        /// <returns></returns>
        public DataTable GetDeptTrainReqDeclareDetailByFormId(string strCondition)
        {
            // {0} is the escaped form id and {1} an extra clause appended verbatim, which must be
            // empty or start with AND. Details are ordered by category, department name, then
            // project name.
            var sb = string.Format(@"SELECT *
                                            FROM EHR_DEPTTRAINREQDECLAREDT 
                                            WHERE DEPTTRAINREQDECLAREFORMID ='{0}'
                                            AND ISNULL(FLAG,0)<>2
                                            {1}
                                            ORDER BY CATEGORY,UNDERDEPTNAME,TRAINPROJECTNAME", EscapeSql(DeptTrainReqDeclareFormId), strCondition);

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获部门级培训需求申报列表明细
        /// </summary>
        /// <param name="strCondition">条件</param>
        /// <returns></returns>
        public DataTable GetDeptTrainReqDeclareDetail(string strCondition)
        {
            // The WHERE test on FM.FLAG still keeps details whose form row is missing, because
            // ISNULL turns their null FM.FLAG into 0. WFlag is 已完成 only when the form Flag is 1,
            // and 进行中 for any other value, including null. Rows are ordered by filling department
            // code, then plan start date.
            var sb = string.Format(@"SELECT DT.*,FM.FILLDEPTNAME,FM.FILLDEPTID,
                                            DBO.F_PORTAL_GETPID(FM.EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(FM.EXTENDEDATTRIBUTE) AS FId 
                                              ,CASE WHEN  FM.Flag=1 THEN '已完成' ELSE '进行中'END AS WFlag
                                            FROM EHR_DEPTTRAINREQDECLAREDT DT
                                            LEFT JOIN EHR_DEPTTRAINREQDECLAREFORM FM ON DT.DEPTTRAINREQDECLAREFORMID = FM.DEPTTRAINREQDECLAREFORMID
                                            WHERE ISNULL(FM.FLAG,0) <> 2 AND ISNULL(DT.FLAG,0) <> 2
                                            {0}
                                            ORDER BY FM.FILLDEPTCODE,DT.PLANSTDATE", strCondition);

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 根据用户编码，和部门编码获取用户Id和部门Id
        /// </summary>
        /// <param name="UserCode"></param>
        public void GetUserIdAndDeptId(string UserCode, string DeptCode, ref string UserId, ref string DeptId)
        {
            // The two SELECT statements in one batch return two result tables, read in order as
            // Tables[0] and Tables[1].
            var sb = string.Format(@"SELECT UserId AS USERID
                                              FROM V_EHR_USERS
                                              WHERE UserCode='{0}';
                                              SELECT OrgUnitId AS DEPTID
                                              FROM V_OU_GroupAndDept
                                              WHERE OrgUnitCode='{1}'", EscapeSql(UserCode), EscapeSql(DeptCode));

            var dataSet = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb.ToString());

            // Only the first matching row of each table is used. If no user matches, Rows[0]
            // throws before either ref argument is set; if only the department is missing, UserId
            // is already written when the second line throws.
            UserId = dataSet.Tables[0].Rows[0]["USERID"].ToString();
            DeptId = dataSet.Tables[1].Rows[0]["DEPTID"].ToString();
        }

        /// <summary>
        /// 删除培训需求培训内容信息
        /// </summary> 
        public void DeleteDeptTrainReqDeclareDetailByFormId(DbTransaction globalTrans)
        {
            // Soft-deletes every detail of this form inside globalTrans, so the change commits or
            // rolls back together with the caller's other statements.
            string deleteGrid = string.Format(@"UPDATE EHR_DEPTTRAINREQDECLAREDT
                                               SET FLAG = 2
                                               WHERE DEPTTRAINREQDECLAREFORMID= '{0}'", EscapeSql(DeptTrainReqDeclareFormId));
            AppConfig.PortalDataBase.ExecuteNonQuery(globalTrans, CommandType.Text, deleteGrid);
        }

        /// <summary>
        /// 删除培训需求培训内容明细信息
        /// </summary> 
        public void DeleteDeptTrainReqDeclareDetailByDTId(string id)
        {
            // Soft-deletes a single detail row by its own id, outside any transaction.
            string deleteGrid = string.Format(@"UPDATE EHR_DEPTTRAINREQDECLAREDT
                                               SET FLAG = 2
                                               WHERE DEPTTRAINREQDECLAREDTID= '{0}'", EscapeSql(id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, deleteGrid);
        }

        /// <summary>
        /// 删除培训需求培训内容明细信息
        /// </summary> 
        public void DeleteTrainDetailByFormId()
        {
            // Physically removes all detail rows of the form, including those already flagged 2;
            // this cannot be undone through FLAG.
            string detailDelete = string.Format(@"DELETE EHR_DEPTTRAINREQDECLAREDT
                                               WHERE DEPTTRAINREQDECLAREFORMID= '{0}'", EscapeSql(DeptTrainReqDeclareFormId));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, detailDelete);
        }

        /// <summary>
        /// Doubles single quotes so each value stays one SQL literal; null is passed through.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
