/*
 * Runs leave queries against the portal database over two tables. EHR_YearLeaveApply holds one row
 * per application, and EHR_YearLeaveApplyDetail holds its dated rows, linked by YearLeaveApplyID.
 * The read methods sum or list a user's detail ApplyHolidayDays for a leave type and a year
 * window. UpdateTotalHolidays writes the detail sum back onto the application row. Every input is
 * bound as a command parameter, and the class has no fields, so each call stands alone.
 */
using System;
using System.Data;
using Belbeto.Framework;
using System.Data.Common;

namespace EDPortal.BLL.EHR
{
    public class AbsentApplyEntity
    {
        public AbsentApplyEntity()
        { }

        /// <summary>
        /// 获取年休剩余天数
        /// </summary>
        public string GetUseYearDays(string userId)
        {
            // Sums detail days for the user over applications whose type name is exactly '年休假' and
            // whose detail starts in the current calendar year. A NULL Flag counts as 0, and
            // applications with Flag 2 are left out. This sum filters by type name, while the
            // other sums filter by the numeric YearlLeaveType. The value is a total of days
            // already applied for.
            string sql = string.Format(@"SELECT SUM(D1.ApplyHolidayDays) 
                                        FROM EHR_YearLeaveApplyDetail D1 JOIN EHR_YearLeaveApply F1 ON D1.YearLeaveApplyID=F1.YearLeaveApplyID
						WHERE F1.UserId=@userId AND F1.YearlLeaveTypeName='年休假' AND YEAR(D1.StartDate)=YEAR(GETDATE()) AND ISNULL(F1.Flag,0)<>2");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);
            object result = AppConfig.PortalDataBase.ExecuteScalar(cmd);

            // A SUM over no matching rows is NULL. When it arrives as DBNull its ToString is
            // empty, so callers get "" rather than "0" and have to handle that before parsing.
            return result == null ? string.Empty : result.ToString();
        }

        /// <summary>
        /// 查询历史记录
        /// </summary>
        public DataTable GetAbsentDetailHistory(string userId, string absentType)
        {
            // Keeps the last four calendar years. DATENAME gives the year as text and the
            // subtraction makes it a number, so for current year Y the filter keeps start years
            // above Y-4, that is Y-3 through Y and any later year. StartDate2 and EndDate2 add
            // each date column to its time column.
            string sql = string.Format(@"SELECT F.UserName,F.DeptName,F.YearlLeaveTypeName,F.HolidayReason,F.Remark
                                            ,D.StartDate+D.BeginTime AS StartDate2, D.EndDate+D.EndTime AS EndDate2 
                                            ,D.ApplyHolidayDays,D.YearLeaveApplyID
                                        FROM  EHR_YearLeaveApplyDetail D JOIN EHR_YearLeaveApply F ON D.YearLeaveApplyID=F.YearLeaveApplyID 
                                        WHERE UserId=@userId AND YearlLeaveType=@absentType AND DATENAME(YEAR,D.StartDate)>DATENAME(YEAR,GETDATE())-4
                                        ORDER BY CreateDate");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);
            // int.Parse throws when absentType is null or not an integer, before any query runs.
            AppConfig.PortalDataBase.AddInParameter(cmd, "@absentType", DbType.Int32, int.Parse(absentType));

            DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(cmd);

            // Only the first table of the result is returned; with no matching rows it is empty,
            // not null.
            return ds.Tables[0];

        }

        /// <summary>
        /// Returns every detail row of one application plus the StartDate2 and EndDate2 columns
        /// built as in GetAbsentDetailHistory. An unknown bizId yields an empty table.
        /// </summary>
        public DataTable GetAbsentDetailForm(string bizId)
        {
            string sql = string.Format(@"SELECT *,StartDate+BeginTime AS StartDate2, EndDate+EndTime AS EndDate2  
                                        FROM EHR_YearLeaveApplyDetail WHERE YearLeaveApplyID=@bizId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@bizId", DbType.String, bizId);

            DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(cmd);

            return ds.Tables[0];
        }

        /// <summary>
        /// 获取当前4年内某一假期已请的天数
        /// </summary>
        public decimal GetSumAbsentDays(string userId, string absenceType)
        {
            // Stays 0 when the sum is NULL. The DBNull field turns into an empty string, and
            // decimal.TryParse fails on it and sets its out value to 0.
            decimal sumDays = 0;

            // Uses the same four-year window as GetAbsentDetailHistory (current year Y keeps start
            // years Y-3 to Y) and filters by the numeric leave type. No Flag filter is applied
            // here.
            string sql = string.Format(@"SELECT SUM(D.ApplyHolidayDays) AS sumHolidays
                                                FROM  EHR_YearLeaveApplyDetail D JOIN EHR_YearLeaveApply F ON D.YearLeaveApplyID=F.YearLeaveApplyID 
                                                WHERE F.UserId=@userId AND F.YearlLeaveType=@type AND DATENAME(YEAR,D.StartDate)>DATENAME(YEAR,GETDATE())-4");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@type", DbType.Int32, int.Parse(absenceType));

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    decimal.TryParse(dt.Rows[0]["sumHolidays"].ToString(), out sumDays);
                }
            }

            return sumDays;
        }

        /// <summary>
        /// 获取当前年【已请的】某一假期总天数
        /// </summary>
        /// <param name="leaveid">假期类型</param>
        /// <param name="userId">员工Id</param>
        /// <returns>已请的天数</returns>
        public decimal GetSumAbsentDays(string userId, string absenceType, int year)
        {
            // ISNULL in the query already turns an empty sum into 0, so TryParse yields 0 when no
            // detail falls in the year.
            decimal sumDays = 0;

            // Filters on YEAR(StartDate), so a detail that starts in one year and ends in the next
            // counts wholly toward its start year.
            string sql = string.Format(@"SELECT ISNULL(SUM(D.ApplyHolidayDays),0) AS sumHolidays 
                                        FROM EHR_YearLeaveApplyDetail D JOIN EHR_YearLeaveApply F ON D.YearLeaveApplyID=F.YearLeaveApplyID 
                                        WHERE F.UserId=@userId AND F.YearlLeaveType=@type AND YEAR(D.StartDate)=@year");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@type", DbType.Int32, int.Parse(absenceType));
            AppConfig.PortalDataBase.AddInParameter(cmd, "@year", DbType.Int32, year);

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    decimal.TryParse(dt.Rows[0]["sumHolidays"].ToString(), out sumDays);
                }
            }

            return sumDays;
        }

        /// <summary>
        /// 更新请假单总请假天数
        /// </summary>
        public decimal UpdateTotalHolidays(string bizId)
        {
            decimal forDays = 0;

            // Adds up the detail days of one application; for example, details of 1.5 and 2 days
            // give 3.5.
            string sql = string.Format(@"SELECT SUM(ApplyHolidayDays) FROM EHR_YearLeaveApplyDetail WHERE YearLeaveApplyID=@bizId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@bizId", DbType.String, bizId);
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            // On a NULL sum obj.ToString() is empty, TryParse fails and forDays becomes 0. An
            // application with no detail rows therefore gets its total set to 0.
            decimal.TryParse(obj.ToString(), out forDays);

            // The application row is updated only after the sum is read, so the detail rows must
            // already be saved when this runs. If no row matches bizId, the update changes nothing
            // and the computed sum is still returned.
            string uSql = string.Format(@"UPDATE EHR_YearLeaveApply SET ApplyHolidayDays=@totalDays WHERE YearLeaveApplyID=@bizId");
            DbCommand uCmd = AppConfig.PortalDataBase.GetSqlStringCommand(uSql);
            AppConfig.PortalDataBase.AddInParameter(uCmd, "@totalDays", DbType.Decimal, forDays);
            AppConfig.PortalDataBase.AddInParameter(uCmd, "@bizId", DbType.String, bizId);
            AppConfig.PortalDataBase.ExecuteNonQuery(uCmd);

            return forDays;
        }

    }
}
