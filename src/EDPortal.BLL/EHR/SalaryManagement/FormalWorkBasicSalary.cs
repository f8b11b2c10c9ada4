/*
 * Maintains the per-user basic salary rows of regular staff in EHR_FORMALWORKBASICSALARY and reads
 * related user data. Instance methods depend on UserId or UserCode having been set.
 * GetUserIdAndDeptIdByUserCode fills UserId, DeptId and DeptName from UserCode. Alongside a
 * filtered list query, an id-list delete and lookups, two methods act on the whole table with no
 * filter at all. One adds a fixed amount to every row's WORKINGAGESALARY, and the other deletes
 * every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;
using Dapper;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// 在编职工工资信息
    /// </summary>
    public class FormalWorkBasicSalary
    {
        /// <summary>
        /// 在编职工工资表ID
        /// </summary>
        public string FormalWorkBasicSalaryId
        {
            get;
            set;
        }
        /// <summary>
        /// 人员ID
        /// </summary>
        public string UserId
        {
            get;
            set;
        }
        /// <summary>
        /// 人员工号
        /// </summary>
        public string UserCode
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
        /// 部门名称
        /// </summary>
        public string DeptName
        {
            get;
            set;
        }
        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public FormalWorkBasicSalary()
        {
            
        }
        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="bizId"></param>
        public FormalWorkBasicSalary(string bizId)
        {
            FormalWorkBasicSalaryId = bizId;
        }

        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // Same pattern as the allowance header: SELECT text keyed by table name, escaped id
            // spliced into the literal, and FLAG 2 rows left out.
            businessData.Add("EHR_FORMALWORKBASICSALARY", string.Format("SELECT * FROM EHR_FORMALWORKBASICSALARY WHERE FORMALWORKBASICSALARYID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSqlValue(FormalWorkBasicSalaryId)));
            return businessData;
        }

        #region 根据条件获取在编职工工资表
        public DataTable GetBasicSalaryList(string strCondition)
        {
            // FULLDEPTNAME is the unit's own name at OrgUnitLevel 2, and parent name, hyphen, own
            // name at level 3. At any other level, or when the unit is not found, it is null.
            // Example: parent X with child Y gives X-Y. strCondition is inserted raw after the
            // FLAG filter, so it must be empty or begin with AND.
            string strSql = string.Format(@"SELECT BS.*,OU.AbbrName,
                                            CASE O.OrgUnitLevel WHEN 2 THEN O.OrgUnitNAME WHEN 3 THEN OO.OrgUnitNAME + '-' + O.OrgUnitNAME END AS FULLDEPTNAME 
                                            FROM EHR_FORMALWORKBASICSALARY BS
                                            LEFT JOIN dbo.OrganizationOfficial AS O ON BS.DEPTID = O.OrgUnitId 
                                            LEFT JOIN dbo.OrganizationOfficial AS OO ON O.ParentID = OO.OrgUnitId 
                                            LEFT JOIN OrganizationUsers OU ON BS.USERID = OU.UserId
                                            WHERE ISNULL(BS.FLAG,0) <> 2 
                                            {0}
                                            ORDER BY AJUSTSALARYDATE DESC,USERCODE ASC", strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }
        #endregion

        #region 删除在编职工工资表
        /// <summary>
        /// 根据主表Id删除在编职工工资表
        /// </summary>
        public void DeleteBasicSalaryByIds(List<string> ids)
        {
            string strCondition = string.Empty;
            // Dapper expands ids into one parameter per element inside the IN list. The parameter
            // name is built with the dialect's prefix, matching the name passed in the anonymous
            // object.
            string cmdText = string.Format(@"DELETE FROM EHR_FORMALWORKBASICSALARY WHERE FORMALWORKBASICSALARYID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (var conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                conn.Execute(cmdText, new { ids = ids });
            }
        }
        #endregion

        #region 判断本月是否已添加在编职工工资信息
        public bool IsHasFormalWorkBasicSalary()
        {
            // Counts every salary row for this.UserId with no year or month filter, so the method
            // returns true as soon as the user has any row at all.
            string strSql = @"SELECT COUNT(*)
                                              FROM EHR_FORMALWORKBASICSALARY
                                              WHERE USERID=@userId";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userId", DbType.String, this.UserId);
            int count = (int)AppConfig.PortalDataBase.ExecuteScalar(dbCommand);
            if (count == 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 获取当前人员的工资卡号
        public string GetBankCardNumber()
        {
            // A null BANKCARDNUMBER is replaced with 0 through ISNULL, and a user with no profile
            // row gets "0" as well. If several profile rows match, the first one returned is used.
            string strSql = @"SELECT ISNULL(BANKCARDNUMBER,0) AS BANKCARDNUMBER
                                              FROM OrganizationUserProfile
                                              WHERE USERID=@userId";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userId", DbType.String, this.UserId);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return "0";
            }
            return dt.Rows[0]["BANKCARDNUMBER"].ToString();
        }
        #endregion

        #region 批量添加工龄工资
        /// <summary>
        /// 批量添加工龄工资
        /// </summary>
        /// <returns></returns>
        public bool BatchAddWorkingAgeSalary()
        {
            // Adds 7 to WORKINGAGESALARY on every row of the table, treating null as 0. Calls
            // accumulate, so a row at 14 becomes 21 after one more call. The method returns true
            // when at least one row was updated.
            string strSql = @"UPDATE EHR_FORMALWORKBASICSALARY SET WORKINGAGESALARY=(ISNULL(WORKINGAGESALARY,0)+7)";
            if (AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 删除在编职工工资表中的所有数据
        /// <summary>
        /// 删除在编职工工资表中的所有数据
        /// </summary>
        /// <returns></returns>
        public bool DeleteBasicSalary()
        {
            // Deletes every row, regardless of FLAG or user. It returns false only when the table
            // was already empty.
            string strSql = "DELETE FROM EHR_FORMALWORKBASICSALARY";
            if (AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 根据人员工号获取人员ID和主岗部门ID
        public void GetUserIdAndDeptIdByUserCode()
        {
            string strSql = @"SELECT OU.UserId AS USERID,OOF.OrgUnitId AS DEPTID,OOF.OrgUnitName AS DEPTNAME
                                              FROM OrganizationUsers OU
                                              JOIN OrganizationOfficial OOF ON OU.OrganizationId = OOF.OrgUnitId
                                              WHERE Ou.UserCode=@userCode";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userCode", DbType.String, UserCode);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            // An unknown UserCode returns without changes, leaving UserId, DeptId and DeptName as
            // they were. The allowance class's method of the same name throws in that case.
            if (dt.Rows.Count == 0)
            {
                return;
            }
            UserId = dt.Rows[0]["USERID"].ToString();
            DeptId = dt.Rows[0]["DEPTID"].ToString();
            DeptName = dt.Rows[0]["DEPTNAME"].ToString();
        }
        #endregion
    }
}
