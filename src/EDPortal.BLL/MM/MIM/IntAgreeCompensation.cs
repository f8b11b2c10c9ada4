/*
 * Reads and updates internal agreement compensation records for the ID held in
 * IntAgreeCompensationId. GetBusinessObjectData, GetAgreeProjByCode and DeleteProj read that ID,
 * so it must be set before calling them; GetAgreeByCode, GetMaxCode and UpdateCompensationState
 * use only their arguments. Every query goes through AppConfig.PortalDataBase. Each FormatSql
 * placeholder is paired with a parameter that is then added under the same name. DeleteProj and
 * UpdateCompensationState open their own connection, so they never join a transaction passed to
 * GetAgreeProjByCode.
 */
using System;
using System.Collections.Generic;
using Dapper;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MIM {
    /// <summary>
    /// 内部协议补偿
    /// </summary>
    public class IntAgreeCompensation {

        //内部协议补偿ID
        public string IntAgreeCompensationId { set; get; }

        public IntAgreeCompensation() {
            
        }
        /// <summary>
        /// 设置自动生成的表单--
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData() {
            Dictionary<string, string> bo = new Dictionary<string, string>();
            // The query is returned as text, not run, so the ID is written straight into it with
            // single quotes doubled; a null ID becomes an empty string in the WHERE.
            bo.Add("MIM_INTAGREECOMPENSATIONFORM",string.Format(@"SELECT * FROM MIM_INTAGREECOMPENSATIONFORM 
                                         WHERE INTAGREECOMPENSATIONID='{0}'", (IntAgreeCompensationId ?? string.Empty).Replace("'", "''"))); //内部协议补偿
            return bo;
        }
        /// <summary>
        /// 根据工程内部协议代码查询补偿信息
        /// </summary>
        /// <param name="code"></param>
        public DataSet GetAgreeProjByCode(string code, DbTransaction dbTran) {
            // Two statements run: first the agreement's project rows, left-joined to this
            // compensation's project entries, then the compensation form row; both uses of {1}
            // bind the one INTAGREECOMPENSATIONID parameter.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM 
                                                                                (SELECT A.* FROM MIM_INTAGREEPROMAP A 
                                                                                 LEFT JOIN MIM_INTERNALAGREEMENTENTITY B ON A.INTERNALAGREEMENTID=B.INTERNALAGREEMENTID
                                                                                 WHERE B.INTERNALAGREEMENTCODE={0}) C
                                                                            LEFT JOIN 
                                                                                (SELECT D.*,E.INTERNALAGREEMENTID FROM MIM_INTAGREECOMPROMAP D 
                                                                                 LEFT JOIN MIM_INTAGREECOMPENSATIONFORM E ON D.INTAGREECOMPENSATIONID=E.INTAGREECOMPENSATIONID WHERE D.INTAGREECOMPENSATIONID={1}) G
                                                                            ON C.INTERNALAGREEMENTID=G.INTERNALAGREEMENTID;
                                                                            SELECT * FROM MIM_INTAGREECOMPENSATIONFORM WHERE INTAGREECOMPENSATIONID={1};", "INTERNALAGREEMENTCODE", "INTAGREECOMPENSATIONID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "INTERNALAGREEMENTCODE", DbType.String, code);
            AppConfig.PortalDataBase.AddInParameter(cmd, "INTAGREECOMPENSATIONID", DbType.String, IntAgreeCompensationId);
            DataSet ds = new DataSet();
            // With a null dbTran the load runs on its own; otherwise both statements run inside
            // the caller's transaction and see its earlier writes.
            if (dbTran == null) {
                // Result sets are named by position, so the joined project rows land in the table
                // called MIM_INTAGREECOMPROMAP and the form row in MIM_INTAGREECOMPENSATIONFORM.
                AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_INTAGREECOMPROMAP", "MIM_INTAGREECOMPENSATIONFORM" });
            } else {
                AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_INTAGREECOMPROMAP", "MIM_INTAGREECOMPENSATIONFORM" }, dbTran);
            }
            //工程数据
            DataTable projTable = ds.Tables["MIM_INTAGREECOMPROMAP"];
            DataTable intAgreeTable = ds.Tables["MIM_INTAGREECOMPENSATIONFORM"];
            if (projTable.Rows.Count > 0) {
                for (int i = 0; i < projTable.Rows.Count; i++) {
                    // DBNull turns into an empty string, so null values stay null; other values
                    // are divided by 10000 in the DataSet only, e.g. 25000 becomes 2.5, and the
                    // database is left unchanged.
                    if (!string.IsNullOrEmpty(projTable.Rows[i]["COMPENSATIONVAL"].ToString())) {
                        projTable.Rows[i]["COMPENSATIONVAL"] = Convert.ToDouble(projTable.Rows[i]["COMPENSATIONVAL"]) / 10000;
                    }
                }
            }
            return ds;
        }
        /// <summary>
        /// 根据工程内部协议代码查询工程内部协议
        /// </summary>
        /// <param name="code"></param>
        public DataTable GetAgreeByCode(string code) {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MIM_INTERNALAGREEMENTENTITY WHERE INTERNALAGREEMENTCODE={0}", "INTERNALAGREEMENTCODE");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "INTERNALAGREEMENTCODE", DbType.String, code);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
        /// <summary>
        /// 取得当前补偿年份下最大的工程补偿编码
        /// </summary>
        public string GetMaxCode(string year) {
            var vPrimaryKey = string.Empty;
            // Characters 5 to 8 of the code hold the year, and rows whose FLAG equals flagDelete
            // are skipped. If the largest code ends in 0007, then 1000001+7 = 1000008 and RIGHT
            // keeps 0008; with no match ISNULL gives 0 and the result is 0001; after 9999 the sum
            // 1010000 yields 0000.
            string sql = @"SELECT RIGHT(1000001+ISNULL(RIGHT(MAX(INTAGREECOMPENSATIONCODE),4),0),4) FROM MIM_INTAGREECOMPENSATIONFORM 
                              WHERE SUBSTRING(INTAGREECOMPENSATIONCODE,5,4)={0} AND FLAG<>{1}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "year", "flagDelete");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "year", DbType.String, year);
            AppConfig.PortalDataBase.AddInParameter(cmd, "flagDelete", DbType.Int16, 2);
            DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(cmd);
            // An aggregate without GROUP BY still returns one row when nothing matches, so that
            // case returns 0001 rather than the empty string.
            if (ds.Tables[0].Rows.Count > 0) {
                vPrimaryKey = ds.Tables[0].Rows[0][0].ToString();
            }
            return vPrimaryKey;
        }
        /// <summary>
        /// 根据补偿ID删除工程信息
        /// </summary>
        public void DeleteProj() {
            // Removes all project mapping rows for IntAgreeCompensationId on a fresh connection,
            // apart from any transaction used by GetAgreeProjByCode.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MIM_INTAGREECOMPROMAP WHERE INTAGREECOMPENSATIONID={0}", "INTAGREECOMPENSATIONID");
            using (var conn = AppConfig.PortalDataBase.CreateConnection()) {
                conn.Open();
                conn.Execute(sql, new { INTAGREECOMPENSATIONID = IntAgreeCompensationId});
            }
        }
        /// <summary>
        /// 根据工程内部协议代码更改工程内部协议的补偿状态.
        /// </summary>
        public void UpdateCompensationState(int state, string code) {
            // Every entity row carrying this code gets the new COMPENSATIONSTATE, not just the
            // first.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MIM_INTERNALAGREEMENTENTITY SET COMPENSATIONSTATE={0} WHERE INTERNALAGREEMENTCODE={1}", "COMPENSATIONSTATE", "INTERNALAGREEMENTCODE");
            using (var conn = AppConfig.PortalDataBase.CreateConnection()) {
                conn.Open();
                conn.Execute(sql, new { COMPENSATIONSTATE = state, INTERNALAGREEMENTCODE = code});
            }
        }
    }
}
