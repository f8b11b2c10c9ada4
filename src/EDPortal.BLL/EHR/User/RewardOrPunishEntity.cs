/*
 * Lists and soft-deletes EHR_UB_RewardOrPunishEntity records.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.User
{
    public class RewardOrPunishEntity
    {
        public string RewardOrPunishID { get; set; }

        /// <summary>
        /// 获取表格内容
        /// </summary>
        /// <returns></returns>
        public static DataTable GetRewardOrPunishData(string strQuery)
        {
            // RPDate takes RewardDate, or PunishDate when RewardDate is NULL, giving one date
            // column for both kinds. Rows flagged Deleted or with a NULL Flag are left out, and
            // strQuery must start with AND when given.
            string sql = string.Format(@"SELECT *,CASE WHEN RewardDate IS NULL THEN PunishDate ELSE RewardDate END AS RPDate
                                            FROM EHR_UB_RewardOrPunishEntity
                                            WHERE Flag<>{0} {1} ORDER BY CreateDate DESC"
                                            , PortalDataFlag.Deleted.GetHashCode(), strQuery);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 删除奖惩记录
        /// </summary>
        /// <param name="listIds"></param>
        public static void DeleteData(List<string> listIds)
        {
            if (listIds.Count > 0)
            {
                // Marks rows by setting FLAG to the Deleted value instead of removing them; this
                // is what makes them drop out of GetRewardOrPunishData. An empty list runs
                // nothing.
                string sql = string.Format("UPDATE EHR_UB_RewardOrPunishEntity SET FLAG = {0} WHERE RewardOrPunishID IN ({1})", PortalDataFlag.Deleted.GetHashCode(), CommonHelper.FormatListToString(listIds));
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, sql);
            }
        }
    }
}
