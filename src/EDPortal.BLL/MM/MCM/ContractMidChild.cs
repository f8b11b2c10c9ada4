/*
 * Reads and writes a contract's intermediate (MID) tables: currency details, main bodies, linked
 * market projects, linked projects and split-phase values. Set ForeignKeyID, and IsTechProject
 * through InitTechProject, before calling the instance queries, because the MCM_MID reads and most
 * deletes filter on ForeignKeyID as a bound parameter. IsTechProject picks the tech-project joins
 * or the EPMS/MDM joins in the two relation queries; the statistic queries take the same choice as
 * a parameter. InitMidProjectInfo copies earlier market, project and split rows into fresh MID
 * rows with new keys and a new CONTRACTSIGNTEMPID for each market row, then saves all three
 * tables. The Delete methods clear those tables by foreign key or by narrower keys.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Belbeto.Organization.Standard;
using Belbeto.SqlDialect;
using EDPortal.BLL.MM.MDM;
using Belbeto.Portal;

namespace EDPortal.BLL.MM.MCM
{
    /// <summary>
    /// 合同中间表相关数据(此类会放在MCM下的各子类中使用)
    /// </summary>
    public class ContractMidChild
    {
        /// <summary>
        /// Key of the owning record. The MCM_MID queries, DeleteData, DeleteContractRelProject and
        /// the split deletes bind it as a string parameter, and InitMidProjectInfo writes it into
        /// every row it creates.
        /// </summary>
        public string ForeignKeyID { get; set; }

        public string ContractID { get; set; }

        /// <summary>
        /// 是否是科技项目
        /// </summary>
        public bool IsTechProject { get; set; }

        /// <summary>
        /// Sets the flag that GetContractRelMarketByCon and GetContractRelProjectByCon read to
        /// choose tech-project joins or EPMS/MDM joins, so call it before those queries; the result
        /// is the same as assigning the property directly.
        /// </summary>
        public void InitTechProject(bool isTechProject)
        {
            if (IsTechProject != isTechProject)
                IsTechProject = isTechProject;
        }
        #region 获取项目
        /// <summary>
        /// 获取所有项目
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllProject()
        {
            // One row per EPMS project entity; the LEFT JOINs keep a project whose phase, type,
            // market project or task is missing, with NULLs in those columns. PROJECTID is the
            // market project ID, and PROJECTCODE and GPROJECTCODE both hold the market project
            // code. The column aliases match GetAllTechProject, so callers can treat both tables
            // alike.
            string projectConn = @"SELECT ORGANIZATIONID,PE.MarketProjectID AS PROJECTID,PP.PHASENAME,PT.ProjectType PROJECTTYPENAME,
                                RTrim(PE.ProjectName) AS PROJECTPHASENAME,RTRIM(pe.ProjectCode) AS PROJECTPHASECODE,T.TASKCODE,T.TASKNAME,MP.MARKETPROJECTCODE AS GPROJECTCODE,
                                MP.MARKETPROJECTNAME AS GPROJECTNAME,MP.MARKETPROJECTCODE AS PROJECTCODE
                                FROM EPMS_ProjectEntity PE
                                LEFT JOIN EPMS_ParamProjectPhase PP ON PP.ParamPhaseID = PE.ParamPhaseID
                                LEFT JOIN EPMS_ParamProjectType PT ON PE.ParamProjectTypeID=PT.ParamProjectTypeID
                                LEFT JOIN MDM_MARKETPROJECTENTITY MP ON PE.MarketProjectID=MP.MARKETPROJECTID
                                LEFT JOIN MDM_TASKINFOFORM T ON PE.ProductionTaskID=T.TASKINFOFORMID";
            // Runs the text command straight on the portal database and returns the first table of
            // the result set.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, projectConn).Tables[0];
        }

        /// <summary>
        /// 获取所有技术项目
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllTechProject()
        {
            // Fills the EPMS-only columns with empty strings and uses TechProjectID as both
            // ORGANIZATIONID and PROJECTID, so the result has the same column names as
            // GetAllProject.
            string techConn = @" SELECT TechProjectID AS ORGANIZATIONID,TechProjectID AS PROJECTID,'' AS PHASENAME,'' AS PROJECTTYPENAME,TechProjectName PROJECTPHASENAME,TechProjectCode AS PROJECTPHASECODE,'' AS TaskCode,'' AS TaskName,
                                                '' AS GPROJECTCODE,'' AS GPROJECTNAME,TechProjectCode PROJECTCODE
                                                FROM TSM_TECHPROJECTENTITY";
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, techConn).Tables[0];
        }
        #endregion

        /// <summary>
        /// 获取EPMS合同拆解项信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetEPMSSplitDetail()
        {
            // The INNER JOINs drop split items whose phase or project type has no matching
            // parameter row, and the rows are returned in phase sort order. The Mapping alias
            // exposes the project type as PROJECTTYPEID, and the FLAG filter is a fixed literal
            // formatted into the text.
            string splitInfoSql = string.Format(@"SELECT A.*,B.PhaseName,Mapping.ParamProjectTypeID AS PROJECTTYPEID FROM MCM_PARAMSPLITITEM A
                                               INNER JOIN EPMS_ParamProjectPhase B ON A.PHASEID=B.ParamPhaseID
                                               INNER JOIN EPMS_ParamProjectType Mapping ON A.ParamProjectTypeID=Mapping.ParamProjectTypeID
                                               WHERE A.FLAG<>{0} 
                                               ORDER BY B.Sort ASC", 2);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, CommandType.Text, splitInfoSql).Tables[0];
        }
        #region 【合同额币种详细相关】

        public DataTable GetContractCurrency()
        {
            // FormatSql fills {0} from the name foreignKeyID, and the next AddInParameter binds
            // that same name. PRIMARYID repeats the row key under a common alias, and the rows are
            // ordered by currency.
            string currencySql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT *,MIDCURRENCYDETAILID AS PRIMARYID FROM MCM_MIDCURRENCYDETAIL WHERE FOREIGNKEYID={0} ORDER BY CURRENCYID", "foreignKeyID");
            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(currencySql);
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignKeyID", DbType.String, ForeignKeyID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, comm).Tables[0];
        }
        #endregion

        #region 【合同主体相关】
        public DataTable GetContractMainBody()
        {
            // Same parameter pattern as the currency query; main bodies come back with
            // MAINBODYTYPE in descending order.
            string contractMainBody = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT *,MIDMAINBODYID AS PRIMARYID FROM MCM_MIDMAINBODY WHERE FOREIGNKEYID={0} ORDER BY MAINBODYTYPE DESC", "foreignKeyID");
            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(contractMainBody);
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignKeyID", DbType.String, ForeignKeyID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, comm).Tables[0];
        }
        #endregion

        #region 【合同与市场项目项目】
        /// <summary>
        /// 合同经营项目列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractRelMarket()
        {
            // An empty condition returns every linked market row for ForeignKeyID.
            return GetContractRelMarketByCon(string.Empty);
        }

        public DataTable GetContractRelMarketByMProjectID(string contractSignTempID)
        {
            // Filters on CONTRACTSIGNTEMPID even though the method name mentions a project ID. A
            // null argument becomes an empty string, and single quotes are doubled so an ID such
            // as a'b stays inside the literal as 'a''b'.
            return GetContractRelMarketByCon(string.Format(@" AND P.CONTRACTSIGNTEMPID='{0}'", (contractSignTempID ?? string.Empty).Replace("'", "''")));
        }


        /// <summary>
        /// The condition is appended as raw text right after WHERE P.FOREIGNKEYID=..., so it must
        /// begin with AND and must already be escaped. The result has no ORDER BY.
        /// </summary>
        public DataTable GetContractRelMarketByCon(string condition)
        {
            string contractRelMarketSql = string.Empty;
            if (IsTechProject)
            {
                // Tech branch. TVALUE sums ITEMVALUE and COMPLETEVALUE for each CONTRACTSIGNTEMPID
                // and ITEMTYPE over all split rows of this key, child rows included. It is joined
                // twice: once on '合同额' to give ITEMVALUE and once on '完成合同额' to give
                // COMPLETEVALUE. For example, '合同额' rows of 100 and 50 under one sign ID give
                // ITEMVALUE 150, a missing type gives 0 through ISNULL, and SPLITVALUE is always
                // 0.
                contractRelMarketSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH TVALUE AS(
                                        SELECT SUM(ITEMVALUE) ITEMVALUE,SUM(COMPLETEVALUE) COMPLETEVALUE,CONTRACTSIGNTEMPID,ITEMTYPE
                                        FROM MCM_MIDSPLITPHASEVALUE
                                        WHERE FOREIGNKEYID={0} 
                                        GROUP BY CONTRACTSIGNTEMPID,ITEMTYPE)
                                    SELECT P.*,T.TechProjectCode AS PROJECTCODE,T.TechProjectName AS PROJECTNAME,
                                          '' AS PROJECTTYPENAME,ISNULL(TVALUE.ITEMVALUE,0) ITEMVALUE,ISNULL(TCOMPLETE.COMPLETEVALUE,0) COMPLETEVALUE,0 AS SPLITVALUE
                                    FROM MCM_MIDCONTRACTRELMAKRT P
                                    LEFT JOIN TSM_TECHPROJECTENTITY T ON P.PROJECTID=T.TechProjectID
                                         LEFT JOIN TVALUE ON P.CONTRACTSIGNTEMPID=TVALUE.CONTRACTSIGNTEMPID AND TVALUE.ITEMTYPE='合同额'
                                    LEFT JOIN TVALUE TCOMPLETE ON P.CONTRACTSIGNTEMPID=TCOMPLETE.CONTRACTSIGNTEMPID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    WHERE P.FOREIGNKEYID={0}", "foreignkeyID");
            }
            else
            {
                // Non-tech branch. TVALUE sums only top-level rows (PARENTID IS NULL). TSPECIAL
                // lists the children of the base named '可研' that have no ISCOMPLETEITEM, with
                // their names prefixed by '可研_'. TSPLITVALUE sums the top-level '合同额' rows whose
                // split item has BELONGTYPE '勘测'. It skips rows whose ID and name match a TSPECIAL
                // pair and rows whose base is one of the listed level-1 IDs. Its WHERE on
                // P.BELONGTYPE also drops split rows that have no matching split item.
                contractRelMarketSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH TVALUE AS(
                                    SELECT SUM(ITEMVALUE) ITEMVALUE,SUM(COMPLETEVALUE) COMPLETEVALUE,CONTRACTSIGNTEMPID,ITEMTYPE
                                    FROM MCM_MIDSPLITPHASEVALUE 
                                    WHERE FOREIGNKEYID={0} AND PARENTID IS NULL GROUP BY CONTRACTSIGNTEMPID,ITEMTYPE)
                                
                                    ,TSPECIAL AS(
                                       SELECT PARAMSPLITBASEID PARAMSPLITITEMID,'可研_'+PARAMSPLITBASENAME PARAMSPLITITEMNAME FROM MCM_PARAMSPLITBASE WHERE PARENTID IN(
                                          SELECT PARAMSPLITBASEID FROM MCM_PARAMSPLITBASE WHERE PARAMSPLITBASENAME='可研')
                                       AND ISCOMPLETEITEM IS NULL
                                    )
                                    ,TSPLITVALUE AS(
                                    SELECT CONTRACTSIGNTEMPID,SUM(ISNULL(S.ITEMVALUE,0)) AS SUMVALUE FROM MCM_MIDSPLITPHASEVALUE S
                                    LEFT JOIN MCM_PARAMSPLITITEM P ON S.PARAMSPLITITEMID=P.PARAMSPLITITEMID
                                    WHERE P.BELONGTYPE='勘测' AND ITEMTYPE='合同额' AND PARENTID IS NULL AND FOREIGNKEYID={0} AND NOT EXISTS(
                                    SELECT * FROM TSPECIAL WHERE TSPECIAL.PARAMSPLITITEMID=S.PARAMSPLITITEMID AND TSPECIAL.PARAMSPLITITEMNAME=S.PARAMSPLITITEMNAME)
                                    ----科研,其他合同没有勘测
                                    AND NOT EXISTS(SELECT * FROM MCM_PARAMSPLITBASE P WHERE LEVELID=1 AND  PARAMSPLITBASEID IN (15,20) AND S.PARAMSPLITBASEID=P.PARAMSPLITBASEID)
                                    GROUP BY CONTRACTSIGNTEMPID)
                  
                                    SELECT P.*,T.MARKETPROJECTCODE AS PROJECTCODE,T.MARKETPROJECTNAME AS PROJECTNAME,
                                           PT.TYPENAME AS PROJECTTYPENAME,ISNULL(TVALUE.ITEMVALUE,0) ITEMVALUE,ISNULL(TCOMPLETE.COMPLETEVALUE,0) COMPLETEVALUE,ISNULL(TSPLITVALUE.SUMVALUE,0) SPLITVALUE
                                    FROM MCM_MIDCONTRACTRELMAKRT P
                                    LEFT JOIN MDM_MARKETPROJECTENTITY T ON P.PROJECTID=T.MARKETPROJECTID
                                    LEFT JOIN MCM_PARAMCONTRACTTYPE PT ON T.PROJECTTYPEID = PT.PARAMCONTRACTTYPEID
                                    LEFT JOIN TVALUE ON P.CONTRACTSIGNTEMPID=TVALUE.CONTRACTSIGNTEMPID AND TVALUE.ITEMTYPE='合同额'
                                    LEFT JOIN TVALUE TCOMPLETE ON P.CONTRACTSIGNTEMPID=TCOMPLETE.CONTRACTSIGNTEMPID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    LEFT JOIN TSPLITVALUE ON P.CONTRACTSIGNTEMPID=TSPLITVALUE.CONTRACTSIGNTEMPID
                                    WHERE P.FOREIGNKEYID={0}", "foreignkeyID");
            }
            // The caller's condition extends the outer WHERE, not the CTEs, so it narrows which
            // market rows are returned but not the sums.
            contractRelMarketSql += condition;
            DbCommand comm = AppConfig.PortalDataBase.GetSqlStringCommand(contractRelMarketSql.ToString());
            // This name must match the "foreignkeyID" given to FormatSql above, including its
            // case.
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignkeyID", DbType.String, ForeignKeyID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, comm).Tables[0];
        }

        #endregion

        #region 【合同经营项目子项】

        /// <summary>
        /// 根据合同签订临时ID获取对应的经营项目
        /// </summary>
        /// <param name="contractSignTempID"></param>
        /// <returns></returns>
        public DataTable GetRelProjectByMarketID(string contractSignTempID)
        {
            // A null argument becomes an empty string, and single quotes are doubled before the ID
            // goes into the literal; the condition is qualified with the P alias used by both
            // branches.
            string condition = string.Format(@" AND P.CONTRACTSIGNTEMPID='{0}'", (contractSignTempID ?? string.Empty).Replace("'", "''"));
            return GetContractRelProjectByCon(condition);
        }

        /// <summary>
        /// 获取合同经营项目
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllContractRelProject()
        {
            // An empty condition returns every linked project for ForeignKeyID, sorted by project
            // code.
            return GetContractRelProjectByCon(string.Empty);
        }
        /// <summary>
        /// 获取合同经营项目
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractRelProjectByCon(string condition)
        {
            string projectSql = string.Empty;
            if (IsTechProject)
            {
                // Tech branch. It returns the stored project columns and fills the EPMS-derived
                // columns with empty strings, so the column set matches the non-tech branch.
                projectSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                        SELECT P.*,CONTRACTRELPROJECTID AS PRIMARYID,'' PHASENAME,'' AS  PROJECTTYPENAME,'' TASKCODE,'' TASKNAME,
                               '' AS GPROJECTNAME,'' AS GPROJECTCODE,'' AS PROJECTTYPEID,'' AS PHASEID FROM MCM_MIDCONTRACTRELPROJECT P
                        LEFT JOIN  TSM_TECHPROJECTENTITY T ON P.ORGANIZATIONID=T.TechProjectID
                        WHERE FOREIGNKEYID={0}", "foreignKeyID");
            }
            else
            {
                // Non-tech branch. It links each stored project to its EPMS entity by
                // ORGANIZATIONID, then to phase, type, market project and task. PHASEID and
                // PROJECTTYPEID are the same column names that GetEPMSSplitDetail returns.
                projectSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                        SELECT P.*,CONTRACTRELPROJECTID AS PRIMARYID,PP.PHASENAME,PT.ProjectType PROJECTTYPENAME,
                               T.TASKCODE,T.TASKNAME,MP.MARKETPROJECTCODE AS GPROJECTCODE,
                               MP.MARKETPROJECTNAME AS GPROJECTNAME,PT.ParamProjectTypeID PROJECTTYPEID,PE.ParamPhaseID AS PHASEID
                        FROM  MCM_MIDCONTRACTRELPROJECT P
                        LEFT JOIN EPMS_ProjectEntity PE ON P.ORGANIZATIONID=PE.OrganizationID
                        LEFT JOIN EPMS_ParamProjectPhase PP ON PP.ParamPhaseID = PE.ParamPhaseID
                        LEFT JOIN EPMS_ParamProjectType PT ON PE.ParamProjectTypeID=PT.ParamProjectTypeID
                        LEFT JOIN MDM_MARKETPROJECTENTITY MP ON PE.MarketProjectID=MP.MARKETPROJECTID
                        LEFT JOIN MDM_TASKINFOFORM T ON PE.ProductionTaskID=T.TASKINFOFORMID
                        WHERE FOREIGNKEYID={0}", "foreignKeyID");
            }
            // The condition goes in before ORDER BY, so it must be a WHERE fragment only,
            // beginning with AND.
            projectSql += condition + " ORDER BY P.PROJECTCODE";
            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(projectSql);
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignKeyID", DbType.String, ForeignKeyID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, comm).Tables[0];
        }
        #endregion

        #region 【合同额拆解相关】
        public DataTable GetContractSplitDetail(string contractSignTempID)
        {
            // Uses an unqualified CONTRACTSIGNTEMPID, which the single table in the split query
            // resolves. A null argument becomes an empty string, and quotes are doubled before
            // embedding.
            return GetContractSplitDetailByCon(string.Format(" AND CONTRACTSIGNTEMPID='{0}'", (contractSignTempID ?? string.Empty).Replace("'", "''")));
        }

        /// <summary>
        /// 获取中间表所有拆解详情
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllContractSplitDetail()
        {
            // An empty condition returns every split row for ForeignKeyID.
            return GetContractSplitDetailByCon(string.Empty);
        }

        /// <summary>
        /// 获取中间表根据条件的拆解详细 sort是根据项目来的 默认是自定义排序
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractSplitDetailByCon(string condition)
        {
            StringBuilder splitSql = new StringBuilder();
            // The template ends with a space after the parameter so that the ORDER BY appended
            // below still parses when the condition is empty. Each split row also carries the
            // names of its first and second carry-forward entries through two LEFT JOINs.
            splitSql.Append(SqlDialectFactory.DBDialectInstance.FormatSql(@"
                               SELECT M.*,PFIRST.CARRYFORWARDNAME AS FIRSTCARRYFORWARDNAME,PSECOND.CARRYFORWARDNAME AS SECCARRYFORWARDNAME
                               FROM MCM_MIDSPLITPHASEVALUE M
                               LEFT JOIN MCM_PARAMCARRYFORWARD PFIRST ON PFIRST.CARRYFORWARDID=M.FIRSTCARRYFORWARDID
                               LEFT JOIN MCM_PARAMCARRYFORWARD PSECOND ON PSECOND.CARRYFORWARDID=M.SECCARRYFORWARDID
                               WHERE M.FOREIGNKEYID={0} ", "foreignkeyID"));
            splitSql.Append(condition);
            // ORDER BY has no leading space, so a non-empty condition must end in a token that can
            // touch it, such as the closing quote built by GetContractSplitDetail. Rows sort by
            // split item and then by the first carry-forward's sort value.
            splitSql.Append("ORDER BY PARAMSPLITITEMID,PFIRST.SORT");
            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(splitSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignKeyID", DbType.String, ForeignKeyID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, comm).Tables[0];
        }
        #endregion

        #region 【根据拆解项和合同额获取统计数据】

        /// <summary>
        /// Loads every split row for ForeignKeyID and sums it in memory with DataTable.Compute over
        /// top-level rows of the given ITEMTYPE. itemType goes into the filter without escaping, so
        /// it must not contain a single quote.
        /// </summary>
        public string GetSplitSum(string itemType)
        {
            var dtSplit = GetContractSplitDetailByCon(string.Empty);
            // '结算额' sums COMPLETEVALUE and any other type sums ITEMVALUE. For example, top-level
            // '结算额' rows with COMPLETEVALUE 30 and 70 give 100, which is then formatted by
            // ChangeToViewNumber.
            string col = itemType == "结算额" ? "SUM(COMPLETEVALUE)" : "SUM(ITEMVALUE)";
            var val = dtSplit.Compute(col, string.Format("PARENTID IS NULL AND ITEMTYPE='{0}'", itemType));
            if (val != null)
            {
                return CommonHelper.ChangeToViewNumber(val.ToString());
            }
            else return "0";
        }
        #endregion

        #region 获取合同拆解经营项目统计数据

        /// <summary>
        /// 获取中间表统计数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetMidStatisticSplitDetail(bool isTech)
        {
            string statisticSql = string.Empty;
            if (isTech)
            {
                // Tech branch. T totals ITEMVALUE and COMPLETEVALUE per project, organization and
                // item type over top-level MID split rows of this key. Each linked project takes
                // its '合同额' total as ITEMVALUE and its '完成合同额' total as COMPLETEVALUE. ISNULL
                // turns a missing total into 0, and only projects with an existing tech project
                // row are kept.
                statisticSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH T AS (
                                        SELECT SUM(ISNULL(ITEMVALUE,0)) ITEMVALUE,ORGANIZATIONID,ITEMTYPE,SUM(ISNULL(COMPLETEVALUE,0)) COMPLETEVALUE FROM MCM_MIDSPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND FOREIGNKEYID={0} AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE)

                                    SELECT P.PROJECTID,TP.TechProjectCode AS PROJECTCODE,TP.TechProjectName AS PROJECTNAME,ISNULL(T.ITEMVALUE,0) AS ITEMVALUE,ISNULL(TCOMPLETE.COMPLETEVALUE,0) AS COMPLETEVALUE,P.ORGANIZATIONID,CONTRACTSIGNTEMPID
                                            FROM MCM_MIDCONTRACTRELPROJECT P
                                    LEFT JOIN TSM_TECHPROJECTENTITY TP ON P.ORGANIZATIONID=TP.TechProjectID
                                    LEFT JOIN T ON T.ORGANIZATIONID=P.ORGANIZATIONID AND T.ITEMTYPE='合同额'
                                    LEFT JOIN T TCOMPLETE ON TCOMPLETE.ORGANIZATIONID=P.ORGANIZATIONID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    WHERE P.FOREIGNKEYID={0} AND TP.TechProjectID IS NOT NULL", "foreignKeyID");
            }
            else
            {
                // Non-tech branch. It uses the same totals, but the code and name come from EPMS
                // as ProjectCode and ProjectName. Missing totals stay NULL because there is no
                // ISNULL, and rows are kept only when the EPMS entity exists.
                statisticSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH T AS (
                                        SELECT SUM(ISNULL(ITEMVALUE,0)) ITEMVALUE,ORGANIZATIONID,ITEMTYPE,SUM(ISNULL(COMPLETEVALUE,0)) COMPLETEVALUE FROM MCM_MIDSPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND FOREIGNKEYID={0} AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE)

                                    SELECT P.PROJECTID,TP.ProjectCode,TP.ProjectName,T.ITEMVALUE,TCOMPLETE.COMPLETEVALUE,P.ORGANIZATIONID,CONTRACTSIGNTEMPID
                                            FROM MCM_MIDCONTRACTRELPROJECT P
                                    LEFT JOIN EPMS_ProjectEntity TP ON P.ORGANIZATIONID=TP.OrganizationID
                                    LEFT JOIN T ON T.ORGANIZATIONID=P.ORGANIZATIONID AND T.ITEMTYPE='合同额'
                                    LEFT JOIN T TCOMPLETE ON TCOMPLETE.ORGANIZATIONID=P.ORGANIZATIONID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    WHERE P.FOREIGNKEYID={0} AND TP.OrganizationID IS NOT NULL", "foreignKeyID");
            }

            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(statisticSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignKeyID", DbType.String, ForeignKeyID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, comm).Tables[0];
        }

        /// <summary>
        /// 获取统计数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetStatisticSplitDetail(string contractID, bool isTech)
        {
            string statisticSql = string.Empty;
            if (isTech)
            {
                // Mixes two sources. T holds '结算额' COMPLETEVALUE totals from the MID split table
                // by ForeignKeyID. The CTE named TCOMPLETE holds '合同额' ITEMVALUE totals from
                // MCM_SPLITPHASEVALUE by contractID. The base rows are the linked projects of
                // MCM_CONTRACTRELPROJECT for that contract. {0} is filled from foreignKeyID and
                // {1} from contractID, in the order of the names passed.
                statisticSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH T AS (
                                        SELECT ORGANIZATIONID,ITEMTYPE,SUM(ISNULL(COMPLETEVALUE,0)) COMPLETEVALUE FROM MCM_MIDSPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND FOREIGNKEYID={0} AND ITEMTYPE='结算额' AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE),
                                    TCOMPLETE AS (
                                        SELECT SUM(ISNULL(ITEMVALUE,0)) ITEMVALUE,ORGANIZATIONID FROM MCM_SPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND CONTRACTID={1} AND ITEMTYPE='合同额' AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE)

                                    SELECT P.PROJECTID,TP.TechProjectCode AS PROJECTCODE,TP.TechProjectName AS PROJECTNAME,ISNULL(T.COMPLETEVALUE,0) AS COMPLETEVALUE,ISNULL(TCOMPLETE.ITEMVALUE,0) AS ITEMVALUE,P.ORGANIZATIONID,CONTRACTSIGNTEMPID
                                            FROM MCM_CONTRACTRELPROJECT P
                                    LEFT JOIN TSM_TECHPROJECTENTITY TP ON P.ORGANIZATIONID=TP.TechProjectID
                                    LEFT JOIN T ON T.ORGANIZATIONID=P.ORGANIZATIONID 
                                    LEFT JOIN TCOMPLETE ON TCOMPLETE.ORGANIZATIONID=P.ORGANIZATIONID 
                                    WHERE P.CONTRACTID={1} AND TP.TechProjectID IS NOT NULL", "foreignKeyID", "contractID");
            }
            else
            {
                // Same two sources as the tech branch, joined to EPMS entities instead of tech
                // projects; ISNULL returns 0 when a project has no total.
                statisticSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH T AS (
                                        SELECT ORGANIZATIONID,ITEMTYPE,SUM(ISNULL(COMPLETEVALUE,0)) COMPLETEVALUE FROM MCM_MIDSPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND FOREIGNKEYID={0} AND ITEMTYPE='结算额' AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE),
                                     TCOMPLETE AS (
                                        SELECT SUM(ISNULL(ITEMVALUE,0)) ITEMVALUE,ORGANIZATIONID,ITEMTYPE FROM MCM_SPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND CONTRACTID={1} AND ITEMTYPE='合同额' AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE)
                                    SELECT P.PROJECTID,TP.ProjectCode,TP.ProjectName,ISNULL(T.COMPLETEVALUE,0) AS COMPLETEVALUE,ISNULL(TCOMPLETE.ITEMVALUE,0) AS ITEMVALUE,P.ORGANIZATIONID,CONTRACTSIGNTEMPID
                                            FROM MCM_CONTRACTRELPROJECT P
                                    LEFT JOIN EPMS_ProjectEntity TP ON P.ORGANIZATIONID=TP.OrganizationID
                                    LEFT JOIN T ON T.ORGANIZATIONID=P.ORGANIZATIONID 
                                    LEFT JOIN TCOMPLETE ON TCOMPLETE.ORGANIZATIONID=P.ORGANIZATIONID 
                                    WHERE P.CONTRACTID={1} AND TP.OrganizationID IS NOT NULL", "foreignKeyID", "contractID");
            }
            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(statisticSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignKeyID", DbType.String, ForeignKeyID);
            // Both placeholders need a bound value: ForeignKeyID for the MID totals and the
            // contractID argument for the contract rows and contract-amount totals.
            AppConfig.PortalDataBase.AddInParameter(comm, "contractID", DbType.String, contractID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, comm).Tables[0];
        }
        #endregion

        /// <summary>
        /// 初始化中间表信息
        /// </summary>
        /// <param name="dtMarketProject">市场项目（与子项对应关系）</param>
        /// <param name="dtProject">子项信息</param>
        /// <param name="dtSplitDetail">拆解信息</param>
        public void InitMidProjectInfo(DataTable dtMarketProject, DataTable dtProject, DataTable dtSplitDetail, string foreginFlowName)
        {
            #region 初始化市拆分项目信息
            // GetTableStruct supplies empty tables shaped like the three MID tables. Rows pile up
            // in them across the loop and are written only once, after it ends.
            var dtMarket = CommonHelper.GetTableStruct("MCM_MIDCONTRACTRELMAKRT");
            var dtContractProject = CommonHelper.GetTableStruct("MCM_MIDCONTRACTRELPROJECT");
            var dstSplitPhase = CommonHelper.GetTableStruct("MCM_MIDSPLITPHASEVALUE");
            foreach (DataRow dr in dtMarketProject.Rows)
            {
                // Each source market row gets a fresh CONTRACTSIGNTEMPID. Its child project and
                // split rows are found by the old sign ID and rewritten with the new one, so the
                // grouping survives the copy without sharing IDs with the source.
                string contractSignTempID = System.Guid.NewGuid().ToString();
                #region 市场经营项目
                var drMarketProject = dtMarket.NewRow();
                drMarketProject["CONTRACTRELMAKRTID"] = Guid.NewGuid();
                drMarketProject["PROJECTID"] = dr["PROJECTID"];
                drMarketProject["FOREIGNKEYID"] = ForeignKeyID;
                drMarketProject["FOREIGNFLOWNAME"] = foreginFlowName;
                drMarketProject["CONTRACTSIGNTEMPID"] = contractSignTempID;
                // The copy keeps the source row's key in RELCONTRACTMARKETID as a back-link.
                drMarketProject["RELCONTRACTMARKETID"] = dr["CONTRACTRELMAKRTID"];
                dtMarket.Rows.Add(drMarketProject);
                #endregion

                #region 市场子项对应经营项目
                //市拆解子项信息
                var marketRelProjects = dtProject.Select(string.Format("CONTRACTSIGNTEMPID='{0}'", dr["CONTRACTSIGNTEMPID"]));
                // The filter above embeds the old sign ID without escaping. For example, a source
                // market row with sign ID A and two projects under A yields two new project rows
                // under the new ID N, each linked back through RELCONTRACTPROJECTID.
                foreach (DataRow relProject in marketRelProjects)
                {
                    var drProject = dtContractProject.NewRow();
                    drProject["CONTRACTRELPROJECTID"] = System.Guid.NewGuid().ToString();
                    drProject["PROJECTID"] = relProject["PROJECTID"];
                    drProject["ORGANIZATIONID"] = relProject["ORGANIZATIONID"];
                    drProject["PROJECTCODE"] = relProject["PROJECTCODE"];
                    drProject["PROJECTNAME"] = relProject["PROJECTNAME"];
                    drProject["FOREIGNKEYID"] = ForeignKeyID;
                    drProject["FOREIGNFLOWNAME"] = foreginFlowName;
                    drProject["CONTRACTSIGNTEMPID"] = contractSignTempID;
                    drProject["RELCONTRACTPROJECTID"] = relProject["CONTRACTRELPROJECTID"];
                    drProject["CheckValue"] = relProject["CheckValue"];
                    dtContractProject.Rows.Add(drProject);
                }
                #endregion

                #region 市场拆解项初始化

                // Split details are matched on the same old sign ID as the projects.
                var marketSplitDetails = dtSplitDetail.Select(string.Format("CONTRACTSIGNTEMPID='{0}'", dr["CONTRACTSIGNTEMPID"]));
                // Appends copies of the matched split rows to dstSplitPhase under the new sign ID;
                // an empty match adds nothing.
                InitDetailByPreEntity(ForeignKeyID, marketSplitDetails, dstSplitPhase, foreginFlowName, contractSignTempID);
                #endregion
            }
            // Saves in the order market links, project links, split values, one call per table;
            // each call passes the table's DataSet and the target table name.
            DataBaseExtend.UpdateScopeDataSet(AppConfig.PortalDataBase, dtMarket.DataSet, "MCM_MIDCONTRACTRELMAKRT", dtMarket.TableName);
            DataBaseExtend.UpdateScopeDataSet(AppConfig.PortalDataBase, dtContractProject.DataSet, "MCM_MIDCONTRACTRELPROJECT", dtContractProject.TableName);
            DataBaseExtend.UpdateScopeDataSet(AppConfig.PortalDataBase, dstSplitPhase.DataSet, "MCM_MIDSPLITPHASEVALUE", dstSplitPhase.TableName);
            #endregion
        }

        /// <summary>
        /// Copies each source row into a new row of dtEmptySplit, which is then added to that
        /// table. T is tested at runtime: an exact DataRow[] takes the first branch, and any other
        /// type is cast with as to DataTable, so a type that is neither gives null and fails on
        /// .Rows.
        /// </summary>
        public void InitDetailByPreEntity<T>(string foreignKeyID, T dtSource, DataTable dtEmptySplit, string foreignFlowName, string contractSignTempID)
        {
            if (typeof(T) == typeof(DataRow[]))
            {
                var tempSource = dtSource as DataRow[];
                foreach (var drToInitMarket in tempSource)
                {
                    var drDetail = dtEmptySplit.NewRow();
                    foreach (DataColumn dc in dtEmptySplit.Columns)
                    {
                        // Every target column is copied by name except the four set below, so each
                        // source row must contain all other target columns or the indexer throws.
                        if (dc.ColumnName != "FOREIGNKEYID" && dc.ColumnName != "SPLITPHASEVALUEID" && dc.ColumnName != "FOREIGNFLOWNAME" && dc.ColumnName != "RESPLITPHASEVALUEID")
                        {
                            drDetail[dc.ColumnName] = drToInitMarket[dc.ColumnName];
                        }
                    }
                    // After the copy, the row gets a new key and the owner key, and
                    // RESPLITPHASEVALUEID keeps the source row's key. The copied
                    // CONTRACTSIGNTEMPID is overwritten with the caller's value.
                    drDetail["SPLITPHASEVALUEID"] = System.Guid.NewGuid();
                    drDetail["FOREIGNKEYID"] = foreignKeyID;
                    drDetail["RESPLITPHASEVALUEID"] = drToInitMarket["SPLITPHASEVALUEID"];
                    drDetail["CONTRACTSIGNTEMPID"] = contractSignTempID;
                    drDetail["FOREIGNFLOWNAME"] = foreignFlowName;
                    dtEmptySplit.Rows.Add(drDetail);
                }
            }
            else
            {
                // DataTable branch; the per-row steps are the same as in the array branch above.
                var tempSource = dtSource as DataTable;
                foreach (DataRow drToInitMarket in tempSource.Rows)
                {
                    var drDetail = dtEmptySplit.NewRow();
                    foreach (DataColumn dc in dtEmptySplit.Columns)
                    {
                        if (dc.ColumnName != "FOREIGNKEYID" && dc.ColumnName != "SPLITPHASEVALUEID" && dc.ColumnName != "FOREIGNFLOWNAME" && dc.ColumnName != "RESPLITPHASEVALUEID")
                        {
                            drDetail[dc.ColumnName] = drToInitMarket[dc.ColumnName];
                        }
                    }
                    drDetail["SPLITPHASEVALUEID"] = System.Guid.NewGuid();
                    drDetail["FOREIGNKEYID"] = foreignKeyID;
                    drDetail["RESPLITPHASEVALUEID"] = drToInitMarket["SPLITPHASEVALUEID"];
                    drDetail["FOREIGNFLOWNAME"] = foreignFlowName;
                    drDetail["CONTRACTSIGNTEMPID"] = contractSignTempID;
                    dtEmptySplit.Rows.Add(drDetail);

                }
            }
        }

        /// <summary>
        /// Builds MID '结算额' rows from a source split table and saves them; nothing is written when
        /// the source has no '合同额' rows.
        /// </summary>
        public void InitAccountDetailByPreEntity(DataTable dtSource, string foreignKeyID, string foreignFlowName)
        {
            var dtEmptySplit = CommonHelper.GetTableStruct("MCM_MIDSPLITPHASEVALUE");
            var drContract = dtSource.Select("ITEMTYPE='合同额'");
            if (drContract.Length != 0)
            {
                var drAccounts = dtSource.Select("ITEMTYPE='结算额'");
                // With no '结算额' rows in the source, it creates one blank '结算额' row per '合同额' row,
                // copying identity, ordering and parent columns but no amounts. For example, 3
                // contract rows and 0 settlement rows give 3 new rows.
                if (drAccounts.Length < 1)
                {
                    foreach (var dr in drContract)
                    {
                        var drDetail = dtEmptySplit.NewRow();
                        drDetail["SPLITPHASEVALUEID"] = System.Guid.NewGuid();
                        drDetail["FOREIGNKEYID"] = foreignKeyID;
                        drDetail["ITEMTYPE"] = "结算额";
                        drDetail["FOREIGNFLOWNAME"] = foreignFlowName;
                        drDetail["PROJECTID"] = dr["PROJECTID"];
                        drDetail["ORGANIZATIONID"] = dr["ORGANIZATIONID"];
                        drDetail["PARAMSPLITBASEID"] = dr["PARAMSPLITBASEID"];
                        drDetail["PHASENAME"] = dr["PHASENAME"];
                        drDetail["PARAMSPLITITEMID"] = dr["PARAMSPLITITEMID"];
                        drDetail["PARAMSPLITITEMNAME"] = dr["PARAMSPLITITEMNAME"];
                        drDetail["CONTRACTSIGNTEMPID"] = dr["CONTRACTSIGNTEMPID"];
                        drDetail["SORT"] = dr["SORT"];
                        drDetail["PARENTID"] = dr["PARENTID"];
                        dtEmptySplit.Rows.Add(drDetail);
                    }
                }
                else
                {
                    // Otherwise each existing '结算额' row is copied through InitDetailByPreEntity.
                    // Its own CONTRACTSIGNTEMPID is passed in, so that value is kept.
                    foreach (var drAccount in drAccounts)
                    {
                        string contractSignTempID = Convert.ToString(drAccount["CONTRACTSIGNTEMPID"]);
                        InitDetailByPreEntity(foreignKeyID, new[] { drAccount }, dtEmptySplit, foreignFlowName, contractSignTempID);
                    }
                }
                // Both branches add to the same empty-structure table, which is saved in one call.
                DataBaseExtend.UpdateScopeDataSet(AppConfig.PortalDataBase, dtEmptySplit.DataSet, "MCM_MIDSPLITPHASEVALUE", dtEmptySplit.TableName);
            }
        }

        #region 自动带入合同拆解项目

        /// <summary>
        /// 自动获取项目的合同额 通过拆解项匹配，此处的合同额是技术+设计+预留的
        /// </summary>
        /// <param name="marketProjectID">市场项目ID</param>
        /// <param name="dtProjectSplitInfo">项目中生成的项目拆分</param>
        public void AutoGetEstimateValue(string marketProjectID, DataTable dtProjectSplitInfo)
        {
            // Loads the market project and calls IniProjectType before reading IsGeneralProject to
            // fetch its estimate table, which the using block disposes.
            MarketProjectEntity projectMarket = MDMHelper.CreateMarketProjectByID(marketProjectID);
            projectMarket.IniProjectType();
            using (var dtSourceSplit = projectMarket.GetProjectEstimateValue(projectMarket.IsGeneralProject))
            {
                // Only '合同额' rows of the caller's table change. Values are written into that table
                // in place, and nothing is saved here.
                var drSplits = dtProjectSplitInfo.Select(string.Format("ITEMTYPE='{0}'", "合同额"));

                foreach (var drSplit in drSplits)
                {
                    // The first estimate row with the same PARAMSPLITITEMID supplies ITEMVALUE;
                    // rows with no match keep their value.
                    var drEstimateSource = dtSourceSplit.Select(string.Format("PARAMSPLITITEMID='{0}'", drSplit["PARAMSPLITITEMID"]));
                    if (drEstimateSource.Length != 0)
                    {
                        drSplit["ITEMVALUE"] = drEstimateSource[0]["ITEMVALUE"];
                    }
                }
            }
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// 删除币种信息和主体信息
        /// </summary>
        public void DeleteData()
        {
            // Two DELETE statements run in one command that shares the single bound parameter.
            // Only currency and main-body rows are removed; split, project and market rows are
            // not.
            string delSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                 DELETE FROM MCM_MIDCURRENCYDETAIL WHERE  FOREIGNKEYID={0}
                                 DELETE FROM MCM_MIDMAINBODY WHERE FOREIGNKEYID={0}", "foreignKeyID");
            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(delSql);
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignKeyID", DbType.String, ForeignKeyID);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, comm);
        }

        //根据ID删除币种明细
        public void DeleteCurrencyByDetailID(string midCurrencyDetailID)
        {
            // Deletes one currency row by its own ID, whatever ForeignKeyID holds.
            SqlHelper.DeleteBySingleField("MCM_MIDCURRENCYDETAIL", "MIDCURRENCYDETAILID", midCurrencyDetailID);
        }

        /// <summary>
        /// 根据外键删除合同额拆解相关
        /// </summary>
        public void DeleteSplitDetailByForeignKeyID()
        {
            // Removes every MID split row of this owner at every PARENTID level.
            SqlHelper.DeleteBySingleField("MCM_MIDSPLITPHASEVALUE", "FOREIGNKEYID", ForeignKeyID);
        }

        /// <summary>
        /// 删除经营项目 同时删除对应市场项目
        /// </summary>
        public void DeleteContractRelProject()
        {
            // Removes linked projects and then linked market rows for this owner in one batch;
            // their split rows stay until DeleteSplitDetailByForeignKeyID is called.
            string deleteSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MCM_MIDCONTRACTRELPROJECT WHERE FOREIGNKEYID ={0}
                                 DELETE FROM MCM_MIDCONTRACTRELMAKRT WHERE  FOREIGNKEYID={0}", "foreignkeyID");
            var comm = AppConfig.PortalDataBase.GetSqlStringCommand(deleteSql);
            AppConfig.PortalDataBase.AddInParameter(comm, "foreignkeyID", DbType.String, ForeignKeyID);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, comm);
        }

        /// <summary>
        /// 根据市场项目ID删除合同拆解信息
        /// </summary>
        public void DeleteSplitDetailByMarketProjectID(string contractSignTempID)
        {
            string deleteSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MCM_MIDSPLITPHASEVALUE WHERE FOREIGNKEYID={0} AND  CONTRACTSIGNTEMPID={1}", 
                "foreignkeyID", "contractSignTempID");
            // The anonymous object's property names must match the names given to FormatSql, since
            // they supply the two placeholder values.
            DataBaseExtend.Execute(AppConfig.PortalDataBase, deleteSql, new { contractSignTempID = contractSignTempID, foreignkeyID = ForeignKeyID });
        }

        /// <summary>
        /// 根据组织机构ID 删除拆解项目
        /// </summary>
        /// <param name="organizationId"></param>
        public void DeleteSplitDetailByOrganizationId(string organizationId)
        {
            // Names map by position, so {0} is organizationId and {1} is foreignKeyID, even though
            // the text uses {1} first.
            string deleteSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    DELETE FROM MCM_MIDSPLITPHASEVALUE WHERE FOREIGNKEYID={1} AND ORGANIZATIONID={0}
                    ", "organizationId", "foreignKeyID");
            DataBaseExtend.Execute(AppConfig.PortalDataBase, deleteSql, new { organizationId = organizationId, foreignKeyID = ForeignKeyID });
        }
        #endregion
    }
}
