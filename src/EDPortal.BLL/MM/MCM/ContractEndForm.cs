/*
 * Builds the query that loads one contract end form with its contract's value, charge, completed
 * value and change-settle value, returned as a one-entry map from table name to SQL;
 * ContractEndFormID must be set first.
 */
using System;
using System.Collections.Generic;

namespace EDPortal.BLL.MM.MCM
{
    /// <summary>
    /// 合同终结
    /// </summary>
    public class ContractEndForm
    {
        /// <summary>
        ///合同终结信息主键
        /// </summary>
        public string ContractEndFormID { get; set; }

        #region 合同终结处理

        /// <summary>
        /// 合同结束处理
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dictStr = new Dictionary<string, string>();
            // As with the other forms, quotes in the ID are doubled and null becomes an empty ID.
            dictStr.Add("MCM_CONTRACTENDFORM", string.Format(@"
                                               SELECT F.*,C.CONTRACTVALUE,C.HADCHARGE,C.HADCOMPLETEVALUE,C.CHANGESETTLEVALUE FROM MCM_CONTRACTENDFORM F
                                               JOIN MCM_CONTRACTENTITY C ON F.CONTRACTID=C.CONTRACTID
                                               WHERE CONTRACTENDFORMID='{0}'", (this.ContractEndFormID ?? string.Empty).Replace("'", "''")));
            return dictStr;
        }
        #endregion
    }
}
