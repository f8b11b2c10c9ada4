/*
 * Handles monthly attendance allowances for regular staff. Each user and month has a header row in
 * EHR_FORMALWORKALLOWANCE, and its item rows in EHR_ALLOWANCELIST share its FORMALWORKALLOWANCEID.
 * Instance methods take their keys from the properties, so FormalWorkAllowanceId, UserId,
 * UserCode, or Year and Month must be set first, depending on the call.
 * GetUserIdAndDeptIdByUserCode fills UserId and the department fields from UserCode. Both methods
 * that delete headers remove the items first within the same command text. Queries bind parameters
 * through the portal database, expand id lists through Dapper, or splice a caller-supplied
 * condition into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Dapper;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// 在编职工考勤补贴表
    /// </summary>
    public class FormalWorkAllowance
    {
        /// <summary>
        /// 在编职工考勤补贴表ID
        /// </summary>
        public string FormalWorkAllowanceId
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
        /// 人员名称
        /// </summary>
        public string UserName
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
        /// 部门编号
        /// </summary>
        public string DeptCode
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
        /// 年份
        /// </summary>
        public string Year
        {
            get;
            set;
        }
        /// <summary>
        /// 月份
        /// </summary>
        public string Month
        {
            get;
            set;
        }
        /// <summary>
        /// 无参数构造函数
        /// </summary>
        public FormalWorkAllowance()
        {
            
        }
        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="bizId"></param>
        public FormalWorkAllowance(string bizId)
        {
            FormalWorkAllowanceId = bizId;
        }

        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // Header rows whose FLAG is 2 are left out; a null FLAG counts as 0 and is kept.
            businessData.Add("EHR_FORMALWORKALLOWANCE", string.Format("SELECT * FROM EHR_FORMALWORKALLOWANCE WHERE FORMALWORKALLOWANCEID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSqlValue(FormalWorkAllowanceId)));
            return businessData;
        }

        public Dictionary<string, string> GetBusinessObjectDataAllowanceList(string allowanceListId)
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            businessData.Add("EHR_ALLOWANCELIST", string.Format("SELECT * FROM EHR_ALLOWANCELIST WHERE ALLOWANCELISTID='{0}'", EscapeSqlValue(allowanceListId)));
            return businessData;
        }
        #region 根据在编职工考勤补贴表Id查询在编职工考勤补贴列表
        /// <summary>
        /// Each returned item row carries SUMAMOUNT, the total ALLOWANCEAMOUNT of all items of the
        /// same header. It is a window sum, so the item rows are not collapsed. Items with a zero
        /// or null amount are filtered out first. Example: items of 100, 0 and 50 give two rows,
        /// each with SUMAMOUNT 150.
        /// </summary>
        public static DataTable GetAllowanceListByFormalWorkAllowanceId(string formalWorkAllowanceId)
        {
            string strSql = @"SELECT *,
                    SUM(ALLOWANCEAMOUNT) OVER(PARTITION BY FORMALWORKALLOWANCEID) AS SUMAMOUNT
                    FROM EHR_ALLOWANCELIST WHERE  FORMALWORKALLOWANCEID =@formalWorkAllowanceId
                    AND ISNULL(ALLOWANCEAMOUNT,0) <> 0";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@formalWorkAllowanceId", DbType.String, formalWorkAllowanceId);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }
        #endregion

        #region 根据ID删除在编职工考勤补贴信息
        public void DeleteAllowanceByIds(List<string> ids)
        {
            // Dapper expands the list parameter written after IN into one parameter per element,
            // and the name is built with the dialect's prefix. Item rows are deleted before their
            // headers in the same command text.
            string cmdText = string.Format(@" DELETE FROM EHR_ALLOWANCELIST WHERE FORMALWORKALLOWANCEID IN {0};
                            DELETE FROM EHR_FORMALWORKALLOWANCE WHERE FORMALWORKALLOWANCEID IN {0};", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            using (var conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                conn.Execute(cmdText, new { ids = ids });
            }
        }

        #endregion

        #region 根据选择月份，删除该月份的补贴信息
        /// <summary>
        /// Works in two steps. First it collects the ids of the headers for this.Year and
        /// this.Month. Then a single command deletes the items under those ids and the headers of
        /// that month. If the month has no headers, nothing is executed.
        /// </summary>
        public void DeleteAllowanceByYearMonth()
        {
            //获取该年该月的在编职工考勤补贴Ids
            string strSql = @"SELECT FORMALWORKALLOWANCEID FROM EHR_FORMALWORKALLOWANCE
                                            WHERE YEAR =@year AND MONTH = @month";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@year", DbType.String, this.Year);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@month", DbType.String, this.Month);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            StringBuilder fromalWorkAllowanceIds = new StringBuilder("");
            foreach (DataRow dr in dt.Rows)
            {
                // Each id is quoted and followed by a comma, e.g. ids A and B build 'A','B', with
                // the trailing comma trimmed before use.
                fromalWorkAllowanceIds.AppendFormat("'{0}',", dr["FORMALWORKALLOWANCEID"].ToString());
            }
            if (!string.IsNullOrEmpty(fromalWorkAllowanceIds.ToString()))
            {
                string cmdText = string.Format(@"DELETE FROM EHR_ALLOWANCELIST WHERE FORMALWORKALLOWANCEID IN ({0});
                           DELETE FROM EHR_FORMALWORKALLOWANCE WHERE YEAR =@year AND MONTH = @month;", fromalWorkAllowanceIds.ToString().TrimEnd(','));
                DbCommand deleteCommand = AppConfig.PortalDataBase.GetSqlStringCommand(cmdText);
                AppConfig.PortalDataBase.AddInParameter(deleteCommand, "@year", DbType.String, this.Year);
                AppConfig.PortalDataBase.AddInParameter(deleteCommand, "@month", DbType.String, this.Month);
                AppConfig.PortalDataBase.ExecuteNonQuery(deleteCommand);
            }
        }
        #endregion

        #region 根据补贴明细Id删除补贴信息
        /// <summary>
        /// Static delete of one item by ALLOWANCELISTID through Dapper. It binds id as a plain
        /// string, whereas DeleteAllowanceList parses it to a Guid first.
        /// </summary>
        public static void DeleteAllowanceListById(string id)
        {
            string cmdText = string.Format("DELETE FROM EHR_ALLOWANCELIST WHERE ALLOWANCELISTID ={0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "id");
            using (var conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                conn.Execute(cmdText, new { id = id });
            }
        }
        #endregion

        #region 判断本月是否已添加在编职工考勤补贴信息
        public bool IsHasFormalWorkAllowance(string year, string month)
        {
            string strSql = @"SELECT COUNT(*)
                                              FROM EHR_FORMALWORKALLOWANCE
                                              WHERE USERID=@userId
                                              AND YEAR=@year AND MONTH=@month";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userId", DbType.String, this.UserId);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@year", DbType.String, year);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@month", DbType.String, month);
            // The (int) cast relies on COUNT(*) coming back as an Int32. Any non-zero count means
            // this.UserId already has a header for the given year and month.
            int count = (int)AppConfig.PortalDataBase.ExecuteScalar(dbCommand);
            if (count == 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 根据主表获取在编职工考勤补贴信息
        public DataTable GetAllowanceList(string strCondition)
        {
            // strCondition is inserted raw after the FLAG filter and before ORDER BY, so it must
            // be empty or begin with AND. A header with several items appears once per item in the
            // join. All copies share the same SUMAMOUNT, so DISTINCT folds them into one row per
            // header. Example: items of 30 and 20 give one row with 50, and a header without items
            // gets 0 through ISNULL.
            string strSql = string.Format(@"SELECT DISTINCT AL.*,OU.AbbrName,ISNULL(SUM(L.ALLOWANCEAMOUNT) OVER(PARTITION BY L.FORMALWORKALLOWANCEID),0) AS SUMAMOUNT
                                            FROM EHR_FORMALWORKALLOWANCE AL
                                            LEFT JOIN OrganizationUsers OU ON AL.USERID = OU.UserId
                                            LEFT JOIN EHR_ALLOWANCELIST L ON AL.FORMALWORKALLOWANCEID = L.FORMALWORKALLOWANCEID
                                            LEFT JOIN OrganizationOfficial O ON AL.DEPTID = O.OrgUnitId
                                            WHERE ISNULL(AL.FLAG,0) <> 2 
                                            {0}
                                            ORDER BY YEAR,MONTH,DEPTCODE,USERCODE", strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }
        #endregion

        #region 根据在编职工考勤补贴表Id查询在编职工考勤补贴表中的补贴明细
        public DataTable GetAllowanceList()
        {
            string strSqlText = @"SELECT * FROM EHR_ALLOWANCELIST WHERE FORMALWORKALLOWANCEID=@formalWorkAllowanceId
                               ORDER BY ALLOWANCECONTENT DESC";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSqlText);
            // FormalWorkAllowanceId must be a GUID string: new Guid throws FormatException on
            // other text and ArgumentNullException on null. Items are returned ordered by
            // ALLOWANCECONTENT descending.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@formalWorkAllowanceId", DbType.Guid, new Guid(this.FormalWorkAllowanceId));
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }
        #endregion

        #region 保存补贴明细信息
        /// <summary>
        /// Issues one UPDATE per row of dt, matched on ALLOWANCELISTID. A row with no matching id
        /// changes nothing, and no rows are ever inserted. With a non-null globalTransaction every
        /// update joins it; otherwise each update runs on its own.
        /// </summary>
        public void SaveAllowanceList(DataTable dt, DbTransaction globalTransaction)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string strSqlText = @"UPDATE EHR_ALLOWANCELIST SET ALLOWANCECONTENT=@allowanceContent,ALLOWANCEAMOUNT=@allowanceAmount,ISNEEDTAX=@isNeedTax WHERE ALLOWANCELISTID=@allowanceListId";
                DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSqlText);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "@allowanceContent", DbType.String, dr["ALLOWANCECONTENT"]);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "@allowanceAmount", DbType.Decimal, dr["ALLOWANCEAMOUNT"]);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "@isNeedTax", DbType.String, dr["ISNEEDTAX"]);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "@allowanceListId", DbType.String, dr["ALLOWANCELISTID"]);
                if (globalTransaction != null)
                {
                    AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand, globalTransaction);
                }
                else
                {
                    AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
                }
            }
        }
        #endregion

        #region 根据补贴明细Id删除补贴信息
        public void DeleteAllowanceList(string allowanceListId)
        {
            string strSqlText = @"DELETE FROM EHR_ALLOWANCELIST WHERE ALLOWANCELISTID=@allowanceListId";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSqlText);
            // allowanceListId is parsed with new Guid, so non-GUID text throws before any command
            // runs.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@allowanceListId", DbType.Guid, new Guid(allowanceListId));
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
        }
        #endregion

        #region 根据人员工号获取人员ID和主岗部门ID
        public void GetUserIdAndDeptIdByUserCode()
        {
            // The department is the OrganizationOfficial unit whose OrgUnitId equals the user's
            // OrganizationId. The inner join drops users without such a unit.
            string strSql = @"SELECT OU.UserId AS USERID,OOF.OrgUnitId AS DEPTID,OOF.OrgUnitCode AS DEPTCODE,OOF.OrgUnitName AS DEPTNAME
                                              FROM OrganizationUsers OU
                                              JOIN OrganizationOfficial OOF ON OU.OrganizationId = OOF.OrgUnitId
                                              WHERE Ou.UserCode=@userCode";
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "@userCode", DbType.String, UserCode);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            // With no matching row, Rows[0] throws, and UserId and the department properties keep
            // their earlier values.
            UserId = dt.Rows[0]["USERID"].ToString();
            DeptId = dt.Rows[0]["DEPTID"].ToString();
            DeptCode = dt.Rows[0]["DEPTCODE"].ToString();
            DeptName = dt.Rows[0]["DEPTNAME"].ToString();
        }
        #endregion
    }
}
