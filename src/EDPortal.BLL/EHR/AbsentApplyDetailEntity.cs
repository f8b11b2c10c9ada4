/*
 * Inserts and deletes rows of EHR_YearLeaveApplyDetail, one absence period each, from the values
 * held in the entity's properties. AddDetail reads the table's empty schema, fills one new row and
 * writes it back. DeleteDetail removes the row whose id equals YearLeaveApplyDetailID, so that
 * property must be set before the call.
 */
using System;
using System.Data;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR
{
    /// <summary>
    /// 缺勤申请丛表实体
    /// </summary>
    public class AbsentApplyDetailEntity
    {
        #region 公共属性
        /// <summary>
        /// 缺勤明细ID
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string YearLeaveApplyDetailID { get; set; }
        
        /// <summary>
        /// 缺勤ID
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string YearLeaveApplyID { get; set; }

        /// <summary>
        /// 缺勤开始日期
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 缺勤开始时间标识0上午、1下午
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string BeginTime { get; set; }

        /// <summary>
        ///  缺勤结束日期
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public DateTime EndDate { get; set; }

        /// <summary>
        ///  缺勤结束时间标识0上午、1下午
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string EndTime { get; set; }

        /// <summary>
        ///  缺勤天数
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public decimal ApplyHolidayDays { get; set; }

        /// <summary>
        ///  同组缺勤申请AnnualLeaveApplyDetailID
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string SameID { get; set; }

        /// <summary>
        ///  缺勤小时数
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public decimal ApplyHolidayHours { get; set; }

        #endregion
        
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public AbsentApplyDetailEntity()
        {

        }
        #endregion
        
        #region 公共方法

        /// <summary>
        /// 添加
        /// </summary>
        /// <returns></returns>
        public bool AddDetail()
        {
            // The WHERE 1=0 filter returns no rows but still gives a table with the real column
            // schema, which the new row below is built on.
            string strSql = string.Format(@"SELECT * FROM EHR_YearLeaveApplyDetail WHERE 1=0");
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(PortalCommand).Tables[0])
            {
                // Rows.Add() appends a blank row in the Added state, so the later UpdateDataSet
                // call treats it as an insert.
                DataRow row = dt.Rows.Add();
                // A fresh GUID is generated on every call; the entity's own YearLeaveApplyDetailID
                // property is not read here and is not updated with the new value.
                row["YearLeaveApplyDetailID"] = Guid.NewGuid().ToString();
                row["YearLeaveApplyID"] = this.YearLeaveApplyID;
                row["StartDate"] = this.StartDate;
                row["BeginTime"] = this.BeginTime;
                row["EndDate"] = this.EndDate;
                row["EndTime"] = this.EndTime;
                row["ApplyHolidayDays"] = this.ApplyHolidayDays;
                row["ApplyHolidayHours"] = this.ApplyHolidayHours;
                row["SameID"] = this.SameID;

                // The table's parent DataSet is passed together with the table name that
                // ExecuteDataSet gave it, so the added row is written to EHR_YearLeaveApplyDetail.
                AppConfig.PortalDataBase.UpdateDataSet(dt.DataSet, "EHR_YearLeaveApplyDetail", dt.TableName);
            }
            // The result is true whenever the write returns; a database failure surfaces as an
            // exception rather than as false.
            return true;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        public bool DeleteDetail()
        {
            string strSql = string.Format(@"DELETE EHR_YearLeaveApplyDetail WHERE YearLeaveApplyDetailID=@bizId");
            var PortalCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // The id is bound as a parameter, so its value is never spliced into the SQL text.
            AppConfig.PortalDataBase.AddInParameter(PortalCommand, "@bizId", DbType.String, this.YearLeaveApplyDetailID);
            AppConfig.PortalDataBase.ExecuteNonQuery(PortalCommand);
            // The result is true even when no row had the given id.
            return true;
        }
        #endregion
    }
}
