/*
 * Entity for MDM_PROJNOTSIGNFORM, keyed by ProjNotSignFormID. It reads the form's detail rows with
 * project display data, deletes one detail row by its ID, and supplies the SQL for the form
 * header. The query methods read ProjNotSignFormID, so it must be set first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
namespace EDPortal.BLL.MM.MDM
{
    [Table("MDM_PROJNOTSIGNFORM")]
    public class ProjectNotSignForm : BaseEntity, IBizObj
    {
        [Key]
        public string ProjNotSignFormID { get; set; }

        /// <summary>
        /// Returns the detail rows of this form joined to their projects on ORGANIZATIONID. Because
        /// that join is inner, a detail with no matching project is left out. Missing phase or type
        /// data only yields null names, and ContractState comes back aliased as SIGNSTATE.
        /// </summary>
        public DataTable GetNotSignProjInfoByFormID()
        {
            string strSql = @"SELECT D.*,P.ProjectCode,P.ProjectName,PHASE.PhaseName,
                                        PROJTYPE.ProjectType ProjectTypeName,P.ManagerUserName,ProjectState,ContractState SIGNSTATE FROM MDM_PROJNOTSIGNDETAIL D
                                 JOIN EPMS_ProjectEntity P ON D.ORGANIZATIONID=P.OrganizationID
                                 LEFT JOIN EPMS_ParamProjectPhase PHASE ON P.ParamPhaseID=PHASE.ParamPhaseID
                                 LEFT JOIN EPMS_ParamProjectType PROJTYPE ON P.ParamProjectTypeID=PROJTYPE.ParamProjectTypeID
                                 WHERE D.PROJNOTSIGNFORMID={0}";
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "projNotSignFormID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projNotSignFormID", DbType.String, ProjNotSignFormID);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        public void DeleteNotSignProjDetailByDetailID(string projNotSignDetailID)
        {
            // Deletes by the detail's own ID, whichever form it belongs to.
            SqlHelper.DeleteBySingleField("MDM_PROJNOTSIGNDETAIL", "PROJNOTSIGNDETAILID", projNotSignDetailID);
        }
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessDataAndSql = new Dictionary<string, string>();
            // Header query joined with its task form and project type. When no task form matches,
            // the task columns are null. The ID has its quotes doubled before being formatted into
            // the SQL.
            businessDataAndSql.Add("MDM_PROJNOTSIGNFORM", string.Format(@"
                                               SELECT L.*,T.PROXYNUMBER,T.SIGNSTATE,T.CUSTOMERNAME,T.MANAGERNAME,P.ProjectType PROJECTTYPENAME,T.TASKSTATE
                                               FROM MDM_PROJNOTSIGNFORM L
                                               LEFT JOIN MDM_TASKINFOFORM T ON L.TASKINFOFORMID=T.TASKINFOFORMID
                                               LEFT JOIN EPMS_ParamProjectType P ON T.PROJECTTYPEID=P.ParamProjectTypeID
                                               WHERE PROJNOTSIGNFORMID='{0}'", (ProjNotSignFormID ?? string.Empty).Replace("'", "''")));

            return businessDataAndSql;
        }
    }
}
