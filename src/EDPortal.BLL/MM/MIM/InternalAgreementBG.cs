/*
 * Reads and writes internal agreement change records. It builds the lookup query for a change
 * form, lists an agreement's project rows next to the rows of a given form, derives the next
 * change code, and copies a change onto the agreement itself. Most instance methods use
 * InternalAgreementMagId as their key, so it must be set before they run. Codes containing "BG"
 * count as change codes and other codes as original agreement codes; this choice selects different
 * columns and flags in the queries. UpdateAgreement writes back through a DataSet, and
 * DeleteProject runs a direct delete on its own connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;


using Belbeto.Configuration;
using Belbeto.Portal.UI.Controls;
using static AppConfig;
using Dapper;
using EDPortal.BLL.GENERAL;
namespace EDPortal.BLL.MM.MIM
{
    /// <summary>
    /// Business object for one agreement change form, identified by InternalAgreementMagId.
    /// </summary>
    public class InternalAgreementBG
    {
        /// <summary>
        /// Key of the change form row. It is read by GetBusinessObjectData, GetProject, GetCode,
        /// DeleteProject and UpdateAgreement.
        /// </summary>
        public string InternalAgreementMagId { get; set; }

        public InternalAgreementBG()
        {
         
        }
        /// <summary>
        /// Returns a map from table name to the SQL that loads that table's row for the current
        /// form.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // Single quotes in the id are doubled before it is spliced into the literal. A null id
            // is formatted as an empty string, so the filter becomes INTERNALAGREEMENTMAGID=''.
            data.Add("MIM_INTERNALAGREEMENTMAGFORM",string.Format(@"SELECT * FROM MIM_INTERNALAGREEMENTMAGFORM 
                                         WHERE INTERNALAGREEMENTMAGID='{0}'", InternalAgreementMagId == null ? null : InternalAgreementMagId.Replace("'", "''")));

            return data;

        }
        /// <summary>
        /// Lists the project rows of an agreement (subquery C), each left-joined to the matching
        /// row of the form identified by formId (subquery D) on ORGANIZATIONID, so old and new
        /// division values sit side by side. A null internalAgreementCode throws on Contains.
        /// </summary>
        public DataTable GetProjectDataByCode(string internalAgreementCode,string formId,DbTransaction dbTran)//合同编号、formid
        {
            string sql = string.Empty;          
            // A code containing "BG" is a change code. It is matched against CHANGEAGREEMENTCODE
            // on forms with SIGNORCHANGE='1'; other codes match INTERNALAGREEMENTCODE on forms
            // with SIGNORCHANGE='0'.
            if (internalAgreementCode.Contains("BG"))
            {
                // Amounts are divided by 10000 and rounded to two decimals: 1234567 becomes
                // 123.46. The doubled braces survive string.Format as {0} and {1} for FormatSql,
                // while {0} itself becomes the catalog that holds ProjectEntity.
                sql = string.Format(@"SELECT * FROM 
                                                    (SELECT PE.DesignName AS NAME,CAST(ROUND(A.PROCONTVAL/10000,2) AS NUMERIC(20,2)) AS PROCONT,
                                                            CAST(ROUND(A.ESTIMATEPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS ESTIMATEPROCONT,
                                                            CAST(ROUND(A.DIVISIONPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONPROCONT,
                                                            CAST(ROUND(A.DIVISIONESTIMATEPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONESTIMATEPROCONT,
                                                            A.PROJECTTYPEID,A.PROJECTTYPENAME,A.ORGANIZATIONID,A.INTAGREEPROMAGMAPID AS ID,A.REQUIREFINISHDATE AS REQUIREDATE,A.PROJECTCODE,A.PROJECTNAME,A.DESIGNNAME
                                                     FROM MIM_INTAGREEPROMAGMAP A
                                                     LEFT JOIN MIM_INTERNALAGREEMENTMAGFORM B ON A.INTERNALAGREEMENTMAGID=B.INTERNALAGREEMENTMAGID
                                                     LEFT JOIN {0}.dbo.ProjectEntity PE ON PE.ProjectPhaseId=A.ORGANIZATIONID
                                                    WHERE B.CHANGEAGREEMENTCODE={{0}} AND B.SIGNORCHANGE='1') C
                                                LEFT JOIN (SELECT ORGANIZATIONID,INTAGREEPROMAGMAPID,DESIGNNAME,REQUIREFINISHDATE,CAST(ROUND(DIVISIONPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONPROCONTVAL,CAST(ROUND(DIVISIONESTIMATEPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONESTIMATEPROCONTVAL 
                                                                FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={{1}}) D
                                                ON C.ORGANIZATIONID=D.ORGANIZATIONID",DatabaseExtend.DicpDBCatlog);
            }
            else
            {
                sql = string.Format(@"SELECT * FROM 
                                                    (SELECT PE.DesignName AS NAME,CAST(ROUND(A.PROCONTVAL/10000,2) AS NUMERIC(20,2)) AS PROCONT,
                                                            CAST(ROUND(A.ESTIMATEPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS ESTIMATEPROCONT,
                                                            CAST(ROUND(A.DIVISIONPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONPROCONT,
                                                            CAST(ROUND(A.DIVISIONESTIMATEPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONESTIMATEPROCONT,
                                                            A.PROJECTTYPEID,A.PROJECTTYPENAME,A.ORGANIZATIONID,A.INTAGREEPROMAGMAPID AS ID,A.REQUIREFINISHDATE AS REQUIREDATE,A.PROJECTCODE,A.PROJECTNAME,A.DESIGNNAME
                                                     FROM MIM_INTAGREEPROMAGMAP A
                                                     LEFT JOIN MIM_INTERNALAGREEMENTMAGFORM B ON A.INTERNALAGREEMENTMAGID=B.INTERNALAGREEMENTMAGID
                                                     LEFT JOIN {0}.dbo.ProjectEntity PE ON PE.ProjectPhaseId=A.ORGANIZATIONID
                                                    WHERE B.INTERNALAGREEMENTCODE={{0}} AND B.SIGNORCHANGE='0') C
                                                LEFT JOIN (SELECT ORGANIZATIONID,INTAGREEPROMAGMAPID,DESIGNNAME,REQUIREFINISHDATE,CAST(ROUND(DIVISIONPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONPROCONTVAL,CAST(ROUND(DIVISIONESTIMATEPROCONTVAL/10000,2) AS NUMERIC(20,2)) AS DIVISIONESTIMATEPROCONTVAL 
                                                                FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={{1}}) D
                                                ON C.ORGANIZATIONID=D.ORGANIZATIONID",DatabaseExtend.DicpDBCatlog);
            }
            

            // Placeholder {0} is bound to the agreement code and {1} to formId. The FORMID
            // parameter is compared with INTERNALAGREEMENTMAGID in subquery D.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "INTERNALAGREEMENTCODE", "FORMID");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "INTERNALAGREEMENTCODE", DbType.String, internalAgreementCode);
            PortalDataBase.AddInParameter(dbCommand, "FORMID", DbType.String, formId);
            // When a transaction is passed, the query runs inside it and can see rows the caller
            // has written but not yet committed.
            if (dbTran == null)
            {
                return PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            }
            else
            {
                return PortalDataBase.ExecuteDataSet(dbCommand,dbTran).Tables[0]; 
            }

            
        }

        /// <summary>
        /// 通过合同编号查询合同数据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTable GetAgreementDataByCode(string code)
        {
            // Returns the agreement rows for a code, with the CODE column set to the code the next
            // change should get. Only the first row's CODE is adjusted.
            DataTable dt = null;

            // For an existing change code, the SQL takes the last two characters as a number and
            // adds 101, then keeps the last two digits. A suffix of "07" gives 108 and then "08",
            // and "99" gives 200 and then "00".
            if (code.Contains("BG"))
            {
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT RIGHT(101+ISNULL(RIGHT(INTERNALAGREEMENTCODE,2),0),2) AS CODE,* FROM MIM_INTERNALAGREEMENTENTITY 
                                                WHERE INTERNALAGREEMENTCODE={0}", "INTERNALAGREEMENTCODE");

                DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

                PortalDataBase.AddInParameter(dbCommand, "INTERNALAGREEMENTCODE", DbType.String, code);

                dt = PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];

                if (dt.Rows.Count > 0)
                {
                    string agreeCode = dt.Rows[0]["INTERNALAGREEMENTCODE"].ToString();

                    // The first 14 characters of the stored code are kept as the prefix for the
                    // new suffix. A code shorter than 14 characters makes Substring throw.
                    string headCode = agreeCode.Substring(0, 14);

                    dt.Rows[0]["CODE"] = headCode + dt.Rows[0]["CODE"];
                }
            }
            else
            {
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT INTERNALAGREEMENTCODE AS CODE,* FROM MIM_INTERNALAGREEMENTENTITY 
                                                WHERE INTERNALAGREEMENTCODE={0}", "INTERNALAGREEMENTCODE");

                DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

                PortalDataBase.AddInParameter(dbCommand, "INTERNALAGREEMENTCODE", DbType.String, code);

                dt = PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];

                if (dt.Rows.Count > 0)
                {
                    // An original agreement code gets the first change suffix, "BG01".
                    dt.Rows[0]["CODE"] = dt.Rows[0]["CODE"] + "BG01";
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns every project mapping row of the current change form.
        /// </summary>
        public DataTable GetProject()
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={0}",
                                                                        "INTERNALAGREEMENTMAGID");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "INTERNALAGREEMENTMAGID", DbType.String, InternalAgreementMagId);

            return PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }
      
        /// <summary>
        /// Returns the agreement code stored on the current change form, or an empty string if no
        /// form row matches.
        /// </summary>
        public string GetCode()
        {
            string code = string.Empty;

            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT INTERNALAGREEMENTCODE FROM MIM_INTERNALAGREEMENTMAGFORM WHERE INTERNALAGREEMENTMAGID={0}",
                                                                        "INTERNALAGREEMENTMAGID");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "INTERNALAGREEMENTMAGID", DbType.String, InternalAgreementMagId);

            DataTable dt= PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];

            if (dt.Rows.Count > 0)
            {
                code = dt.Rows[0]["INTERNALAGREEMENTCODE"].ToString();
            }

            return code;
        }
        /// <summary>
        /// Removes all project mapping rows of the current form. It opens its own connection, so
        /// the delete runs outside any caller's transaction; the anonymous object supplies the
        /// value for the single parameter.
        /// </summary>
        public void DeleteProject()
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={0}", "INTERNALAGREEMENTMAGID");

            using (DbConnection dbConnection = PortalDataBase.CreateConnection())
            {
                dbConnection.Open();

                dbConnection.Execute(sql, new { InternalAgreementMagId });
            }

        }

        /// <summary>
        /// Applies the current change form to its agreement. It loads four result sets in one round
        /// trip, copies the header fields and per-project values onto the agreement tables, and
        /// saves only those agreement tables.
        /// </summary>
        public void UpdateAgreement()
        {
            // The statements must stay in this order, because LoadDataSet names the result tables
            // by position. Both project queries sort by ORGANIZATIONID so that rows at the same
            // index refer to the same organization.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MIM_INTERNALAGREEMENTENTITY
                                                     WHERE INTERNALAGREEMENTID=
                                                        (SELECT INTERNALAGREEMENTID FROM MIM_INTERNALAGREEMENTMAGFORM 
                                                         WHERE INTERNALAGREEMENTMAGID={0});
                                                  SELECT * FROM MIM_INTERNALAGREEMENTMAGFORM 
                                                         WHERE INTERNALAGREEMENTMAGID={0};
                                                  SELECT * FROM MIM_INTAGREEPROMAGMAP 
                                                         WHERE INTERNALAGREEMENTMAGID={0} ORDER BY ORGANIZATIONID;
                                                  SELECT * FROM MIM_INTAGREEPROMAP 
                                                         WHERE INTERNALAGREEMENTID=
                                                              (SELECT INTERNALAGREEMENTID FROM MIM_INTERNALAGREEMENTMAGFORM WHERE INTERNALAGREEMENTMAGID={0}) ORDER BY ORGANIZATIONID",
                                                                        "INTERNALAGREEMENTMAGID");

            DataSet ds = new DataSet();

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "INTERNALAGREEMENTMAGID", DbType.String, InternalAgreementMagId);


            PortalDataBase.LoadDataSet(dbCommand, ds, new string[] { "MIM_INTERNALAGREEMENTENTITY", "MIM_INTERNALAGREEMENTMAGFORM", "MIM_INTAGREEPROMAGMAP","MIM_INTAGREEPROMAP" });

            DataTable mainyDt = ds.Tables["MIM_INTERNALAGREEMENTENTITY"];

            DataTable headDt = ds.Tables["MIM_INTERNALAGREEMENTMAGFORM"];

            DataTable childDt = ds.Tables["MIM_INTAGREEPROMAGMAP"];

            DataTable newChildDt = ds.Tables["MIM_INTAGREEPROMAP"];

            // Header fields are copied only when both the agreement and the form rows exist. The
            // agreement's code becomes the form's change code.
            if (mainyDt.Rows.Count > 0 && headDt.Rows.Count > 0)
            {
                mainyDt.Rows[0]["INTERNALAGREEMENTCODE"] = headDt.Rows[0]["CHANGEAGREEMENTCODE"];
                mainyDt.Rows[0]["ENTRUSTEDFILE"] = headDt.Rows[0]["ENTRUSTEDFILE"];
                mainyDt.Rows[0]["ENTRUSTEDWORK"] = headDt.Rows[0]["ENTRUSTEDWORK"];
                mainyDt.Rows[0]["SPECIALMEMO"] = headDt.Rows[0]["SPECIALMEMO"];
                mainyDt.Rows[0]["ENTRUSTDMANAGEROPINION"] = headDt.Rows[0]["ENTRUSTDMANAGEROPINION"];
                mainyDt.Rows[0]["ENTRUSTDEDMANAGEROPINION"] = headDt.Rows[0]["ENTRUSTDEDMANAGEROPINION"];
                mainyDt.Rows[0]["MANAGEMENTOPINION"] = headDt.Rows[0]["MANAGEMENTOPINION"];
            }

            if (childDt.Rows.Count > 0 && newChildDt.Rows.Count > 0)
            {
                // Rows are paired by index and the loop stops at the shorter table, so any extra
                // rows on either side stay untouched.
                for (int i = 0; i < newChildDt.Rows.Count && i < childDt.Rows.Count; i++)
                {
                    if (!string.IsNullOrEmpty(childDt.Rows[i]["DIVISIONPROCONTVAL"].ToString()))
                    {
                        newChildDt.Rows[i]["DIVISIONPROCONTVALNEW"] = Convert.ToDouble(childDt.Rows[i]["DIVISIONPROCONTVAL"]);
                    }
                    else//为空时
                    {
                        newChildDt.Rows[i]["DIVISIONPROCONTVALNEW"] = DBNull.Value;
                    }
                    if (!string.IsNullOrEmpty(childDt.Rows[i]["DIVISIONESTIMATEPROCONTVAL"].ToString()))
                    {
                        newChildDt.Rows[i]["DIVISIONESTIMATEVALNEW"] = Convert.ToDouble(childDt.Rows[i]["DIVISIONESTIMATEPROCONTVAL"]);
                    }
                    else
                    {
                        newChildDt.Rows[i]["DIVISIONESTIMATEVALNEW"] = DBNull.Value;
                    }
                    newChildDt.Rows[i]["REQUIREFINISHDATENEW"] = childDt.Rows[i]["REQUIREFINISHDATE"];

                    newChildDt.Rows[i]["DESIGNNAMENEW"] = childDt.Rows[i]["DESIGNNAME"];
                }
            }
           

            // Only the agreement entity and its project table are written back; the loaded form
            // and the form's project rows are not saved.
            PortalDataBase.UpdateDataSet(ds, new string[] { "MIM_INTERNALAGREEMENTENTITY", "MIM_INTAGREEPROMAP" }, new string[] { "MIM_INTERNALAGREEMENTENTITY", "MIM_INTAGREEPROMAP" });
        }

    }
}
