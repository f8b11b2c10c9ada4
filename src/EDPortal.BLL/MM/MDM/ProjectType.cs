/*
 * Holds a project type's ID, name and code, and looks up a type ID from part of its name.
 */
using System.Xml.Serialization;
using Belbeto.Framework;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.SqlDialect;
using System;

namespace EDPortal.BLL.MM.MDM
{
    
    public class ProjectType 
    {
        public string ProjectTypeID { get; set; }
        public string ProjectTypeName { get; set; }
        public string ProjectTypeCode { get; set; }
        /// <summary>
        /// Matches any type whose name contains the given text and takes one row with TOP 1 and no
        /// ORDER BY, so the query does not fix which of several matches wins. Returns "0" when
        /// nothing matches.
        /// </summary>
        public string GetProjectTypeIDByName(string projectTypeName)
        {
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT TOP 1 ParamProjectTypeID FROM EPMS_ParamProjectType WHERE ProjectType LIKE {0}", "projectTypeName");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectTypeName", DbType.String, "%" + projectTypeName + "%");
            object dtTable = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            if (dtTable != null)
            {
                return dtTable.ToString();
            }
            return "0";
        }
    }
}
