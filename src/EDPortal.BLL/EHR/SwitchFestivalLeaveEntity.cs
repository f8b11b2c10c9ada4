/*
 * Carries one EHR_SwitchFestivalLeaveDays row: a user's switch and festival leave hours, each
 * split into total, used and remaining. AttendanceFactory fills it from that table. The two update
 * methods move hours from remaining to used in the database and neither read nor change this
 * object's properties.
 */
using System;
using System.Data;
using Belbeto.Framework;
using System.Data.Common;

namespace EDPortal.BLL.EHR
{
    public class SwitchFestivalLeaveEntity
    {
        /// <summary>
        /// 调休节假休假设置ID
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string SwitchFestivalLeaveDaysID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string UserId { get; set; }

        /// <summary>
        /// 员工登陆名
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string LoginId { get; set; }

        /// <summary>
        /// 调休可用小时
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public double SwitchTotalHours { get; set; }

        /// <summary>
        /// 调休已用小时
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public double SwitchUseHours { get; set; }

        /// <summary>
        /// 调休剩余小时
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public double SwitchUnUseHours { get; set; }

        /// <summary>
        /// 法定可用小时 如春节
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public double FestivalTotalHousrs { get; set; }

        /// <summary>
        /// 法定已用小时
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public double FestivalUseHours { get; set; }

        /// <summary>
        /// 法定剩余小时
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public double FestivalUnUseHours { get; set; }

        public SwitchFestivalLeaveEntity()
        {

        }

        /// <summary>
        /// Adds hours to SwitchUseHours and subtracts them from SwitchUnUseHours in one statement,
        /// reading NULL as 0 and leaving SwitchTotalHours as it is. For example, used 4 and
        /// remaining 12 with hours 3 become 7 and 9. A negative value moves hours back. Every row
        /// with that UserId changes, and no matching row means no change.
        /// </summary>
        public void UpdateSwitchLeaveHours(decimal hours,string userId)
        {
            // The entity cached by AttendanceFactory.GetSwitchFestivalLeave is not refreshed by
            // this update. It keeps the old hours until ClearSwitchFestivalLeaveDict runs.
            string sql = string.Format(@"UPDATE EHR_SwitchFestivalLeaveDays SET SwitchUseHours=ISNULL(SwitchUseHours,0)+@hours,SwitchUnUseHours=ISNULL(SwitchUnUseHours,0)-@hours WHERE UserId=@user");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@hours", DbType.Decimal, hours);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@user", DbType.String, userId);
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Applies the same move as UpdateSwitchLeaveHours to the festival columns:
        /// FestivalUseHours grows and FestivalUnUseHours shrinks by hours, and FestivalTotalHousrs
        /// is unchanged.
        /// </summary>
        public void UpdateFestivalLeaveHours(decimal hours,string userId)
        {
            string sql = string.Format(@"UPDATE EHR_SwitchFestivalLeaveDays SET FestivalUseHours=ISNULL(FestivalUseHours,0)+@hours,FestivalUnUseHours=ISNULL(FestivalUnUseHours,0)-@hours WHERE UserId=@user");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@hours", DbType.Decimal, hours);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@user", DbType.String, userId);
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
        }
    }
}
