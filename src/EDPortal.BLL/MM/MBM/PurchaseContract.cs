/*
 * Builds the SELECT for the contract held in ContractId and returns it in a map keyed by the
 * contract table name.
 */
using System.Collections.Generic;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Portal.UI;
using Belbeto.XPDL.Standard;
using System.Web;
using System.Xml.Serialization;
using System.Net.Mail;
using EDPortal.DAL;
using Belbeto.Organization.Standard;
using Dapper;

namespace EDPortal.BLL.MM.MBM
{
    public class PurchaseContract
    {
        /// <summary>
        /// 合同ID
        /// </summary>
        public string ContractId { get; set; }

        /// <summary>
        /// 获取合同业务对象数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjData()
        {
            Dictionary<string, string> ht = new Dictionary<string, string>();
            // ContractId is written as a quoted literal, with null turned into an empty string and
            // single quotes doubled.
            ht.Add("MBM_CONTRACTENTITY", string.Format(@"SELECT * FROM MBM_CONTRACTENTITY 
                                         WHERE CONTRACTID='{0}'", (ContractId ?? string.Empty).Replace("'", "''")));
            return ht;
        }
    }
}
