/*
 * Builds the SELECT that loads the purchase application form for ApplyId. The result is returned
 * as a map whose key is the table name, and the query adds activity read times and the project
 * phase sign state.
 */
using System.Collections.Generic;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Portal.UI;
using Belbeto.Configuration;
using Belbeto.XPDL.Standard;
using Belbeto.Portal.UI.Controls;
using System.Web;
using System.Xml.Serialization;
using System.Net.Mail;
using EDPortal.DAL;
using Belbeto.Organization.Standard;
using Dapper;
namespace EDPortal.BLL.MM.MBM
{
    public class PurchaseApplyManage
    {
        /// <summary>
        /// 采购申请ID
        /// </summary>
        public string ApplyId { get; set; }

        /// <summary>
        /// 获取业务对象数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjData()
        {
            Dictionary<string, string> ht = new Dictionary<string, string>();
            // Each activity instance of the application's process adds a row. SIGNSTATE is filled
            // only when the unqualified ActivityName equals the purchase-office-opinion activity
            // and the project phase matches PROJECTID. ApplyId is embedded as a literal with its
            // quotes doubled.
            ht.Add("MBM_PURCHASEAPPLYORBGFORM", string.Format(@"SELECT A.*,B.ReadDateTime,C.SIGNSTATE FROM MBM_PURCHASEAPPLYORBGFORM A
                                                          LEFT JOIN ProcessActivityInstance B ON A.APPLYID=B.ProcessInstanceId
                                                          LEFT JOIN ESD_PROJECTPHASEENTITY C ON C.ORGANIZATIONID=A.PROJECTID AND ActivityName='采购室意见'
                                                          WHERE A.APPLYID='{0}'", (ApplyId ?? string.Empty).Replace("'", "''")));
            return ht;
        }
    }
}
