/*
 * Static helpers for employment agreements in EHR_UC_EmployAgreement: a keyed SELECT that loads
 * one agreement, a bulk delete by id list, and a list query that skips rows flagged Deleted.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.LaborContractManagement
{
    /// <summary>
    /// 就业协议管理
    /// </summary>
    public class EmployAgreement
    {
        /// <summary>
        /// 获取业务表数据
        /// </summary>
        /// <param name="bizId"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetBusinessObjectData(string bizId)
        {
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_UC_EmployAgreement", string.Format("SELECT * FROM EHR_UC_EmployAgreement WHERE EmployAgreementID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return dicData;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="listIds"></param>
        public static void DeleteData(List<string> listIds)
        {
            // An empty list returns without touching the database, since IN () would not be valid
            // SQL. A null list throws on Count.
            if (listIds.Count > 0)
            {
                // The id-list text produced by CommonHelper.FormatListToString is placed inside
                // the IN parentheses, and the matching rows are physically removed.
                string strSql = string.Format(
                    @"DELETE FROM EHR_UC_EmployAgreement WHERE EmployAgreementID IN ({1})", PortalDataFlag.Deleted.GetHashCode(), CommonHelper.FormatListToString<string>(listIds));

                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable GetListData(string query)
        {
            // A.Flag is compared without ISNULL, so rows with a NULL Flag are left out as well.
            // query must be empty or begin with AND.
            string strSql = string.Format(
                @"SELECT A.*
                                            FROM EHR_UC_EmployAgreement A

                                            WHERE A.Flag<>{0} {1} ORDER BY A.CreateDate DESC", PortalDataFlag.Deleted.GetHashCode(), query);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }
    }
}
