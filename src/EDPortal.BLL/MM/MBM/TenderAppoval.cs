/*
 * Reads and updates the data around one tender approval form, identified by the InvisibleAssetId
 * property; the methods that filter by that id need it set before they are called. Each
 * parameterised query passes its parameter names to FormatSql in placeholder order. It then binds
 * values under the same names with AddInParameter on a command from PortalDataBase. Lookups return
 * the first result table or a scalar turned into a string, and attachment rows in
 * PortalFileStorage are removed through SqlHelper.DeleteBySingleField.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Belbeto.SqlDialect;
using static AppConfig;

namespace EDPortal.BLL.MM.MBM
{
    public class TenderAppoval
    {
        public string InvisibleAssetId
        {
            get;
            set;
        }

        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Maps the table name to a select of this form's row; the id is written in as a quoted
            // literal with single quotes doubled, and a null id is treated as empty.
            dictionary.Add("MBM_TENDERAPPROVALFORM", string.Format(@"SELECT * FROM MBM_TENDERAPPROVALFORM 
                                         WHERE INVISIBLEASSETID='{0}'", (this.InvisibleAssetId ?? string.Empty).Replace("'", "''")));
            return dictionary;
        }

        //获取编号
        public string GetMaxCode(string year, string applyType)
        {
            // Next three-digit serial: among rows whose characters 7 to 10 equal year, FLAG is not
            // 2, INVISIBLEASSETNAME equals applyType and which are not this form, the last three
            // characters of the highest code are added to 1000001 and the last three digits kept.
            // Example: highest code ends in 042, 1000001 + 42 = 1000043, result 043. With no match
            // MAX is NULL, ISNULL gives 0 and the result is 001. An aggregate without GROUP BY
            // always returns one row.
            string maxCode = @"SELECT RIGHT(1000001+ISNULL(RIGHT(MAX(PURCHASECODE),3),0),3)
                              FROM MBM_TENDERAPPROVALFORM 
                              WHERE SUBSTRING(PURCHASECODE,7,4)={0} AND FLAG<>{1} AND INVISIBLEASSETNAME={2}
                              AND INVISIBLEASSETID<>{3}";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(maxCode,"year","flagDelete","name","INVISIBLEASSETID");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(cmd, "year", DbType.String, year);
            PortalDataBase.AddInParameter(cmd, "flagDelete", DbType.Int16, 2);
            PortalDataBase.AddInParameter(cmd, "name", DbType.String, applyType);
            PortalDataBase.AddInParameter(cmd, "INVISIBLEASSETID", DbType.String, InvisibleAssetId);

            return PortalDataBase.ExecuteScalar(cmd).ToString();
        }

        //获取所有成员
        public DataTable GetMember(int isLeader)
        {
            // Members flagged 2 are left out; MEMBERID comes back under the column name USERID.
            string sql = @"SELECT MEMBERID AS USERID FROM MBM_LEADINGGROUPMEMBERS WHERE ISLEADER={0} AND FLAG<>2";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql,"ISLEADER");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(cmd, "ISLEADER", DbType.Int32, isLeader);
            return PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
        //获取所有附件文件
        public DataTable GetAllFile()
        {
            // Attachments are the rows whose FileSourceId equals this form's InvisibleAssetId.
            string sql = @"SELECT * FROM PortalFileStorage WHERE FileSourceId={0}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "InvisibleAssetId");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(cmd, "InvisibleAssetId", DbType.String, InvisibleAssetId);
            return PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 领导小组成员
        /// </summary>
        /// <returns></returns>
        public DataTable GetMembers()
        {
            // Lists id, code and name of every member not flagged 2, leaders and others alike; no
            // parameter is bound.
            string sql = @"SELECT MEMBERID,MEMBERCODE,MEMBERNAME FROM MBM_LEADINGGROUPMEMBERS WHERE FLAG<>2";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "ISLEADER");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            return PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
        //根据申请编号获取采购内容
        public string GetPurchaseContent(string purchaseId)
        {
            // Reads the purchase content of the apply form with this APPLYID and returns it as a
            // string.
            string purchaseContent = @"SELECT PURCHASECONTENT FROM MBM_PURCHASEAPPLYORBGFORM WHERE APPLYID={0}";
            purchaseContent = SqlDialectFactory.DBDialectInstance.FormatSql(purchaseContent, "APPLYID");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(purchaseContent);
            PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, purchaseId);

            return PortalDataBase.ExecuteScalar(cmd).ToString();
        }
        /// <summary>
        /// 删除单个附件
        /// </summary>
        public void DeleteSingleFile(string id)
        {
            // Removes one attachment row by its FileId.
            SqlHelper.DeleteBySingleField("PortalFileStorage", "FileId", id);
        }
        //删除附件
        public void DeleteFile()
        {
            // Removes every attachment row whose FileSourceId is this form's InvisibleAssetId.
            SqlHelper.DeleteBySingleField("PortalFileStorage", "FileSourceId", this.InvisibleAssetId);
        }
        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="id"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        public void UpdateData(string xml, string id, string code, string name)
        {
            // Writes reviewer XML, id, code and name onto the row for the current
            // InvisibleAssetId; the five names given to FormatSql follow placeholders {0} to {4}.
            string sql = @"UPDATE MBM_TENDERAPPROVALFORM SET REVIEWPERSONXML={0},REVIEWPERSONID={1},REVIEWPERSONCODE={2},REVIEWPERSONNAME={3}
                                                                            WHERE INVISIBLEASSETID={4}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "REVIEWPERSONXML", "REVIEWPERSONID", "REVIEWPERSONCODE", "REVIEWPERSONNAME", "INVISIBLEASSETID");
            DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(cmd, "REVIEWPERSONXML", DbType.String, xml);
            PortalDataBase.AddInParameter(cmd, "REVIEWPERSONID", DbType.String, id);
            PortalDataBase.AddInParameter(cmd, "REVIEWPERSONCODE", DbType.String, code);
            PortalDataBase.AddInParameter(cmd, "REVIEWPERSONNAME", DbType.String, name);
            PortalDataBase.AddInParameter(cmd, "INVISIBLEASSETID", DbType.String, InvisibleAssetId);
            PortalDataBase.ExecuteScopeNonQuery(cmd);
        }
    }
}
