/*
 * Holds one plan-adjustment record, keyed by BidPlanFixOrChangeId, and reads and writes
 * MBM_BIDPLANFIXORCHANGE and its attachment rows in MBM_BIDFILEDETAIL through
 * AppConfig.PortalDataBase. The id property is the state the methods share: every query except
 * DeleteFileByFileId filters on it, so it must be set before those calls. Update also needs the
 * other properties filled in first, because it writes all of them back over the stored row.
 * GetRelFileByFileSourceId narrows GetRelFileByBid by passing it an extra condition.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 计划调整表
    /// </summary>
    public class BidPlanFixOrChange
    {
        /// <summary>
        /// Key of the record. InitBusinessObjectData, DeleteBidByFlowID, GetRelFileByBid and Update
        /// all filter on it, so set it before calling any of them.
        /// </summary>
        public string BidPlanFixOrChangeId { get; set; }

        /// <summary>
        /// 标书编号
        /// </summary>
        public string BidNumber { get; set; }

        /// <summary>
        /// 业主地址
        /// </summary>
        public string CustomerAddress { get; set; }

        /// <summary>
        /// 招标联系人 
        /// </summary>
        public string ContactManId { get; set; }

       /// <summary>
       /// 联系人名称
       /// </summary>
        public string ContactManName { get; set; }

        /// <summary>
        /// 联系人电话
        /// </summary>
        public string ContactManPhone { get; set; }

        /// <summary>
        /// 组织投标形式 
        /// </summary>
        public string BidNum { get; set; }

        /// <summary>
        /// 标段数量
        /// </summary>
        public string PackageNumber { get; set; }
        
        /// <summary>
        /// 规模等级
        /// </summary>
        public string ScaleRank { get; set; }

        /// <summary>
        /// 单位工程数量 
        /// </summary>
        public string ProjectItemCount { get; set; }

        /// <summary>
        /// 总包方式  
        /// </summary>
        public string BuildType { get; set; }

        /// <summary>
        /// 标段性质  
        /// </summary>
        public string TenderCharacter { get; set; }

        /// <summary>
        /// 商务标提交方式 
        /// </summary>
        public string BusinessDocSubmit { get; set; }

        /// <summary>
        /// 技术标提交方式 
        /// </summary>
        public string TechnologyDocSubmit { get; set; }

        /// <summary>
        /// 投标文件装订方式 
        /// </summary>
        public string BiddingDocSubmit { get; set; }

        /// <summary>
        /// 投标文件提交地点 
        /// </summary>
        public string TbbidSubmitPlace { get; set; }

        /// <summary>
        /// 是否评审合并 
        /// </summary>
        public string IsCompetition { get; set; }

        /// <summary>
        /// 拼标日期  
        /// </summary>
        public string SplicingDatetime { get; set; }

        /// <summary>
        /// 开始计划日期
        /// </summary>
        public string StartBidDay { get; set; }

        /// <summary>
        /// 投标保证金额 
        /// </summary>
        public string BailSum { get; set; }

        /// <summary>
        /// 履约保证金额
        /// </summary>
        public string BidSecuritySumit { get; set; }

        /// <summary>
        /// 项目计划表BO
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> InitBusinessObjectData()
        {
            // Returns a single entry that maps the table name to ready SELECT text; it does not
            // return a parameterised command.
            Dictionary<string, string> data = new Dictionary<string, string>();
            // The id is inlined as a quoted literal. A null id becomes an empty string and each
            // single quote is doubled, so an id a'b yields WHERE BIDPLANFIXORCHANGEID='a''b'.
            data.Add("MBM_BIDPLANFIXORCHANGE", string.Format("SELECT * FROM MBM_BIDPLANFIXORCHANGE WHERE BIDPLANFIXORCHANGEID='{0}'", (BidPlanFixOrChangeId ?? string.Empty).Replace("'", "''")));
            return data;
        }

        /// <summary>
        /// 删除项目计划信息
        /// </summary>
        public void DeleteBidByFlowID()
        {
            // Both DELETE statements run in one command and share the single {0} parameter. The
            // attachment rows in MBM_BIDFILEDETAIL are removed first, then the plan row itself.
            string sql = @" DELETE FROM MBM_BIDFILEDETAIL WHERE BIDPLANFIXORCHANGEID={0}
                                      DELETE FROM MBM_BIDPLANFIXORCHANGE WHERE BIDPLANFIXORCHANGEID={0}";
            // FormatSql turns each {0} into a placeholder for the parameter named "Id". That name
            // must match the one bound two lines below.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "Id");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "Id", System.Data.DbType.String, BidPlanFixOrChangeId);
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 删除项目计划附件信息
        /// </summary>
        public void DeleteFileByFileId(string fielID)
        {
            // Removes one attachment row chosen by its FILEDETAILID; BidPlanFixOrChangeId plays no
            // part here.
            SqlHelper.DeleteBySingleField("MBM_BIDFILEDETAIL", "FILEDETAILID", fielID);
        }

        /// <summary>
        /// 通过附件ID 获取关联文件信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetRelFileByFileSourceId(string fileSourceId)
        {
            // Wraps the file source id as a quoted literal with doubled single quotes and hands it
            // to GetRelFileByBid as an extra AND clause. Only rows of this plan that also carry
            // that FILESOURCEID come back.
            return GetRelFileByBid(string.Format(" AND FILESOURCEID='{0}'", (fileSourceId ?? string.Empty).Replace("'", "''")));
        }

        /// <summary>
        /// 关联文件表信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetRelFileByBid(string condition)
        {
            // The condition text is appended as-is after the WHERE clause, so it must begin with
            // AND, OR or ORDER BY. An empty string returns every attachment row of the plan. The
            // trailing space keeps appended text from running into the placeholder.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MBM_BIDFILEDETAIL WHERE BIDPLANFIXORCHANGEID={0} ", "BidPlanFixOrChangeId");
            sql += condition;
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidPlanFixOrChangeId", System.Data.DbType.String, BidPlanFixOrChangeId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update(DbTransaction dbTran)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MBM_BIDPLANFIXORCHANGE WHERE BIDPLANFIXORCHANGEID={0}", "BidPlanFixOrChangeId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidPlanFixOrChangeId", System.Data.DbType.String, BidPlanFixOrChangeId);
            // Loads the stored row into a DataTable so it can be edited in memory and written back
            // through UpdateDataSet. If no row matches the id, nothing is written.
            using (DataTable resultTable = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                //修改结果
                if (resultTable.Rows.Count > 0)
                {
                    // Every property except the id overwrites its column, so properties the caller
                    // left unset still replace what was stored.
                    DataRow row = resultTable.Rows[0];
                    row["BIDNUMBER"] = BidNumber;
                    row["CUSTOMERADDRESS"] = CustomerAddress;
                    row["CONTACTMANID"] = ContactManId;
                    row["CONTACTMANNAME"] = ContactManName;
                    row["CONTACTMANPHONE"] = ContactManPhone;
                    row["BIDNUM"] = BidNum;
                    row["PACKAGENUMBER"] = PackageNumber;
                    row["SCALERANK"] = ScaleRank;
                    row["PROJECTITEMCOUNT"] = ProjectItemCount;
                    row["BUILDTYPE"] = BuildType;
                    row["TENDERCHARACTER"] = TenderCharacter;
                    row["BUSINESSDOCSUBMIT"] = BusinessDocSubmit;
                    row["TECHNOLOGYDOCSUBMIT"] = TechnologyDocSubmit;
                    row["BIDDINGDOCSUBMIT"] = BiddingDocSubmit;
                    row["TBBIDSUBMITPLACE"] = TbbidSubmitPlace;
                    row["ISCOMPETITION"] = IsCompetition;
                    row["SPLICINGDATETIME"] = SplicingDatetime;
                    row["STARTBIDDAY"] = StartBidDay;
                    row["BAILSUM"] = BailSum;
                    row["BIDSECURITYSUMIT"] = BidSecuritySumit;
                    // Writes the changed row to MBM_BIDPLANFIXORCHANGE inside the caller's
                    // transaction. Committing or rolling back dbTran is left to the caller.
                    AppConfig.PortalDataBase.UpdateDataSet(resultTable.DataSet, "MBM_BIDPLANFIXORCHANGE", resultTable.TableName, dbTran);
                }
            }
        }
    }
}
