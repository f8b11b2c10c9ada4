/*
 * Supplies the SQL that loads one EHR_CALLBACKPAYFORM row by CALLBACKPAYFORMID, in a dictionary
 * whose one key is the table name.
 */
using System;
using System.Collections.Generic;
using Belbeto.Portal;
using Belbeto.Organization;

namespace EDPortal.BLL.EHR
{
    /// <summary>
    /// 人员回公司报销申请
    /// </summary>
    public class CallBackPay
    {
        /// <summary>
        /// 获取相关表数据信息
        /// </summary>
        /// <param name="bizId"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetBusinessObjectData(string bizid)
        {
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            // A null id is treated as empty, and each single quote is doubled before the id is put
            // between quotes, e.g. a'b becomes 'a''b'.
            dataSet.Add("EHR_CALLBACKPAYFORM", string.Format("SELECT * FROM EHR_CALLBACKPAYFORM WHERE CALLBACKPAYFORMID='{0}'", (bizid ?? string.Empty).Replace("'", "''")));
            return dataSet;
        }

    }
}
