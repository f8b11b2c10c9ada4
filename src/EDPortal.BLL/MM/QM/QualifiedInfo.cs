/*
 * Business object for qualification records, keyed by BaseId, that builds per-table record queries
 * and lists company qualifications. The three business-object methods each return a one-entry
 * dictionary from a table name to a SELECT of the row whose id equals BaseId, for company
 * qualifications, personal qualifications and qualification borrow forms. The two list methods
 * read MQM_CompanyQualifiedEntity and leave out rows whose FLAG is 2.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Framework;
using Belbeto.Portal;
using System.Data;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.QM
{
    public class QualifiedInfo : BaseEntity, IBizObj, IObj
    {
        [Belbeto.Framework.Key]
        public string BaseId { get; set; }

        #region 业务对象

        public Dictionary<string, string> GetCompanyQualifiedBussinessObjectData()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // BaseId is inlined as text: null becomes empty and each single quote is doubled, as
            // in the other two methods.
            dic.Add("MQM_CompanyQualifiedEntity", string.Format("SELECT  * FROM MQM_CompanyQualifiedEntity WHERE CompanyQualifiedEntityId='{0}'", (this.BaseId ?? string.Empty).Replace("'", "''")));
            return dic;
        }

        public Dictionary<string, string> GetPersonalQualifiedBussinessObjectData()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MQM_PersonalQualifiedEntity", string.Format("SELECT  * FROM MQM_PersonalQualifiedEntity WHERE PersonalQualifiedEntityId='{0}'", (this.BaseId ?? string.Empty).Replace("'", "''")));
            return dic;
        }

        public Dictionary<string, string> GetQualifiedBorrowBussinessObjectData()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MBM_QualifiedBorrowForm", string.Format("SELECT  * FROM MBM_QualifiedBorrowForm WHERE QualifiedBorrowFormId='{0}'", (this.BaseId ?? string.Empty).Replace("'", "''")));
            return dic;
        }


        #endregion


        /// <summary>
        /// 获取公司资质信息列表
        /// </summary>
        /// <param name="whereStr">查询条件</param>
        /// <returns>公司资质数据表</returns>
        public DataTable GetCompanyQualifiedData(string whereStr)
        {
            // FLAG is compared with the deleteFlag parameter, bound to 2 as a string, so rows
            // flagged 2 are left out; rows with a null FLAG are dropped too, since null <> 2 is
            // not true.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MQM_CompanyQualifiedEntity WHERE   FLAG<>{0} " + whereStr, "deleteFlag");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "deleteFlag", DbType.String, 2);

            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbCommand).Tables[0];
        }

        /// <summary>
        /// 获取公司资质信息列表
        /// </summary>
        /// <param name="whereStr">查询条件</param>
        /// <returns>公司资质数据表</returns>
        public DataTable GetCompanyQualifiedSelectData(string whereStr)
        {
            // Same filter, but only the seven listed columns are returned.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT CompanyQualifiedEntityId,QualifiedName,QualifiedCode,QualifiedGrade,SignUnit,ExpiryStartDate,ExpiryEndDate FROM MQM_CompanyQualifiedEntity WHERE   FLAG<>{0} " + whereStr, "deleteFlag");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "deleteFlag", DbType.String, 2);

            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbCommand).Tables[0];
        }
    }
}
