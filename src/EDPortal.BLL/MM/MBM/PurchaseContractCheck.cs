/*
 * Reads and writes purchase-contract approval data in the portal database. It builds SELECT texts
 * keyed by table name, runs queries that return DataTables (some parameterized, some with a
 * condition string appended), and turns an approval form into contract records. Most calls go
 * through PortalDataBase from the static AppConfig import. For each {n} placeholder, FormatSql is
 * given the parameter name that AddInParameter later binds, so the two name lists must match.
 * CheckId is shared state read by many methods and must be set before calling them. CreatContract
 * loads seven tables in one batch, edits them in memory and saves them in one call.
 */
using static AppConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Dapper;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// Holds the two ids that the queries filter on; the class keeps no other state between calls.
    /// </summary>
    public class PurchaseContractCheck
    {
        //合同审批id
        public string CheckId { get; set; }
        //立项明细ID
        public string ProjDetailID { get; set; }

        /// <summary>
        /// Returns one entry mapping MBM_PURCHASECONTRACTSPFORM to a SELECT by CHECKID. CheckId is
        /// placed inline with each single quote doubled so it stays inside the literal, and null is
        /// read as an empty string so Replace is never called on null. Example: CheckId a'b gives
        /// WHERE CHECKID='a''b'.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("MBM_PURCHASECONTRACTSPFORM", string.Format(@"SELECT * FROM MBM_PURCHASECONTRACTSPFORM 
                                         WHERE CHECKID='{0}'", (CheckId ?? string.Empty).Replace("'", "''")));
            return list;
        }

        /// <summary>
        /// Same pattern as GetBusinessObjectData, but keyed by MBM_PROJECTDETAIL and filtered by
        /// ProjDetailID instead of CheckId.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjData()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("MBM_PROJECTDETAIL", string.Format(@"SELECT * FROM MBM_PROJECTDETAIL 
                                         WHERE PROJECTDETAILID='{0}'", (ProjDetailID ?? string.Empty).Replace("'", "''")));
            return list;
        }

        /// <summary>
        /// 采购合同审批单
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetCheckBusinessObjectData()
        {
            // Uses CheckId again, but compares it with MBM_PurchaseCheckForm's PurchaseCheckFormId
            // column.
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("MBM_PurchaseCheckForm", string.Format(@"SELECT * FROM MBM_PurchaseCheckForm 
                                         WHERE PurchaseCheckFormId='{0}'", (CheckId ?? string.Empty).Replace("'", "''")));
            return list;
        }

        /// <summary>
        /// Returns the project detail rows of the current CheckId. NAME is the marketing project's
        /// MANAGERNAME. VALUE is the project's '合同额' items from MCM_SPLITPHASEVALUE, summed and
        /// divided by 10000, so items totalling 250000 give 25. Both joins are LEFT, so a project
        /// with no EPMS or marketing entry still comes back, with NAME null; with no matching items
        /// the SUM is NULL and so is VALUE.
        /// </summary>
        public DataTable GetProjData()
        {
            var sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT D.MANAGERNAME AS NAME,
                                                                            (SELECT SUM(ISNULL(MM.ITEMVALUE,0))/10000 FROM MCM_SPLITPHASEVALUE MM
                                                                            WHERE MM.ORGANIZATIONID=A.PROJID AND MM.ITEMTYPE='合同额') AS VALUE,
                                                                            A.* FROM MBM_PROJECTDETAIL A
                                                                            LEFT JOIN EPMS_ProjectEntity B ON A.PROJID=B.OrganizationID
                                                                            LEFT JOIN MDM_MARKETPROJECTENTITY D ON D.MARKETPROJECTID=B.MarketProjectID
                                                                            WHERE CHECKID={0}", "CHECKID");
            var dbCmd =PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "CHECKID", DbType.String, CheckId);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Lists apply forms that carry a project and match isEffective, with project type, manager
        /// and the summed '合同额' value, which is not divided by 10000 as it is in GetProjData.
        /// condition is appended verbatim after the ISEFFECTIVE test, so it must be empty or start
        /// with a connective such as AND.
        /// </summary>
        public DataTable GetInfo(string condition,int isEffective)
        {
            // string.Format runs first: {{0}} becomes a literal {0} and {0} takes condition.
            // FormatSql then binds the remaining {0} to ISEFFECTIVE. Example: condition " AND
            // A.PROJECTCODE='X'" gives ...A.ISEFFECTIVE={0}  AND A.PROJECTCODE='X' before
            // FormatSql runs.
            string sql = string.Format(@"SELECT A.PROJECTID,A.PROJECTNAME,A.PROJECTCODE,A.PROJECTMANAGER,C.ProjectType PROJECTTYPENAME,A.APPLYCODE,A.APPLYBCODE,A.APPLYBIGTYPE
                                            ,D.MANAGERNAME,
                                            (SELECT SUM(ISNULL(MM.ITEMVALUE,0)) FROM MCM_SPLITPHASEVALUE MM
                                            WHERE MM.ORGANIZATIONID=A.PROJECTID AND MM.ITEMTYPE='合同额') AS CONTRACTVALUE
                                            FROM MBM_PURCHASEAPPLYORBGFORM A 
                                            LEFT JOIN EPMS_ProjectEntity B ON A.PROJECTID=B.OrganizationID
                                            LEFT JOIN EPMS_ParamProjectType C ON B.ParamProjectTypeID=C.ParamProjectTypeID
                                            LEFT JOIN MDM_MARKETPROJECTENTITY D ON D.MARKETPROJECTID=B.MarketProjectID
                                            WHERE A.PROJECTID IS NOT NULL AND A.ISEFFECTIVE={{0}}  {0}", condition);

            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "ISEFFECTIVE");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "ISEFFECTIVE", DbType.Int32, isEffective);
            DataTable dt = PortalDataBase.ExecuteDataSet(dbCmd).Tables[0] ;
            if (dt.Rows.Count > 0)
            {
                // Where APPLYBCODE is filled, it replaces APPLYCODE in the returned table only;
                // nothing is written back. A DBNull APPLYBCODE converts to an empty string and
                // leaves APPLYCODE unchanged. Example: a row with APPLYCODE A01 and APPLYBCODE B07
                // is returned with APPLYCODE B07.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (!string.IsNullOrEmpty(dt.Rows[i]["APPLYBCODE"].ToString()))
                        dt.Rows[i]["APPLYCODE"] = dt.Rows[i]["APPLYBCODE"];
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns distinct pairs of split-item name prefix and ORGANIZATIONID for phase values
        /// whose ITEMTYPE equals name, skipping rows with no split item name or organization. With
        /// SQL Server's SUBSTRING, a start of 0 and a length of 3 yield the first two characters,
        /// so items sharing their first two characters give one row per organization.
        /// </summary>
        public DataTable GetSplitInfo(string name)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT DISTINCT SUBSTRING(P.SPLITITEMNAME,0,3) AS SPLITITEMNAME,ORGANIZATIONID  FROM MCM_SPLITPHASEVALUE S
                                                                            LEFT JOIN MCM_PARAMSPLITITEM P ON S.PARAMSPLITITEMID=P.PARAMSPLITITEMID
                                                                            WHERE S.ITEMTYPE={0} AND P.SPLITITEMNAME IS NOT NULL AND ORGANIZATIONID IS NOT NULL","ITEMTYPE");  
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "ITEMTYPE", DbType.String, name);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Returns the names of the MCM_PARAMSPLITBASE entries whose parent is the entry named
        /// name. The inner SELECT must match at most one row, since more than one raises a subquery
        /// error. With no match, PARENTID is compared with NULL and no rows come back.
        /// </summary>
        public DataTable GetKYSplitInfo(string name)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT PARAMSPLITBASENAME FROM MCM_PARAMSPLITBASE where PARENTID=
                                                                            (SELECT PARAMSPLITBASEID FROM MCM_PARAMSPLITBASE WHERE PARAMSPLITBASENAME={0})", "PARAMSPLITBASENAME");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "PARAMSPLITBASENAME", DbType.String, name);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Returns the MBM_PROJECTEXPEND rows of every project detail under the current CheckId.
        /// The WHERE on B.CHECKID drops rows with no matching detail, so the LEFT JOIN acts as an
        /// inner join here.
        /// </summary>
        public DataTable GetProjSplit()
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.* FROM MBM_PROJECTEXPEND A 
                                                                            LEFT JOIN MBM_PROJECTDETAIL B ON A.PROJECTDETAILID=B.PROJECTDETAILID
                                                                            WHERE B.CHECKID={0}","CHECKID");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "CHECKID", DbType.String, CheckId);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Returns the split rows of one project detail, while GetProjSplit covers every detail of
        /// the approval.
        /// </summary>
        public DataTable GetSingleProjSplit(string id)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MBM_PROJECTEXPEND WHERE PROJECTDETAILID={0}", "PROJECTDETAILID");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "PROJECTDETAILID", DbType.String, id);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Lists MCM_CONTRACTENTITY rows with CONTRACTADDSTATE and NEWORADD both 0. condition is
        /// appended verbatim, so it must be empty or start with AND.
        /// </summary>
        public DataTable GetContractInfo(string condition)
        {
            string sql = string.Format(@"SELECT CONTRACTID,CONTRACTTYPENAME,CONTRACTNAME,UNDERTAKEUSERNAME,UNDERTAKEDEPTNAME,APPLYNAME
                                            FROM MCM_CONTRACTENTITY WHERE CONTRACTADDSTATE=0 AND NEWORADD=0 {0}",condition);
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Lists purchase contracts with paid ratios for each contract and its parent main
        /// contract. condition follows WHERE 1=1, so it can be empty or start with AND.
        /// </summary>
        public DataTable GetPurchaseContractInfo(string condition)
        {
            // HADCHARGEPORTION is PAYMONEY (null read as 0) over CONTRACTMONEY, rounded to two
            // places; zero or null money gives '0'. Example: 30000 paid on 120000 gives 0.25.
            // MAINHADPROPORTION does the same with the parent's HADCHARGE over CONTRACTVALUE,
            // joined from MCM_CONTRACTENTITY on PARENTID. With no parent, CONTRACTVALUE is NULL,
            // the CASE falls to ELSE and the ratio is NULL.
            string sql = string.Format(@" SELECT A.CONTRACTID,CONTRACTNAME,CONTRACTCODE,PURCHASETYPE,CONTRACTRELATIVESID,CONTRACTRELATIVESNAME,UNDERTAKEDEPTID,PARENTID,UNDERTAKEDEPTNAME,MAINCONTRACTCODE,MAINCONTRACTNAME,PARTYA,PARTYC,CONTRACTMONEY,ISNULL(PAYMONEY,0) HADCHARGEMONEY,MAINCONTRACTID
                             , CASE ISNULL(CONTRACTMONEY,0.00)  WHEN '0.00' THEN '0' WHEN '0' THEN '0' ELSE   convert(float,round(ISNULL(PAYMONEY,0)/CONTRACTMONEY,2))   END AS  HADCHARGEPORTION
                                 ,B.CONTRACTVALUE AS MAINCONTRACTVALUE,B.HADCHARGE AS MAINHADCHARGE
                                , CASE CONTRACTVALUE  WHEN '0.00' THEN '0' WHEN '0' THEN '0' ELSE   convert(float,round(HADCHARGE/CONTRACTVALUE,2))   END AS  MAINHADPROPORTION FROM MBM_CONTRACTENTITY  AS A
                                LEFT JOIN ( SELECT ContractId,ISNULL(CONTRACTVALUE,0.00) CONTRACTVALUE,ISNULL(HADCHARGE,0.00) HADCHARGE FROM MCM_CONTRACTENTITY) AS B on A.PARENTID=B.ContractId
                             WHERE 1=1  {0}", condition);
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Returns the apply forms of one project with FLAG 1 and ISEFFECTIVE 0. It adds FID and
        /// PID columns computed by two database functions from EXTENDEDATTRIBUTE.
        /// </summary>
        public DataTable GetProjContentApply(string projId)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *,DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FID,DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PID
                                                                            FROM MBM_PURCHASEAPPLYORBGFORM WHERE FLAG=1 AND ISEFFECTIVE=0 AND PROJECTID={0}", "PROJECTID");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "PROJECTID", DbType.String, projId);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Returns the contract type names under one base type. The parameter name typeName appears
        /// in both FormatSql and AddInParameter and must stay identical.
        /// </summary>
        public DataTable GetContractType(string typeName)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT TYPENAME FROM MCM_PARAMCONTRACTTYPE WHERE BASETYPE={0}", "typeName");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "typeName", DbType.String, typeName);
            return PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// Deletes every MBM_PROJECTDETAIL row of the current CheckId through Dapper, on a
        /// connection it opens itself and the using block closes. Only MBM_PROJECTDETAIL is touched
        /// here, while DeleteProjSingle also clears split rows.
        /// </summary>
        public void DeleteProj()
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MBM_PROJECTDETAIL WHERE CHECKID={0}", "CHECKID");
            using (DbConnection conn = PortalDataBase.CreateConnection())
            {
                conn.Open();
                conn.Execute(sql, new
                {
                    CheckId
                });
            }
        }

        /// <summary>
        /// Removes one project detail and its splits. MBM_PROJECTEXPEND rows that point at the
        /// detail by PROJECTDETAILID are deleted first, so no split row is left referring to a
        /// detail already removed.
        /// </summary>
        public void DeleteProjSingle(string id)
        {
            SqlHelper.DeleteBySingleField("MBM_PROJECTEXPEND", "PROJECTDETAILID", id);
            SqlHelper.DeleteBySingleField("MBM_PROJECTDETAIL", "PROJECTDETAILID", id);
        }

        /// <summary>
        /// Copies the approval form of the current CheckId onto contract contractId, creating the
        /// contract when none exists. It then upserts the project links, split rows and
        /// counterparty, and saves all seven tables. baseType is written only on a new contract.
        /// With no form row, nothing is edited, but the save call still runs on the tables as
        /// loaded.
        /// </summary>
        public void CreatContract(string contractId,string baseType)
        {
            // Seven SELECTs run as one batch. The first three read the contract, its project links
            // and their splits by CONTRACTID. The next three read the approval form, its project
            // details and their splits by CHECKID. The last reads the contract's counterparty
            // rows. The table names in the LoadScopeDataSet array line up with these SELECTs in
            // order.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MCM_CONTRACTENTITY WHERE CONTRACTID={0};
                                                                            SELECT * FROM MBM_CONTRACTPROJDETAIL WHERE CONTRACTID={0};
                                                                            SELECT A.* FROM MBM_PROJEXPEND A 
                                                                            LEFT JOIN MBM_CONTRACTPROJDETAIL B ON A.PROJECTDETAILID=B.PROJECTDETAILID
                                                                            WHERE B.CONTRACTID={0};
                                                                            SELECT * FROM MBM_PURCHASECONTRACTSPFORM WHERE CHECKID={1};
                                                                            SELECT * FROM MBM_PROJECTDETAIL WHERE CHECKID={1};
                                                                            SELECT * FROM MBM_PROJECTEXPEND A
                                                                            LEFT JOIN MBM_PROJECTDETAIL B ON A.PROJECTDETAILID=B.PROJECTDETAILID
                                                                            WHERE B.CHECKID={1}
                                                                            SELECT * FROM MCM_MAINBODY WHERE CONTRACTID={0}", "CONTRACTID","CHECKID");
            DataSet ds = new DataSet();
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "CONTRACTID", DbType.String, contractId);
            PortalDataBase.AddInParameter(dbCmd, "CHECKID", DbType.String, CheckId);
            PortalDataBase.LoadScopeDataSet(dbCmd, ds, new string[] { "MCM_CONTRACTENTITY", "MBM_CONTRACTPROJDETAIL", "MBM_PROJEXPEND", "MBM_PURCHASECONTRACTSPFORM", "MBM_PROJECTDETAIL","MBM_PROJECTEXPEND","MCM_MAINBODY"});
            DataTable cDt = ds.Tables["MCM_CONTRACTENTITY"];
            DataTable projDt=ds.Tables["MBM_CONTRACTPROJDETAIL"];
            DataTable projExpendDt = ds.Tables["MBM_PROJEXPEND"];
            DataTable conDt=ds.Tables["MBM_PURCHASECONTRACTSPFORM"];
            DataTable projs = ds.Tables["MBM_PROJECTDETAIL"];
            DataTable projSplits = ds.Tables["MBM_PROJECTEXPEND"];
            DataTable mainDt = ds.Tables["MCM_MAINBODY"];
            string contractIdnew = string.Empty;
            // Only row 0 of the approval form table is read from here on.
            if (conDt.Rows.Count > 0)
            {

                #region 创建合同信息
                // An existing contract is overwritten from the form field by field. FILESOURCEID
                // keeps its value and gets a new Guid only when it is empty. BASETYPE, FLAG and
                // the undertaker user stay as stored.
                if (cDt.Rows.Count > 0)
                {
                    cDt.Rows[0]["NEWORADD"] = conDt.Rows[0]["CONTRACTADDSTATE"];
                    cDt.Rows[0]["CONTRACTTYPENAME"] = conDt.Rows[0]["PURCHASECONTRACTTYPE"];
                    cDt.Rows[0]["PARAMCONTRACTTYPEID"] = conDt.Rows[0]["PARAMCONTRACTTYPEID"];
                    cDt.Rows[0]["CONTRACTNAME"] = conDt.Rows[0]["CONTRACTNAME"];
                    cDt.Rows[0]["CONTRACTCODE"] = conDt.Rows[0]["CONTRACTCODE"];
                    cDt.Rows[0]["CONTRACTVALUE"] = conDt.Rows[0]["CONTRACTMONEY"];
                    cDt.Rows[0]["UNDERTAKEDEPTID"] = conDt.Rows[0]["UNDERTAKEDEPTID"];
                    cDt.Rows[0]["UNDERTAKEDEPTNAME"] = conDt.Rows[0]["UNDERTAKEDEPTNAME"];
                    cDt.Rows[0]["APPLYID"] = conDt.Rows[0]["APPLYID"];
                    cDt.Rows[0]["APPLYNAME"] = conDt.Rows[0]["APPLYNAME"];
                    cDt.Rows[0]["CONTRACTRELATIVESID"] = conDt.Rows[0]["CONTRACTRELATIVESID"];
                    cDt.Rows[0]["CONTRACTRELATIVESNAME"] = conDt.Rows[0]["CONTRACTRELATIVESNAME"];
                    cDt.Rows[0]["PURCHASETYPE"] = conDt.Rows[0]["PURCHASETYPE"];
                    cDt.Rows[0]["CONTRACTCONTENT"] = conDt.Rows[0]["CONTENT"];
                    cDt.Rows[0]["PARENTCID"] = conDt.Rows[0]["PARENTID"];
                    cDt.Rows[0]["PARENTCNAME"] = conDt.Rows[0]["PARENTCONTRACTNAME"];
                    if(string.IsNullOrEmpty(Convert.ToString(cDt.Rows[0]["FILESOURCEID"])))
                    {
                        cDt.Rows[0]["FILESOURCEID"] = Guid.NewGuid();
                    }
                }
             
                else
                {
                    // A new contract gets a fresh CONTRACTID and the given baseType.
                    // CONTRACTADDSTATE, FLAG, ISRETURN and PAYMENTSTATE are each set to "0".
                    var cRow = cDt.NewRow();
                    cRow["CONTRACTID"] = Guid.NewGuid();
                    cRow["NEWORADD"] = conDt.Rows[0]["CONTRACTADDSTATE"];
                    cRow["CONTRACTTYPENAME"] = conDt.Rows[0]["PURCHASECONTRACTTYPE"];
                    cRow["PARAMCONTRACTTYPEID"] = conDt.Rows[0]["PARAMCONTRACTTYPEID"];
                    cRow["PARENTCID"] = conDt.Rows[0]["PARENTID"];
                    cRow["CONTRACTNAME"] = conDt.Rows[0]["CONTRACTNAME"];
                    cRow["CONTRACTCODE"] = conDt.Rows[0]["CONTRACTCODE"];
                    cRow["CONTRACTVALUE"] = conDt.Rows[0]["CONTRACTMONEY"];
                    cRow["UNDERTAKEUSERID"] = conDt.Rows[0]["UNDERTAKEPERSONID"];
                    cRow["UNDERTAKEUSERNAME"] = conDt.Rows[0]["UNDERTAKEPERSONNAME"];
                    cRow["UNDERTAKEDEPTID"] = conDt.Rows[0]["UNDERTAKEDEPTID"];
                    cRow["UNDERTAKEDEPTNAME"] = conDt.Rows[0]["UNDERTAKEDEPTNAME"];
                    cRow["APPLYID"] = conDt.Rows[0]["APPLYID"];
                    cRow["APPLYNAME"] = conDt.Rows[0]["APPLYNAME"];
                    cRow["CONTRACTRELATIVESID"] = conDt.Rows[0]["CONTRACTRELATIVESID"];
                    cRow["CONTRACTRELATIVESNAME"] = conDt.Rows[0]["CONTRACTRELATIVESNAME"];
                    cRow["PURCHASETYPE"] = conDt.Rows[0]["PURCHASETYPE"];
                    cRow["CONTRACTCONTENT"] = conDt.Rows[0]["CONTENT"];
                    cRow["BASETYPE"] = baseType;
                    cRow["CONTRACTADDSTATE"] = "0";
                    cRow["FLAG"] = "0";
                    cRow["ISRETURN"] = "0";
                    cRow["PAYMENTSTATE"] = "0";
                    // The new id is written back onto the form row. The project links below read
                    // CONTRACTID from that row, so they and the saved form both point at the new
                    // contract. In the update branch, the form's CONTRACTID is used as loaded.
                    conDt.Rows[0]["CONTRACTID"] = cRow["CONTRACTID"];
                    cRow["PARENTCID"] = conDt.Rows[0]["PARENTID"];
                    cRow["PARENTCNAME"] = conDt.Rows[0]["PARENTCONTRACTNAME"];
                    cRow["FILESOURCEID"] = Guid.NewGuid();
                    cDt.Rows.Add(cRow);
                }
                #endregion
              
                #region 创建合同项目关系
                // Each project detail of the approval is matched to a contract link by
                // PROJECTDETAILID. A missing link is added and an existing one is overwritten;
                // links with no matching detail stay as loaded. Example: details P1 and P2 with
                // only P1 linked updates P1's link and adds one for P2.
                if (projs.Rows.Count > 0)
                {
                    for (int i = 0; i < projs.Rows.Count; i++)
                    {
                        DataRow[] cst = projDt.Select(string.Format("PROJECTDETAILID='{0}'",projs.Rows[i]["PROJECTDETAILID"]));
                        DataRow cprow;
                        if(cst.Length==0)
                        {
                            cprow = projDt.NewRow();
                            projDt.Rows.Add(cprow);
                            cprow["PROJECTDETAILID"] = projs.Rows[i]["PROJECTDETAILID"];
                        }
                        else
                        {
                            cprow = cst[0];
                        }
                       
                        cprow["CONTRACTID"] = conDt.Rows[0]["CONTRACTID"];
                        cprow["PROJID"] = projs.Rows[i]["PROJID"];
                        cprow["APPLYCODE"] = projs.Rows[i]["APPLYCODE"];
                        cprow["APPLYLITTLETYPE"] = projs.Rows[i]["APPLYLITTLETYPE"];
                        cprow["PROJCODE"] = projs.Rows[i]["PROJCODE"];
                        cprow["PROJNAME"] = projs.Rows[i]["PROJNAME"];
                        cprow["PROJTYPE"] = projs.Rows[i]["PROJTYPE"];
                        cprow["MANAGER"] = projs.Rows[i]["MANAGER"];
                        cprow["CONTRACTVALUE"] = projs.Rows[i]["CONTRACTVALUE"];
                        cprow["ISSPLIT"] = projs.Rows[i]["ISSPLIT"];
                        cprow["DESIGNPHASE"] = projs.Rows[i]["DESIGNPHASE"];
                        cprow["TOTAL"] = projs.Rows[i]["TOTAL"];
                        cprow["PREPAYMENT"] = projs.Rows[i]["PREPAYMENT"];
                        cprow["PROGRESSPAYMENT"] = projs.Rows[i]["PROGRESSPAYMENT"];
                        cprow["EXAMINEPAYMENT"] = projs.Rows[i]["EXAMINEPAYMENT"];
                        cprow["GUARANTEEMONEY"] = projs.Rows[i]["GUARANTEEMONEY"];
                        cprow["PURCHASECONTRACTVALUE"] = projs.Rows[i]["PURCHASECONTRACTVALUE"];
                        cprow["PAYABLEEXAMINEPAYMENT"] = projs.Rows[i]["PAYABLEEXAMINEPAYMENT"];
                        cprow["PAYABLEGUARANTEEMONEY"] = projs.Rows[i]["PAYABLEGUARANTEEMONEY"];
                        cprow["TOTALPAYABLEMONEY"] = projs.Rows[i]["TOTALPAYABLEMONEY"];
                        cprow["PAYABLEMONEY"] = projs.Rows[i]["PAYABLEMONEY"];
                        cprow["PREPAYSCHEDULEONE"] = projs.Rows[i]["PREPAYSCHEDULEONE"];
                        cprow["SCHEDULEONEPERCENTAGE"] = projs.Rows[i]["SCHEDULEONEPERCENTAGE"];
                        cprow["PREPAYSCHEDULETWO"] = projs.Rows[i]["PREPAYSCHEDULETWO"];
                        cprow["SCHEDULETWOERCENTAGE"] = projs.Rows[i]["SCHEDULETWOERCENTAGE"];
                        cprow["PREPAYSCHEDULETHREE"] = projs.Rows[i]["PREPAYSCHEDULETHREE"];
                        cprow["SCHEDULETHREEPERCENTAGE"] = projs.Rows[i]["SCHEDULETHREEPERCENTAGE"];
                        cprow["PREPAYSCHEDULEFOUR"] = projs.Rows[i]["PREPAYSCHEDULEFOUR"];
                        cprow["SCHEDULEFOURPERCENTAGE"] = projs.Rows[i]["SCHEDULEFOURPERCENTAGE"];
                    }
                }
                #endregion

                #region 创建合同拆分比关系
                // Split rows are upserted the same way, keyed by PROJEXPENDID. Each copies the id,
                // detail id, phase name and phase money into MBM_PROJEXPEND.
                if (projSplits.Rows.Count > 0)
                {
                    for (int i = 0; i < projSplits.Rows.Count; i++)
                    {
                        DataRow[] cst = projExpendDt.Select(string.Format("PROJEXPENDID='{0}'", projSplits.Rows[i]["PROJEXPENDID"]));
                        DataRow cprow;
                        if (cst.Length == 0)
                        {
                            cprow = projExpendDt.NewRow();
                            projExpendDt.Rows.Add(cprow);
                        }
                        else
                        {
                            cprow = cst[0];
                        }
                        cprow["PROJEXPENDID"] = projSplits.Rows[i]["PROJEXPENDID"];
                        cprow["PROJECTDETAILID"] = projSplits.Rows[i]["PROJECTDETAILID"];
                        cprow["PHASEPROJNAME"] = projSplits.Rows[i]["PHASEPROJNAME"];
                        cprow["PHASEPROJMONEY"] = projSplits.Rows[i]["PHASEPROJMONEY"];
                    }
                }
                #endregion

                #region 创建相对方
                // The first MCM_MAINBODY row is reused, or a new one with a fresh MAINBODYID is
                // added. It then takes the contract's id and relatives id and name, with
                // MAINBODYTYPE '乙方'. Only one counterparty row is changed, even if several were
                // loaded.
                if (cDt.Rows.Count > 0)
                {
                    contractIdnew = Convert.ToString(cDt.Rows[0]["CONTRACTID"]);
                    if (!string.IsNullOrEmpty(contractIdnew))
                    {
                        DataRow mRow = null;
                        if (mainDt.Rows.Count < 1)
                        {
                            mRow =mainDt.NewRow();
                            mRow["MAINBODYID"] =Guid.NewGuid();
                            mainDt.Rows.Add(mRow );
                        }
                        else
                        {
                            mRow = mainDt.Rows[0];
                        }
                        mRow["CONTRACTID"] = contractIdnew;
                        mRow["CUSTOMERID"] = cDt.Rows[0]["CONTRACTRELATIVESID"];
                        mRow["MAINBODYNAME"] = cDt.Rows[0]["CONTRACTRELATIVESNAME"];
                        mRow["MAINBODYTYPE"] = "乙方";
                    }
                }
                #endregion
            }
            // Writes back the added and changed rows of all seven tables in one call. The two
            // arrays list the same names in the same order.
            PortalDataBase.UpdateScopeDataSet(ds, new string[] { "MCM_CONTRACTENTITY", "MBM_CONTRACTPROJDETAIL", "MBM_PROJEXPEND", "MBM_PURCHASECONTRACTSPFORM", "MBM_PROJECTDETAIL", "MBM_PROJECTEXPEND", "MCM_MAINBODY" }, new string[] { "MCM_CONTRACTENTITY", "MBM_CONTRACTPROJDETAIL", "MBM_PROJEXPEND", "MBM_PURCHASECONTRACTSPFORM", "MBM_PROJECTDETAIL", "MBM_PROJECTEXPEND", "MCM_MAINBODY" });
        }

        /// <summary>
        /// Sets ISRETURN to state and FLAG and ISPIGEONHOLE to 1 for one contract. The names
        /// ISRETURN and CONTRACTID fill {0} and {1} in that order.
        /// </summary>
        public void UpdateContractState(int state,string id)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MCM_CONTRACTENTITY SET ISRETURN={0},FLAG=1,ISPIGEONHOLE=1
                                                                            WHERE CONTRACTID={1}","ISRETURN","CONTRACTID");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "ISRETURN", DbType.Int32, state);
            PortalDataBase.AddInParameter(dbCmd, "CONTRACTID", DbType.String, id);
            PortalDataBase.ExecuteScopeNonQuery(dbCmd);
        }

        /// <summary>
        /// Returns the CHECKID of an approval form marked ISOLD=1 for the contract, or an empty
        /// string when the call returns null. When several rows match, only the first value is
        /// used. A database NULL, if it comes back as DBNull, also becomes an empty string through
        /// ToString.
        /// </summary>
        public string GetOldPurchaseID(string contractID)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT CHECKID FROM MBM_PURCHASECONTRACTSPFORM WHERE CONTRACTID={0} AND ISOLD=1", "contractID");
            var dbCmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(dbCmd, "contractID", DbType.String, contractID);
            object obj = PortalDataBase.ExecuteScopeScalar(dbCmd);
            if (obj != null)
            {
                return obj.ToString();
            }
            else
                return string.Empty;
        }

    }
}
