/*
 * Static helpers for contract borrowing forms in EHR_UC_ContractBorrowForm: a keyed SELECT for
 * loading one form, a single-field update of its BorrowState, and a list query over forms that are
 * not deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.LaborContractManagement
{
    /// <summary>
    /// 合同借阅
    /// </summary>
    public class ContractBorrow
    {
        /// <summary>
        /// The two members take the default values 0 and 1; UpdateStatus itself receives the state
        /// as a string.
        /// </summary>
        public enum BorrowStates
        {
            借出,
            已归还
        }
        public static Dictionary<string, string> GetBusinessObjectData(string bizId)
        {
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_UC_ContractBorrowForm", string.Format("SELECT * FROM EHR_UC_ContractBorrowForm WHERE ContractBorrowFormID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return dicData;
        }

        public static void UpdateStatus(string bizId, string status)
        {
            // Passes the table, the key column, the key value, the target column BorrowState, its
            // DbType and the new text to SqlHelper.UpdateSingleField.
            SqlHelper.UpdateSingleField("EHR_UC_ContractBorrowForm", "ContractBorrowFormID", bizId, "BorrowState", DbType.String, status);
        }

        public static DataTable GetListData(string query)
        {
            // Here {0} is the Deleted flag and {1} is the caller's query, which must be empty or
            // begin with AND. Flag is compared without ISNULL, so rows with a NULL Flag are
            // excluded along with deleted ones. Forms whose BorrowState was never set are also
            // excluded.
            string strSql = string.Format(
                @"SELECT A.*,dbo.F_PORTAL_GETFID(ExtendedAttribute) AS FID,dbo.F_PORTAL_GETPID(ExtendedAttribute) AS PID
                                            FROM EHR_UC_ContractBorrowForm A

                                            WHERE A.Flag<>{0} AND BorrowState IS NOT NULL {1} ORDER BY A.CreateDate DESC", PortalDataFlag.Deleted.GetHashCode(),query);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];

        }
    }
}
