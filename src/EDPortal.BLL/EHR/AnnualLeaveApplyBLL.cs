/*
 * Reads annual-leave application forms from EHR_ANNUALLEAVEAPPLYFORM. An instance holds one form
 * id and turns it into the table-name-to-query map that is handed to a process. Two static helpers
 * look up one user's forms: the approved forms of the current year with a running yearly total,
 * and whether any form is still in FLAG 0.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace EDPortal.BLL.EHR
{
    /// <summary>
    /// 年休休假申请BLL类
    /// </summary>
    public class AnnualLeaveApply
    {
        /// <summary>
        /// 年休休假申请表单
        /// </summary>
        public string AnnualLeaveApplyFormId { get; set; }
        
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public AnnualLeaveApply()
        {

        }

        /// <summary>
        /// The id stored here is the only input that GetBusinessObjectData uses.
        /// </summary>
        public AnnualLeaveApply(string bizId)
        {
            this.AnnualLeaveApplyFormId = bizId;
        }

        #endregion

        /// <summary>
        /// 获取业务数据集合，用于传递给流程
        /// </summary>
        /// <returns>Key:表名 value:查询语句字符串</returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Single quotes are doubled so that the id stays inside the SQL string literal, and a
            // null id becomes an empty literal.
            result.Add("EHR_ANNUALLEAVEAPPLYFORM", string.Format("SELECT * FROM EHR_ANNUALLEAVEAPPLYFORM WHERE ANNUALLEAVEAPPLYFORMID='{0}'", (AnnualLeaveApplyFormId ?? string.Empty).Replace("'", "''")));
            return result;
        }
        /// <summary>
        /// 通过UserId查询年休休假信息
        /// </summary>
        /// <param name="userId">userId</param>
        /// <returns></returns>
        public static DataTable GetAnnualLeaveApplyByUserId(string userId)
        {
            // The window SUM adds VACATIONDAYS over every returned row of the same user and year
            // and repeats that total on each row. For example, forms of 3 and 2 days both carry
            // SUMVACATIONDAYS 5. The year is taken from the server clock at call time, and only
            // forms with FLAG 1 and a non-null VACATIONDAYS are counted.
            string strSql = string.Format(@"SELECT *,
                    DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                    DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId,
                    SUM(VACATIONDAYS) OVER(PARTITION BY APPLYUSERID,LEAVEYEAR) AS SUMVACATIONDAYS
                    FROM EHR_ANNUALLEAVEAPPLYFORM WHERE ISNULL(FLAG,0)<>2 AND APPLYUSERID ={0}
                    AND LEAVEYEAR = '{1}' AND VACATIONDAYS IS NOT NULL AND FLAG =1", "@userId",DateTime.Now.ToString("yyyy"));
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@userId", DbType.String, userId);
            return AppConfig.PortalDataBase.ExecuteDataSet(PortalCommand).Tables[0];
        }

        /// <summary>
        /// Returns true when the user has at least one form with FLAG 0, and false when there is
        /// none.
        /// </summary>
        public static bool IsWorkFlowIng(string userId)
        {
            string strSql = string.Format("SELECT COUNT(*) FROM EHR_ANNUALLEAVEAPPLYFORM "
                + " WHERE APPLYUSERID= {0} "
                + " AND FLAG = {1}", "@userId", 0);
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@userId", DbType.String, userId);
            // The cast to int relies on COUNT(*) coming back as a SQL int.
            if ((int)AppConfig.PortalDataBase.ExecuteScalar(PortalCommand) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
