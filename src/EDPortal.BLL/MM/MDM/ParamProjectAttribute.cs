/*
 * Reads and deletes project attribute definitions in MDM_PARAMPROATTRIBUTE for a project type,
 * together with the common parameters that can serve as their values. Lookups are keyed by a
 * project type ID passed in. Deletion and the business-object query use the ParamProAttributeID
 * property, which must be set first.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Belbeto.Configuration;
using System.Data;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 项目特性
    /// </summary>
    public class ParamProjectAttribute
    {


        #region 公共属性

        /// <summary>
        /// 项目特性ID
        /// </summary>
        public string ParamProAttributeID { get; set; }

        # endregion

        #region 获取项目特性


        /// <summary>
        /// 获取项目特性
        /// </summary>
        /// <param name="projectTypeID">项目类型ID</param>
        /// <returns>项目特性</returns>
        public DataSet GetProjectAttributeByTypeID(string projectTypeID)
        {
            DataSet ds = new DataSet();
            // Returns two result sets. The first holds the type's attributes, ordered by ParentID
            // and then SORT so children of the same parent sit together. The second holds common
            // parameters that belong to this type or to no type. {1} appears in both statements
            // and is filled by the single bound deleteFlag.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                              SELECT * FROM MDM_PARAMPROATTRIBUTE WHERE PROJECTTYPEID={0} AND FLAG<>{1} ORDER BY ParentID, SORT
                              SELECT * FROM MDM_PROCOMMONPARAM WHERE FLAG<>{1} AND (PROJECTTYPEID={0} OR PROJECTTYPEID IS NULL) ORDER BY SORT", "projectTypeID", "deleteFlag");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectTypeID", DbType.String, projectTypeID);
            // The flag value 2 is bound with DbType.String, so FLAG is compared with the text form
            // of 2.
            AppConfig.PortalDataBase.AddInParameter(cmd, "deleteFlag", DbType.String, 2);
            using (ds)
            {
                // The names "projectAttribute" and "attributeSource" are assigned to the two
                // result sets in query order.
                AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "projectAttribute", "attributeSource" });
                return ds;
            }

        }

        /// <summary>
        /// 根据项目类型获取
        /// </summary>
        /// <param name="projectTypeID"></param>
        /// <returns></returns>
        public DataTable GetProjectAttributeByProTypeID(string projectTypeID)
        {
            // Unlike GetProjectAttributeByTypeID, this applies no FLAG filter, so rows with FLAG 2
            // are returned too.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MDM_PARAMPROATTRIBUTE WHERE PROJECTTYPEID={0}","projectTypeID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectTypeID", DbType.String, projectTypeID);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }


        #endregion


        #region   删除项目特性

        /// <summary>
        ///根据项目特性ID,删除项目特性
        /// </summary>
        public void DeleteByAttributeID()
        {
            // Deletes the single attribute row whose key equals ParamProAttributeID.
            SqlHelper.DeleteBySingleField("MDM_PARAMPROATTRIBUTE", "PARAMPROATTRIBUTEID", ParamProAttributeID);
        }

        #endregion

        #region 业务对象

        /// <summary>
        /// 获取业务数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            // Same quote-doubling literal pattern as MidMarketProject.GetBusinessObjectData; a
            // null ID is treated as an empty string.
            dict.Add("MDM_PARAMPROATTRIBUTE", String.Format(@"
                                               SELECT * FROM MDM_PARAMPROATTRIBUTE 
                                               WHERE PARAMPROATTRIBUTEID='{0}'", (this.ParamProAttributeID ?? string.Empty).Replace("'", "''")));

            return dict;
        }
        #endregion
    }
}
