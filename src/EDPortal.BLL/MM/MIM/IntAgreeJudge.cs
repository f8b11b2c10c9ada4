/*
 * Reads and updates internal agreement judge records for the ID held in IntAgreeJudgeId.
 * GetBusinessObjectData, GetProjectDataByCode and UpdateAgreementProj read that ID, so it must be
 * set before calling them. GetProjectDataByCode loads an agreement's project rows plus the judge
 * form and rescales four value columns in memory. UpdateAgreementProj clears judge fields on
 * project rows, and UpdateAgreJudgeState sets the entity's JUDGESTATE. Both open their own
 * connection, outside any transaction given to GetProjectDataByCode.
 */
using System;
using System.Collections.Generic;

using Dapper;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MIM {
    /// <summary>
    /// 内部协议清算
    /// </summary>
    public class IntAgreeJudge {
        //内部协议清算ID
        public string IntAgreeJudgeId { set; get; }

        public IntAgreeJudge() {
            
        }
        /// <summary>
        /// 设置自动生成的表单--
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData() {
            Dictionary<string, string> bo = new Dictionary<string, string>();
            // The query is returned as text, so the ID is embedded with single quotes doubled and
            // a null ID becomes an empty string.
            bo.Add("MIM_INTAGREEJUDGEFORM", string.Format(@"SELECT * FROM MIM_INTAGREEJUDGEFORM 
                                         WHERE INTAGREEJUDGEID='{0}'", (IntAgreeJudgeId ?? string.Empty).Replace("'", "''"))); //内部协议清算
            return bo;
        }
        /// <summary>
        /// 根据工程内部协议代码查询工程信息
        /// </summary>
        /// <param name="internalAgreementCode"></param>
        public DataSet GetProjectDataByCode(string internalAgreementCode, DbTransaction dbTran)
        {
            // Project rows are filtered by agreement code only, not by judge ID; the WHERE on B
            // drops rows with no matching entity, so the LEFT JOIN acts as an inner join.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.*
                                                    FROM MIM_INTAGREEPROMAP A
                                                    LEFT JOIN MIM_INTERNALAGREEMENTENTITY B ON A.INTERNALAGREEMENTID=B.INTERNALAGREEMENTID
                                                    WHERE B.INTERNALAGREEMENTCODE={0};
                                                 SELECT * FROM MIM_INTAGREEJUDGEFORM WHERE INTAGREEJUDGEID={1};", "INTERNALAGREEMENTCODE", "INTAGREEJUDGEID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "INTERNALAGREEMENTCODE", DbType.String, internalAgreementCode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "INTAGREEJUDGEID", DbType.String , IntAgreeJudgeId);
            DataSet ds = new DataSet();
            // A null dbTran loads on its own; otherwise both statements run inside the caller's
            // transaction.
            if (dbTran == null) {
                // Result sets are named by position: project rows become MIM_INTAGREEPROMAP and
                // the judge form MIM_INTAGREEJUDGEFORM, the names used below.
                AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_INTAGREEPROMAP", "MIM_INTAGREEJUDGEFORM" });
            } else {
                AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_INTAGREEPROMAP", "MIM_INTAGREEJUDGEFORM" }, dbTran);
            }
            //工程数据
            DataTable projTable = ds.Tables["MIM_INTAGREEPROMAP"];
            DataTable intAgreeTable = ds.Tables["MIM_INTAGREEJUDGEFORM"];
            if (projTable.Rows.Count > 0) {
                for (int i = 0; i < projTable.Rows.Count; i++) {
                    if (!string.IsNullOrEmpty(projTable.Rows[i]["SUGGESTSANCTIONVAL"].ToString())) {
                        projTable.Rows[i]["SUGGESTSANCTIONVAL"] = Convert.ToDouble(projTable.Rows[i]["SUGGESTSANCTIONVAL"])/10000;
                    }
                    if (!string.IsNullOrEmpty(projTable.Rows[i]["JUDGEACCOUNTVAL"].ToString())) {
                        projTable.Rows[i]["JUDGEACCOUNTVAL"] = Convert.ToDouble(projTable.Rows[i]["JUDGEACCOUNTVAL"]) / 10000;
                    } 
                    if (!string.IsNullOrEmpty(projTable.Rows[i]["PROCONTVALNEW"].ToString())) {
                        projTable.Rows[i]["PROCONTVALNEW"] = Convert.ToDouble(projTable.Rows[i]["PROCONTVALNEW"]) / 10000;
                    }
                    if (!string.IsNullOrEmpty(projTable.Rows[i]["DIVISIONPROCONTVALNEW"].ToString())) {
                        projTable.Rows[i]["DIVISIONPROCONTVALNEW"] = Convert.ToDouble(projTable.Rows[i]["DIVISIONPROCONTVALNEW"]) / 10000;
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// 根据工程内部协议代码查询工程内部协议
        /// </summary>
        /// <param name="code"></param>
        public DataTable GetAgreementDataByCode(string code) {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MIM_INTERNALAGREEMENTENTITY 
                                                WHERE INTERNALAGREEMENTCODE={0}", "INTERNALAGREEMENTCODE");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "INTERNALAGREEMENTCODE", DbType.String, code);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
        /// <summary>
        /// 根据清算ID清空工程的清算信息
        /// </summary>
        public void UpdateAgreementProj() {
            // Only SUGGESTSANCTIONPROPORTION, SUGGESTSANCTIONVAL and JUDGEACCOUNTVAL are set to
            // null on rows linked to this judge ID; PROCONTVALNEW and DIVISIONPROCONTVALNEW stay
            // as they are.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MIM_INTAGREEPROMAP SET SUGGESTSANCTIONPROPORTION=null,
                                                                                    SUGGESTSANCTIONVAL=null,JUDGEACCOUNTVAL=null 
                                                                               WHERE INTAGREEJUDGEID={0}", "INTAGREEJUDGEID");
            using (var conn = AppConfig.PortalDataBase.CreateConnection()) {
                conn.Open();
                conn.Execute(sql, new { INTAGREEJUDGEID = IntAgreeJudgeId});
            }
        }
        /// <summary>
        /// 根据工程内部协议代码更改工程内部协议的清算状态.
        /// </summary>
        public void UpdateAgreJudgeState(int state, string code) {
            // Every entity row carrying this code gets the new JUDGESTATE.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MIM_INTERNALAGREEMENTENTITY SET JUDGESTATE={0} WHERE INTERNALAGREEMENTCODE={1}", "JUDGESTATE", "INTERNALAGREEMENTCODE");
            using (var conn = AppConfig.PortalDataBase.CreateConnection()) {
                conn.Open();
                conn.Execute(sql, new { JUDGESTATE = state, INTERNALAGREEMENTCODE = code});
            }
        }
    }
}
