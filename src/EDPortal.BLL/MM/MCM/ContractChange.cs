/*
 * Builds the query that loads one contract change form together with its contract's code and
 * value. The query is returned as a one-entry map from table name to SQL, and ContractChangeFormID
 * must be set before the call.
 */
using System;
using System.Collections.Generic;

namespace EDPortal.BLL.MM.MCM
{
    /// <summary>
    /// 合同变更单
    /// </summary>
    public class ContractChange
    {
        #region 基本属性
        /// <summary>
        /// 合同变更主键
        /// </summary> 
        public string ContractChangeFormID { get; set; }

        /// <summary>
        /// 合同主键
        /// </summary>
        public string ContractID { get; set; }
        #endregion

        #region 合同变更业务处理
        /// <summary>
        /// 合同变更业务处理
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dictStr = new Dictionary<string, string>();
            // Single quotes in the ID are doubled and a null ID becomes empty, so the value always
            // stays inside the quoted literal; an empty ID matches no row.
            dictStr.Add("MCM_CONTRACTCHANGEFORM", string.Format(@"
                                               SELECT F.*,C.CONTRACTCODE,C.CONTRACTVALUE FROM MCM_CONTRACTCHANGEFORM F
                                               JOIN MCM_CONTRACTENTITY C ON F.CONTRACTID=C.CONTRACTID
                                               WHERE CONTRACTCHANGEFORMID='{0}'", (this.ContractChangeFormID ?? string.Empty).Replace("'", "''")));
            return dictStr;
        }
        #endregion
    }
}
