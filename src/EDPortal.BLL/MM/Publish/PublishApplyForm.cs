/*
 * Maps the file-send approval form onto MM_Publish_ApplyForm and adds the queries that read and
 * delete its detail rows. The detail lookups each bind one id under a named parameter, run on
 * AppConfig.PortalDataBase and return the first result table, ordered by CreateDate. The three
 * business-object methods each return a one-entry dictionary from a table name to a SELECT for one
 * record, all keyed by ApplyFormId, so that property also serves as the add-copy form id and the
 * report-send form id. ApplyFormId is the only property the methods read; the rest are plain
 * mapped columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EDPortal.DAL;
using Belbeto.SqlDialect;
using Belbeto.Framework;

namespace EDPortal.BLL.MM.Publish
{ 
    /// <summary>
    ///文件发送审批单
    /// </summary>
    [Table("MM_Publish_ApplyForm")]
    public class PublishApplyForm : BaseEntity, IBizObj,IObj
    {
        /// <summary>
        /// Primary key of the form, and the id inlined into the SQL built by the business-object
        /// methods below.
        /// </summary>
        [Key]
        public string ApplyFormId { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string SendCode { get; set; }
        /// <summary>
        /// 业主名称
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public string CustomerId { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectId { get; set; }
        /// <summary>
        /// 项目编码
        /// </summary>
        public string ProjectCode{ get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 阶段
        /// </summary>
        public string Phase { get; set; }
        /// <summary>
        /// 阶段ID
        /// </summary>
        public string PhaseId { get; set; }
        /// <summary>
        /// 合同编码
        /// </summary>
        public string ContractCode { get; set; }
        /// <summary>
        /// 合同名称
        /// </summary>
        public string ContractName { get; set; }

        /// <summary>
        /// 申请部门
        /// </summary>
        public string applyDept { get; set; }
        /// <summary>
        /// 申请部门ID
        /// </summary>
        public string applyDepttId { get; set; }
        /// <summary>
        /// 申请人
        /// </summary>
        public string applyPeople { get; set; }
        /// <summary>
        /// 申请人ID
        /// </summary>
        public string applyPeopleId { get; set; }
        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime applyDate { get; set; }
        /// <summary>
        /// Request备注
        /// </summary>
        public string Request { get; set; }
        /// <summary>
        /// 加A2/拷贝A2
        /// </summary>
        public int A02 { get; set; }
        /// <summary>
        /// 加A1/拷贝A1
        /// </summary>
        public int A01 { get; set; }
        /// <summary>
        /// 带A0版数量
        /// </summary>
        public int A0 { get; set; }
        /// <summary>
        /// 带A1版数量
        /// </summary>
        public int A1 { get; set; }
        /// <summary>
        /// 带A2版数量
        /// </summary>
        public int A2 { get; set; }
        /// <summary>
        /// 带A3版数量
        /// </summary>
        public int A3 { get; set; }
        /// <summary>
        /// 其他(光盘等个数)
        /// </summary>
        public int OtherNum { get; set; }
        /// <summary>
        /// 带A4版数量
        /// </summary>
        public int A4 { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 扩展属性
        /// </summary>
        public string ExtendedAttribute { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 扩展属性
        /// </summary>
        public string Ext { get; set; }

        /// <summary>
        /// 是否加计发加蓝
        /// </summary>
        public string PublishType { get; set; }
        /// <summary>
        /// 查询
        /// </summary>
        public DataTable GetPublishApplyFormDetailById(string applyFormID)
        {
            // Lists the form's detail rows oldest first by CreateDate;
            // GetPublishApplyFormDetailByIds returns the same rows newest first.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MM_Publish_ApplyFormDetail WHERE ApplyFormId={0}     ORDER BY  CreateDate ", "applyFormID");
            var dbcommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbcommand, "applyFormID", DbType.String, applyFormID);
            DataTable ds = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbcommand).Tables[0];
            return ds;
        }
         /// <summary>
        /// 查询
        /// </summary>
        public DataTable GetPublishApplyFormDetailByIds(string applyFormID)
        {
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MM_Publish_ApplyFormDetail WHERE ApplyFormId={0}     ORDER BY  CreateDate  desc", "applyFormID");
            var dbcommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbcommand, "applyFormID", DbType.String, applyFormID);
            DataTable  data = AppConfig.PortalDataBase.ExecuteDataSet(dbcommand).Tables[0];
            return data;
        }

        /// <summary>
        /// 查询文件信息
        /// </summary>
        public DataTable GetPublishApplyDetailById(string projectId, string contractId, string type)
        {
            // Filters are optional: each argument that is neither null nor empty adds one AND
            // clause here and one parameter below, and an empty one removes its filter, so with
            // all three empty every detail of a form with Flag 1 comes back.
            string whereSql = string.Empty;
            if (!string.IsNullOrEmpty(projectId))
            {
                whereSql += SqlDialectFactory.DBDialectInstance.FormatSql(" and  B.ProjectId={0}", "projectId");
            }
            if (!string.IsNullOrEmpty(contractId))
            {
                whereSql += SqlDialectFactory.DBDialectInstance.FormatSql(" and  B.ContractId={0}", "contractId");
            }
            if (!string.IsNullOrEmpty(type))
            {
                // type is matched against B.ApplyType under the parameter name applyType, not
                // type; the name here and in AddInParameter below must stay the same.
                whereSql += SqlDialectFactory.DBDialectInstance.FormatSql(" and  B.ApplyType={0}", "applyType");
            }

            // B is a derived table exposing only ProjectId, ContractId, ApplyFormId, ApplyType and
            // Flag, so the unqualified file and count columns and CreateDate in ORDER BY come from
            // the detail table A. For projectId P1 and type 2 with no contract, whereSql holds one
            // clause on B.ProjectId and one on B.ApplyType, and two parameters are bound.
            string mySQL = string.Format(@"SELECT ApplyFormDetailId,[FileCode],[FileName],SendNum,SaveNum,SumNum,B.ProjectId,B.ContractId,B.ApplyType FROM MM_Publish_ApplyFormDetail  AS A
                                            INNER JOIN (SELECT ProjectId,ContractId,ApplyFormId,ApplyType,Flag FROM MM_Publish_ApplyForm ) AS B on A.ApplyFormId=B.ApplyFormId
                                            WHERE 1=1 and B.Flag=1  {0}     ORDER BY  CreateDate  desc", whereSql);
            var dbcommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            // These checks repeat the ones above; changing one side without the other leaves a
            // placeholder without a value or a value without a placeholder.
            if (!string.IsNullOrEmpty(projectId))
            {
                AppConfig.PortalDataBase.AddInParameter(dbcommand, "projectId", DbType.String, projectId);
            }
            if (!string.IsNullOrEmpty(contractId))
            {
                AppConfig.PortalDataBase.AddInParameter(dbcommand, "contractId", DbType.String, contractId);
            }
            if (!string.IsNullOrEmpty(type))
            {
                AppConfig.PortalDataBase.AddInParameter(dbcommand, "applyType", DbType.String, type);
            }
            DataTable data = AppConfig.PortalDataBase.ExecuteDataSet(dbcommand).Tables[0];
            return data;
        }

         /// <summary>
        /// 附加文件
        /// </summary>
        public DataTable GetAddCopyPublishFormDetailByIds(string applyFormID)
        {

            // Reads the add-copy detail rows, whose form key is ApplyAddCopyFormId, newest first.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MM_Publish_ApplyAddCopyFormDetail WHERE ApplyAddCopyFormId={0}     ORDER BY  CreateDate  desc", "applyFormID");
            var dbcommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbcommand, "applyFormID", DbType.String, applyFormID);
            DataTable data = AppConfig.PortalDataBase.ExecuteDataSet(dbcommand).Tables[0];
            return data;
        }

           /// <summary>
        /// 附加报送文件
        /// </summary>
        public DataTable GetReportSendByIds(string applyFormID)
        {

            // Same for report-send detail rows keyed by ApplyReportSendFormId.
            string mySQL = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MM_Publish_ApplyReportSendFormDetail WHERE ApplyReportSendFormId={0}     ORDER BY  CreateDate  desc", "applyFormID");
            var dbcommand = AppConfig.PortalDataBase.GetSqlStringCommand(mySQL);
            AppConfig.PortalDataBase.AddInParameter(dbcommand, "applyFormID", DbType.String, applyFormID);
            DataTable data =  Belbeto.SqlDialect.DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbcommand).Tables[0];
            return data;
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void DeleteByAttributeID(string applyFormDetailId)
        {
            // Deletes a single MM_Publish_ApplyFormDetail row, matched on ApplyFormDetailId,
            // through SqlHelper.
            SqlHelper.DeleteBySingleField("MM_Publish_ApplyFormDetail", "ApplyFormDetailId", applyFormDetailId);
        }


        #region 业务对象

        /// <summary>
        /// The record query is built as text, so the id is quoted by hand: a null id becomes empty
        /// and each single quote is doubled, so O'K yields WHERE ApplyFormID='O''K'.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MM_Publish_ApplyForm",
                       string.Format(@"
                                               SELECT * FROM MM_Publish_ApplyForm 
                                               WHERE ApplyFormID='{0}'", (this.ApplyFormId ?? string.Empty).Replace("'", "''"))); 
            return dic;
        }
        /// <summary>
        /// Same shape, but selects from MM_Publish_ApplyAddCopyForm where ApplyAddCopyFormId equals
        /// this ApplyFormId.
        /// </summary>
        public Dictionary<string, string> GetAddBusinessObjectData()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MM_Publish_ApplyAddCopyForm",
                       string.Format(@"
                                               SELECT * FROM MM_Publish_ApplyAddCopyForm 
                                               WHERE ApplyAddCopyFormId='{0}'", (this.ApplyFormId ?? string.Empty).Replace("'", "''")));
            return dic;
        }
        /// <summary>
        /// Same again for MM_Publish_ApplyReportSendForm, keyed by ApplyReportSendFormId.
        /// </summary>
        public Dictionary<string, string> GetReportSendBusinessObjectData()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MM_Publish_ApplyReportSendForm",
                       string.Format(@"
                                               SELECT * FROM MM_Publish_ApplyReportSendForm 
                                               WHERE ApplyReportSendFormId='{0}'", (this.ApplyFormId ?? string.Empty).Replace("'", "''")));
            return dic;
        }

        #endregion

    }

}
