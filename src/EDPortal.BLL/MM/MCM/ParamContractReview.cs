/*
 * Loads review parameters from MCM_PARAMCONTRACTREVIEW, leaving out rows with FLAG 2, and builds
 * the SQL text for the single record keyed by ParamContractReviewID. GetParamReviewByDifType
 * narrows GetAllParamReview with an extra condition on ISGENERAL.
 */
using System;
using System.Collections.Generic;
using static AppConfig;
using Dapper;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MCM
{
    public class ParamContractReview
    {
        public string ParamContractReviewID { get; set; }

        /// <summary>
        /// 取得所有新合同会签参数
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetAllParamReview(string condition)
        {
            // The excluded flag goes in as a bound Int16 parameter. condition is appended as raw
            // SQL text straight after it, so it must begin with a connector such as AND.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MCM_PARAMCONTRACTREVIEW WHERE FLAG<>{0}", "deleteFlag");
            if (!string.IsNullOrEmpty(condition))
            {
                strSql += condition;
            }
            // Appended last so that any condition stays inside the WHERE clause, before the
            // ordering.
            strSql += " ORDER BY REVIEWANGLE,SORT";
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(strSql);
            PortalDataBase.AddInParameter(cmd, "deleteFlag", DbType.Int16, 2);
            return PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 根据新旧合同类型加载参数
        /// </summary>
        /// <param name="isGeneral"></param>
        /// <returns></returns>
        public DataTable GetParamReviewByDifType(bool isGeneral)
        {
            // The bool is turned into 0 or 1 and quoted: true gives " AND ISGENERAL='1'" and false
            // gives " AND ISGENERAL='0'".
            return GetAllParamReview(string.Format(" AND ISGENERAL='{0}'", Convert.ToInt16(isGeneral)));
        }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            dicBo.Add("MCM_PARAMCONTRACTREVIEW",
                                           string.Format(@"
                                               SELECT *
                                               FROM MCM_PARAMCONTRACTREVIEW P
                                               WHERE PARAMCONTRACTREVIEWID='{0}'", (ParamContractReviewID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
