/*
 * Static helpers for project phases: an empty phase entity, the specialties of a project
 * organization shaped as rows for another form, and the full specialty list from a second
 * database.
 */
#region

using System;
using System.Data;
using System.Data.Common;
using EDPortal.BLL.GENERAL;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.SqlDialect;

#endregion

namespace EDPortal.BLL.MM
{
    public class ESDHelper
    {   
        /// <summary>
        /// 创建空的项目阶段实体
        /// </summary>
        /// <returns></returns>
        public static ProjectPhaseEntity CreateEmptyProjectEntity()
        {
            ProjectPhaseEntity entity=new ProjectPhaseEntity();
            return entity;
        }

        public static DataTable GetSpecialtyByOrganizationID(string organizationID)
        {
            // Each row gets a new NEWID() as DelegateDetailID, the organization as ProjectPhaseID
            // and a null RollID. Name joins specialty and phase, for example "Civil" and "Phase A"
            // give "Civil[Phase A]". The + concatenation and NEWID() are SQL Server syntax.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT ParamSpecialtyID SpecialtyID,ps.SpecialtyName+'['+p.PhaseName+']' AS Name,NEWID() AS DelegateDetailID,
                                p.OrganizationID AS ProjectPhaseID,NULL AS RollID
                                FROM  EPMS_ProjectSpecialty ps
                                JOIN EPMS_ProjectEntity p ON ps.OrganizationID=p.OrganizationID
                                WHERE p.OrganizationID={0}", "organizationID");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "organizationID", System.Data.DbType.String, organizationID);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        public static DataTable GetSpecialty()
        {
            string sql = "SELECT TypeID,TypeName FROM Specialty";
            // Reads from DatabaseExtend.DicpDB, not the portal database used elsewhere.
            return DatabaseExtend.DicpDB.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0];
        }
     }
}
