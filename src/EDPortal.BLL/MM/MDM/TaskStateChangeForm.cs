/*
 * Handles a task state change form and its detail rows, each of which names an engineering project
 * by ORGANIZATIONID. The detail query and the project-state update both reach the projects through
 * MDM_TASKSTATECHANGEDETAIL using this.TaskStateChangeFormID, so that key must be set first. The
 * delete methods clear either one detail or all details of the form, and GetBusinessObjectData
 * supplies the form's own query keyed by table name.
 */
using System;
using System.Collections.Generic;
using Belbeto.Framework;
using System.Data;
using EDPortal.DAL;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 设计生产任务单状态变更
    /// </summary>
    [Table("MDM_TASKSTATECHANGEFORM")]
    public class TaskStateChangeForm : BaseEntity, IBizObj
    {
        #region 字段属性

        /// <summary>
        /// 任务单状态变更单流水号，主键
        /// </summary>
        [Key]
        public string TaskStateChangeFormID { get; set; }

        #endregion

        #region 状态变更管理

        /// <summary>
        /// 查询状态变更明细信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetStateChangeDetail()
        {
            // The inner joins keep only details whose project exists and points through
            // ProductionTaskID to a task form; project columns are renamed, e.g. CompleteRate to
            // FinishRate and ManagerUserName to DesignName.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT P.OrganizationID,P.ProjectCode,P.ProjectName,P.ManagerUserName DesignName,P.ManagerUserCode DesignID,
                                       P.CompleteRate FinishRate,T.TASKCODE,P.ProjectState,T.TASKNAME,T.MANAGERNAME,T.MANAGERID,D.*
                                 FROM EPMS_ProjectEntity P
                                 JOIN MDM_TASKINFOFORM T ON P.ProductionTaskID=T.TASKINFOFORMID
                                 JOIN MDM_TASKSTATECHANGEDETAIL D ON P.OrganizationID=D.ORGANIZATIONID
                                 WHERE D.TASKSTATECHANGEFORMID={0}", "taskStateChangeFormID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskStateChangeFormID", DbType.String, TaskStateChangeFormID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 根据任务单变化更新关联阶段项目状态
        /// </summary>
        /// <param name="projectState">项目状态</param>
        public void UpdatePhaseProjStateByChangeID(int projectState)
        {
            // Every project named in a detail of this form gets the same state. The placeholders
            // follow the order of names given to FormatSql, so {1} is projectState, and the
            // anonymous object supplies values under those same names.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE P SET ProjectState={1}
                                    FROM EPMS_ProjectEntity P
                                    JOIN MDM_TASKSTATECHANGEDETAIL D ON P.OrganizationID=D.ORGANIZATIONID
                                    WHERE D.TASKSTATECHANGEFORMID={0}", "taskStateChangeFormID", "projectState");
            DataBaseExtend.Execute(AppConfig.PortalDataBase, strSql, new
            {
                taskStateChangeFormID = this.TaskStateChangeFormID,
                projectState = projectState
            });
        }

        /// <summary>
        ///  根据任务单变动明细Id删除任务单变动明细的一条记录
        /// </summary>
        /// <param name="taskStateChangeDetailID">任务单变动明细主键</param>
        public void DeleteChangeDetailByDetailID(string taskStateChangeDetailID)
        {
            // Removes one detail row by its own key.
            SqlHelper.DeleteBySingleField("MDM_TASKSTATECHANGEDETAIL", "TASKSTATECHANGEDETAILID", taskStateChangeDetailID);
        }

        /// <summary>
        /// 根据任务单ID删除任务单变动明细
        /// </summary>
        public void DeleteChangeDetailByID()
        {
            // Removes all detail rows of this form.
            SqlHelper.DeleteBySingleField("MDM_TASKSTATECHANGEDETAIL", "TASKSTATECHANGEFORMID", TaskStateChangeFormID);
        }

        /// <summary>
        /// 生产任务状态变更单业务处理
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dictStr = new Dictionary<string, string>();
            // The LEFT JOIN keeps the form row even without a matching task form, leaving the task
            // columns null; quotes in the ID are doubled and null becomes empty.
            dictStr.Add("MDM_TASKSTATECHANGEFORM", string.Format(@"
                                               SELECT F.*,T.MARKETPROJECTCODE,T.MARKETPROJECTNAME,T.TASKCODE,T.TASKNAME FROM MDM_TASKSTATECHANGEFORM F 
                                               LEFT JOIN MDM_TASKINFOFORM T ON F.TASKINFOFORMID=T.TASKINFOFORMID
                                               WHERE TASKSTATECHANGEFORMID='{0}'", (this.TaskStateChangeFormID ?? string.Empty).Replace("'", "''")));
            return dictStr;
        }
        #endregion
    }
}
