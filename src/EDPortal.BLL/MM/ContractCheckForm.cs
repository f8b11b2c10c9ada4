/*
 * Business operations behind a contract review form. It looks up the users who can review or sign,
 * copies the contract type from the contract onto the form, and sets the form's check state.
 * Voiding or rejecting moves the form flag, the linked contract flag and the workflow status in
 * one transaction. It also supplies the query that loads the form as business data. Instance
 * methods read ContractCheckFormID or ContractID, so those must be set first.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using EDPortal.BLL.GENERAL;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.SqlDialect;
using Belbeto.XPDL.Standard;

#endregion

namespace EDPortal.BLL.MM
{
    public class ContractCheckForm
    {
        /// <summary>
        /// 合同评审表ID
        /// </summary>
        public string ContractCheckFormID { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        public string CreateUserID { get; set; }
        /// <summary>
        /// 评审合同ID
        /// </summary>
        public string ContractID { get; set; }
        /// <summary>
        /// 承办部门ID
        /// </summary>
        public string UndertakeDeptID { get; set; }
        /// <summary>
        /// 获取某部门下的所有人
        /// </summary>
        public DataTable GetCheckUsers(string deptID)
        {
            // Both {0} occurrences become the same dialect placeholder, so one bound deptID covers
            // them. Users of the department itself and of units whose ParentID is that department
            // are returned, one level down only.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                  SELECT UserId,UserName FROM OrganizationUsers
                                  WHERE OrganizationID IN (
                                    SELECT OrgUnitId FROM OrganizationOfficial WHERE (ParentID={0} OR OrgUnitId={0})
                                  )", "deptID");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "deptID", System.Data.DbType.String,deptID);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
        /// <summary>
        /// 获取会签部门和日常工作角色人员
        /// </summary>
        /// <returns></returns>
        public DataSet GetSignUsers(string hqDeptCode,string deptHeader,string hqRole)
        {
            // hqDeptCode and hqRole are placed inside IN(...) as raw text, so they must already be
            // quoted, comma-separated lists such as 'A','B'. Only deptHeader has its single quotes
            // doubled; null becomes ''.
            string sql = String.Format(@"
                                         ---经营管理部、财资部、审计与风险部、安监部部门负责人
                                         SELECT UserId,OrgUnitId,OrgUnitName FROM OrganizationUsersInRoles OU
                                         LEFT JOIN OrganizationRoles R ON OU.RoleId=R.RoleId
                                         LEFT JOIN OrganizationOfficial O ON OU.OrganizationId=O.OrgUnitId
                                         WHERE O.OrgUnitCode IN({0}) AND R.RoleName='{1}'
                                         ---查询角色信息
                                         SELECT UserId,OU.RoleId,RoleName,OU.OrganizationId FROM OrganizationUsersInRoles OU
                                         LEFT JOIN OrganizationRoles R ON OU.RoleId=R.RoleId
                                         WHERE R.RoleName IN({2}) 
                                         ", hqDeptCode, (deptHeader ?? string.Empty).Replace("'", "''"), hqRole);

            using (DataSet dsResult = new DataSet())
            {
                // The two SELECTs fill tables named DeptUsers and RoleUsers, in that order.
                AppConfig.PortalDataBase.LoadDataSet(System.Data.CommandType.Text, sql, dsResult, new string[] { "DeptUsers", "RoleUsers" });
                return dsResult;
            }
        }
        /// <summary>
        /// 更新合同评审表 -如果合同类型变更
        /// </summary>
        public void UpdateContractType()
        {
            // Copies the contract type id and name from MCM_CONTRACTENTITY onto every review form
            // row for ContractID. The UPDATE … FROM … JOIN form is SQL Server syntax.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE F SET F.PARAMCONTRACTTYPEID=C.PARAMCONTRACTTYPEID,F.CONTRACTTYPENAME=C.CONTRACTTYPENAME
                                FROM MCM_CONTRACTCHECKFORM F
                                INNER JOIN MCM_CONTRACTENTITY C ON F.CONTRACTID=C.CONTRACTID
                                WHERE F.CONTRACTID={0}", "contractID");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "contractID", System.Data.DbType.String, ContractID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }
        /// <summary>
        /// 更新合同评审单会签状态
        /// </summary>
        public void UpdateCheckState(string checkState)
        {
            // Writes checkState into CHECKSTATE of the row whose CONTRACTCHECKFORMID equals
            // ContractCheckFormID.
            SqlHelper.UpdateSingleField("MCM_CONTRACTCHECKFORM", "CONTRACTCHECKFORMID", ContractCheckFormID, "CHECKSTATE", System.Data.DbType.String, checkState);
        }
        #region 大范围的修是改合同状态
        #region 根据会审进入个步骤相应操作
        /// <summary>
        /// 作废事件处理
        /// </summary>
        /// <param name="bizids"></param>
        public void DeleteContractCheck(List<string> bizids)
        {
            // Voiding marks the workflow Run_Fail and the rows Deleted, and stores the given text
            // as the check state.
            ChangeContractCheckFlag(bizids, ProcessTypeStatus.Run_Fail, PortalDataFlag.Deleted, "废弃");
        }
        /// <summary>
        /// 合同驳回事件处理
        /// </summary>
        /// <param name="bizids"></param>
        public void ReBackContractCheck(List<string> bizids)
        {
            // Rejecting returns the workflow to Running and the rows to Normal, and clears the
            // check state to an empty string.
            ChangeContractCheckFlag(bizids, ProcessTypeStatus.Running, PortalDataFlag.Normal, "");
        }
        /// <summary>
        /// 改变合同评审表状态
        /// </summary>
        /// <param name="bizids">合同评审表ID</param>
        /// <param name="flag">数据状态</param>
        /// <param name="processStatus">流程状态</param>
        public void ChangeContractCheckFlag(List<string> bizids, ProcessTypeStatus processStatus,PortalDataFlag flag,string checkState)
        {
            // An empty list does nothing. A null list throws here, before any transaction starts.
            if (bizids.Count > 0)
            {
                // Both statements use the same ID list. The contract rows are found through the
                // form rows, so each form's linked contract gets the same flag as the form.
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MCM_CONTRACTCHECKFORM SET FLAG={1},CHECKSTATE={2} WHERE CONTRACTCHECKFORMID IN {0};
                                     UPDATE MCM_CONTRACTENTITY SET FLAG={1}
                                     WHERE CONTRACTID IN  
                                          (SELECT CONTRACTID FROM MCM_CONTRACTCHECKFORM WHERE CONTRACTCHECKFORMID IN {0}) ", "bizID", "flag", "checkState");
                // The workflow status change and both UPDATEs are committed together only if all
                // succeed.
                using (DBTransScope db = new DBTransScope())
                {
                    db.BeginTrans(AppConfig.PortalDataBase);
                    try
                    {
                        FormHelper.UpdateWorkflowStatus(bizids, processStatus);
                        AppConfig.PortalDataBase.Execute(sql,
                              new
                              {
                                  bizID = bizids,
                                  flag = (int)flag,
                                  checkState = checkState
                              }
                          );
                        db.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        // After rollback the exception goes to LogHelper and is not rethrown, so
                        // callers return normally even when nothing was changed.
                        db.Rollback();
                        LogHelper.HandleException(ex);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// 获取业务数据方法.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var obj = new Dictionary<string, string>();
            // The result maps a table name to its query text. The ID is embedded as a quoted
            // literal with single quotes doubled, and a null ID becomes ''.
            obj.Add("MCM_CONTRACTCHECKFORM", string.Format(@"
                                               SELECT C.*,CENTITY.CONTRACTNAME AS PARENTCONTRACTNAME,CENTITY.CONTRACTCODE AS PARENTCONTRACTCODE
                                               FROM MCM_CONTRACTCHECKFORM C
                                               LEFT JOIN MCM_CONTRACTENTITY CENTITY ON C.PARENTCONTRACTID=CENTITY.CONTRACTID 
                                               WHERE CONTRACTCHECKFORMID='{0}'", (ContractCheckFormID ?? string.Empty).Replace("'", "''")));
            return obj;
        }
        #endregion
    }
}
