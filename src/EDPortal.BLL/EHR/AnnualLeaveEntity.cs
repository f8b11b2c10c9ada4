/*
 * Carries one EHR_AnnualLeaveSet row, the annual leave days set for a user in one year.
 * AttendanceFactory.GetAnnualLeaveObject fills it through DataDapper.FillObj and leaves every
 * property at its default when no row exists.
 */
using Belbeto.Framework;
using System.Data.Common;

namespace EDPortal.BLL.EHR
{
    public class AnnualLeaveEntity
    {
        /// <summary>
        /// 年休假设置ID
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string AnnualLeaveSetID { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public int Years { get; set; }

        /// <summary>
        /// 员工编号
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public string UserId { get; set; }

        /// <summary>
        /// 年休假总天数
        /// </summary>
        [PropertyTypeAttributes(PropertyType.DatabaseField)]
        public int AnnualLeave { get; set; }
    }
}
