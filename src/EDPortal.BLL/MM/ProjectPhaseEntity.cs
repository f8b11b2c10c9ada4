/*
 * Reads and updates project records in EPMS_ProjectEntity together with the task, contract,
 * invoice and market-project tables around them. The parameterised queries share one pattern:
 * FormatSql receives SQL with {0}, {1} slots plus the parameter names for them, a command is built
 * on AppConfig.PortalDataBase or DatabaseExtend.DicpDB, AddInParameter binds each value under the
 * same name, and the first result table is returned. The class keeps no state. InsertProjectEntity
 * fills a new row with ContractState 0, and UpdateProjectEntitySignState later sets ContractState
 * 1 on the projects linked to a contract.
 */
using System;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using System.Data;
using Belbeto.SqlDialect;
using Belbeto.Portal;

namespace EDPortal.BLL.MM
{
    public class ProjectPhaseEntity
    {

        /// <summary>
        /// 根据市场投标项目主键获取项目信息
        /// </summary>
        /// <param name="marketProjectID">市场投标立项登记</param>
        public DataTable GetProjectEntityByMarketPorjectID(string marketProjectID)
        {
            // Hands the lookup to SqlHelper with table ESD_PROJECTPHASEENTITY, column
            // MARKETPROJECTID and the value to match.
            return SqlHelper.QueryBySingleField("ESD_PROJECTPHASEENTITY", "MARKETPROJECTID", marketProjectID);
        }

        /// <summary>
        /// 根据市场项目标识获取项目信息
        /// </summary>
        /// <param name="marketProjectID">市场项目标识</param>
        /// <returns>项目信息</returns>
        public DataTable GetProjInfoByTaskAndMarketProjID(string marketProjectID)
        {
            // Projects are joined to their task form through ProductionTaskID and kept when that
            // task's MARKETPROJECTID matches, so several rows may come back, one per project; a
            // project without a task form is dropped by the inner JOIN. Manager and completion
            // columns are renamed DesignName and FinishRate.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT P.ORGANIZATIONID,P.PROJECTCODE,P.PROJECTNAME,P.ManagerUserName DesignName,
                                         P.CompleteRate FinishRate,T.TASKCODE,P.ProjectState,T.TASKNAME,T.MANAGERNAME 
                                  FROM EPMS_ProjectEntity P
                                  JOIN MDM_TASKINFOFORM T ON P.ProductionTaskID=T.TASKINFOFORMID
                                  WHERE T.MARKETPROJECTID={0}", "marketProjectID");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "marketProjectID", DbType.String, marketProjectID);
            return Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbCommand).Tables[0];
        }


        /// <summary>
        /// 获取新版项目
        /// </summary>
        /// <param name="organizationID">项目标识</param>
        /// <returns>项目</returns>
        public DataTable GetProjectPhaseEntityByID(string organizationID)
        {
            // This lookup runs on the DatabaseExtend.DicpDB connection rather than
            // AppConfig.PortalDataBase, for both the command and the parameter.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM EPMS_ProjectEntity WHERE OrganizationID={0}", "organizationID");
            DbCommand dbCommand = BLL.GENERAL.DatabaseExtend.DicpDB.GetSqlStringCommand(mySQL);
            BLL.GENERAL.DatabaseExtend.DicpDB.AddInParameter(dbCommand, "organizationID", DbType.String, organizationID);
            return BLL.GENERAL.DatabaseExtend.DicpDB.ExecuteDataSet(dbCommand).Tables[0];
        }

        /// <summary>
        /// 根据合同获取项目信息
        /// </summary>
        /// <param name="contractID">合同标识</param>
        /// <returns>项目信息</returns>
        public DataTable GetProjectEntityByContract(string contractID)
        {
            // The CTE collects the project ids linked to the contract; the EXISTS test returns
            // each matching project row once even when the link table lists it more than once,
            // which a plain join would repeat. FormatSql below fills the {0} in the CTE.
            string mySQL = @"WITH T AS(
                                SELECT ORGANIZATIONID FROM MCM_CONTRACTRELPROJECT WHERE CONTRACTID={0}
                                )
                              
                                SELECT *
                                FROM EPMS_ProjectEntity P 
                                WHERE EXISTS(SELECT * FROM T WHERE P.OrganizationID=T.ORGANIZATIONID)";
            mySQL = Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.FormatSql(mySQL, "contractID");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "contractID", DbType.String, contractID);
            return Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbCommand).Tables[0];
        }

        /// <summary>
        /// 获取未开票的项目
        /// </summary>
        /// <param name="condition">搜索条件</param>
        /// <returns>未开票项目</returns>
        public DataTable GetNotInvoiceProjInfo(string condition)
        {
            // A row needs a charge form with FLAG 1, a project detail with ISINVOICE 0 and
            // HADCHARGENOINVOICE below zero, and ISHAVEINVOICE 0 or null. The inner joins drop
            // details whose project, charge contract detail, contract or charge form is missing;
            // the phase join is LEFT and adds no columns.
            string mySQL = string.Format(@"SELECT P.OrganizationID,P.ProjectName PROJECTPHASENAME,P.ProjectCode PROJECTPHASECODE,
                                           C.CONTRACTCODE,C.CONTRACTNAME,F.PAYREQUISITIONNAME,RECEIVEPROJ.CURRENTCHARGEAMOUNT,RECEIVEPROJ.HADCHARGENOINVOICE,
                                           RECEIVEPROJECTDETAILID
                                    FROM EPMS_ProjectEntity P
                                    LEFT JOIN  EPMS_ParamProjectPhase PHASE ON P.ParamPhaseID=PHASE.ParamPhaseID
                                    INNER JOIN FM_RECEIVEPROJECTDETAIL RECEIVEPROJ ON P.OrganizationID=RECEIVEPROJ.PROJECTID
                                    INNER JOIN FM_CHARGECONTRACTDETAIL RECEIVECON ON RECEIVEPROJ.CHARGECONTRACTDETAILID=RECEIVECON.CHARGECONTRACTDETAILID
                                    INNER JOIN MCM_CONTRACTENTITY C ON RECEIVECON.CONTRACTID=C.CONTRACTID
                                    INNER JOIN FM_CONTRACTCHARGEFORM F ON RECEIVECON.CONTRACTCHARGEFORMID=F.CONTRACTCHARGEFORMID
                                    WHERE F.FLAG=1  AND RECEIVEPROJ.ISINVOICE=0 AND ISNULL(ISHAVEINVOICE,0)=0 AND HADCHARGENOINVOICE<0 {0}", condition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, mySQL).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 根据任务书标识获取项目信息
        /// </summary>
        /// <param name="taskFormID">任务书标识</param>
        /// <returns>项目信息</returns>
        public DataTable GetProjInfoByTaskFormID(string taskFormID)
        {
            // Both joins are LEFT, so a project without a matching phase or type row still
            // appears, with a null PROJECTTYPENAME. The type name comes first, followed by every
            // project column.
            string mySQL = @"
                                 SELECT  
                                       PROJTYPE.ProjectType PROJECTTYPENAME,P.*
                                 FROM EPMS_ProjectEntity P
                                 LEFT JOIN EPMS_ParamProjectPhase PHASE ON P.ParamPhaseID=PHASE.ParamPhaseID
                                 LEFT JOIN EPMS_ParamProjectType PROJTYPE ON P.ParamProjectTypeID=PROJTYPE.ParamProjectTypeID
                                 WHERE P.ProductionTaskID={0}";
            mySQL = SqlDialectFactory.DBDialectInstance.FormatSql(mySQL, "taskFormID");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "taskFormID", DbType.String, taskFormID);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        /// <summary>
        /// 根据项目阶段获取项目数量
        /// </summary>
        /// <param name="phaseID">阶段标识</param>
        public int GetProjNumByPhaseID(string phaseID)
        {
            // string.Format puts the DicpDBCatlog catalog name into a three-part table name and
            // turns the doubled braces into a literal {0} for FormatSql. With a catalog named X
            // the text becomes SELECT COUNT(1) NUM FROM X.DBO.ProjectEntity WHERE TypeId={0}, and
            // FormatSql then fills {0} for phaseID.
            string mySQL = string.Format(@"SELECT COUNT(1) NUM FROM {0}.DBO.ProjectEntity  WHERE TypeId={{0}}", BLL.GENERAL.DatabaseExtend.DicpDBCatlog);
            mySQL = SqlDialectFactory.DBDialectInstance.FormatSql(mySQL, "phaseID");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "phaseID", DbType.String, phaseID);
            object returnValue = AppConfig.PortalDataBase.ExecuteScalar(dbCommand);
            // ExecuteScalar gives null only when no row comes back, which COUNT never does, so the
            // 0 branch covers just that case.
            if (returnValue != null)
            {
                return Convert.ToInt16(returnValue.ToString());
            }
            else return 0;
        }

        /// <summary>
        /// 根据项目编号获取单库项目信息
        /// </summary>
        /// <param name="projectCode">项目编号</param>
        /// <returns>项目信息</returns>
        public DataTable GetOldDicpProjectEntityByCode(string projectCode)
        {
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM EPMS_ProjectEntity WHERE ProjectCode LIKE {0}", "projectCode");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            // The code is wrapped in % on both sides, so any ProjectCode containing it matches: 12
            // matches A12B and 120. A null or empty code becomes %%, which matches every non-null
            // ProjectCode.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "projectCode", DbType.String, "%" + projectCode + "%");
            return Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbCommand).Tables[0];
        }

        /// <summary>
        /// 根据组织机构ID查询新项目相关信息
        /// </summary>
        /// <param name="organizationID">组织机构ID</param>
        /// <returns>项目信息</returns>
        public DataTable GetTaskAndMarketProjectByOrgID(string organizationID)
        {
            // Both joins are LEFT, so a project with no task form or market project still yields
            // one row with nulls in those columns; an unknown organization id yields an empty
            // table.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT b.TASKINFOFORMID TASKID,b.TaskCode TASKCODE,b.TaskName TASKNAME,a.MARKETPROJECTID,a.MARKETPROJECTCODE,a.MARKETPROJECTNAME
                                                FROM EPMS_ProjectEntity pe  
                                                LEFT JOIN MDM_TASKINFOFORM b  ON pe.ProductionTaskID=b.TASKINFOFORMID 
                                                LEFT JOIN MDM_MARKETPROJECTENTITY a ON pe.MarketProjectID = a.MarketProjectID
                                                WHERE pe.OrganizationID = {0}", "organizationID");
            DbCommand dbcommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbcommand, "organizationID", DbType.String, organizationID);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbcommand).Tables[0];
        }


        /// <summary>
        /// 更新项目表中合同签订状态为已签订
        /// </summary>
        /// <param name="contractID">合同标识</param>
        public void UpdateProjectEntitySignState(string contractID)
        {
            // {0} takes contractID and {1} projectState, which is bound below to the constant 1 as
            // Int16. The inner join on the CTE limits the UPDATE to projects linked to this
            // contract, so a contract with no links changes nothing.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"WITH T AS(
                                SELECT ORGANIZATIONID FROM MCM_CONTRACTRELPROJECT WHERE CONTRACTID={0}
                                )
                                
                                UPDATE  E SET CONTRACTSTATE={1}
                                FROM EPMS_ProjectEntity E
                                INNER JOIN T ON E.OrganizationID=T.ORGANIZATIONID ", "contractID", "projectState");
             DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "contractID", DbType.String, contractID);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "projectState", DbType.Int16, 1);
            Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, dbCommand);           
        }
        /// <summary>
        /// 创建项目实体
        /// </summary>
        public DataRow InsertProjectEntity(DataRow drNew, DataRow drMarkteProject, MDM.ParamProjectPhase phase, string projectPhaseCode, string projectName, string taskFormID, MDM.ProjectType projectType, Belbeto.Organization.Standard.User user)
        { 
            // Fills the caller's row and returns that same row; nothing is written to the database
            // here. A fresh Guid, converted by SqlDialectFactory, becomes OrganizationID on each
            // call. drNew must already have every column set below, since the DataRow indexer
            // throws for an unknown column name.
            string strOrgId = SqlDialectFactory.ConvertGuidToId(Guid.NewGuid());
              drNew["OrganizationID"] = strOrgId;
                drNew["ParamPhaseID"] = phase.ParamPhaseId;
                drNew["PhaseCode"] = phase.PhaseCode;
                drNew["PhaseName"] = phase.PhaseName;
                drNew["ProjectCode"] = projectPhaseCode;
                drNew["ProjectName"] = projectName;
                // The market project row must supply CustomerID, ParamBasinID, ParamBasinName,
                // TASKRESOURCE, PROJECTTYPEID, PlanProjectType, MarketProjectID, ISCHURCHYARD and
                // BELONGPLATEID; their values are copied as they are, nulls included.
                drNew["CustomerID"] = drMarkteProject["CustomerID"];
                drNew["ParamBasinID"] = drMarkteProject["ParamBasinID"];
                drNew["ParamBasinName"] = drMarkteProject["ParamBasinName"];
                drNew["ProductionTaskID"] = taskFormID;
                drNew["TaskSource"] = drMarkteProject["TASKRESOURCE"];
                drNew["ParamProjectTypeID"] = drMarkteProject["PROJECTTYPEID"];
                drNew["PlanProjectType"] = drMarkteProject["PlanProjectType"];
                // With a null projectType, ProjectType and ProjectTypeCode keep whatever drNew
                // already held.
                if (projectType != null)
                {
                    drNew["ProjectType"] = projectType.ProjectTypeName;
                    drNew["ProjectTypeCode"] = projectType.ProjectTypeCode;
                }
                drNew["ProjectState"] = 1;
                drNew["MarketProjectID"] = drMarkteProject["MarketProjectID"];
                drNew["IsAbroad"] = drMarkteProject["ISCHURCHYARD"];
                // Stored as the text 0; UpdateProjectEntitySignState later writes 1.
                drNew["ContractState"] = System.Convert.ToString(0);
                // Each timestamp reads DateTime.Now separately, so the four dates can differ by a
                // few ticks.
                drNew["TaskDate"] = System.DateTime.Now;
                drNew["ParamBusinessPlateID"] = drMarkteProject["BELONGPLATEID"];
                drNew["FormDate"] = System.DateTime.Now;
                drNew["CreateDate"] = System.DateTime.Now;
                drNew["CreateUserId"] = user.UserId;
                drNew["CreateUserName"] = user.UserName;
                drNew["LastModifyDate"] = System.DateTime.Now;
                drNew["LastModifyUserId"] = user.UserId;
                drNew["LastModifyUserName"] = user.UserName;
                drNew["Flag"] = 1;
                return drNew;
             
        }

    }
}
