/*
 * Holds the id of an invoice registration form and turns it into the SQL text a workflow runs to
 * read that form from MBM_InvoiceRegisterForm.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Belbeto.SqlDialect;
using Belbeto.Portal.UI.Controls;
using Belbeto.Framework;
using Dapper;
using Belbeto.Portal;
using Belbeto.Organization.Standard;

namespace EDPortal.BLL.MM.MBM
{
    public class InvoiceRegisterInfo
    {
        /// <summary>
        /// 发票登记ID
        /// </summary>
        public string InvoiceRegisterFormId { get; set; }

        /// <summary>
        /// 根据流水号取工作流需要的业务信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjData()
        {
            var dict = new Dictionary<string, string>();
            // Single quotes in the id are doubled so it stays inside the quoted literal; a null id
            // yields a match on the empty string.
            dict.Add("MBM_InvoiceRegisterForm", string.Format(@"SELECT  *  FROM MBM_InvoiceRegisterForm  
                                                          WHERE  InvoiceRegisterFormId='{0}'", (InvoiceRegisterFormId ?? string.Empty).Replace("'", "''")));
            return dict;
        }
    }
}
