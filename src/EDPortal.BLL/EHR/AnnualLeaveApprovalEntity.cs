/*
 * Manages yearly annual-leave entitlement records in EHR_ANNUALLEAVEAPPROVAL, where FLAG 2 marks a
 * record as removed and most reads exclude it. BatchApprovalAnnualLeaveDays inserts one record per
 * active user and computes each entitlement in SQL, using the same working-age tiers as
 * GetAnnualLeaveStDays. For a list view, GetQueryCondition builds the filter text that
 * GetAnnaulLeaveApprovalList splices into its query. GetAnnaulLeaveApprovalList2 then fills in
 * days taken and days left from the application forms of ApprovalYear. Several methods read
 * UserId, ApprovalYear or Memo, so those properties must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Dapper;
using Belbeto.Portal;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.EHR
{
    /// <summary>
    /// 员工年休题请实体类(独立业务)
    /// </summary>
    public class AnnualLeaveApprovalEntity
    {

        /// <summary>
        /// 年休ID
        /// </summary>
        public string AnnualLeaveApprovalId { get; set; }

        /// <summary>
        /// 人员ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 员工号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 人员名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DeptId { get; set; }

        /// <summary>
        /// 部门CODE
        /// </summary>
        public string DeptCode { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DeptName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// 年龄
        /// </summary>
        public int Age { get; set; }

        /// <summary>
        /// 参加工作日期
        /// </summary>
        public DateTime WorkDate { get; set; }

        /// <summary>
        /// 工龄
        /// </summary>
        public int WorkingAge { get; set; }


        /// <summary>
        /// 正(外)式工
        /// </summary>
        public string FormalExternal { get; set; }

        /// <summary>
        /// 年休时间
        /// </summary>
        public int AnnualLeaveStDays { get; set; }


        /// <summary>
        /// 年休题请年度
        /// </summary>
        public string ApprovalYear { get; set; }


       
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 记录状态
        /// </summary>
        public int Flag { get; set; }

        /// <summary>
        /// 创建人ID
        /// </summary>
        public string CreateUserId { get; set; }

        /// <summary>
        ///创建人
        /// </summary>
        public string CreateUserName { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改人ID
        /// </summary>
        public string LastModifyUserId { get; set; }

        /// <summary>
        ///最后修改人
        /// </summary>
        public string LastModifyUserName { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastModifyDate { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public AnnualLeaveApprovalEntity()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bizId">业务ID</param>
        public AnnualLeaveApprovalEntity(string bizId)
        {
            // Sets only the record id, which is what GetBusinessObjectData needs.
            this.AnnualLeaveApprovalId = bizId;
        }

        /// <summary>
        /// Sets the pair that IsHasApprovaled and GetAnnualLeaveDaysAndWorkDate filter on.
        /// </summary>
        public AnnualLeaveApprovalEntity(string userId,string approvalYear)
        {
            this.UserId = userId;
            this.ApprovalYear = approvalYear;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 根据年休AnnualLeaveApprovalId删除年休
        /// </summary>
        /// <returns></returns>
        public void DeleteAnnualLeaveApprovalByIds(List<string> ids)
        {
            // This is a soft delete that sets FLAG to 2. Dapper expands the list parameter into an
            // IN list, with one value per id.
            string updateSql = string.Format("UPDATE EHR_ANNUALLEAVEAPPROVAL SET FLAG={0} WHERE ANNUALLEAVEAPPROVALID IN {1}", 2, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (DbConnection dbConn = AppConfig.PortalDataBase.CreateConnection())
            {
                dbConn.Open();
                dbConn.Execute(updateSql, new { ids = ids });
            }
        }

        /// <summary>
        /// 根据年休ApprovalYear和Memo删除年休
        /// </summary>
        /// <returns></returns>
        public bool DeleteAnnualLeaveApprovalByApprovalYear()
        {
            string updateSql = string.Format("DELETE FROM EHR_ANNUALLEAVEAPPROVAL " +
                                             " WHERE  APPROVALYEAR = {0} " +//年号
                                             " AND MEMO = {1}", SqlDialectFactory.DBDialectInstance.ParameterPrefix+"year", SqlDialectFactory.DBDialectInstance.ParameterPrefix+"memo");
            using (DbConnection dbConn = AppConfig.PortalDataBase.CreateConnection())
            {
                dbConn.Open();
                // Null Memo is sent as an empty string, so it matches rows whose MEMO is empty but
                // not rows whose MEMO is NULL. The method returns true only when at least one row
                // was deleted.
                if (dbConn.Execute(updateSql, new { year = ApprovalYear, memo = Memo ?? string.Empty }) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取业务数据集合，用于传递给流程
        /// </summary>
        /// <returns>Key:表名 value:查询语句字符串</returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Quotes in the id are doubled, and records already soft-deleted are excluded.
            result.Add("EHR_ANNUALLEAVEAPPROVAL", string.Format("SELECT * FROM EHR_ANNUALLEAVEAPPROVAL WHERE ANNUALLEAVEAPPROVALID='{0}' AND ISNULL(FLAG,0)<>2", (AnnualLeaveApprovalId ?? string.Empty).Replace("'", "''")));
            return result;
        }

        /// <summary>
        /// 业务查询条件组合
        /// </summary>
        /// <param name="workDateFrom"></param>
        /// <param name="workDateTo"></param>
        /// <returns></returns>
        public string GetQueryCondition(string workDateFrom,string workDateTo)
        {
            // The text starts with "AND 1=1" because it is appended after an existing WHERE
            // clause. Each further filter is added only when its value is non-empty. For example,
            // if only UserName "a'b" is set, the result is "AND 1=1 AND (AP.USERCODE LIKE '%a''b%'
            // OR AP.USERNAME LIKE '%a''b%' OR OU.AbbrName LIKE '%a''b%')".
            StringBuilder strCondition = new StringBuilder("");
            strCondition.AppendFormat("AND 1=1");
            if (!string.IsNullOrEmpty(this.ApprovalYear))
            {
                strCondition.AppendFormat(" AND APPROVALYEAR='{0}'", EscapeSqlText(this.ApprovalYear));
            }
            if (!string.IsNullOrEmpty(this.UserName))
            {
                strCondition.AppendFormat(" AND (AP.USERCODE LIKE '%{0}%' OR AP.USERNAME LIKE '%{0}%' OR OU.AbbrName LIKE '%{0}%')", EscapeSqlText(this.UserName));
            }
            if (!string.IsNullOrEmpty(this.DeptId))
            {
                // A department id matches records of that department or of any organization unit
                // whose ParentID is that department.
                strCondition.AppendFormat(" AND (AP.DEPTID = '{0}' or OO.ParentID = '{0}')", EscapeSqlText(this.DeptId));
            }
            // The work-date range is applied only when both bounds are given; a single bound is
            // ignored.
            if(!string.IsNullOrEmpty(workDateFrom) && !string.IsNullOrEmpty(workDateTo))
            {
                strCondition.AppendFormat(" AND WORKDATE >='{0}' AND WORKDATE <='{1}'", EscapeSqlText(workDateFrom), EscapeSqlText(workDateTo));
            }
            if (!string.IsNullOrEmpty(this.FormalExternal))
            {
                strCondition.AppendFormat(" AND FORMALEXTERNAL='{0}'", EscapeSqlText(this.FormalExternal));
            }
            return strCondition.ToString();
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Null passes through unchanged, while every single quote is doubled so that the text
            // cannot close the surrounding literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取年休题请列表
        /// </summary>
        public DataTable GetAnnaulLeaveApprovalList(string strCondition)
        {
            // ACTLEAVEDAYS and SURPLUSLEAVEDAYS start as empty string columns that
            // GetAnnaulLeaveApprovalList2 fills in later. strCondition is inserted verbatim, so it
            // must begin with AND and may use the AP, OO and OU aliases, as GetQueryCondition's
            // output does.
            string strSql = string.Format(@"SELECT *,'' AS ACTLEAVEDAYS, '' AS SURPLUSLEAVEDAYS 
                                            FROM EHR_ANNUALLEAVEAPPROVAL AP
                                            LEFT JOIN OrganizationOfficial OO ON AP.DEPTID = OO.OrgUnitId
                                            LEFT JOIN OrganizationUsers OU ON AP.USERID = OU.UserId
                                            WHERE ISNULL(AP.FLAG,0) <> 2 
                                            {0}
                                            ORDER BY DEPTCODE,AP.USERCODE", strCondition);
            using (DataTable dt= AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取年休题请列表2
        /// </summary>
        public DataTable GetAnnaulLeaveApprovalList2(DataTable dt)
        {
            // All non-deleted forms of ApprovalYear are loaded once and then summed in memory for
            // each approval row.
            string strSql = string.Format(@"SELECT * 
                                            FROM EHR_ANNUALLEAVEAPPLYFORM
                                            WHERE ISNULL(FLAG,0) <> 2 
                                            AND LEAVEYEAR = {0}
                                            ORDER BY APPLYUSERID", "@year");
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@year", DbType.String, ApprovalYear ?? string.Empty);
            DataTable dtvacation = AppConfig.PortalDataBase.ExecuteDataSet(PortalCommand).Tables[0];
            foreach (DataRow row in dt.Rows)
            {
                if (string.IsNullOrEmpty(row["ANNUALLEAVESTDAYS"].ToString()))
                {
                    // A blank entitlement becomes 0 so that the Convert.ToInt32 subtraction below
                    // does not fail.
                    row["ANNUALLEAVESTDAYS"] = 0;
                }
                // The DataTable expression sums the user's form days; it yields DBNull when the
                // user has no forms, and the two computed columns then keep their empty values.
                // For example, an entitlement of 10 with forms of 3 and 2 days gives ACTLEAVEDAYS
                // 5 and SURPLUSLEAVEDAYS 5.
                var v = dtvacation.Compute("SUM(VACATIONDAYS)", "APPLYUSERID ='" + row["USERID"] + "'");
                if (v != DBNull.Value)
                {
                    int actLeaveDays = Convert.ToInt32(v);
                    row["ACTLEAVEDAYS"] = actLeaveDays;
                    row["SURPLUSLEAVEDAYS"] = Convert.ToInt32(row["ANNUALLEAVESTDAYS"]) - actLeaveDays;
                }              
            }
          
            return dt;   
        }

        /// <summary>
        /// 获取人员的正(外)式工
        /// </summary>
        public static string GetFormalExternal(string userId)
        {
            string strSql = string.Format(@"SELECT FORMALEXTERNAL 
                                         FROM OrganizationUserProfile
                                         WHERE UserId = {0}", "@userId");
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@userId", DbType.String, userId ?? string.Empty);
            // ExecuteScalar returns null when the user has no profile row, and the ToString call
            // then throws.
            return AppConfig.PortalDataBase.ExecuteScalar(PortalCommand).ToString();
        }

        /// <summary>
        /// 计算年休天数的判断条件
        /// </summary>
        public void GetAnnualLeaveDaysAndWorkDate()
        {
            // This query has no FLAG filter, so it can read a soft-deleted record. Only the first
            // returned row is used.
            var strSql = string.Format(@"SELECT ANNUALLEAVESTDAYS,WORKDATE 
                                              FROM EHR_ANNUALLEAVEAPPROVAL
                                              WHERE USERID={0}
                                              AND APPROVALYEAR ={1}", "@userId", "@year");
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@userId", DbType.String, UserId ?? string.Empty);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@year", DbType.String, ApprovalYear ?? string.Empty);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(PortalCommand).Tables[0];
            // When no record exists, the entitlement is set to 0 and WorkDate is left as it was.
            if (dt.Rows.Count == 0)
            {
                 this.AnnualLeaveStDays = 0;
            }
            else
            {
                this.AnnualLeaveStDays = Convert.ToInt32(dt.Rows[0]["ANNUALLEAVESTDAYS"]);
                // A zero entitlement returns early, so WorkDate is loaded only when some leave is
                // granted.
                if (this.AnnualLeaveStDays == 0)
                {
                    return ;
                }
                this.WorkDate = Convert.ToDateTime(dt.Rows[0]["WORKDATE"]);
            }
        }

        /// <summary>
        /// 判断人员本年度是否已核定年休
        /// </summary>
        public bool IsHasApprovaled()
        {
            string strSql = string.Format(@"SELECT COUNT(*)
                                            FROM EHR_ANNUALLEAVEAPPROVAL 
                                            WHERE USERID = {0}
                                            AND APPROVALYEAR = {1}
                                            AND ISNULL(FLAG,0)<>2", "@userId", "@year");
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@userId", DbType.String, UserId ?? string.Empty);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@year", DbType.String, ApprovalYear ?? string.Empty);
            // The count excludes soft-deleted records, so a user whose only record was removed
            // counts as not approved.
            if ((int)AppConfig.PortalDataBase.ExecuteScalar(PortalCommand) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 计算核定年休题请休假限制
        /// </summary>
        public static string GetAnnualLeaveStDays(string workDate, string leaveYear, int workingAge)
        {
            // Entitlement tiers by working age: under 2 gives 0 or 5, 2 to 9 gives 5, exactly 10
            // gives 5 or 10, 11 to 19 gives 10, exactly 20 gives 10 or 15, and over 20 gives 15.
            // At 0–1, 10 and 20 the higher value applies only when the hire date is on or before
            // June 30 of its own year. For example, a working age of 10 with a hire date after
            // June 30 gives "5". The result is returned as a string, and a workDate that cannot be
            // parsed throws.
            DateTime currWorkDate = Convert.ToDateTime(workDate);//入职日期
            var standardMonthDay = "-06-30";  //此处是规划统计年休天数的标准日期
            // The cut-off date is built by appending "-06-30" to the hire year and parsing the
            // result.
            DateTime cellDate = Convert.ToDateTime(currWorkDate.ToString("yyyy") + standardMonthDay);
            if (workingAge < 2 && currWorkDate > cellDate)
            {     
                return "0";
            }
            else if (workingAge < 2 && currWorkDate <= cellDate)
            {
                return "5";
            }
            else if (workingAge > 1 && workingAge <10)
            {
                return "5";
            }
            else if (workingAge == 10 && currWorkDate > cellDate)
            {
                return "5";
            }
            else if (workingAge == 10 && currWorkDate <= cellDate)
            {
                return "10";
            }
            else if (workingAge > 10 && workingAge < 20)
            {
                return "10";
            }
            else if (workingAge == 20 && currWorkDate > cellDate)
            {
                return "10";
            }
            else if (workingAge == 20 && currWorkDate <= cellDate)
            {
                return "15";
            }
            else if (workingAge > 20)
            {
                return "15";
            }

            return "0";

        }

        /// <summary>
        /// 批量核定年休天数
        /// </summary>
        public bool  BatchApprovalAnnualLeaveDays(string currUserId,string currUserName)
        {
            // The statement inserts one record per V_EHR_USERS row with FLAG 1 and STATE '在职'.
            // WORKINGAGE is the DATEDIFF year count from WORKDATE to the approval year, and a null
            // WORKDATE gives 0. The CASE follows the tiers of GetAnnualLeaveStDays. The statement
            // does not check for existing records of the same year, so running it again adds
            // another set of rows. Flag is formatted into the text as an integer, while every
            // other caller-supplied value is a parameter.
            var strSql = string.Format(@" DECLARE @ToYear VARCHAR(4);
                                                DECLARE @ToDay VARCHAR(6);
                                                SELECT @ToDay = '-06-30';--以那天为标准统计休假，如果统计标准日期有变，修改时要仿照此格式
                                                SELECT @ToYear = CONVERT(Date,{0});--核定年
        
                                                INSERT INTO EHR_ANNUALLEAVEAPPROVAL 
                                                (ANNUALLEAVEAPPROVALID,USERID,USERCODE,USERNAME,DEPTID,
                                                DEPTCODE,DEPTNAME,SEX,AGE,WORKDATE,WORKINGAGE,
                                                FORMALEXTERNAL,APPROVALYEAR,MEMO,FLAG,
                                                CREATEUSERID,CREATEUSERNAME,CREATEDATE,
                                                LASTMODIFYUSERID,LASTMODIFYUSERNAME,LASTMODIFYDATE,ANNUALLEAVESTDAYS)
                                                 (SELECT NEWID() AS ANNUALLEAVEAPPROVALID,
			                                              UserId AS USERID,UserCode AS USERCODE,UserName AS USERNAME,
			                                              OrgUnitId AS DEPTID,OrgUnitCode AS DEPTCODE,OrgUnitName AS DEPTNAME,
                                                  Sex AS SEX,Age AS AGE,WORKDATE,
                                                  ISNULL(DATEDIFF(YEAR,WORKDATE,@ToYear),0) AS WORKINGAGE,
                                                  FORMALEXTERNAL,{0} AS APPROVALYEAR,
                                                  {1} AS MEMO,{2} AS FLAG,{3} AS CREATEUSERID,{4} AS CREATEUSERNAME,
                                                  GETDATE() AS CREATEDATE,{3} AS LASTMODIFYUSERID,{4} AS LASTMODIFYUSERNAME,
                                                  GETDATE() AS LASTMODIFYDATE,
                                                 CASE 
                                                WHEN WorkDate IS NULL THEN 0
						                        WHEN DATEDIFF(YEAR,WorkDate,@ToYear) < 2 AND WorkDate > (CONVERT(VARCHAR(4), WorkDate,23) + @ToDay)  THEN 0
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear) < 2 AND WorkDate <= (CONVERT(VARCHAR(4), WorkDate,23) + @ToDay)  THEN 5
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear)>1 AND DATEDIFF(YEAR,WorkDate,@ToYear+@ToDay)<10 THEN 5 
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear)=10 AND WorkDate > (CONVERT(VARCHAR(4), WorkDate,23) + @ToDay) THEN 5 
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear)=10 AND WorkDate <= (CONVERT(VARCHAR(4), WorkDate,23) + @ToDay) THEN 10
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear)>10 AND DATEDIFF(YEAR,WorkDate,@ToYear+@ToDay)<20 THEN 10 
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear)=20 AND WorkDate > (CONVERT(VARCHAR(4), WorkDate,23) + @ToDay) THEN 10 
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear)=20 AND WorkDate <= (CONVERT(VARCHAR(4), WorkDate,23) + @ToDay) THEN 15
                                                WHEN DATEDIFF(YEAR,WorkDate,@ToYear)>20 THEN 15 
                                                        END
                                                        AS ANNUALLEAVESTDAYS
                                                        FROM V_EHR_USERS 
                                                        WHERE FLAG = 1 AND STATE = '在职' 
                                                        --AND FORMALEXTERNAL = '正式工'
                                                        )", "@approvalYear", "@memo", Flag, "@currUserId", "@currUserName");
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql.ToString());
            // Null values are sent as empty strings, so each parameter placeholder in the SQL is
            // always bound.
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@approvalYear", DbType.String, ApprovalYear ?? string.Empty);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@memo", DbType.String, Memo ?? string.Empty);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@currUserId", DbType.String, currUserId ?? string.Empty);
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@currUserName", DbType.String, currUserName ?? string.Empty);
            // The result is true when at least one user row was inserted and false when the view
            // returned no rows.
            if (AppConfig.PortalDataBase.ExecuteNonQuery(PortalCommand) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    #endregion
    }
}
