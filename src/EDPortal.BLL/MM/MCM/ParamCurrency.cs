/*
 * Reads currencies from MCM_PARAMCURRENCY, either all of them ordered by SORT or one row looked up
 * by name through a bound parameter. GetBusinessObjectData composes the SQL text for the currency
 * named by CurrencyID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static AppConfig;
using Dapper;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MCM
{
    public class ParamCurrency
    {
        public string CurrencyID { get; set; }

        /// <summary>
        /// 取得所有币种
        /// </summary>
        /// <returns>所有币种</returns>
        public static DataTable GetAllCurrency()
        {
            // No FLAG filter is applied here, so every row in the table is returned.
            string strSql = "SELECT * FROM MCM_PARAMCURRENCY ORDER BY SORT ";
            return PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }

        /// <summary>
        /// Returns the whole first matching row, not just its ID, or null when the name is not
        /// found.
        /// </summary>
        public static DataRow GetCurrencyIDByName(string currencyName)
        {
            // FormatSql puts a reference to the currencyName parameter in place of {0}; the value
            // is bound on the next lines.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MCM_PARAMCURRENCY WHERE CURRENCYNAME={0}", "currencyName");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(strSql);
            PortalDataBase.AddInParameter(cmd, "currencyName", DbType.String, currencyName);
            using (DataTable dt = PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                return null;
            }
        }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            dicBo.Add("MCM_PARAMCURRENCY",
                                           string.Format(@"
                                               SELECT * FROM MCM_PARAMCURRENCY 
                                               WHERE CURRENCYID='{0}'", (CurrencyID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
