/*
 * Entity for a market project development review form, mapped to MDM_PROJECTDEVELOPFORM and keyed
 * by ProjectDevelopFormID. Its methods manage the form's tender company rows in
 * MDM_TENDERCORPDETAIL: listing them with customer details, deleting one or all of them, and
 * supplying the query that loads the form as business data.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.SqlDialect;

#endregion

namespace EDPortal.BLL.MM
{   
    [Table("MDM_PROJECTDEVELOPFORM")]
    public class ProjectDevelopCheckForm : BaseEntity,IBizObj,IObj
    {
        /// <summary>
        ///市场项目开发评审表编号
        /// </summary>
        [Key]
        public string ProjectDevelopFormID { get; set; }
        public DataTable GetTenderCorpInfoByFormID()
        {
            // The LEFT JOIN keeps tender rows whose customer is missing; their customer columns
            // come back null.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                     SELECT D.*,C.CUSTOMERTYPE,C.ARTIFICIAL,C.ARTIFICIALCONTACT FROM MDM_TENDERCORPDETAIL D
                                     LEFT JOIN CRM_CUSTOMERENTITY C ON D.CUSTOMERID=C.CUSTOMERID
                                     WHERE D.PROJECTDEVELOPFORMID={0}", "projectDevelopFormID");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectDevelopFormID", System.Data.DbType.String, ProjectDevelopFormID);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
        /// <summary>
        /// 删除投标人
        /// </summary>
        /// <param name="tenderCorpDetailID"></param>
        public void DeleteTenderCorpByDetailID(string tenderCorpDetailID)
        {
            // Removes a single tender row by its own detail ID, whichever form it belongs to.
            SqlHelper.DeleteBySingleField("MDM_TENDERCORPDETAIL", "TENDERCORPDETAILID", tenderCorpDetailID);
        }
        /// <summary>
        /// 删除投标人
        /// </summary>
        public void DeleteTenderCorpByFormID()
        {
            // Removes every tender row linked to this form's ProjectDevelopFormID.
            SqlHelper.DeleteBySingleField("MDM_TENDERCORPDETAIL", "PROJECTDEVELOPFORMID", ProjectDevelopFormID);
        }
        /// <summary>
        /// 获取业务数据方法.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string,string> GetBusinessObjectData()
        {
            var obj =new Dictionary<string, string>();
            // The ID is embedded as a quoted literal with single quotes doubled; a null ID becomes
            // ''.
            obj.Add("MDM_PROJECTDEVELOPFORM", string.Format(@"
                                               SELECT * FROM MDM_PROJECTDEVELOPFORM L
                                               WHERE PROJECTDEVELOPFORMID='{0}'", (ProjectDevelopFormID ?? string.Empty).Replace("'", "''")));
            return obj;
        }
    }
}
