/*
 * Builds SELECT texts keyed by table name for a purchase contract payment and its pay record, both
 * filtered by FormId, and lists the payments with Flag 1.
 */
using static AppConfig;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;
namespace EDPortal.BLL.MM.MBM
{
    public class PurchaseContractPay
    {
        //支付id
        public string FormId { get; set; }

        /// <summary>
        /// FormId is placed inline with single quotes doubled. GetPayReBusinessObjectData uses the
        /// same FormId as a pay record id.
        /// </summary>
        public Dictionary<string, string> GetPayBusinessObjData()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("MBM_PurchaseContractPayForm", string.Format(@"SELECT  *  FROM MBM_PurchaseContractPayForm  
                                                          WHERE  PurchaseContractPayFormId='{0}'", (FormId ?? string.Empty).Replace("'", "''")));
            return list;
        }

        public Dictionary<string, string> GetPayReBusinessObjectData()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("MBM_PurchasetPayRecordForm", string.Format(@"SELECT * FROM MBM_PurchasetPayRecordForm 
                                         WHERE PurchasetPayRecordFormId='{0}'", (FormId ?? string.Empty).Replace("'", "''")));
            return list;
        }

        public DataTable GetContractPayData()
        {
            // PayMoney is divided by 10000 and cast to float, so 125000 becomes 12.5. FormatSql
            // gets an empty name and no placeholder, and no parameter is added.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT  PurchaseContractPayFormId,PayCode,PurchaseContractName,convert(float,(PayMoney/10000)) PayMoney FROM  MBM_PurchaseContractPayForm
                                                                            WHERE Flag=1", "");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }
    }
}
