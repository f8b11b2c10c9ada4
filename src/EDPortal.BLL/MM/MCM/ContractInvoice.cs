/*
 * Maps a table name to a SQL query that selects the invoice apply form rows matching
 * InvoiceApplyFormId.
 */
using System;
using System.Collections.Generic;
namespace EDPortal.BLL.MM.MCM
{
    public class ContractInvoice
    {
        public string InvoiceApplyFormId
        {
            get;
            set;
        }
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // A null id becomes empty, and single quotes are doubled so the id stays inside the
            // SQL literal; for example a'b becomes a''b.
            dictionary.Add("MCM_InvoiceApplyForm", string.Format(@"
                                               SELECT  *  FROM MCM_InvoiceApplyForm  WHERE InvoiceApplyFormId='{0}'", (this.InvoiceApplyFormId ?? string.Empty).Replace("'", "''")));
            return dictionary;
        }
    }
}
