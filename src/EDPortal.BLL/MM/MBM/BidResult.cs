/*
 * Maps a bid result record, keyed by BidResultEntityId, reads its notice attachments in
 * MBM_BIDNOTICES and its result detail rows in MBM_BIDRESULTPROJECT, and copies results onto
 * market project rows in MDM_MARKETPROJECTENTITY. UpdateTenderResult reads the current result's
 * detail rows and loads the market project table through GetTargetResult. It then matches the two
 * by market project id and saves the edited table in one UpdateDataSet call. It reuses
 * MarketProjectId, MarketProjectCode, MarketProjectName, TenderResult and LastModifyDate as
 * per-row working values, so after it runs they hold the last detail row it processed.
 * GetBidResultInfo separately finds the newest flagged result for a plan adjustment and market
 * project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Belbeto.Portal;
using Belbeto.Framework;
using Belbeto.Organization.Standard;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 投标结果表
    /// </summary>
    [Table("MBM_BIDRESULTENTITY")]
    public class BidResult : BaseEntity, IBizObj, IObj
    {
        
        /// <summary>
        /// 投标结果实体ID
        /// </summary>
        [Key]
        public string BidResultEntityId { get; set; }


        /// <summary>
        /// 市场项目ID
        /// </summary>
        public string MarketProjectId
        {
            // UpdateTenderResult overwrites this on each detail row it processes.
            get;
            set;
        }

        /// <summary>
        /// 市场项目编码
        /// </summary>
        public string MarketProjectCode
        {
            get;
            set;
        }

        /// <summary>
        /// 市场项目名称
        /// </summary>
        public string MarketProjectName
        {
            get;
            set;
        }

        /// <summary>
        /// 投标结果 
        /// </summary>
        public string TenderResult { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public string LastModifyDate { get; set; }

        /// <summary>
        /// BO
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            // Returns the table name mapped to SELECT text, not a parameterised command.
            Dictionary<string, string> data = new Dictionary<string, string>();
            // Joins the plan adjustment through OLDBIDPLANFIXCHANGEID for customer, bid number and
            // grid-plan fields, and EPMS_ParamProjectType for the project type name. Both LEFT
            // JOINs keep the result row when nothing matches. The id is inlined with single quotes
            // doubled.
            data.Add("MBM_BIDRESULTENTITY", string.Format(@"SELECT BR.*,BF.CUSTOMERNAME,BF.BIDNUMBER,BF.TENDERCHARACTER,P.ProjectType PROJECTTYPENAME,BF.ISGRIDPLAN FROM MBM_BIDRESULTENTITY  BR
                                                               LEFT JOIN MBM_BIDPLANFIXORCHANGE BF ON BR.OLDBIDPLANFIXCHANGEID=BF.BIDPLANFIXORCHANGEID
                                                               LEFT JOIN EPMS_ParamProjectType P ON BR.PROJECTTYPEID=P.ParamProjectTypeID
                                                               WHERE BIDRESULTENTITYID = '{0}'", (BidResultEntityId ?? string.Empty).Replace("'", "''")));
            return data;
        }

        /// <summary>
        /// 获取项目附件
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectFiles()
        {
            // Lists all notice rows of this result, oldest first, whether or not a stored file
            // exists.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT BIDNOTICESID,BIDRESULTENTITYID,BIDNOTICESNAME,DATARAISEDATE                     
                    FROM MBM_BIDNOTICES
                    WHERE BIDRESULTENTITYID={0} ORDER BY DATARAISEDATE", "BidResultEntityId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidResultEntityId", DbType.String, BidResultEntityId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取项目附件
        /// </summary>
        /// <returns></returns>
        public DataTable GetFiles()
        {
            // The inner join with PortalFileStorage, matching FileSourceId to BIDNOTICESID, drops
            // notices that have no stored file. The stored file name is returned as NAME.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT BIDNOTICESID,BIDRESULTENTITYID,BIDNOTICESNAME,DATARAISEDATE,f.FileName AS NAME,f.FileSourceId
                    FROM MBM_BIDNOTICES,PortalFileStorage f 
                    WHERE BIDNOTICESID=f.FileSourceId AND BIDRESULTENTITYID={0} ORDER BY DATARAISEDATE", "BidResultEntityId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidResultEntityId", DbType.String, BidResultEntityId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 删除项目附件
        /// </summary>
        public void DeleteDataById(string fileId)
        {
            // Both statements share the one bound notice id. They remove the notice row and the
            // PortalFileStorage rows that carry that id as FileSourceId.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                DELETE FROM MBM_BIDNOTICES WHERE BIDNOTICESID={0};
                DELETE FROM PortalFileStorage WHERE FileSourceId={0}",
                 "BIDNOTICESID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BIDNOTICESID", DbType.String, fileId);
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 通过投标表单获取投标结果子表
        /// </summary>
        /// <returns></returns>
        public DataTable GetBidPlanProject()
        {
            // Returns result detail rows with the market project name and code of their tender.
            // The inner join drops rows whose tender is missing.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                  SELECT  R.*,T.MARKETPROJECTNAME,T.MARKETPROJECTCODE
                  FROM MBM_BIDRESULTPROJECT R
                  JOIN MBM_TENDERENTITY T ON R.TENDERENTITYID=T.TENDERENTITYID
                  WHERE BIDRESULTENTITYID={0} ", "BidResultEntityId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidResultEntityId", DbType.String, BidResultEntityId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 通过项目信息获取项目结果
        /// </summary>
        /// <returns></returns>
        public DataTable GetBidResultInfo(string marketProjectID,string biPlanFixChangeID)
        {
            // {0} is the plan adjustment id and {1} the market project id, the reverse of the
            // argument order. Only results with FLAG=1 count. Ordering by CREATEDATE descending
            // with TOP 1 returns the newest result's TENDERRESULT, GAINSUM and CONTRACTSUM, or an
            // empty table if none qualifies.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT TOP 1 TENDERRESULT,GAINSUM,CONTRACTSUM
                               FROM MBM_BIDRESULTPROJECT B
                               LEFT JOIN MBM_BIDRESULTENTITY F ON B.BIDRESULTENTITYID=F.BIDRESULTENTITYID
                               WHERE F.OLDBIDPLANFIXCHANGEID={0} AND B.MARKETPROJECTID={1} AND F.FLAG=1
                               ORDER BY F.CREATEDATE DESC", "oldBidPlanFixChangeID", "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "oldBidPlanFixChangeID", DbType.String, biPlanFixChangeID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, marketProjectID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        #region 更新中标结果至市场项目
        /// <summary>
        /// 更新中标结果至市场项目
        /// </summary>
        public void UpdateTenderResult()
        {
            // Selects this result's detail rows whose TENDERRESULT is '0', taking the parent's
            // LASTMODIFYDATE as WINDATE. The columns are aliased to ID, CODE, NAME and WINDATE for
            // the loop below.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
            SELECT P.MARKETPROJECTID AS ID,P.MARKETPROJECTCODE AS CODE,P.MARKETPROJECTNAME AS NAME,P.TENDERRESULT AS TENDERRESULT,B.LASTMODIFYDATE AS WINDATE 
            FROM MBM_BIDRESULTPROJECT P,MBM_BIDRESULTENTITY AS B 
            WHERE P.BIDRESULTENTITYID=B.BIDRESULTENTITYID AND P.TENDERRESULT='0' AND B.BIDRESULTENTITYID={0}", "BidResultEntityId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidResultEntityId", DbType.String, BidResultEntityId);
            using (DataTable bidProjectTable = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                // Loads the whole market project table so matching rows can be edited in memory
                // and saved back together.
                using (DataTable marketProjectTable = GetTargetResult())
                {
                    // If there are no qualifying detail rows or the market table is empty, nothing
                    // is written.
                    if (bidProjectTable.Rows.Count > 0 && marketProjectTable.Rows.Count > 0)
                    {
                        foreach (DataRow bidRow in bidProjectTable.Rows)
                        {
                            // Each detail row is staged in the instance properties before it is
                            // copied, so the properties end up holding the last row even when that
                            // row found no market match.
                            MarketProjectId = bidRow["ID"].ToString();
                            MarketProjectCode = bidRow["CODE"].ToString();
                            MarketProjectName = bidRow["NAME"].ToString();
                            TenderResult = bidRow["TENDERRESULT"].ToString();
                            LastModifyDate = bidRow["WINDATE"].ToString();//市场项目中并未存储中标日期，中标日期来源于投标结果表中

                            // DataTable.Select finds the market row by its quoted id. A detail row
                            // with no matching market project is skipped. For example, with detail
                            // rows for A and B and only A in the market table, only A's row
                            // changes.
                            DataRow[] marketPlanRows = marketProjectTable.Select(string.Format("MARKETPROJECTID='{0}'", MarketProjectId));
                            if (marketPlanRows.Length > 0)
                            {
                                marketPlanRows[0]["MARKETPROJECTCODE"] = MarketProjectCode;
                                marketPlanRows[0]["MARKETPROJECTNAME"] = MarketProjectName;
                                marketPlanRows[0]["TENDERRESULT"] = TenderResult;
                                marketPlanRows[0]["WINDATE"] = LastModifyDate;
                                // Writes back the same id the row was matched on, so the key value
                                // stays the same.
                                marketPlanRows[0]["MARKETPROJECTID"] = MarketProjectId;
                            }
                        }
                        // A single UpdateDataSet call after the loop saves the edited market table
                        // to MDM_MARKETPROJECTENTITY. No transaction is passed.
                        AppConfig.PortalDataBase.UpdateDataSet(marketProjectTable.DataSet, "MDM_MARKETPROJECTENTITY", marketProjectTable.TableName);
                    }
                }
            }
        }

        /// <summary>
        /// 获取市场项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTargetResult()
        {
            // There is no WHERE clause, so every market project row is returned; FormatSql gets no
            // parameter names.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MDM_MARKETPROJECTENTITY ");

            // Runs the text without parameters and returns the first result table.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }
        #endregion
    }
}
