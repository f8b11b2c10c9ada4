/*
 * Holds a contract id and produces the SQL text, keyed by table name, that a workflow runs to read
 * that contract's row from MCM_CONTRACTENTITY.
 */
using System;
using System.Data.SqlClient;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.Portal.UI.Controls;
using Belbeto.SqlDialect;
using EDPortal.DAL;
using EDPortal.DAL.MM.MBM;
using Dapper;
using System.Data.Common;
using System.Collections.Generic;
namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 公示催办单
    /// </summary>
    public class NotReturnContract
    {
        #region 实体属性
        /// <summary>
        /// 合同管理流水号
        /// </summary>
        public string ContractId { get; set; }
        #endregion

        #region 工作流接口
        /// <summary>
        /// 根据流水号取工作流需要的业务信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjData()
        {
            var dict = new Dictionary<string, string>();
            // The id is quote-doubled into the literal, so a'b becomes 'a''b'; a null id is
            // treated as the empty string.
            dict.Add("MCM_CONTRACTENTITY", string.Format(@"SELECT * FROM MCM_CONTRACTENTITY 
                                         WHERE CONTRACTID='{0}'", (ContractId ?? string.Empty).Replace("'", "''")));
            return dict;
        }
        #endregion
    }
}
