/*
 * ProjectSplitInfo runs queries and one status update over the project money-split tables.
 * SysMoneySplitSet maps the per-project-class ratio settings stored in MSM_SysMoneySplitSet. The
 * three join queries append a whereStr after WHERE 1=1, so that text must start with AND.
 * GetSendMoney and UpdateMoneySplitFormDetailFlag bind their values as parameters instead.
 * UpdateMoneySplitFormDetailFlag sets Flag=1 on a form's details and their split entities, and
 * GetSendMoney then totals only the details with Flag=1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belbeto.Portal;
using Belbeto.Framework;
using Belbeto.SqlDialect;



namespace EDPortal.BLL.MM.MSM
{
    /// <summary>
    /// 用于合同费用分配
    /// </summary>
    public class ProjectSplitInfo: BaseEntity, IBizObj, IObj
    {
        [Key]
        public string BaseId { get; set; }
        /// <summary>
        /// BaseId is used as the SysMoneySplitSetId of the settings row. Null becomes an empty
        /// string and quotes are doubled.
        /// </summary>
        public Dictionary<string, string> GetBussinessObjectData()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MSM_SysMoneySplitSet", string.Format("SELECT  * FROM MSM_SysMoneySplitSet WHERE SysMoneySplitSetId='{0}'", (BaseId ?? string.Empty).Replace("'", "''")));
          
            
            return dic;
        }

        public DataTable GetProjectSplitEntityData(string whereStr)
        {

            // ISNULL turns a missing settings row into ratios of 0. If several settings rows share
            // a ProjectClassID, each entity row appears once per match. FormatSql gets an empty
            // name because the text has no placeholder.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                         @"   SELECT A.*,ISNULL(B.YQRatio,0) YQRatio,ISNULL(B.ZLRatio,0) ZLRatio  FROM MSM_ProjectSplitEntity  AS A
                                    LEFT JOIN (SELECT ProjectClassID,YQRatio,ZLRatio FROM MSM_SysMoneySplitSet ) 
                                   AS B on A.ProjectClassID=B.ProjectClassID  WHERE   1=1 " + whereStr, "");
            var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];

        }

        public DataTable GetProjectJoinContractData(string whereStr)
        {
            // The contract code and name come from MCM_CONTRACTENTITY and are NULL for relation
            // rows whose CONTRACTID has no entity.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                    @"  SELECT *,B.CONTRACTCODE,B.CONTRACTNAME FROM  MCM_CONTRACTRELMAKRT AS A
                                 left join  ( SELECT CONTRACTID, CONTRACTCODE,CONTRACTNAME  FROM  MCM_CONTRACTENTITY) B  on A.CONTRACTID=B.CONTRACTID
                                   WHERE   1=1 " + whereStr, "");
            var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }


        public DataTable GetProjectMoneySplitFormDetail(string whereStr)
        {
            // Each detail row is joined with the contract, project, phase and SplitMoney columns
            // of its split entity. These columns are NULL when the entity is missing.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                        @"   SELECT *,B.* FROM   MSM_ProjectMoneySplitFormDetail AS A  LEFT JOIN
                        (SELECT ProjectSplitEntityId,ContractCode,ContractName,ProjectCode,ProjectName,PhaseName,SplitMoney
                         FROM   MSM_ProjectSplitEntity) AS B ON A.ProjectSplitEntityId=B.ProjectSplitEntityId WHERE   1=1 " + whereStr, "");
            var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
         }


        /// <summary>
        /// 查询项目分配金额
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="phaseId"></param>
        /// <returns></returns>
        public DataTable GetSendMoney(string projectId, string phaseId)
        {

            // This sums PlanMoney over Flag=1 details for one project and phase. Because of GROUP
            // BY, no matching detail yields an empty table rather than a row holding NULL.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                       @"  SELECT SUM(PlanMoney) PlanMoney 
                             FROM   MSM_ProjectMoneySplitFormDetail  where Flag=1 AND   ProjectId={0} AND  PhaseId={1}
                             GROUP BY  ProjectId ", "ProjectId", "PhaseId");
            var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // Both parameter names match those given to FormatSql, one for each placeholder.
            AppConfig.PortalDataBase.AddInParameter(cmd, "ProjectId", DbType.String, projectId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PhaseId", DbType.String, phaseId);

            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }





        /// <summary>
        /// 已收款项目
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="whereStr"></param>
        /// <returns></returns>
        public DataTable GetSumMoneyByPrjID(string projectId, string whereStr)
        {

            // This sums CURRENTCHARGEAMOUNT per contract linked to the project through
            // MCM_CONTRACTRELMAKRT. Only projectId has its quotes doubled. whereStr follows the IN
            // subquery unchanged and must begin with AND.
            string strSql = string.Format(
                         @" SELECT CONTRACTID,CONTRACTCODE,CONTRACTNAME,SUM(CURRENTCHARGEAMOUNT) CHARGEAMOUNT FROM V_MM_MCM_CONTRACTRECEIVECORPDETAIL WHERE CONTRACTID 
IN (SELECT CONTRACTID FROM  MCM_CONTRACTRELMAKRT WHERE PROJECTID='{0}') {1} GROUP  BY CONTRACTID,CONTRACTCODE,CONTRACTNAME", (projectId ?? string.Empty).Replace("'", "''"), whereStr);

            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, System.Data.CommandType.Text, strSql).Tables[0];


        }


        /// <summary>
        /// 修改申请单节点状态
        /// </summary>
        /// <param name="projectMoneySplitFormId"></param>
        /// <returns></returns>
        public DataTable UpdateMoneySplitFormDetailFlag(string projectMoneySplitFormId)
        {

            // One batch flags the form's details, then flags the split entities those details
            // point to, then selects the details. The UPDATEs return no result set, so Tables[0]
            // is the final SELECT and already shows Flag=1.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                         @"  UPDATE    MSM_ProjectMoneySplitFormDetail  SET  Flag=1  WHERE  ProjectMoneySplitFormId={0} ; 
                                  UPDATE    MSM_ProjectSplitEntity  SET  Flag=1  WHERE  ProjectSplitEntityId  in (SELECT  ProjectSplitEntityId  FROM MSM_ProjectMoneySplitFormDetail WHERE ProjectMoneySplitFormId={0}) ;
                                  SELECT * FROM MSM_ProjectMoneySplitFormDetail WHERE ProjectMoneySplitFormId={0} ", "ProjectMoneySplitFormId");
            var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // This single parameter serves all three {0} placeholders in the batch.
            AppConfig.PortalDataBase.AddInParameter(cmd, "ProjectMoneySplitFormId", DbType.String, projectMoneySplitFormId);

            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];


        }





    }

    /// <summary>
    /// This maps the entity to MSM_SysMoneySplitSet. SysMoneySplitSetId is its key, the same column
    /// GetBussinessObjectData filters on.
    /// </summary>
    [Table("MSM_SysMoneySplitSet")]
    public class SysMoneySplitSet : BaseEntity
    {

        [Key]
        public string SysMoneySplitSetId { get; set; }
        public string ProjectClassID { get; set; }
        public string ProjectClassName { get; set; }
        /// <summary>
        /// GetProjectSplitEntityData reads this column and ZLRatio through a join on
        /// ProjectClassID, and substitutes 0 when no settings row exists.
        /// </summary>
        public decimal YQRatio { get; set; }
        public decimal ZLRatio { get; set; }
        public string Memo { get; set; }
        public int Sort { get; set; }
        public string Ext { get; set; }

    }
}
