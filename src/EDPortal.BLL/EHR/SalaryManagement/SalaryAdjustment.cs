/*
 * Reads salary-adjustment data: a one-row business-data query for a header in
 * EHR_US_SalaryAdjustment, and a list of detail rows joined to their header. Both methods are
 * static and keep no state.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// 调资支持类
    /// </summary>
    public class SalaryAdjustment
    {
        /// <summary>
        /// 初始化业务数据对象
        /// </summary>
        /// <param name="bizId"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetBusinessObjectData(string bizId)
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            businessData.Add("EHR_US_SalaryAdjustment", string.Format("SELECT * FROM EHR_US_SalaryAdjustment WHERE SalaryAdjustmentID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }

        /// <summary>
        /// 获取调资列表
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable GetListData(string query)
        {
            // Header rows must carry the Valid flag, and detail rows may carry any flag except
            // Invalid. For an int-based enum, GetHashCode gives the underlying value, the same
            // number a cast would. The query text follows these filters, so it must start with AND
            // and may use A and B. The newest detail comes first.
            string sql = string.Format(@"SELECT A.AdjustedYear,A.AdjustedMonth,B.*
                                            FROM EHR_US_SalaryAdjustment A
                                            JOIN EHR_US_SalaryAdjustmentDetail B ON A.SalaryAdjustmentID=B.SalaryAdjustmentID
                                            WHERE A.Flag={0} AND B.Flag<>{1} {2} ORDER BY B.CreateDate DESC",
                                        PortalDataFlag.Valid.GetHashCode(), PortalDataFlag.Invalid.GetHashCode(), query);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];

        }
    }
}
