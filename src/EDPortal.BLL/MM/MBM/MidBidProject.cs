/*
 * Carries the ids and codes of one market project attached to a bid-plan change form, in the shape
 * Dapper fills from MBM_MIDMARKETPROJECT. One query loads the change form together with its
 * attached projects and their attribute, estimated-value and phase rows into a five-table DataSet,
 * optionally inside a caller's transaction. The other returns the FLAG values of the non-deleted
 * product rows filed under a basic task.
 */
using System;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.SqlDialect;
using EDPortal.DAL;
using Belbeto.Portal.UI.Controls;
using Belbeto.SOA;
using System.Data;
using Dapper;
using System.Data.Common;

namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 中标计划中市场项目
    /// </summary>
    public class MidBidProject
    {
        #region 实体属性
        /// <summary>
        /// 中标计划修改流水号
        /// </summary>
        public string BidPlanFixOrChangeId { get; set; }
        /// <summary>
        /// 中标计划中市场项目流水号
        /// </summary>
        public string MidMarketProjectID { get; set; }
        /// <summary>
        /// 市场项目流水号
        /// </summary>
        public string MarketProjectID { get; set; }
        #endregion

        #region 实体属性
        /// <summary>
        /// 项目信息流水号
        /// </summary>
        public string ProjectInfoID { get; set; }
        /// <summary>
        /// 市场项目编号
        /// </summary>
        public string MarketProjectCode { get; set; }
        /// <summary>
        /// 项目编号
        /// </summary>
        public string ProjectEditionNumber { get; set; }
        /// <summary>
        /// 是否为新项目
        /// </summary>
        public string IsNewProject { get; set; }
        #endregion
        #region 工作流接口
        /// <summary>
        /// 通过中标计划修改ID获取关联的市场项目信息
        /// </summary>
        /// <param name="BidPlanFixOrChangeId"></param>
        /// <param name="dbTran"></param>
        /// <returns></returns>
        public DataSet GetProjectAllInfoByFormID(string BidPlanFixOrChangeId, DbTransaction dbTran)
        {
            // One batch: SELECT INTO copies the form's market projects into the session temp table
            // #TEMPPROJECT and returns no result set, so the five SELECTs that follow give five
            // result sets in order. Each later query narrows its rows with EXISTS against that
            // table, and the final DROP removes it before the batch ends. All {0} slots bind the
            // same BidPlanFixOrChangeId parameter.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                               SELECT * INTO #TEMPPROJECT FROM MBM_MIDMARKETPROJECT WHERE  BIDPLANFIXORCHANGEID={0}
                                               -----要调整的任务信息
                                               SELECT * FROM MBM_BIDPLANFIXORCHANGE WHERE  BIDPLANFIXORCHANGEID={0}
                                               -----任务关联的项目
                                               SELECT * FROM  #TEMPPROJECT
                                               -----关联项目特性信息
                                               SELECT ATT.* FROM MBM_MIDPROATTRIBUTE ATT WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE ATT.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )
                                               -----任务关联项目预估合同额
                                               SELECT EVALUE.*,PARAMP.PHASEID AS PHASEID FROM MBM_MIDPROESTIMATEVALUES EVALUE
                                               INNER JOIN MBM_MIDMARKETPROJECT MP ON EVALUE.MIDMARKETPROJECTID=MP.MIDMARKETPROJECTID
                                               LEFT JOIN MCM_PARAMSPLITITEM PARAMP ON EVALUE.PARAMSPLITITEMID=PARAMP.PARAMSPLITITEMID
                                               WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE EVALUE.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )
                                               -----任务关联项目阶段信息
                                                SELECT PHASE.* FROM MBM_MIDMARKETPROJECTPHASE PHASE
                                                INNER JOIN MBM_MIDMARKETPROJECT MP ON PHASE.MIDMARKETPROJECTID=MP.MIDMARKETPROJECTID
                                                WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE PHASE.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )

                                                DROP TABLE #TEMPPROJECT", "BidPlanFixOrChangeId");
            //查询修改单数据
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidPlanFixOrChangeId", System.Data.DbType.String, BidPlanFixOrChangeId);

            //加载数据集
            DataSet ds = new DataSet();
            // Without a transaction the command runs on its own; with one, it runs inside the
            // caller's transaction and so sees changes that transaction has not yet committed.
            if (dbTran == null)
            {
                // Names attach to result sets by position: the form row becomes taskInfo, the
                // temp-table copy marketProjectInfo, then proAttributeInfo, estimateValue and
                // projectPhase, so reordering the SELECTs means reordering this array. In
                // estimateValue, PHASEID comes from a LEFT JOIN and is null where no split item
                // matches.
                AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "taskInfo", "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" });
            }
            else
            {
                // Same table names as above; only the transaction argument differs.
                AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "taskInfo", "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" }, dbTran);
            }
            return ds;
        }

        /// <summary>
        /// 通过基本任务查询该任务下标段分包表中是否有产品信息
        /// </summary>
        /// <param name="bidPlanID">基本任务流水号</param>
        /// <returns></returns>
        public DataTable HasProductByBidPlan(string bidPlanID)
        {
            // Selects FLAG from MBM_BIDPRODUCTENTITY rows whose OLDBIDPLANFIXCHANGEID equals the
            // given task id and whose FLAG is not the Deleted value; an empty table means the task
            // has no live product rows.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT FLAG FROM MBM_BIDPRODUCTENTITY WHERE OLDBIDPLANFIXCHANGEID={0} AND FLAG<>{1}", "bidPlanID", "deleteFlag");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "bidPlanID", System.Data.DbType.String, bidPlanID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "deleteFlag", System.Data.DbType.String, (int)PortalDataFlag.Deleted);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }
        #endregion
    }
}
