/*
 * Provides static helpers for rows in EHR_US_SalaryAdjustmentDetail: a one-row business-data
 * query, a list of rows not flagged Invalid, and a physical delete by a list of IDs.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// 调资明细支持类
    /// </summary>
    public class SalaryAdjustmentDetail
    {
        /// <summary>
        /// 初始化业务数据对象
        /// </summary>
        /// <param name="bizId"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetBusinessObjectData(string bizId)
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            businessData.Add("EHR_US_SalaryAdjustmentDetail", string.Format("SELECT * FROM EHR_US_SalaryAdjustmentDetail WHERE SalaryAdjustmentDetailID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }

        /// <summary>
        /// 获取调资列表
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable GetListData(string query)
        {
            // Only the detail table is read. The query text follows the Flag filter, must start
            // with AND, and may use alias A; the newest CreateDate comes first.
            string sql = string.Format(@"SELECT A.*
                                            FROM EHR_US_SalaryAdjustmentDetail A

                                            WHERE A.Flag<>{0} {1} ORDER BY A.CreateDate DESC",
                                        PortalDataFlag.Invalid.GetHashCode(), query);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];

        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="listIds"></param>
        public static void DeleteData(List<string> listIds)
        {
            // An empty list returns without touching the database.
            if (listIds.Count > 0)
            {
                // The ID list text comes from CommonHelper.FormatListToString and is placed inside
                // the parentheses. Rows are removed, not flagged.
                string updateSql = string.Format(@"DELETE FROM EHR_US_SalaryAdjustmentDetail WHERE SalaryAdjustmentDetailID IN ({1})",
                                PortalDataFlag.Invalid.GetHashCode(), Belbeto.Portal.CommonHelper.FormatListToString(listIds));
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, updateSql);
            }
        }
    }
}
