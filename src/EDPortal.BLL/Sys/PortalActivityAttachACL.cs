/*
 * Entity for attachment permission rows tied to a workflow form and activity, mapped to
 * PortalActivityAttachACL. It reads all rows, or the rows of one form, joined to
 * WorkflowFormDefinition for the form name, and supplies the query that loads one row as business
 * data.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Belbeto.Framework;
using Belbeto.Organization.Standard;
using Belbeto.Portal;
using Belbeto.SqlDialect;

#endregion

namespace EDPortal.BLL.Sys
{   
    [Table("PortalActivityAttachACL")]
    public class PortalActivityAttachACL : BaseEntity
    {
        [Key]
        public string PortalActivityAttachACLID { get; set; }
        public string FormID { get; set; }
        public string ActivityId { get; set; }
        /// <summary>
        /// 获取所有的环节附件权限
        /// </summary>
        public List<PortalActivityAttachACL> GetAllAttachActivityAcl()
        {
            string sql = @"SELECT A.*,W.FormName FROM PortalActivityAttachACL A
                                 LEFT JOIN WorkflowFormDefinition W ON A.FormID=W.FormID ORDER BY FormID";
            // The empty anonymous object binds no parameters; the query has none.
            var rows=AppConfig.PortalDataBase.Query<PortalActivityAttachACL>(sql, new { });
            return rows.ToList();
        }
        /// <summary>
        /// 按FormID取集合
        /// </summary>
        /// <returns></returns>
        public static List<PortalActivityAttachACL> GetAttachActivityAclByFormID(string formID)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.*,W.FormName FROM PortalActivityAttachACL A
                                 LEFT JOIN WorkflowFormDefinition W ON A.FormID=W.FormID 
                                 WHERE A.FormID={0} ORDER BY FormID", "formID");
            var rows = AppConfig.PortalDataBase.Query< PortalActivityAttachACL>(sql, 
               new{formID}
                );
            return rows.ToList();
        }
        /// <summary>
        /// 获取业务数据方法.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var obj = new Dictionary<string, string>();
            // Also pulls the XPDL id and package name of the form. The ID is embedded as a quoted
            // literal with single quotes doubled, and a null ID becomes ''.
            obj.Add("PortalActivityAttachACL", string.Format(@"
                                               SELECT P.*,W.XPDLID,W.PackageName,W.FormName FROM PortalActivityAttachACL P
                                               LEFT JOIN WorkflowFormDefinition W ON P.FormID=W.FormID
                                               WHERE PortalActivityAttachACLID='{0}'", (PortalActivityAttachACLID ?? string.Empty).Replace("'", "''")));
            return obj;
        }
    }
}
