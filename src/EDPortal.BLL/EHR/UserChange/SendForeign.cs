/*
 * Handles EHR_UB_SendForeignApply records. It supplies the SQL to load one record, updates that
 * record's SendState column, and lists enabled records. SendStates names two state values, 0 and
 * 1.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Portal;
using Belbeto.Organization;
using EDPortal.BLL.EHR;
using Belbeto.Framework;
using System;

namespace EDPortal.BLL.EHR.UserChange
{
    public class SendForeign
    {
        /// <summary>
        /// 获取相关表数据信息
        /// </summary>
        public static Dictionary<string, string> GetBusinessObjectData(string bizId)
        {
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            // A null id becomes empty and single quotes are doubled before the id is quoted.
            dataSet.Add("EHR_UB_SendForeignApply", string.Format("SELECT * FROM EHR_UB_SendForeignApply WHERE SendForeignApplyID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return dataSet;
        }

        /// <summary>
        /// 更新外派单状态
        /// </summary>
        /// <param name="bizId"></param>
        /// <param name="status"></param>
        public static void UpdateStatus(string bizId, string status)
        {
            // Writes status as a string into the SendState column of the row whose
            // SendForeignApplyID equals bizId, through SqlHelper.UpdateSingleField.
            SqlHelper.UpdateSingleField("EHR_UB_SendForeignApply", "SendForeignApplyID", bizId, "SendState", DbType.String, status);
        }

        /// <summary>
        /// 获取外派单信息
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable GetSendForeignData(string query)
        {
            // Keeps only rows whose Flag equals the Enabled value, while the other lists here skip
            // Deleted rows instead. FID and PID come from the database functions F_PORTAL_GETFID
            // and F_PORTAL_GETPID applied to ExtendedAttribute. query must start with AND when
            // given.
            string sql = string.Format(@"SELECT A.*,dbo.F_PORTAL_GETFID(ExtendedAttribute) AS FID,dbo.F_PORTAL_GETPID(ExtendedAttribute) AS PID
                                            FROM EHR_UB_SendForeignApply A

                                            WHERE A.Flag={0} {1} ORDER BY A.CreateDate DESC"
                                            , PortalDataFlag.Enabled.GetHashCode(), query);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }


        #region 枚举
        /// <summary>
        /// 外派状态
        /// </summary>
        public enum SendStates
        {
            /// <summary>
            /// The two states are fixed at 0 and 1. UpdateStatus takes a string, and nothing in
            /// this class converts between the two.
            /// </summary>
            外派中 = 0,
            已回公司 = 1
        }
        #endregion
    }
}
