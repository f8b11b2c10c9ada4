/*
 * Builds the SQL text that loads one contract suspension form joined to its contract's value and
 * NOTBUILD flag, returned in a one-entry dictionary keyed by the form's table name. The query is
 * only composed here; running it is left to the caller.
 */
using System;
using System.Collections.Generic;
using Dapper;
using static AppConfig;
using System.Data.SqlClient;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MCM
{
    public class ContractSuspend
    {
        /// <summary>
        /// Must be set before GetBusinessObjectData; a null value is formatted as an empty literal.
        /// </summary>
        public string ContractSuspendFormID { get; set; }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            dicBo.Add("MCM_CONTRACTSUSPENDFORM",
                string.Format(@"
                                               SELECT F.*,C.CONTRACTVALUE,NOTBUILD FROM MCM_CONTRACTSUSPENDFORM F
                                               JOIN  MCM_CONTRACTENTITY C ON F.CONTRACTID=C.CONTRACTID
                                               WHERE CONTRACTSUSPENDFORMID='{0}'", (ContractSuspendFormID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
