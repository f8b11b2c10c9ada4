/*
 * Holds a grid contract account form and composes the SQL text that reads it back, joined to its
 * contract's value and NOTBUILD flag, under the key MCM_GRIDCONACCONTFORM.
 */
using System;
using System.Collections.Generic;
using Dapper;
using static AppConfig;
using System.Data.SqlClient;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MCM
{
    public class GridContractAccount
    {
        /// <summary>
        /// Filled by Dapper from the GRIDCONTRACTACCONTID column through an alias in
        /// MCMHelper.CreateContractAccountById, because the column and the property are spelled
        /// differently.
        /// </summary>
        public string GridContractAccountID { get; set; }

        public string ContractID { get; set; }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            dicBo.Add("MCM_GRIDCONACCONTFORM",
                string.Format(@"
                                               SELECT F.*,C.CONTRACTVALUE,NOTBUILD FROM MCM_GRIDCONACCONTFORM F
                                               JOIN  MCM_CONTRACTENTITY C ON F.CONTRACTID=C.CONTRACTID
                                               WHERE GRIDCONTRACTACCONTID='{0}'", (GridContractAccountID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
