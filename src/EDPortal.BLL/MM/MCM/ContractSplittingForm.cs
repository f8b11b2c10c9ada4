/*
 * Works with contract split forms identified by ContractID and ContractSplitFormID, which the
 * caller sets before calling any method. It counts the split forms stored for a contract. It
 * deletes phase-value rows either one at a time or all rows of a form inside a caller-supplied
 * transaction. It also builds the SQL text that loads a form joined with its contract's name,
 * code, type and value columns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using static AppConfig;
using Dapper;
using System.Data.Common;
using System.Data;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MCM
{
    public class ContractSplitForm
    {
        public string ContractSplitFormID { get; set; }

        public string ContractID { get; set; }

        /// <summary>
        /// Counts MCM_CONTRACTSPLITFORM rows for ContractID. FormatSql puts a reference to the
        /// contractID parameter in place of {0}, and the value is bound two lines below.
        /// </summary>
        public int GetSplitFlowNumByContractID()
        {
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT COUNT(1) FROM MCM_CONTRACTSPLITFORM WHERE CONTRACTID={0}", "contractID");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(strSql);
            PortalDataBase.AddInParameter(cmd, "contractID", DbType.String, ContractID);
            object obj = PortalDataBase.ExecuteScalar(cmd);
            if (obj != null)
            {
                // The scalar is read through its string form as a short and widened to int; a null
                // result gives 0.
                return Convert.ToInt16(obj.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Passes the table, its key column and the given ID to SqlHelper.DeleteBySingleField to
        /// remove one phase-value row.
        /// </summary>
        public void DeleteSplitDetailByID(string splitDetailID)
        {
            SqlHelper.DeleteBySingleField("MCM_MIDSPLITPHASEVALUE", "SPLITPHASEVALUEID", splitDetailID);
        }

        /// <summary>
        /// Does not commit itself. The delete runs on dbTran, so it is kept or rolled back together
        /// with the rest of the caller's transaction.
        /// </summary>
        public void DeleteData(DbTransaction dbTran)
        {
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MCM_MIDSPLITPHASEVALUE WHERE CONTRACTSPLITFORMID={0}
                                  ","contractSplitFormID");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(strSql);
            PortalDataBase.AddInParameter(cmd, "contractSplitFormID", DbType.String, ContractSplitFormID);
            PortalDataBase.ExecuteNonQuery(cmd, dbTran);
        }

        /// <summary>
        /// Returns one entry keyed by the table name whose value is SQL text, not results. Single
        /// quotes in the ID are doubled because it sits inside a quoted literal, and a null ID is
        /// formatted as an empty literal instead of throwing.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            dicBo.Add("MCM_CONTRACTSPLITFORM",
                string.Format(@"
                                               SELECT F.*,C.CONTRACTNAME,C.CONTRACTCODE,C.PARAMCONTRACTTYPEID,CONTRACTVALUE,
                                                      C.UNDERTAKEDEPTNAME,C.NOTBUILD,C.CONTRACTTYPENAME FROM MCM_CONTRACTSPLITFORM F
                                               JOIN MCM_CONTRACTENTITY C ON F.CONTRACTID=C.CONTRACTID
                                               WHERE CONTRACTSPLITFORMID='{0}'", (ContractSplitFormID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
