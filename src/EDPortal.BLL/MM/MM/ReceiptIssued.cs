/*
 * ReceiptIssued models a receipt and issued-letter record in FM_RECEIPTISSUED and reads it back as
 * DataTables. The list returns FLAG=1 rows filtered by a caller-supplied fragment, newest payment
 * time first. The detail returns the FLAG=0 row for one ID, and InitBussinessObjectData maps the
 * table name to a SELECT for that record. The shown methods take their inputs as arguments and
 * neither read nor fill the properties.
 */
using System;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;
using System.Text;
using System.Collections.Generic;

namespace EDPortal.BLL.MM.MM
{
    /// <summary>
    /// 收发函类
    /// 时间：2014年8月22日
    /// </summary>
    public class ReceiptIssued
    {
        #region -- Properties --

        /// <summary>
        /// 收发函ID
        /// </summary>
        public string ReceiptIssuedID { get; set; }

        /// <summary>
        /// 申请部门ID
        /// </summary>
        public string ApplyDeptID { get; set; }

        /// <summary>
        /// 申请部门名
        /// </summary>
        public string ApplyDeptName { get; set; }

        /// <summary>
        /// 申请人ID
        /// </summary>
        public string ApplyUserID { get; set; }

        /// <summary>
        /// 申请人名
        /// </summary>
        public string ApplyUserName { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime ApplyDate { get; set; }

        /// <summary>
        /// 缴费日
        /// </summary>
        public DateTime PayMentTime { get; set; }

        /// <summary>
        /// 小写缴款额度
        /// </summary>
        public decimal SmallPayMent { get; set; }

        /// <summary>
        /// 大写缴款额度
        /// </summary>
        public string LargePayMent { get; set; }

        /// <summary>
        /// 应收原因
        /// </summary>
        public string ReceivableReason { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string ReceiptCode { get; set; }
        #endregion

        #region -- Constructor --

        /// <summary>
        /// ReceiptIssued
        /// </summary>
        public ReceiptIssued() { }

        /// <summary>
        /// ReceiptIssued
        /// </summary>
        /// <param name="strReceiptIssuedID">收发函ID</param>
        public ReceiptIssued(string strReceiptIssuedID)
        {
            // Only the ID is set; the DateTime properties stay at DateTime.MinValue and the amount
            // at 0.
            ReceiptIssuedID = strReceiptIssuedID;
        }

        #endregion

        #region -- Methods --

        /// <summary>
        /// 获取收发函列表
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns></returns>
        public DataTable GetReceiptIssuedList(string condition)
        {
            StringBuilder strBuilder = new StringBuilder();
            // RECEIVABLESTYPEID codes 1 to 5 are shown as cash, wire transfer, cheque, bank
            // acceptance bill and commercial acceptance bill, under the same column name. Any
            // other value gives NULL.
            strBuilder.Append("SELECT \r\n" +
                                   "CASE RECEIVABLESTYPEID WHEN 1 THEN '现金' WHEN 2 THEN '电汇' WHEN 3 THEN '支票' \r\n" +
                                   "WHEN 4 THEN '银行承兑汇票' WHEN 5 THEN '商业承兑汇票' END RECEIVABLESTYPEID,\r\n" +
                                   "DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId,\r\n" +
                                   "DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,\r\n" +
                                   "RECEIPTCODE,APPLYUSERNAME,APPLYDEPTNAME,PAYMENTTIME,\r\n" +
                                   "LARGEPAYMENT,SMALLPAYMENT,RECEIVABLEREASON ,RECEIPTISSUEDID\r\n" +
                            "FROM FM_RECEIPTISSUED \r\n" +
                            "WHERE FLAG=1");
            // The fragment follows FLAG=1 directly and must start with AND. The ORDER BY below
            // brings its own leading space.
            strBuilder.Append(condition);
            // Rows are sorted by payment time, latest first.
            strBuilder.Append(" ORDER BY PAYMENTTIME DESC");

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strBuilder.ToString()).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取收发函详细信息
        /// </summary>
        /// <param name="formbzid">收发函Id</param>
        /// <returns></returns>
        public DataTable GetReceitIssuedDetail(string formbzid)
        {
            // After string.Format the text reads RECEIPTISSUEDID={0} AND FLAG=0, leaving {0} for
            // FormatSql. The method therefore returns the FLAG=0 record, not the FLAG=1 rows the
            // list shows.
            string sql = string.Format(
                                 @" SELECT * FROM FM_RECEIPTISSUED WHERE RECEIPTISSUEDID={{0}} AND FLAG={0}", 0);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "RECEIPTISSUEDID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            // The ID is bound as a string parameter under the name given to FormatSql, so no quote
            // escaping is needed.
            AppConfig.PortalDataBase.AddInParameter(cmd, "RECEIPTISSUEDID", DbType.String, formbzid);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 收发函初始化业务数据集
        /// </summary>
        /// <param name="bzid"></param>
        /// <returns></returns>
        public Dictionary<string, string> InitBussinessObjectData(string bzid)
        {
            string mark = "FM_RECEIPTISSUED";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // A null ID becomes an empty literal and single quotes are doubled before the value is
            // placed in the statement.
            dic.Add((mark), string.Format("SELECT * FROM FM_RECEIPTISSUED WHERE RECEIPTISSUEDID='{0}'", (bzid ?? string.Empty).Replace("'", "''")));//保存收发函申请单
            return dic;
        }
        #endregion
    }
}
