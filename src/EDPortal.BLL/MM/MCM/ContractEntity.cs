/*
 * Loads, edits and saves one contract record in MCM_CONTRACTENTITY, along with the data the
 * contract module keeps around it: currency and party rows, linked market and production projects,
 * split values, files, charges, payments and related approval forms. Most instance methods take
 * their key from ContractID and bind it as a named parameter. Several methods also accept a
 * condition string that is appended to the SQL after the base WHERE clause. InitContractType must
 * run after ContractTypeName is set and before the project and split queries, because those choose
 * their SQL by IsTechContract. Update, InitContractSplitDetail and the charge methods load rows
 * into DataTables, change them in memory and write them back through UpdateScopeDataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Belbeto.Portal;
using System.Linq;
using Belbeto.SqlDialect;


namespace EDPortal.BLL.MM.MCM
{
    /// <summary>
    /// Instances are filled by callers. No method here copies a loaded row into the properties, so
    /// ContractID and the other properties must be set before the queries and updates that read
    /// them.
    /// </summary>
    public class ContractEntity
    {
        /// <summary>
        /// Key of the contract row. Every instance query, update and delete filters on it, usually
        /// bound as the contractID parameter, so it must be set first.
        /// </summary>
        public string ContractID { get; set; }

        /// <summary>
        /// Written to CONTRACTCODE by Update. GetMaxContractCode works from the codes already
        /// stored, not from this value.
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// Update copies it on every call, unlike the date fields, which are written only when
        /// non-empty.
        /// </summary>
        public string ContractName { get; set; }

        /// <summary>
        /// 合同类型ID
        /// </summary>
        public string ParamContractTypeID { get; set; }

        /// <summary>
        /// 合同类型
        /// </summary>
        public string ContractTypeName { get; set; }

        /// <summary>
        /// 管理部门ID
        /// </summary>
        public string CentalisedDeptID { get; set; }

        /// <summary>
        /// 管理部门MC
        /// </summary>
        public string CentalisedDeptName { get; set; }

        /// <summary>
        /// 承办人ID
        /// </summary>
        public string UndertakeUserID { get; set; }

        /// <summary>
        /// 承办人名称
        /// </summary>
        public string UndertakeUserName { get; set; }

        /// <summary>
        /// 承办部门ID
        /// </summary>
        public string UndertakeDeptID { get; set; }

        /// <summary>
        /// 承办部门名称
        /// </summary>
        public string UndertakeDeptName { get; set; }

        /// <summary>
        /// 合同额
        /// </summary>
        public decimal ContractValue { get; set; }

        /// <summary>
        /// 已收
        /// </summary>
        public decimal HadCharge { get; set; }

        /// <summary>
        /// 已付
        /// </summary>
        public decimal HadPay { get; set; }

        /// <summary>
        /// 变更结算额
        /// </summary>
        public decimal ChangeSettleValue { get; set; }

        /// <summary>
        /// 已完成额
        /// </summary>
        public decimal HadCompleteValue { get; set; }

        /// <summary>
        /// 合同状态
        /// </summary>
        public string ContractState { get; set; }

        /// <summary>
        /// 执行状态
        /// </summary>
        public string ContractExeState { get; set; }

        /// <summary>
        /// 特殊时间
        /// </summary>
        public string SpecialDate { get; set; }

        /// <summary>
        /// Kept as a string. Update writes SIGNDATE only when this is non-empty, so an empty value
        /// leaves the stored date unchanged.
        /// </summary>
        public string SignDate { get; set; }

        /// <summary>
        /// 收费状态
        /// </summary>
        public string ChargeState { get; set; }

        /// <summary>
        /// 删除标记
        /// </summary>
        public int Flag { get; set; }

        public int IsNotBuild { get; set; }

        /// <summary>
        /// 是否归档
        /// </summary>
        public int IsReturn { get; set; }

        /// <summary>
        /// 归档日期
        /// </summary>
        public string ReturnDate { get; set; }

        /// <summary>
        /// 是否科研合同
        /// </summary>
        public bool IsTechContract { get; set; }

        /// <summary>
        /// 是否为工程类合同
        /// </summary>
        public bool IsGeneralContract { get; set; }

        /// <summary>
        /// 是否存在补充合同
        /// </summary>
        public string ContractAddState { get; set; }

        /// <summary>
        /// 父合同ID
        /// </summary>
        public string ParentCID { get; set; }

        public string ParentCName { get; set; }

        /// <summary>
        /// 归档人ID
        /// </summary>
        public string ReturnUserID { get; set; }

        /// <summary>
        /// Written to RETURNUSERNAME by Update only together with ReturnUserID, and only when
        /// ReturnUserID is non-empty.
        /// </summary>
        public string ReturnUserName { get; set; }

        /// <summary>
        /// Count of this contract's pay forms with FLAG=1. The value is not cached, so each read
        /// runs GetPayNum and therefore one database query.
        /// </summary>
        public int PayNum
        {
            get
            {
                return GetPayNum();
            }
        }

        /// <summary>
        /// Derives both type flags from ContractTypeName by exact string comparison. Call it before
        /// GetContractRelProject, GetContractRelMarketByCon, GetRelProjectByMarketID or
        /// GetStatisticSplitDetail, which choose their SQL by IsTechContract.
        /// </summary>
        public void InitContractType()
        {
            // Only the exact name '科技研发合同' marks a tech contract. A null name or any other
            // spelling sets the flag to false.
            if (ContractTypeName == "科技研发合同")
            {
                IsTechContract = true;
            }
            else
            {
                IsTechContract = false;
            }

            // Either of the two type names sets IsGeneralContract. Every other name, including
            // null, clears it, so repeated calls always reflect the current ContractTypeName.
            if (ContractTypeName == "总承包工程合同"
                || ContractTypeName == "施工承包")
            {
                IsGeneralContract = true;
            }
            else
            {
                IsGeneralContract = false;
            }
        }

        /// <summary>
        /// 正在结算笔数，结算总额
        /// </summary>
        public int ExecingPayNum { get; set; }

        /// <summary>
        /// Holds the sum as text taken from the EXECINGSUM column in InitExecingPayInfo. It is not
        /// parsed into a decimal.
        /// </summary>
        public string ExecingPaySum { get; set; }
        /// <summary>
        /// 结算总额,除去当前结算
        /// </summary>
        /// <param name="currentPayFormID">当前结算</param>
        public void InitExecingPayInfo(string currentPayFormID)
        {
            // Counts only pay forms with FLAG=0, whereas GetPayNum counts FLAG=1. The text starts
            // with AND because GetContractPayInfo appends it after its CONTRACTID filter.
            StringBuilder sbPayCon = new StringBuilder(" AND FLAG=0");
            if (!string.IsNullOrEmpty(currentPayFormID))
            {
                // Leaves the current pay form out of the count and sum, so a form being edited is
                // not added to its own totals. The ID is embedded as a quoted literal with its
                // quotes doubled by EscapeSqlValue.
                sbPayCon.AppendFormat(" AND PAYID<>'{0}'", EscapeSqlValue(currentPayFormID));
            }
            // GetContractPayInfo adds the CONTRACTID filter and binds ContractID itself.
            DataRow drPay = GetContractPayInfo(sbPayCon.ToString());
            // An aggregate without GROUP BY returns one row even when nothing matches, giving NUM
            // 0 and EXECINGSUM 0. So this null check only catches an empty result table, and in
            // that case both properties keep their previous values.
            if (drPay != null)
            {
                // Convert.ToInt16 caps the count at 32767. A larger count throws an
                // OverflowException.
                ExecingPayNum = Convert.ToInt16(drPay["NUM"]);
                ExecingPaySum = Convert.ToString(drPay["EXECINGSUM"]);
            }
        }


        /// <summary>
        /// 通过条件获取合同信息,页面左侧树
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetContractByCon(string condition)
        {
            // TINVOICE totals invoice amounts per contract, counting only rows with USESTATE '正常'
            // and ISBRING=1. Contracts without such rows get HADINVOICE 0 through the LEFT JOIN
            // and ISNULL. NewContractValue divides the contract value by 10000, so 250000 becomes
            // 25.
            string strSql = @"---合同发票信息
                                 WITH TINVOICE AS(
                                    SELECT SUM(ISNULL(INVOICEMN,0)) AS SUMINVOICEMN,CONTRACTID FROM FM_INVOICECHARGE
                                    WHERE  USESTATE='正常' AND ISBRING=1 GROUP BY CONTRACTID)
                                 SELECT C.CONTRACTID,C.CONTRACTNAME,C.CONTRACTCODE,C.PARAMCONTRACTTYPEID,C.BELONGPLATE,C.CENTRALISEDDEPTNAME,C.CENTRALISEDDEPTID,C.UNDERTAKEDEPTID,P.TYPENAME,
                                        C.UNDERTAKEDEPTNAME,C.UNDERTAKEUSERID,C.UNDERTAKEUSERNAME,ISNULL(C.CONTRACTVALUE,0) AS CONTRACTVALUE,ISNULL(INVOICE.SUMINVOICEMN,0) AS HADINVOICE,ISNULL(HADCHARGE,0) AS HADCHARGE,
                                        ISNULL(HADPAY,0) AS HADPAY,ISNULL(HADCOMPLETEVALUE,0) AS HADCOMPLETEVALUE,C.ISSETPLAN,CHARGESTATE,C.BASETYPE,
                                        C.ISRETURN,C.SIGNDATE,C.RETURNDATE,C.CONTRACTSTATE,C.REGION,NOTBUILD,V.CUSTOMERNAME,ISNULL(SETTLEVALUE,0) SETTLEVALUE,ISNULL(CHANGESETTLEVALUE,0) CHANGESETTLEVALUE,CHECKEDDEPTID,CHECKUSERID
                                        ,ISNULL(ContractValue,0)/10000 as  NewContractValue
                                 FROM MCM_CONTRACTENTITY C
                                 LEFT JOIN MCM_PARAMCONTRACTTYPE P ON C.PARAMCONTRACTTYPEID=P.PARAMCONTRACTTYPEID
                                 LEFT JOIN TINVOICE INVOICE ON C.CONTRACTID=INVOICE.CONTRACTID
                                 LEFT JOIN V_MM_MCM_CONTRACTINFO V ON C.CONTRACTID=V.CONTRACTID
                                 WHERE C.FLAG=1";

            // The condition is appended directly after 'WHERE C.FLAG=1' with no separator, so it
            // must start with a space and a connective, for example ' AND C.UNDERTAKEDEPTID=...'.
            if (!string.IsNullOrEmpty(condition))
            {
                strSql += condition;
                // Ordering by newest sign date is added only when a condition is given. With an
                // empty condition, every FLAG=1 contract comes back in whatever order the database
                // returns.
                strSql += " ORDER BY C.SIGNDATE DESC";
            }
            // Only the first table of the result set is returned.
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, strSql).Tables[0];

        }

        /// <summary>
        /// 在履行合同情况表取合同信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractByUndertakeDept()
        {
            // Counts and sums the FLAG=1 contracts with ISRETURN=1 signed in the current calendar
            // year, giving one row per undertaking department and sign month. For example, two
            // March contracts of one department worth 10 and 20 yield one row with MONTH 3, NUM 2
            // and SUMVALUE 30.
            string strSql = @"SELECT C.UNDERTAKEDEPTNAME,SUM(ISNULL(CONTRACTVALUE,0)) SUMVALUE,MONTH(SIGNDATE) MONTH,UNDERTAKEDEPTID,COUNT(1) NUM
                                 FROM MCM_CONTRACTENTITY C
                                 LEFT JOIN MCM_PARAMCONTRACTTYPE P ON C.PARAMCONTRACTTYPEID=P.PARAMCONTRACTTYPEID
                                 WHERE C.FLAG=1 AND YEAR(SIGNDATE)=YEAR(GETDATE()) AND ISRETURN=1
                                 GROUP BY UNDERTAKEDEPTID,UNDERTAKEDEPTNAME,MONTH(SIGNDATE)";
            // Uses ExecuteDataSet, not the ExecuteScopeDataSet call used by most other readers
            // here.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }

        /// <summary>
        /// 通过条件获取合同信息,合同中间主清单grid
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetContractListByCon(string condition)
        {
            // TSPECIAL lists the child items of the split base named '可研', with their names
            // prefixed '可研_'. Split rows that match one of them by both ID and name are excluded.
            // T sums the '合同额' item values of '勘测' items per contract, and TCOMPLETE sums the
            // '完成合同额' completed values per contract. Both skip TSPECIAL matches and the level-1
            // bases with IDs '15' or '20'. InvoiceSumMoney is a per-row subquery over invoices
            // whose InvoiceStateValue is '1', and it stays NULL when there are none.
            string strSql = @"
                                 WITH TSPECIAL AS(
                                 SELECT PARAMSPLITBASEID PARAMSPLITITEMID,'可研_'+PARAMSPLITBASENAME PARAMSPLITITEMNAME FROM MCM_PARAMSPLITBASE WHERE PARENTID IN(
                                    SELECT PARAMSPLITBASEID FROM MCM_PARAMSPLITBASE WHERE PARAMSPLITBASENAME='可研')
                                    AND ISCOMPLETEITEM IS NULL
                                 )
                                 ,T AS(
                                    SELECT CONTRACTID,SUM(ISNULL(S.ITEMVALUE,0)) AS SUMVALUE FROM MCM_SPLITPHASEVALUE S
                                    LEFT JOIN MCM_PARAMSPLITITEM P ON S.PARAMSPLITITEMID=P.PARAMSPLITITEMID
                                    WHERE P.BELONGTYPE='勘测' AND S.ITEMTYPE='合同额' AND NOT EXISTS(
                                    SELECT * FROM TSPECIAL WHERE TSPECIAL.PARAMSPLITITEMID=S.PARAMSPLITITEMID AND TSPECIAL.PARAMSPLITITEMNAME=S.PARAMSPLITITEMNAME)
                                    AND NOT EXISTS(SELECT * FROM MCM_PARAMSPLITBASE P WHERE LEVELID=1 AND  PARAMSPLITBASEID IN ('15','20') AND S.PARAMSPLITBASEID=P.PARAMSPLITBASEID)
                                    GROUP BY CONTRACTID)
                                 ,TCOMPLETE AS (
SELECT CONTRACTID,SUM(ISNULL(S.COMPLETEVALUE,0)) AS SUMCOMPLETEVALUE
FROM MCM_SPLITPHASEVALUE S
WHERE  S.ITEMTYPE='完成合同额' AND NOT EXISTS(
SELECT * FROM TSPECIAL WHERE TSPECIAL.PARAMSPLITITEMID=S.PARAMSPLITITEMID AND TSPECIAL.PARAMSPLITITEMNAME=S.PARAMSPLITITEMNAME)
AND NOT EXISTS(SELECT * FROM MCM_PARAMSPLITBASE P WHERE LEVELID=1 AND  PARAMSPLITBASEID IN ('15','20') AND S.PARAMSPLITBASEID=P.PARAMSPLITBASEID)
GROUP BY CONTRACTID
)
                                 SELECT C.CONTRACTID,C.CONTRACTNAME,C.CONTRACTCODE,C.SendNoticeCode,C.PARAMCONTRACTTYPEID,C.BELONGPLATE,C.CENTRALISEDDEPTNAME,C.CENTRALISEDDEPTID,C.UNDERTAKEDEPTID,P.TYPENAME,
                                        C.UNDERTAKEDEPTNAME,C.UNDERTAKEUSERID,C.UNDERTAKEUSERNAME,ISNULL(C.CONTRACTVALUE,0) AS CONTRACTVALUE,ISNULL(HADCHARGE,0) AS HADCHARGE,
                                        ISNULL(HADPAY,0) AS HADPAY,ISNULL(HADCOMPLETEVALUE,0) AS HADCOMPLETEVALUE,C.ISSETPLAN,CHARGESTATE,ISNULL(T.SUMVALUE,0) AS SPLITVALUE,C.IsBid,C.ProjectManageUser,
                                        C.ISRETURN,C.SIGNDATE,C.RETURNDATE,C.CONTRACTSTATE,C.IsSureSumCost,C.OtherCost,C.REGION,c.PhaseName,NOTBUILD,V.CUSTOMERNAME,ISNULL(SETTLEVALUE,0) SETTLEVALUE,ISNULL(CHANGESETTLEVALUE,0) CHANGESETTLEVALUE,CHECKEDDEPTID,CHECKUSERID,ISNULL(TCOMPLETE.SUMCOMPLETEVALUE,0) AS SPLITCOMPLETEVALUE
                                ,(SELECT sum(InvoiceMoney) as InvoiceSumMoney from V_NEW_MCM_InvoiceRegisterDetailView WHERE InvoiceStateValue='1' and CONTRACTID= C.CONTRACTID) InvoiceSumMoney
                               FROM MCM_CONTRACTENTITY C
                                 LEFT JOIN MCM_PARAMCONTRACTTYPE P ON C.PARAMCONTRACTTYPEID=P.PARAMCONTRACTTYPEID
                                 LEFT JOIN T ON C.CONTRACTID=T.CONTRACTID
                                 LEFT JOIN TCOMPLETE ON C.CONTRACTID=TCOMPLETE.CONTRACTID
                                 LEFT JOIN V_MM_MCM_CONTRACTINFO V ON C.CONTRACTID=V.CONTRACTID
                                 WHERE C.BASETYPE='合同'";

            // As in GetContractByCon, the condition follows the base filter directly and must
            // start with ' AND'. Ordering by sign date applies only when a condition is present.
            // This list filters on BASETYPE only, not on FLAG.
            if (!string.IsNullOrEmpty(condition))
            {
                strSql += condition;
                strSql += " ORDER BY C.SIGNDATE DESC";
            }
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, strSql).Tables[0];

        }

        /// <summary>
        /// Returns the full MCM_CONTRACTENTITY row for ContractID. Update edits this table and
        /// writes it back.
        /// </summary>
        public DataTable GetContractByID()
        {
            return SqlHelper.QueryBySingleField("MCM_CONTRACTENTITY", "CONTRACTID", ContractID);
        }

        public DataTable GetContractCurrency()
        {
            // The CURRENCYDETAILID AS PRIMARYID alias adds a key column under a common name next
            // to all the original columns. Rows are ordered by CURRENCYID.
            string sSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT *,CURRENCYDETAILID AS PRIMARYID FROM MCM_CURRENCYDETAIL WHERE CONTRACTID={0} ORDER BY CURRENCYID", "contractID");
            // FormatSql turns the {0} placeholder into a parameter reference named contractID.
            // AddInParameter then binds ContractID under that same name, a pattern repeated
            // throughout this class.
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sSql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        /// <summary>
        /// 通过合同ID得到合同主体
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractMainBody()
        {
            // Returns the contract's parties joined to customer details. The customer columns are
            // NULL for a party with no matching customer. Sorting by MAINBODYTYPE descending fixes
            // which party type comes first.
            string sSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *,MAINBODYID AS PRIMARYID,B.ADDRESS,B.CORPORATIONPHONE,B.BANKNAME,B.BANKACCOUNT
                                                        FROM MCM_MAINBODY
                                                        LEFT JOIN  CRM_CUSTOMERENTITY B ON B.CUSTOMERID=MCM_MAINBODY.CUSTOMERID
                                                        WHERE CONTRACTID={0} ORDER BY MAINBODYTYPE DESC", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sSql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        /// <summary>
        /// 通过合同ID得到合同主体,以逗号分隔的合同ID
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractMainBody(string contractIds)
        {
            // contractIds is inserted verbatim inside IN (...), so it must already be a
            // comma-separated list of quoted literals such as 'a','b'. An empty string leaves IN
            // (), which the database rejects.
            string sSql = string.Format(@"SELECT *,MAINBODYID AS PRIMARYID,B.ADDRESS,B.CORPORATIONPHONE,B.BANKNAME,B.BANKACCOUNT
                                                        FROM MCM_MAINBODY
                                                        LEFT JOIN  CRM_CUSTOMERENTITY B ON B.CUSTOMERID=MCM_MAINBODY.CUSTOMERID
                                                        WHERE CONTRACTID IN ({0}) ORDER BY MAINBODYTYPE DESC", contractIds);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sSql).Tables[0];
        }


        /// <summary>
        /// 通过合同ID得到合同主体
        /// </summary>
        /// <returns></returns>
        public DataTable GetWWContractMainBody()
        {
            // Same shape as GetContractMainBody, but the party's CUSTOMERID is matched against
            // supplier records instead of customer records. No extra customer columns are
            // selected.
            string sSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *,MAINBODYID AS PRIMARYID 
                                                        FROM MCM_MAINBODY
                                                        LEFT JOIN  CRM_SUPPLYENTITY B ON MCM_MAINBODY.CUSTOMERID=B.SUPPLYID
                                                        WHERE CONTRACTID={0} ORDER BY MAINBODYTYPE DESC", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sSql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }



        /// <summary>
        /// 根据合同信息视图得到客户信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractCustomerInfo()
        {
            // Does not filter on ContractID. It returns the view rows of every contract with
            // FLAG=1.
            string sql = @"SELECT V.* FROM V_MM_MCM_CONTRACTINFO V
                                 JOIN MCM_CONTRACTENTITY C ON V.CONTRACTID=C.CONTRACTID
                                 WHERE C.FLAG=1";
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 通过市场合同签订ID得到合同下所有关联的项目
        /// </summary>
        /// <returns></returns>
        public DataTable GetRelProjectByMarketID(string contractSignTempID)
        {
            // Narrows GetContractRelProject to one sign record, with quotes in the ID doubled. The
            // SQL branch taken still depends on IsTechContract, so InitContractType must have run
            // first.
            string sqlCon = string.Format(" AND P.CONTRACTSIGNTEMPID='{0}'", EscapeSqlValue(contractSignTempID));
            return GetContractRelProject(sqlCon);
        }


        public DataTable GetAllContractRelProject()
        {
            // Passing an empty condition leaves only the CONTRACTID filter and the ORDER BY.
            return GetContractRelProject(string.Empty);
        }

        /// <summary>
        ///当前合同下的所有项目
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractRelProject(string condition)
        {
            // The tech branch fills the phase, project type, task and market project columns with
            // empty strings, so both branches return the same column names.
            string strSQL = string.Empty;
            if (IsTechContract)
            {
                strSQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                SELECT P.*,'' AS PHASEID,'' AS PHASENAME,'' PROJECTTYPEID,'' AS PROJECTTYPENAME,'' TASKCODE,'' TASKNAME,
                                       '' AS GPROJECTNAME,'' AS GPROJECTCODE
                                FROM MCM_CONTRACTRELPROJECT P
                                LEFT JOIN TSM_TECHPROJECTENTITY T ON P.ORGANIZATIONID=T.TechProjectID
                                WHERE P.CONTRACTID={0} ", "contractID");
            }
            else
            {
                // For other contracts, each linked organization is resolved to its production
                // project and from there to its phase, project type, market project and task. Any
                // missing link leaves the columns that depend on it NULL.
                strSQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                SELECT P.*,PE.ParamPhaseID AS PHASEID,PP.PhaseName,PT.ParamProjectTypeID PROJECTTYPEID,PT.ProjectType PROJECTTYPENAME,
                                       T.TASKCODE,T.TASKNAME,MP.MARKETPROJECTCODE AS GPROJECTCODE,
                                       MP.MARKETPROJECTNAME AS GPROJECTNAME  FROM MCM_CONTRACTRELPROJECT P
                                 LEFT JOIN EPMS_ProjectEntity PE ON P.ORGANIZATIONID=PE.OrganizationID
                                 LEFT JOIN EPMS_ParamProjectPhase PP ON PP.ParamPhaseID = PE.ParamPhaseID
                                 LEFT JOIN EPMS_ParamProjectType PT ON PE.ParamProjectTypeID=PT.ParamProjectTypeID
                                 LEFT JOIN MDM_MARKETPROJECTENTITY MP ON PE.MarketProjectID=MP.MARKETPROJECTID
                                 LEFT JOIN MDM_TASKINFOFORM T ON PE.ProductionTaskID=T.TASKINFOFORMID
                                 WHERE P.CONTRACTID={0} ", "contractID");
            }
            // The condition goes between the CONTRACTID filter and ORDER BY, separated from the
            // filter by the template's trailing space. A non-empty condition needs its own leading
            // space and connective.
            strSQL = strSQL + condition + "ORDER BY P.PROJECTCODE";
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSQL);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }

        public DataTable GetAllContractRelMarket()
        {
            return GetContractRelMarketByCon(string.Empty);
        }

        /// <summary>
        /// 合同下关联的市场项目,合同树上的关联项目
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetContractRelMarketByCon(string condition)
        {
            // Returns one row per linked market project, with ITEMVALUE (the sum of '合同额' values)
            // and COMPLETEVALUE (the sum of '完成合同额' completed values) for its sign record. TVALUE
            // is grouped by sign record and item type. It is joined twice with different item-type
            // filters so both figures land in one row.
            string strMarkets = string.Empty;
            if (IsTechContract)
            {
                // Tech contracts take project code and name from the tech project table, leave
                // PROJECTTYPENAME empty and report SPLITVALUE as 0. Their TVALUE includes all
                // split rows, not only top-level ones.
                strMarkets = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH TVALUE AS(
                                        SELECT SUM(ITEMVALUE) ITEMVALUE,SUM(COMPLETEVALUE) COMPLETEVALUE,CONTRACTSIGNTEMPID,ITEMTYPE
                                        FROM MCM_SPLITPHASEVALUE
                                        WHERE CONTRACTID={0} 
                                        GROUP BY CONTRACTSIGNTEMPID,ITEMTYPE)

                                    SELECT P.*,T.TechProjectCode AS PROJECTCODE,T.TechProjectName AS PROJECTNAME,
                                           '' AS PROJECTTYPENAME,ISNULL(TVALUE.ITEMVALUE,0) ITEMVALUE,ISNULL(TCOMPLETE.COMPLETEVALUE,0) COMPLETEVALUE,0 AS SPLITVALUE
                                    FROM MCM_CONTRACTRELMAKRT P
                                    LEFT JOIN TSM_TECHPROJECTENTITY T ON P.PROJECTID=T.TechProjectID
                                    LEFT JOIN TVALUE ON P.CONTRACTSIGNTEMPID=TVALUE.CONTRACTSIGNTEMPID AND TVALUE.ITEMTYPE='合同额'
                                    LEFT JOIN TVALUE TCOMPLETE ON P.CONTRACTSIGNTEMPID=TCOMPLETE.CONTRACTSIGNTEMPID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    WHERE P.CONTRACTID={0}", "contractID");
            }
            else
            {
                // Non-tech contracts count only top-level split rows (PARENTID IS NULL).
                // SPLITVALUE sums the '勘测' '合同额' values per sign record, with the same TSPECIAL
                // and base-ID exclusions as GetContractListByCon.
                strMarkets = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH TVALUE AS(
                                    SELECT SUM(ITEMVALUE) ITEMVALUE,SUM(COMPLETEVALUE) COMPLETEVALUE,CONTRACTSIGNTEMPID,ITEMTYPE
                                    FROM MCM_SPLITPHASEVALUE 
                                    WHERE CONTRACTID={0} AND PARENTID IS NULL GROUP BY CONTRACTSIGNTEMPID,ITEMTYPE)
                                
                                    , TSPECIAL AS(
                                       SELECT PARAMSPLITBASEID PARAMSPLITITEMID,'可研_'+PARAMSPLITBASENAME PARAMSPLITITEMNAME FROM MCM_PARAMSPLITBASE WHERE PARENTID IN(
                                          SELECT PARAMSPLITBASEID FROM MCM_PARAMSPLITBASE WHERE PARAMSPLITBASENAME='可研')
                                       AND ISCOMPLETEITEM IS NULL
                                    )
                                    ,TSPLITVALUE AS(
                                    SELECT CONTRACTSIGNTEMPID,SUM(ISNULL(S.ITEMVALUE,0)) AS SUMVALUE FROM MCM_SPLITPHASEVALUE S
                                    LEFT JOIN MCM_PARAMSPLITITEM P ON S.PARAMSPLITITEMID=P.PARAMSPLITITEMID
                                    WHERE P.BELONGTYPE='勘测' AND ITEMTYPE='合同额' AND PARENTID IS NULL AND CONTRACTID={0} AND NOT EXISTS(
                                    SELECT * FROM TSPECIAL WHERE TSPECIAL.PARAMSPLITITEMID=S.PARAMSPLITITEMID AND TSPECIAL.PARAMSPLITITEMNAME=S.PARAMSPLITITEMNAME)
                                    ----科研,其他合同没有勘测
                                    AND NOT EXISTS(SELECT * FROM MCM_PARAMSPLITBASE P WHERE LEVELID=1 AND  PARAMSPLITBASEID IN ('15','20') AND S.PARAMSPLITBASEID=P.PARAMSPLITBASEID)
                                    GROUP BY CONTRACTSIGNTEMPID)

                                    SELECT P.*,T.MARKETPROJECTCODE AS PROJECTCODE,T.MARKETPROJECTNAME AS PROJECTNAME,
                                           TypeName AS PROJECTTYPENAME,ISNULL(TVALUE.ITEMVALUE,0) ITEMVALUE,ISNULL(TCOMPLETE.COMPLETEVALUE,0) COMPLETEVALUE,ISNULL(TSPLITVALUE.SUMVALUE,0) SPLITVALUE
                                    FROM MCM_CONTRACTRELMAKRT P
                                    LEFT JOIN MDM_MARKETPROJECTENTITY T ON P.PROJECTID=T.MARKETPROJECTID
                                    LEFT JOIN MCM_PARAMCONTRACTTYPE PT ON T.PROJECTTYPEID = PT.PARAMCONTRACTTYPEID
                                    LEFT JOIN TVALUE ON P.CONTRACTSIGNTEMPID=TVALUE.CONTRACTSIGNTEMPID AND TVALUE.ITEMTYPE='合同额'
                                    LEFT JOIN TVALUE TCOMPLETE ON P.CONTRACTSIGNTEMPID=TCOMPLETE.CONTRACTSIGNTEMPID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    LEFT JOIN TSPLITVALUE ON P.CONTRACTSIGNTEMPID=TSPLITVALUE.CONTRACTSIGNTEMPID
                                    WHERE P.CONTRACTID={0}", "contractID");
            }
            // The condition is appended after the final WHERE with nothing following it. It must
            // start with a space and AND, and it can refer to P and the joined aliases.
            strMarkets += condition;

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strMarkets.ToString());
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }

        /// <summary>
        /// 合同显示关联的存在项目信息
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetContractAndMarketByCon(string condition)
        {
            string sql = string.Empty;
            // Lists the market projects linked to this contract through MCM_CONTRACTRELMAKRT. The
            // IN subquery returns each project once, even when it is linked several times.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(@" SELECT MARKETPROJECTID, MARKETPROJECTCODE, MARKETPROJECTNAME FROM MDM_MARKETPROJECTENTITY where MARKETPROJECTID in
                              (SELECT PROJECTID  FROM   MCM_CONTRACTRELMAKRT where CONTRACTID={0})", "contractID");
            sql += condition;

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql.ToString());
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        /// <summary>
        /// 获取合同下所选市场项目的拆分明细
        /// </summary>
        /// <param name="contractSignTempID"></param>
        /// <returns></returns>
        public DataTable GetContractSplitDetailByMProjectID(string contractSignTempID)
        {
            // Restricts the split detail to one sign record. The ID is embedded as a quoted
            // literal with its quotes doubled.
            return GetContractSplitDetailByCon(string.Format(" AND CONTRACTSIGNTEMPID='{0}'", EscapeSqlValue(contractSignTempID)));
        }

        public DataTable GetAllContractSplitDetail()
        {
            // The unfiltered result is the working set that InitContractSplitDetail matches, edits
            // and saves.
            return GetContractSplitDetailByCon(string.Empty);
        }

       

        /// <summary>
        /// 合同下的拆分情况
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetContractSplitDetailByCon(string condition)
        {
            StringBuilder sbSql = new StringBuilder();
            // Split rows get first and second carry-forward names from the schedule base table.
            // The inner JOIN to EPMS_ProjectEntity on phase name and market project keeps only
            // split rows that have a matching production project. A split row appears once per
            // matching project, and that project is exposed as OrganizationNew.
            sbSql.Append(SqlDialectFactory.DBDialectInstance.FormatSql(@"
                               SELECT M.*,PFIRST.ScheduleBaseName AS FIRSTCARRYFORWARDNAME,
PSECOND.ScheduleBaseName AS SECCARRYFORWARDNAME,PE.OrganizationID AS OrganizationNew
FROM MCM_SPLITPHASEVALUE M
LEFT JOIN EPMS_ParamScheduleBase PFIRST ON PFIRST.ParamScheduleBaseID=M.FIRSTCARRYFORWARDID
LEFT JOIN EPMS_ParamScheduleBase PSECOND ON PSECOND.ParamScheduleBaseID=M.SECCARRYFORWARDID
LEFT JOIN MCM_PARAMSPLITBASE D ON D.PARAMSPLITBASEID=M.PARAMSPLITITEMID
LEFT JOIN EPMS_ParamProjectPhase E ON E.PhaseName=M.PHASENAME
JOIN EPMS_ProjectEntity PE ON M.PHASENAME=PE.PhaseName AND PE.MarketProjectID=M.PROJECTID
                               WHERE M.CONTRACTID={0} ", "contractID"));
            sbSql.Append(condition);
            // Rows are ordered by split base sort, then phase sort, then first carry-forward sort.
            // The condition comes just before this and is separated from the CONTRACTID filter by
            // the template's trailing space.
            sbSql.Append("ORDER BY D.Sort,E.Sort,PFIRST.SORT");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sbSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }

        /// <summary>
        /// 根据流程id得到相关文档
        /// </summary>
        /// <param name="fileSourceId"></param>
        /// <returns></returns>
        public DataTable GetRelFileByFileSourceId(string fileSourceId)
        {
            // Files are matched on FILESOURCEID, the flow ID that Update and UpdateFileSourceID
            // assign to a contract.
            return SqlHelper.QueryBySingleField("MCM_CONTRACTFILEDETAIL", "FILESOURCEID", fileSourceId);
        }

        public DataTable GetRelFileByContractId(string contractID)
        {
            // Keyed on the contractID argument, not the instance's ContractID.
            return SqlHelper.QueryBySingleField("MCM_CONTRACTFILEDETAIL", "CONTRACTID", contractID);
        }

        public DataTable GetRelFileByContractID(string contractID)
        {
            // Same lookup as GetRelFileByContractId, also keyed on the argument rather than the
            // instance's ContractID.
            return SqlHelper.QueryBySingleField("MCM_CONTRACTFILEDETAIL", "CONTRACTID", contractID);
        }

        /// <summary>
        /// 得到关联文档
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetRelFileByCon(string condition)
        {
            // Starts from this contract's files. The condition follows the template's trailing
            // space and must begin with a connective such as AND.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MCM_CONTRACTFILEDETAIL WHERE CONTRACTID={0} ", "contractID");
            sql += condition;
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }

        /// <summary>
        ///当前合同下的所有拆分情况,综合信息一览表用
        /// </summary>
        /// <returns></returns>
        public DataTable GetStatisticSplitDetail()
        {
            // Returns one row per linked project that resolves to a project record. Each row
            // carries the summed '合同額' value and '完成合同额' completed value from top-level split rows
            // that have an organization. Relations whose organization has no project record are
            // dropped by the IS NOT NULL filter.
            string strSQL = string.Empty;
            if (IsTechContract)
            {
                // The tech branch maps organizations to tech projects and wraps both sums in
                // ISNULL, so missing values read as 0.
                strSQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH T AS (
                                        SELECT SUM(ISNULL(ITEMVALUE,0)) ITEMVALUE,ORGANIZATIONID,ITEMTYPE,SUM(ISNULL(COMPLETEVALUE,0)) COMPLETEVALUE FROM MCM_SPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND CONTRACTID={0} AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE)

                                    SELECT P.PROJECTID,TP.TechProjectCode AS PROJECTCODE,TP.TechProjectName AS PROJECTNAME,ISNULL(T.ITEMVALUE,0) AS ITEMVALUE,ISNULL(TCOMPLETE.COMPLETEVALUE,0) AS COMPLETEVALUE,P.ORGANIZATIONID,CONTRACTSIGNTEMPID
                                            FROM MCM_CONTRACTRELPROJECT P
                                    LEFT JOIN TSM_TECHPROJECTENTITY TP ON P.ORGANIZATIONID=TP.TechProjectID
                                    LEFT JOIN T ON T.ORGANIZATIONID=P.ORGANIZATIONID AND T.ITEMTYPE='合同额'
                                    LEFT JOIN T TCOMPLETE ON TCOMPLETE.ORGANIZATIONID=P.ORGANIZATIONID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    WHERE P.CONTRACTID={0} AND TP.TechProjectID IS NOT NULL ORDER BY TP.TechProjectCode", "contractID");
            }
            else
            {
                // The other branch maps organizations to production projects. Here ITEMVALUE and
                // COMPLETEVALUE stay NULL when no split rows exist, and the code and name columns
                // keep the names ProjectCode and ProjectName.
                strSQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    WITH T AS (
                                        SELECT SUM(ISNULL(ITEMVALUE,0)) ITEMVALUE,ORGANIZATIONID,ITEMTYPE,SUM(ISNULL(COMPLETEVALUE,0)) COMPLETEVALUE FROM MCM_SPLITPHASEVALUE
                                        WHERE ORGANIZATIONID IS NOT NULL AND CONTRACTID={0} AND PARENTID IS NULL GROUP BY PROJECTID,ORGANIZATIONID,ITEMTYPE)

                                    SELECT P.PROJECTID,TP.ProjectCode,TP.ProjectName,T.ITEMVALUE,TCOMPLETE.COMPLETEVALUE,P.ORGANIZATIONID,CONTRACTSIGNTEMPID
                                            FROM MCM_CONTRACTRELPROJECT P
                                    LEFT JOIN EPMS_ProjectEntity TP ON P.ORGANIZATIONID=TP.OrganizationId
                                    LEFT JOIN T ON T.ORGANIZATIONID=P.ORGANIZATIONID AND T.ITEMTYPE='合同额'
                                    LEFT JOIN T TCOMPLETE ON TCOMPLETE.ORGANIZATIONID=P.ORGANIZATIONID AND TCOMPLETE.ITEMTYPE='完成合同额'
                                    WHERE P.CONTRACTID={0} AND TP.OrganizationID IS NOT NULL ORDER BY TP.ProjectCode", "contractID");
            }
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSQL.ToString());
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }



        /// <summary>
        /// 得到合同的收费信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractChargeInfoByCon(string condition)
        {
            // The template has no WHERE clause, so the condition must supply one, for example '
            // WHERE CC.CONTRACTID=...'. FormatSql is called without parameter names, and no
            // parameters are bound.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT RC.RECEIVEDATE,ISNULL(RC.CHARGEAMOUNT,0) AS CHARGEAMOUNT,RC.CUSTOMERID,RC.CUSTOMERNAME FROM FM_CONTRACTCHARGEFORM CC
                                                                                JOIN FM_RECEIVECORPDETAIL RC ON CC.CONTRACTCHARGEFORMID=RC.CONTRACTCHARGEFORMID ");
            sql += condition;

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


            /// <summary>
            /// 得到市场项目没有签订合同的项目
            /// </summary>
            /// <returns></returns>
        public DataTable GetMarketProjectNoSignInfo()
        {
            // UNION combines two sets: market projects never linked in MCM_CONTRACTRELPROJECT, and
            // projects linked to a contract whose ISRETURN is 0 or NULL. It also removes rows that
            // appear in both halves.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MDM_MARKETPROJECTENTITY
                                                                                WHERE MARKETPROJECTID NOT IN (SELECT DISTINCT PROJECTID FROM MCM_CONTRACTRELPROJECT)
                                                                                UNION
                                                                                SELECT MPE.* FROM MDM_MARKETPROJECTENTITY MPE
                                                                                JOIN MCM_CONTRACTRELPROJECT CP ON CP.PROJECTID=MPE.MARKETPROJECTID
                                                                                JOIN MCM_CONTRACTENTITY CE ON CP.CONTRACTID=CE.CONTRACTID
                                                                                WHERE ISNULL(CE.ISRETURN,0)=0  ");

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        /// <summary>
        /// 查询合同下的发票金额小计
        /// </summary>
        /// <returns></returns>
        public string GetContractHadInvoice()
        {
            // Sums INVOICEMN for this contract's invoices with USESTATE '正常' and ISBRING=1, the
            // same filter as TINVOICE in GetContractByCon.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@" SELECT SUM(ISNULL(INVOICEMN,0)) AS SUMINVOICEMN FROM FM_INVOICECHARGE 
                                  WHERE CONTRACTID={0} AND USESTATE='正常' AND ISBRING=1", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            Object objVal = AppConfig.PortalDataBase.ExecuteScopeScalar(sqlComm);
            // A null scalar yields an empty string. Otherwise the sum is returned as text, not as
            // a number.
            if (objVal == null)
            {
                return string.Empty;
            }
            return objVal.ToString();
        }

        /// <summary>
        /// 获取合同结算笔数
        /// </summary>
        /// <returns></returns>
        public int GetPayNum()
        {
            // NUM is COUNT(PAYID) over FLAG=1 pay forms, so a contract with no forms gives 0. The
            // fallback 0 covers only an empty result table.
            DataRow dr = GetContractPayInfo(" AND FLAG=1");
            if (dr != null)
            {
                // Convert.ToInt16 throws an OverflowException for more than 32767 forms.
                return Convert.ToInt16(dr["NUM"]);
            }
            return 0;
        }

        /// <summary>
        /// 获取合同结算信息笔数，结算金额
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataRow GetContractPayInfo(string condition)
        {
            // string.Format first inserts the condition and turns {{0}} into {0}, and FormatSql
            // then makes that {0} the contractID parameter. For the condition ' AND FLAG=1', the
            // text reads '... WHERE CONTRACTID={0}  AND FLAG=1' before FormatSql runs. The outer
            // ISNULL makes EXECINGSUM 0 when no rows match.
            string sql = string.Format(@"SELECT COUNT(PAYID) NUM,ISNULL(SUM(ISNULL(THISPAYMENT,0)),0) AS EXECINGSUM 
                               FROM MBM_CONTRACTPAYMENTFORM WHERE CONTRACTID={{0}} {0}", condition);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0])
            {
                // An aggregate without GROUP BY yields exactly one row, which carries NUM and
                // EXECINGSUM. Null is returned only when the table is empty.
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                return null;
            }
        }

        /// <summary>
        /// 合同管理过程中所有相关的审批
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllRelateForms()
        {
            // Collects this contract's FLAG=1 approval forms from seven form tables into one list.
            // Each row holds the form ID, a fixed flow name, ISOLD, the creator and the creation
            // date. UNION drops rows that are identical across branches.
            string strSQL = @"SELECT CONTRACTCHANGEFORMID AS MCMFORMID,CONTRACTID,'合同变更/结算管理' FLOWNAME,ISOLD,CREATEUSERNAME,CREATEDATE
                                FROM MCM_CONTRACTCHANGEFORM MCM
                                WHERE MCM.CONTRACTID={0} AND FLAG=1
                                UNION
                                SELECT CONTRACTCHECKFORMID AS MCMFORMID,CONTRACTID,'合同评审' FLOWNAME,ISOLD,CREATEUSERNAME,CREATEDATE FROM MCM_CONTRACTCHECKFORM MCM
                                WHERE MCM.CONTRACTID={0} AND FLAG=1
                                UNION
                                SELECT CONTRACTENDFORMID AS MCMFORMID,CONTRACTID,'合同终止' FLOWNAME,ISOLD,CREATEUSERNAME,CREATEDATE FROM MCM_CONTRACTENDFORM MCM
                                WHERE MCM.CONTRACTID={0} AND FLAG=1
                                UNION
                                SELECT CONTRACTSPLITFORMID AS MCMFORMID,CONTRACTID,'合同拆分及备案' FLOWNAME,ISOLD,CREATEUSERNAME,CREATEDATE FROM MCM_CONTRACTSPLITFORM MCM
                                WHERE MCM.CONTRACTID={0} AND FLAG=1
                                UNION
                                SELECT CONTRACTSTATEFROMID AS MCMFORMID,CONTRACTID,'合同状态管理' FLOWNAME,ISOLD,CREATEUSERNAME,CREATEDATE FROM MCM_CONTRACTSTATEFROM MCM
                                WHERE MCM.CONTRACTID={0} AND FLAG=1
                                UNION
                                SELECT CONTRACTSUSPENDFORMID AS MCMFORMID,CONTRACTID,'合同中止' FLOWNAME,ISOLD,CREATEUSERNAME,CREATEDATE FROM MCM_CONTRACTSUSPENDFORM MCM
                                WHERE MCM.CONTRACTID={0} AND FLAG=1
                                UNION
                                SELECT GRIDCONTRACTACCONTID AS MCMFORMID,CONTRACTID,'电网合同批概结算管理' FLOWNAME,ISOLD,CREATEUSERNAME,CREATEDATE FROM MCM_GRIDCONACCONTFORM MCM
                                WHERE MCM.CONTRACTID={0} AND FLAG=1";

            // FormatSql replaces every {0} in the seven branches with the same contractID
            // parameter, so one AddInParameter call serves them all.
            strSQL = SqlDialectFactory.DBDialectInstance.FormatSql(strSQL, "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSQL);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }

        private DataTable GetContractRelFile()
        {
            // Reads all file rows for this contract, using ExecuteDataSet.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MCM_CONTRACTFILEDETAIL WHERE CONTRACTID={0}", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteDataSet(sqlComm).Tables[0];
        }

        /// <summary>
        /// 通过合同获取与合同相关的文档信息
        /// </summary>
        /// <param name="contractIDs"></param>
        /// <returns></returns>
        public DataTable GetContractRelFileByContractIDs(List<string> contractIDs)
        {
            // Each ID has its single quotes doubled, and the IDs are joined as a','b','c inside
            // the outer quotes. An empty list yields IN (''), and a null list makes Select throw
            // an ArgumentNullException.
            string sql = string.Format(@"SELECT * FROM MCM_CONTRACTFILEDETAIL WHERE CONTRACTID IN ('{0}')", string.Join("','", contractIDs.Select(id => EscapeSqlValue(id)).ToArray()));
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 获取合同关联的采购
        /// </summary>
        /// <returns></returns>
        public DataTable GetOutSourcingRelForms()
        {
            // Returns this contract's purchase approval forms with a fixed flow name. Unlike
            // GetAllRelateForms, there is no FLAG filter.
            string strSQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT '采购合同审批' AS FLOWNAME,CHECKID,ISOLD,CREATEUSERNAME,CREATEDATE
                                 FROM MBM_PURCHASECONTRACTSPFORM WHERE CONTRACTID={0}", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSQL);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteDataSet(sqlComm).Tables[0];
        }


        /// <summary>
        /// 查询该合同的收费信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractChargeInfo()
        {
            // Returns each charge detail row of this contract joined to its receipt, newest
            // receipt first. ISOLD is the constant 1, and a null current charge reads as 0.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"     select b.RECEIVECORPDETAILID,a.ContractID,b.RECEIVEDATE,b.CUSTOMERNAME ,b.CONTRACTCHARGEFORMID,1 AS ISOLD,b.DPAYREQUISITIONNAME PAYREQUISITIONNAME ,ISNULL(a.CURRENTCHARGEAMOUNT,0) CURRENTCHARGEAMOUNT from  FM_CHARGECONTRACTDETAIL as a
             inner join FM_RECEIVECORPDETAIL as b  on a.RECEIVECORPDETAILID=b.RECEIVECORPDETAILID   
                                     where  a.ContractID={0} order by  RECEIVEDATE  desc", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteDataSet(sqlComm).Tables[0];
        }

        /// <summary>
        /// 按合同编号 / 补充，结算，中止，终止，变更 根据时间正序得最大合同编码
        /// </summary>
        /// <param name="year"></param>
        /// <param name="contractLikeCode">/ 补充，结算，中止，终止，变更</param>
        /// <returns></returns>
        public string GetMaxContractCode(string year, string contractLikeCode)
        {
            // Finds the largest numeric suffix among current-year '合同' codes that match the LIKE
            // pattern and contain none of 补充, 结算, 终止, 中止 or 变更. The suffix starts two characters
            // after the first occurrence of the year argument. For code 'AB23005' and year '23',
            // CHARINDEX gives 3, the substring starts at position 5 and reads '005', which
            // converts to 5. Every remaining suffix must be numeric, or CONVERT fails.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT MAX(CONVERT(INT,ContractCode)) FROM (
                                        SELECT substring(CONTRACTCODE,charindex({0},CONTRACTCODE)+2,len(CONTRACTCODE)) AS ContractCode
                                        FROM MCM_CONTRACTENTITY WHERE BASETYPE='合同' AND YEAR(SIGNDATE)=YEAR(GETDATE())
                                        AND CONTRACTCODE LIKE {1} AND CONTRACTCODE NOT LIKE '%补充%' AND CONTRACTCODE NOT LIKE '%结算%'
                                        AND CONTRACTCODE NOT LIKE '%终止%' AND CONTRACTCODE NOT LIKE '%中止%' AND CONTRACTCODE NOT LIKE '%变更%'
                                 ) TEMP", "year", "contractLikeCode");

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "year", DbType.String, year);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractLikeCode", DbType.String, contractLikeCode);
            Object objVal = AppConfig.PortalDataBase.ExecuteScopeScalar(sqlComm);
            // A NULL maximum (no matching codes) or an empty result gives '00'. Otherwise the
            // number comes back unpadded, for example '5' rather than '005'.
            if (objVal != null)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(objVal)))
                {
                    return objVal.ToString();
                }
                else
                {
                    return "00";
                }
            }
            return "00";
        }

        /// <summary>
        /// 得到项目对应的合同信息
        /// </summary>
        /// <param name="taskInfoID"></param>
        /// <returns></returns>
        public DataTable GetContractInfoByTaskID(string taskInfoID)
        {
            // Finds contracts linked to any production project whose ProductionTaskID equals the
            // task ID. It returns one row per matching relation row, and no FLAG filter is
            // applied.
            string sqlCon = @"WITH T AS (
                                     SELECT OrganizationID FROM EPMS_ProjectEntity 
                                     WHERE ProductionTaskID={0})

                                SELECT C.CONTRACTID,C.CONTRACTCODE,C.CONTRACTNAME,P.ORGANIZATIONID
                                FROM MCM_CONTRACTRELPROJECT P
                                JOIN T ON P.ORGANIZATIONID=T.OrganizationID
                                JOIN MCM_CONTRACTENTITY C ON P.CONTRACTID=C.CONTRACTID";
            sqlCon = SqlDialectFactory.DBDialectInstance.FormatSql(sqlCon, "taskInfoID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sqlCon);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "taskInfoID", DbType.String, taskInfoID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }

        public DataTable GetAllProjectSignStateByContractID(string contractID, string contractSignTempID)
        {
            // Returns the organizations linked to the given contract and sign record that no other
            // contract links to. The NOT EXISTS looks for another relation row with the same
            // organization under a different contract, and if one exists that organization is left
            // out.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                SELECT ORGANIZATIONID FROM MCM_CONTRACTRELPROJECT MC
                                WHERE CONTRACTID={0} AND CONTRACTSIGNTEMPID={1}
                                AND NOT EXISTS(
                                   SELECT * FROM MCM_CONTRACTRELPROJECT M 
                                   JOIN MCM_CONTRACTENTITY C ON M.CONTRACTID=C.CONTRACTID AND M.ORGANIZATIONID=MC.ORGANIZATIONID AND C.CONTRACTID<>MC.CONTRACTID) ", "contractID", "contractSignTempID");

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, contractID);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractSignTempID", DbType.String, contractSignTempID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        public DataTable GetBidProjInfo()
        {
            // Returns the tender records of every market project linked to this contract. A
            // project with several tenders appears once per tender.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    SELECT E.* FROM MCM_CONTRACTRELMAKRT P
                                    JOIN MBM_TENDERENTITY E ON E.MARKETPROJECTID=P.PROJECTID
                                    WHERE P.CONTRACTID={0}", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        public DataTable GetMarketConValByContractID()
        {
            // For each market project linked to this contract, sums the top-level '合同额' split
            // values across every FLAG=1 contract linked to that project. This contract counts
            // only if its own FLAG is 1. For example, if project X is linked here and to one other
            // active contract whose splits are 40 and 60, X's SUMVALUE includes that 100.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                   WITH T AS( 
                                        SELECT PROJECTID FROM MCM_CONTRACTRELMAKRT
                                        WHERE CONTRACTID={0})

                                    ,TRELMARKET AS(
                                        SELECT M.PROJECTID,CONTRACTSIGNTEMPID FROM MCM_CONTRACTRELMAKRT M
                                        JOIN T ON M.PROJECTID=T.PROJECTID
                                        JOIN MCM_CONTRACTENTITY C ON M.CONTRACTID=C.CONTRACTID 
                                        WHERE C.FLAG=1)

                                    SELECT SUM(ISNULL(ITEMVALUE,0)) AS SUMVALUE,TRELMARKET.PROJECTID
                                    FROM MCM_SPLITPHASEVALUE S
                                    JOIN TRELMARKET ON S.CONTRACTSIGNTEMPID=TRELMARKET.CONTRACTSIGNTEMPID
                                    WHERE S.ITEMTYPE='合同额' AND PARENTID IS NULL
                                    GROUP BY TRELMARKET.PROJECTID", "contractID");

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSql.ToString());
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        /// <summary>
        /// 获取合同信息
        /// </summary>
        /// <param name="strCondition">市场项目编码筛选条件</param>
        /// <returns></returns>
        public static DataTable GetContract(string strCondition)
        {
            DataTable dt = new DataTable();
            // Static and not tied to an instance. It returns contracts of base type '合同' with
            // ISRETURN=1 that have a non-empty linked project, one row per relation row.
            // strCondition is appended verbatim and must start with ' AND'.
            string strSql = string.Format(@"SELECT B.ORGANIZATIONID,A.CONTRACTNAME,A.CONTRACTCODE,A.CONTRACTID,
                                            CONTRACTVALUE,HADCHARGE,SIGNDATE,ISRETURN,A.BASETYPE,A.SIGNDATE
                                            FROM MCM_CONTRACTENTITY A
                                            JOIN MCM_CONTRACTRELPROJECT B ON A.CONTRACTID=B.CONTRACTID
                                            WHERE BASETYPE='合同' AND ISRETURN=1 AND B.PROJECTID IS NOT NULL AND 
                                                   B.PROJECTID<>'' {0}", strCondition);
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            dt = AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
            return dt;
        }
        /// <summary>
        /// 获取设备合同信息
        /// </summary>
        /// <param name="strCondition">市场项目编码筛选条件</param>
        /// <returns></returns>
        public static DataTable GetContractPurc(string strCondition)
        {
            DataTable dt = new DataTable();
            // Joins FLAG=1 purchase forms to their project details and their contract.
            // strCondition is appended verbatim after the FLAG filter and must start with ' AND'.
            string strSql = string.Format(@"SELECT C.CONTRACTCODE,C.CONTRACTNAME,
                                            B.PROJNAME,B.PROJCODE,B.PROJID,B.PURCHASECONTRACTVALUE
                                            FROM MBM_PURCHASECONTRACTSPFORM A
                                            JOIN MBM_PROJECTDETAIL B ON B.CHECKID=A.CHECKID
                                            JOIN MCM_CONTRACTENTITY C ON C.CONTRACTID=A.CONTRACTID
                                            WHERE A.FLAG=1 {0}", strCondition);
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            dt = AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
            return dt;
        }
        /// <summary>
        /// 获取设备合同付款信息
        /// </summary>
        /// <param name="strCondition">市场项目编码筛选条件</param>
        /// <returns></returns>
        public static DataTable GetCondractPurcPay(string strCondition)
        {
            DataTable dt = new DataTable();
            // Returns one row per project payment line of FLAG=1 pay forms, with a null PAYVALUE
            // read as 0. strCondition follows the FLAG filter verbatim.
            string strSql = string.Format(@"SELECT C.CONTRACTID,B.PROJID,B.PROJCODE,B.PROJNAME,
                                            ISNULL(B.PAYVALUE,0) PAYVALUE
                                            FROM MBM_CONTRACTPAYMENTFORM A
                                            JOIN MBM_PROJECTPAYMENT B ON A.PAYID=B.PAYID
                                            JOIN MCM_CONTRACTENTITY C ON C.CONTRACTID=A.CONTRACTID
                                            WHERE A.FLAG=1 {0} ", strCondition);
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            dt = AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
            return dt;
        }


        /// <summary>
        /// 更新流程ID
        /// </summary>
        /// <param name="fileSourceID"></param>
        public void UpdateFileSourceID(string fileSourceID)
        {
            // Sets FILESOURCEID on this contract's row. That is the key GetRelFileByFileSourceId
            // and DeleteFileByFlowID look up.
            SqlHelper.UpdateSingleField("MCM_CONTRACTENTITY", "CONTRACTID", ContractID, "FILESOURCEID", DbType.String, fileSourceID);
        }

        /// <summary>
        /// 通过ContractID更新ContractEntity
        /// </summary>
        public void Update()
        {
            // Loads the stored row, overwrites it from the properties and writes it back. If no
            // row has this ContractID, nothing is saved and no error is raised.
            using (DataTable dt = GetContractByID())
            {
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    // These fields are copied on every call, so the properties must hold the
                    // intended final values. For example, a ContractValue left at its default
                    // writes 0 over the stored amount.
                    dr["CONTRACTCODE"] = this.ContractCode;
                    dr["CONTRACTNAME"] = this.ContractName;
                    dr["PARAMCONTRACTTYPEID"] = this.ParamContractTypeID;
                    dr["CONTRACTTYPENAME"] = this.ContractTypeName;
                    dr["CONTRACTVALUE"] = this.ContractValue;
                    dr["CHANGESETTLEVALUE"] = this.ChangeSettleValue;
                    dr["HADCOMPLETEVALUE"] = this.HadCompleteValue;
                    dr["CONTRACTSTATE"] = this.ContractState;
                    dr["CONTRACTEXESTATE"] = this.ContractExeState;
                    dr["CHARGESTATE"] = this.ChargeState;
                    dr["FLAG"] = this.Flag;
                    dr["ISRETURN"] = this.IsReturn;

                    // A row without a flow ID gets a new GUID, so later file lookups by
                    // FILESOURCEID have a key. An existing ID is kept.
                    if (string.IsNullOrEmpty(Convert.ToString(dr["FILESOURCEID"])))
                    {
                        dr["FILESOURCEID"] = Guid.NewGuid();
                    }

                    // The dates and the archiving user are written only when non-empty, so an
                    // empty property keeps the stored value instead of clearing it.
                    if (!string.IsNullOrEmpty(this.SpecialDate))
                    {
                        dr["SPECIALDATE"] = this.SpecialDate;
                    }
                    if (!string.IsNullOrEmpty(this.SignDate))
                    {
                        dr["SIGNDATE"] = this.SignDate;
                    }
                    if (!string.IsNullOrEmpty(this.ReturnDate))
                    {
                        dr["RETURNDATE"] = this.ReturnDate;
                    }
                    if (!string.IsNullOrEmpty(this.ReturnUserID))
                    {
                        dr["RETURNUSERID"] = this.ReturnUserID;
                        dr["RETURNUSERNAME"] = this.ReturnUserName;
                    }
                    // Sends the changed row of this table back to MCM_CONTRACTENTITY.
                    AppConfig.PortalDataBase.UpdateScopeDataSet(dt.DataSet, "MCM_CONTRACTENTITY", dt.TableName);
                }
            }

        }

        /// <summary>
        /// 更新合同拆分情况
        /// </summary>
        /// <param name="dtResourceDetail"></param>
        /// <param name="isEntityDel"></param>
        public void InitContractSplitDetail(DataTable dtResourceDetail, bool isEntityDel)
        {
            // Merges the page's split rows into the stored ones, pairing RESPLITPHASEVALUEID in
            // the form with SPLITPHASEVALUEID in the store. For example, with stored rows A and C
            // and form rows A and B: C is deleted when isEntityDel is true, A is updated in place,
            // and B, having no stored match, is added under a fresh GUID rather than its own ID.
            DataTable dtFrmDetail = dtResourceDetail;
            // Only stored rows returned by the JOIN in GetContractSplitDetailByCon take part in
            // matching and deletion, that is, only rows with a matching production project.
            DataTable dtSplitDetail = GetAllContractSplitDetail();

            //将页面上删除的行删除
            if (isEntityDel)
            {
                foreach (DataRow dr in dtSplitDetail.Rows)
                {
                    // Delete only marks a loaded row as deleted, so deleting while iterating Rows
                    // is allowed. The later Select calls see current rows only and skip the
                    // deleted ones.
                    DataRow[] result = dtFrmDetail.Select(string.Format("RESPLITPHASEVALUEID='{0}'",
                        dr["SPLITPHASEVALUEID"].ToString()));
                    if (result.Length < 1)
                    {
                        dr.Delete();
                    }

                }
            }

            //添加或者修改
            foreach (DataRow dr in dtFrmDetail.Rows)
            {
                DataRow[] res = dtSplitDetail.Select(string.Format(" SPLITPHASEVALUEID='{0}'", dr["RESPLITPHASEVALUEID"].ToString()));
                DataRow resRow = null;
                if (res.Length != 0)
                {
                    resRow = res[0];
                }
                else
                {
                    // A new row takes its contract and sign record from here, plus a fresh key.
                    // These three columns are skipped in the copy below so they are not
                    // overwritten.
                    resRow = dtSplitDetail.NewRow();
                    resRow["SPLITPHASEVALUEID"] = Guid.NewGuid();
                    resRow["CONTRACTID"] = this.ContractID;
                    resRow["CONTRACTSIGNTEMPID"] = dr["CONTRACTSIGNTEMPID"];
                    dtSplitDetail.Rows.Add(resRow);
                }

                // Copies by column name from the form row, so the form table must contain every
                // column of the loaded table, including joined names such as
                // FIRSTCARRYFORWARDNAME. A missing column throws an ArgumentException.
                foreach (DataColumn column in dtSplitDetail.Columns)
                {
                    if (column.ColumnName != "SPLITPHASEVALUEID" && column.ColumnName != "CONTRACTID" && column.ColumnName != "CONTRACTSIGNTEMPID")
                    {
                        resRow[column.ColumnName] = dr[column.ColumnName];
                    }
                }
            }
            // Deletions, updates and inserts are all saved in one call to MCM_SPLITPHASEVALUE.
            AppConfig.PortalDataBase.UpdateScopeDataSet(dtSplitDetail.DataSet, "MCM_SPLITPHASEVALUE", dtSplitDetail.TableName);
        }

        /// <summary>
        ///更新合同的收费信息
        /// </summary>
        /// <param name="contractChargeFormID">合同收费申请单ID</param>
        public void UpdateContractChargeInfo(string contractChargeFormID)
        {
            // One batch returns two result sets, which LoadScopeDataSet loads as 'ContractCharge'
            // and 'Contract' in that order. The first gives, for each contract on this charge
            // form, the total current charge across all its charge detail rows on any form. The
            // second returns the full rows of those contracts for editing.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@" 
                                 ---本次收费涉及到的合同信息
                                WITH TCONTRACT AS(
                                SELECT CONTRACTID
                                FROM FM_CHARGECONTRACTDETAIL   WHERE CONTRACTCHARGEFORMID={0} )
                                ---合同收费详细
                                ,TCONTRACTCHARGE AS(
                                SELECT SUM(ISNULL(D.CURRENTCHARGEAMOUNT,0)) AS SUMMONEY,D.CONTRACTID
                                FROM FM_CHARGECONTRACTDETAIL D 
                                WHERE  EXISTS(
                                         SELECT * FROM TCONTRACT T WHERE T.CONTRACTID=D.CONTRACTID)
                                GROUP BY D.CONTRACTID)
                                ----合同收费信息
                                SELECT SUM(ISNULL(SUMMONEY,0)) AS SUMMONEY,CONTRACTID FROM TCONTRACTCHARGE GROUP BY CONTRACTID
                                ----合同信息
                                SELECT C.* FROM MCM_CONTRACTENTITY C
                                WHERE EXISTS(
                                   SELECT CONTRACTID 
                                   FROM FM_CHARGECONTRACTDETAIL D WHERE CONTRACTCHARGEFORMID={0} AND D.CONTRACTID=C.CONTRACTID)", "contractChargeFormID");

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractChargeFormID", DbType.String, contractChargeFormID);
            DataSet ds = new DataSet();
            AppConfig.PortalDataBase.LoadScopeDataSet(sqlComm, ds, new string[] { "ContractCharge", "Contract" });
            // The DataSet is disposed when this block ends, after the save below.
            using (ds)
            {

                DataTable dtContract = ds.Tables["Contract"];
                DataTable dtChargeInfo = ds.Tables["ContractCharge"];
                foreach (DataRow drContract in dtContract.Rows)
                {
                    // The contract ID is quoted into a DataTable filter expression to find that
                    // contract's total.
                    DataRow[] drChargeInfo = dtChargeInfo.Select(string.Format("CONTRACTID='{0}'", drContract["CONTRACTID"]));
                    if (drChargeInfo.Length != 0)
                    {
                        // HADCHARGE is replaced only when a total exists. Otherwise the stored
                        // value stays and is still used for the state check below.
                        drContract["HADCHARGE"] = drChargeInfo[0]["SUMMONEY"];
                    }

                    object contractValObj = drContract["CONTRACTVALUE"];
                    object hadChargeObj = drContract["HADCHARGE"];
                    // Both values go through CommonHelper.FormatDataToDecimal before the
                    // comparison. With a contract value of 100, a charge of 100 or more gives '已清'
                    // and a charge of 60 gives '收费中'.
                    decimal contractVal = CommonHelper.FormatDataToDecimal(contractValObj);
                    decimal hadCharge = CommonHelper.FormatDataToDecimal(hadChargeObj);
                    //已经收到的费用超过合同额，则为已清
                    if (hadCharge >= contractVal)
                    {
                        drContract["CHARGESTATE"] = MMEnum.ChargeState.已清.ToString();
                    }
                    else
                    {
                        drContract["CHARGESTATE"] = MMEnum.ChargeState.收费中.ToString();
                    }
                }
                // Saves only when the charge form touched at least one contract.
                if (dtContract.Rows.Count > 0)
                {
                    AppConfig.PortalDataBase.UpdateScopeDataSet(ds, "MCM_CONTRACTENTITY", "Contract");
                }
            }
        }

        /// <summary>
        /// 更新合同已收费金额
        /// </summary>
        /// <param name="contractId">合同ID</param>
        public void UpdateContractHadCharge(string contractId)
        {
            // Same two-result pattern as UpdateContractChargeInfo, but for one contract and all of
            // its charge detail rows. A contract with no charge rows yields no total row, and the
            // contract row is still read in full for editing.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@" 
                                 --- 合同信息涉及到的所有收费集合
                                   SELECT  sum(CURRENTCHARGEAMOUNT) AS SUMMONEY,ContractID FROM  FM_CHARGECONTRACTDETAIL  where  ContractID={0} GROUP BY ContractID
                                ----合同信息
                                SELECT  * FROM MCM_CONTRACTENTITY   WHERE   ContractID={0}", "contractId");

            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractId", DbType.String, contractId);
            DataSet ds = new DataSet();
            AppConfig.PortalDataBase.LoadScopeDataSet(sqlComm, ds, new string[] { "ContractCharge", "Contract" });
            using (ds)
            {

                DataTable dtContract = ds.Tables["Contract"];
                DataTable dtChargeInfo = ds.Tables["ContractCharge"];
                foreach (DataRow drContract in dtContract.Rows)
                {
                    DataRow[] drChargeInfo = dtChargeInfo.Select(string.Format("CONTRACTID='{0}'", drContract["CONTRACTID"]));
                    if (drChargeInfo.Length != 0)
                    {
                        drContract["HADCHARGE"] = drChargeInfo[0]["SUMMONEY"];
                    }
                    else
                    {
                        // With no charge rows, the received amount is reset to 0. The state below
                        // then becomes '已清' only if the converted contract value is 0 or less.
                        drContract["HADCHARGE"] = "0";
                    }

                    object contractValObj = drContract["CONTRACTVALUE"];
                    object hadChargeObj = drContract["HADCHARGE"];
                    // The comparison follows the same rule and example as in
                    // UpdateContractChargeInfo.
                    decimal contractVal = CommonHelper.FormatDataToDecimal(contractValObj);
                    decimal hadCharge = CommonHelper.FormatDataToDecimal(hadChargeObj);
                    //已经收到的费用超过合同额，则为已清
                    if (hadCharge >= contractVal)
                    {
                        drContract["CHARGESTATE"] = MMEnum.ChargeState.已清.ToString();
                    }
                    else
                    {
                        drContract["CHARGESTATE"] = MMEnum.ChargeState.收费中.ToString();
                    }
                }
                // Unlike UpdateContractChargeInfo, this saves without checking for rows. With no
                // matching contract there is simply nothing to write.
                AppConfig.PortalDataBase.UpdateScopeDataSet(ds, "MCM_CONTRACTENTITY", "Contract");
            }
        }

        /// <summary>
        /// 更新合同已付金额，外协付款时使用
        /// </summary>
        /// <param name="thisPayMoney"></param>
        public void UpdateContractHadPay(decimal thisPayMoney)
        {
            // Increments HADPAY in the database rather than from the property, treating NULL as 0,
            // and a negative amount reduces it. Each call adds again, so calling it twice for one
            // payment counts that payment twice.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE MCM_CONTRACTENTITY SET HADPAY=ISNULL(HADPAY,0)+{0} WHERE CONTRACTID={1}", "thisPayMoney", "contractID");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "thisPayMoney", DbType.Decimal, thisPayMoney);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractID", DbType.String, ContractID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(sqlComm);
        }

        /// <summary>
        /// 更新删除标志
        /// </summary>
        /// <param name="flag"></param>
        public void UpdateContractFlag(int flag)
        {
            // Sets FLAG for this contract only, bound as a 16-bit integer.
            SqlHelper.UpdateSingleField("MCM_CONTRACTENTITY", "CONTRACTID", ContractID, "FLAG", DbType.Int16, flag);
        }

        public static void UpdateContractFlag(List<string> contractIDs, int flag)
        {
            // Batch form: flag and contractIDs are supplied by name through the anonymous object
            // for the {0} and {1} placeholders.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE MCM_CONTRACTENTITY SET FLAG={0} WHERE CONTRACTID IN {1}", "flag", "contractIDs");
            AppConfig.PortalDataBase.Execute(sql, new { flag, contractIDs });
        }

        /// <summary>
        /// 得到当前合同的回款计划信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractPlanReceivables(string contractIds)
        {
            // Despite its name, contractIds is compared with = against a single contract ID, and
            // null is sent as an empty string. The newest plan comes first.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *  FROM MCM_ContractentityPlanReceivables
 WHERE Contractid ={0}  ORDER BY CreateDate DESC", "contractIds");
            DbCommand sqlComm = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(sqlComm, "contractIds", DbType.String, contractIds ?? string.Empty);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(sqlComm).Tables[0];
        }


        /// <summary>
        /// 删除当前合同下的外汇信息
        /// </summary>
        public void DeleteCurrencyDetail()
        {
            // Removes every currency row of this contract, whereas DeleteCurrencyByDetailID
            // removes only one.
            SqlHelper.DeleteBySingleField("MCM_CURRENCYDETAIL", "CONTRACTID", ContractID);
        }

        /// <summary>
        /// 按明细ID删除外汇信息
        /// </summary>
        /// <param name="currencyDetailID"></param>
        public void DeleteCurrencyByDetailID(string currencyDetailID)
        {
            SqlHelper.DeleteBySingleField("MCM_CURRENCYDETAIL", "CURRENCYDETAILID", currencyDetailID);
        }


        /// <summary>
        /// 删除主体
        /// </summary>
        public void DeleteMainBodyDetail()
        {
            // Removes all party rows of this contract.
            SqlHelper.DeleteBySingleField("MCM_MAINBODY", "CONTRACTID", ContractID);
        }

        /// <summary>
        /// 删除合同拆分情况
        /// </summary>
        public void DeleteSplitDetail()
        {
            // Removes all split rows of this contract, whatever their sign record or organization.
            SqlHelper.DeleteBySingleField("MCM_SPLITPHASEVALUE", "CONTRACTID", ContractID);
        }


        /// <summary>
        /// 删除拆分情况
        /// </summary>
        public void DeleteSplitByContractSignTempID(string contractSignTempID)
        {
            // Deletes only the split rows of this contract that belong to one sign record. The
            // values are supplied by name through the anonymous object.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("DELETE FROM MCM_SPLITPHASEVALUE WHERE CONTRACTID={0} AND  CONTRACTSIGNTEMPID={1}",
                "contractID","contractSignTempID");
            AppConfig.PortalDataBase.Execute(strSql, new { contractSignTempID,ContractID });
        }

        /// <summary>
        /// 按部门ID删除合同拆分情况
        /// </summary>
        public void DeleteSplitDetailByOrganizationId(string organizationId)
        {
            // FormatSql maps names by position, so {0} is organizationId and {1} is contractID,
            // even though they appear in the reverse order in the SQL text.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    DELETE FROM MCM_SPLITPHASEVALUE WHERE CONTRACTID={1} AND ORGANIZATIONID={0}
                    ", "organizationId", "contractID");
            AppConfig.PortalDataBase.Execute(strSql, new { organizationId, ContractID });
        }

        /// <summary>
        /// 通过文档ID删除关联文档
        /// </summary>
        /// <param name="fielID"></param>
        public void DeleteFileByFileId(string fielID)
        {
            // Removes a single file row by its FILEDETAILID.
            SqlHelper.DeleteBySingleField("MCM_CONTRACTFILEDETAIL", "FILEDETAILID", fielID);
        }


        /// <summary>
        /// 通过流程ID删除合同的文档信息
        /// </summary>
        /// <param name="fileSourceID"></param>
        public void DeleteFileByFlowID(string fileSourceID)
        {
            // Removes every file row that carries this flow ID, which may cover several files.
            SqlHelper.DeleteBySingleField("MCM_CONTRACTFILEDETAIL", "FILESOURCEID", fileSourceID);
        }


        /// <summary>
        /// Maps the table name to a SELECT that fetches this contract's row, with the ID embedded
        /// as a quoted literal after its quotes are doubled.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicRecord = new Dictionary<string, string>();
            dicRecord.Add("MCM_CONTRACTENTITY", string.Format(@"
                                               SELECT * FROM MCM_CONTRACTENTITY 
                                               WHERE CONTRACTID='{0}'", EscapeSqlValue(this.ContractID)));
            return dicRecord;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside a SQL string literal: it's
            // becomes it''s. Null returns null, which string.Format then writes as an empty
            // string.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
