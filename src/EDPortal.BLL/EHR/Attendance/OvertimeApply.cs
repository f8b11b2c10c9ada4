/*
 * Supplies data access for overtime application forms: SQL text that selects one form by id, and a
 * list of available forms with workflow ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.Attendance
{
    public class OvertimeApply
    {
        /// <summary>
        /// 根据业务主键获取业务数据字典
        /// </summary>
        /// <param name="bizId">业务主键</param>
        /// <returns>返回业务数据字典</returns>
        public static Dictionary<string, string> GetBusinessObjectData(string bizId) {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // This only builds the SELECT text, keyed by table name; nothing runs here. A null id
            // becomes empty and single quotes are doubled.
            dic.Add("EHR_UA_OvertimeApplyForm", string.Format(
                                                    "SELECT * FROM EHR_UA_OvertimeApplyForm WHERE OvertimeApplyFormID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return dic;
        }

        /// <summary>
        /// 根据查询条件，获取列表数据
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <returns>返回表格数据</returns>
        public static DataTable GetListData(string query)
        {
            // query is appended verbatim after the Flag filter, so it must be empty or begin with
            // a connector, e.g. " AND A.SomeColumn='x'".
            string sql = string.Format(@"SELECT A.*,dbo.F_PORTAL_GETFID(ExtendedAttribute) AS FID,dbo.F_PORTAL_GETPID(ExtendedAttribute) AS PID
                                            FROM EHR_UA_OvertimeApplyForm A

                                            WHERE A.Flag={0} {1} ORDER BY A.CreateDate DESC", PortalDataFlag.Available.GetHashCode(), query);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }
    }
}
