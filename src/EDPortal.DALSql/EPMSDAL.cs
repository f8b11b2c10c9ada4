/*
 * Runs the planning module's SQL Server queries. GetProj filters project rows from the portal
 * database, where each null argument turns its filter off. Test reads every process instance from
 * the workflow database.
 */
using System.Data;
using System.Data.Common;
using EDPortal.DAL.EPMS;

namespace EDPortal.DALSql
{
    /// <summary>
    /// 规划管理业务模块数据访问类（SQL Server）
    /// </summary>
    public class EPMSDAL : BaseEPMSDAL
    {
        public override DataTable GetProj(string organizationId, string projectCode, string projectName, string productionTaskId)
        {
            // Each "(@x IS NULL OR …)" pair makes a filter optional. For example, a null
            // projectCode with projectName "ab" returns every project whose name contains "ab",
            // ordered by ProjectCode.
            DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(@"SELECT * FROM EPMS_ProjectEntity
                WHERE (@organizationId IS NULL OR OrganizationID = @organizationId)
                AND (@projectCode IS NULL OR ProjectCode = @projectCode)
                AND (@projectName IS NULL OR ProjectName LIKE '%' + @projectName + '%')
                AND (@productionTaskId IS NULL OR ProductionTaskID = @productionTaskId)
                ORDER BY ProjectCode");
            AppConfig.PortalDataBase.AddInParameter(command, "organizationId", DbType.String, organizationId);
            AppConfig.PortalDataBase.AddInParameter(command, "projectCode", DbType.String, projectCode);
            AppConfig.PortalDataBase.AddInParameter(command, "projectName", DbType.String, projectName);
            AppConfig.PortalDataBase.AddInParameter(command, "productionTaskId", DbType.String, productionTaskId);
            // Only the first table of the result set is returned.
            return AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
        }

        public override DataTable Test()
        {
            // The query runs on WorkflowDataBase rather than PortalDataBase, so its rows follow
            // whatever connection that setting holds when the call is made.
            return AppConfig.WorkflowDataBase.ExecuteDataSet(CommandType.Text, "SELECT * FROM WorkflowProcessInstance").Tables[0];
        }
    }
}
