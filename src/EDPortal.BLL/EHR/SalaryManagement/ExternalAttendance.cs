/*
 * Reads, seeds and deletes attendance records for externally hired staff. The records are a header
 * row in EHR_EXTERNALATTENDANCEFORM and detail rows in EHR_EXTERNALATTENDANCEDETAIL, linked by the
 * header's id. ExternalAttendanceFormId is the state that the detail query, the seeding and the
 * detail deletes filter on, so it must be set first, usually through the one-argument constructor.
 * SaveInitAttendance builds detail rows from the V_EHR_USERS view for each department listed in
 * FillDeptIds and writes them in the caller's transaction. The user-scoped query and delete keep
 * only rows whose department is reached from that user's DEPTID in the view. The remaining helpers
 * return SQL text keyed by table name, or resolve a user code to ids through ref arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// 外聘人员考勤基本信息
    /// </summary>
    public class ExternalAttendance
    {
        /// <summary>
        /// 外聘人员考勤表ID
        /// </summary>
        public string ExternalAttendanceFormId
        {
            get;
            set;
        }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string DeptId
        {
            get;
            set;
        }
        /// <summary>
        /// 填报部门IDs
        /// </summary>
        public string FillDeptIds
        {
            get;
            set;
        }
        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public ExternalAttendance()
        {
            
        }
        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="bizId"></param>
        public ExternalAttendance(string bizId)
        {
            ExternalAttendanceFormId = bizId;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Hara
        /// becomes O''Hara; null passes through as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // The dictionary maps the table name to SELECT text, not to loaded rows. The id is
            // quote-escaped because it is spliced into the literal rather than bound as a
            // parameter.
            businessData.Add("EHR_EXTERNALATTENDANCEFORM", string.Format("SELECT * FROM EHR_EXTERNALATTENDANCEFORM WHERE EXTERNALATTENDANCEFORMID='{0}'", EscapeSqlValue(ExternalAttendanceFormId)));
            return businessData;
        }

        public Dictionary<string, string> GetBusinessObjectDataDetail(string detailId)
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // Same shape as GetBusinessObjectData, but it selects one detail row by detailId and
            // does not check that the row belongs to this form.
            businessData.Add("EHR_EXTERNALATTENDANCEDETAIL", string.Format("SELECT * FROM EHR_EXTERNALATTENDANCEDETAIL WHERE EXTERNALATTENDANCEDETAILID='{0}'", EscapeSqlValue(detailId)));
            return businessData;
        }
        #region 根据UserId和StrCondition查询外聘人员考勤明细表中人员信息
        /// <summary>
        /// Returns this form's detail rows with the user's AbbrName from a left join, so a detail
        /// row with no matching user still appears with a null AbbrName. Rows are ordered by
        /// department code, then user code. strCondition is placed verbatim after the WHERE
        /// clauses, so it must be empty or begin with AND.
        /// </summary>
        public DataTable GetAttendanceDetailById(string userId, string strCondition)
        {
            string sqlText = string.Empty;
            // With a userId, only rows whose DEPTID is among the OrgUnitIds of view users sharing
            // that user's DEPTID are kept. The innermost subquery is compared with =, so it must
            // yield at most one DEPTID for the user. If it yields none, no rows match.
            if (!string.IsNullOrEmpty(userId))
            {
                sqlText = string.Format(@"SELECT EAD.*,OU.AbbrName
                    FROM EHR_EXTERNALATTENDANCEDETAIL EAD
                    LEFT JOIN OrganizationUsers OU ON EAD.USERID = OU.UserId
                    WHERE EXTERNALATTENDANCEFORMID =@externalAttendanceFormId
                    AND EAD.DEPTID IN (SELECT DISTINCT OrgUnitId FROM V_EHR_USERS WHERE DEPTID = (SELECT DEPTID FROM V_EHR_USERS WHERE UserId=@userId))
                    {0}
                    ORDER BY EAD.DEPTCODE,EAD.USERCODE", strCondition);
            }
            else
            {
                sqlText = string.Format(@"SELECT EAD.*,OU.AbbrName
                    FROM EHR_EXTERNALATTENDANCEDETAIL  EAD
                    LEFT JOIN OrganizationUsers OU ON EAD.USERID = OU.UserId
                    WHERE EXTERNALATTENDANCEFORMID =@externalAttendanceFormId
                    {0}
                    ORDER BY EAD.DEPTCODE,EAD.USERCODE", strCondition);
            }
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sqlText);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@externalAttendanceFormId", DbType.String, ExternalAttendanceFormId);
            // @userId is bound only in the branch whose SQL text refers to it.
            if (!string.IsNullOrEmpty(userId))
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userId", DbType.String, userId);
            }
            // Only the first table of the returned DataSet is used.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }
        #endregion

        #region 根据某些过滤条件获取外聘人员考勤表
        /// <summary>
        /// 根据某些过滤条件获取外聘人员考勤表
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetExternalAttendanceByFilter(string condition)
        {
            StringBuilder sqlText = new StringBuilder();
            // WHERE 1=1 lets condition be appended as a chain of AND clauses, or left empty to
            // return every form. PId and FId are computed by database functions from each row's
            // EXTENDEDATTRIBUTE.
            sqlText.Append(string.Format(@"SELECT *,
                    DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                    DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId 
                    FROM EHR_EXTERNALATTENDANCEFORM WHERE 1=1 "));
            // condition is concatenated as raw SQL text with no parameters, so callers must supply
            // a leading AND and any quoting themselves.
            sqlText.Append(condition);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlText.ToString()).Tables[0];
        }
        #endregion

        #region 删除外聘人员考勤明细表中人员信息
        /// <summary>
        /// Removes every detail row of this form, with no user or department scoping. The {0} slot
        /// is filled through the dialect's FormatSql with the same parameter name that is bound
        /// below.
        /// </summary>
        public void DeleteAttendanceDetailById()
        {
            string sqlText = "DELETE FROM EHR_EXTERNALATTENDANCEDETAIL WHERE EXTERNALATTENDANCEFORMID={0}";
            sqlText = SqlDialectFactory.DBDialectInstance.FormatSql(sqlText, "externalAttendanceFormId");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sqlText);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "externalAttendanceFormId", DbType.String, ExternalAttendanceFormId);
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
        }
        #endregion

        #region 初始化当前月份的外聘人员考勤明细表
        /// <summary>
        /// 初始化当前月份的外聘人员考勤明细表
        /// </summary>
        /// <param name="globalTransaction"></param> 
        public void SaveInitAttendance(DbTransaction globalTransaction)
        {
            // userSet is the DataSet that owns userTable. UpdateDataSet below writes the rows
            // added to its first table.
            DataTable userTable = CommonHelper.GetTableStruct("EHR_EXTERNALATTENDANCEDETAIL");
            DataSet userSet = userTable.DataSet;

            // FillDeptIds is a comma-separated list of department ids. Empty pieces, such as those
            // from a trailing comma or "a,,b", are skipped, and a null FillDeptIds throws before
            // any query runs. A department listed twice produces duplicate detail rows for the
            // same users.
            string[] arrayText = FillDeptIds.Split(',');
            foreach (string text in arrayText)
            {
                if (text != string.Empty)
                {
                    // Runs one query per department for users with that DEPTID whose
                    // FORMALEXTERNAL equals the literal in the filter.
                    string strSql = @"SELECT UserId,UserCode,UserName,OrgUnitId,OrgUnitName,OrgUnitCode
                                                      FROM V_EHR_USERS
                                                      WHERE DEPTID =@deptId AND FORMALEXTERNAL = '外聘工'
                                                      ";
                    DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
                    AppConfig.PortalDataBase.AddInParameter(dbCommand, "@deptId", DbType.String, text);
                    DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        DataRow newRow = userTable.NewRow();
                        // Each detail row gets a fresh GUID key and is tied to this form. The
                        // department fields are copied from the user's OrgUnitId, OrgUnitCode and
                        // OrgUnitName, not from the DEPTID that was queried.
                        newRow["EXTERNALATTENDANCEDETAILID"] = Guid.NewGuid();
                        newRow["EXTERNALATTENDANCEFORMID"] = ExternalAttendanceFormId;
                        newRow["USERID"] = row["UserId"];
                        newRow["USERCODE"] = row["UserCode"];
                        newRow["USERNAME"] = row["UserName"];
                        newRow["DEPTID"] = row["OrgUnitId"];
                        newRow["DEPTCODE"] = row["OrgUnitCode"];
                        newRow["DEPTNAME"] = row["OrgUnitName"];
                        userTable.Rows.Add(newRow);
                    }
                }
            }
            try
            {
                // Nothing reaches the database until this single call. It runs inside
                // globalTransaction, so the caller commits or rolls back. Any failure is rethrown
                // as a new Exception with the original kept as the inner exception.
                AppConfig.PortalDataBase.UpdateDataSet(userSet, "EHR_EXTERNALATTENDANCEDETAIL", userSet.Tables[0].TableName, globalTransaction);
            }
            catch (Exception ex)
            {
                throw new Exception("添加外聘人员考勤明细表时出错", ex);
            }
        }
        #endregion

        #region 根据外聘人员考勤表ID删除外聘人员考勤明细表
        /// <summary>
        /// 根据外聘人员考勤表ID删除外聘人员考勤明细表
        /// </summary>
        public void DeleteAttendanceDetailById(string UserId)
        {
            string strSql;
            // With a UserId, only this form's rows in the departments scoped from that user's
            // DEPTID are deleted, the same scope GetAttendanceDetailById reads. With a null or
            // empty UserId, every detail row of the form is removed, as the parameterless overload
            // does.
            if (!string.IsNullOrEmpty(UserId))
                strSql = @"DELETE FROM EHR_EXTERNALATTENDANCEDETAIL WHERE EXTERNALATTENDANCEFORMID = @externalAttendanceFormId
                            AND DEPTID IN (SELECT DISTINCT OrgUnitId FROM V_EHR_USERS WHERE DEPTID = (SELECT DEPTID FROM V_EHR_USERS WHERE UserId=@userId))";
            else
                strSql = @"DELETE FROM EHR_EXTERNALATTENDANCEDETAIL WHERE EXTERNALATTENDANCEFORMID = @externalAttendanceFormId";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@externalAttendanceFormId", DbType.String, ExternalAttendanceFormId);
            if (!string.IsNullOrEmpty(UserId))
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userId", DbType.String, UserId);
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
        }
        #endregion

        #region 根据人员工号获取人员ID和主岗部门ID
        public void GetUserIdAndDeptIdByUserCode(string UserCode, ref string UserId, ref string DeptId, ref string DeptCode)
        {
            string strSql = @"SELECT UserId AS USERID,OrgUnitId AS DEPTID,OrgUnitCode AS DEPTCODE
                                              FROM V_EHR_USERS
                                              WHERE UserCode=@userCode";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userCode", DbType.String, UserCode);
            // Results come back through the ref arguments, taken from the first row that matches
            // UserCode. If nothing matches, Rows[0] throws before any assignment, so the ref
            // values keep what the caller passed in.
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            UserId = dt.Rows[0]["USERID"].ToString();
            DeptId = dt.Rows[0]["DEPTID"].ToString();
            DeptCode = dt.Rows[0]["DEPTCODE"].ToString();
        }
        #endregion
    }
}
