/*
 * Entity mapped by its attributes to MBM_TenderCashApplyForm with TenderCashApplyFormId as key.
 * GetBussinessObjectData maps that table name to a select of the current row.
 */
using System;
using System.Collections.Generic;
using static AppConfig;
using Belbeto.Framework;



namespace EDPortal.BLL.MM.MBM
{
    [TableAttribute("MBM_TenderCashApplyForm")]
    public class TenderCashApply : BaseEntity, IBizObj
    {

        [KeyAttribute]
        public string TenderCashApplyFormId
        {
            get;
            set;
        }

        public Dictionary<string, string> GetBussinessObjectData()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The id is written in as a quoted literal with single quotes doubled; a null id is
            // treated as empty.
            dictionary.Add("MBM_TenderCashApplyForm", string.Format(@"SELECT  * FROM MBM_TenderCashApplyForm WHERE TenderCashApplyFormId='{0}'", (this.TenderCashApplyFormId ?? string.Empty).Replace("'", "''")));
            return dictionary;
        }
    }
}
