/*
 * Two data holders describe guarantee (保函) applications stored in table FM_HANDLEMARGIN.
 * HandleMargin carries the application fields, and HandleMarginEd repeats them with ApplyDate as a
 * DateTime and adds bank account, date range, margin, state, expiry and recipient fields. Each
 * class has a list query that reads rows with FLAG=1, inserts a caller-supplied condition after
 * that fixed filter, and sorts by application date, newest first. Each class also builds a
 * one-entry dictionary that maps the table name to a SELECT for a single record by ID. Neither
 * class writes to the database, and the methods do not read the instance properties.
 */
using System.Data;
using System.Text;
using System.Collections.Generic;
using Belbeto.Framework;
namespace EDPortal.BLL.MM.MM
{

    /// <summary>
    /// 办理保函申请表
    /// 时间：2014年8月22日
    /// </summary>
    public class HandleMargin
    {
        #region -- Properties --

        /// <summary>
        /// 保函ID
        /// </summary>
        public string HandleMarginID { get; set; }

        /// <summary>
        /// 办理类型（保函）
        /// </summary>
        public string GuaranteeFormID { get; set; }

        /// <summary>
        /// 办理类型id（保函）
        /// </summary>
        public string GuaranteeTypeID { get; set; }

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
        /// 申请人编码
        /// </summary>
        public string ApplyUserCode { get; set; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string ApplyUserName { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public string ApplyDate { get; set; }

        /// <summary>
        /// 申请保函工程
        /// </summary>
        public string GuaranteeProject { get; set; }

        #region -- 保函数额 --

        /// <summary>
        /// 保函数额
        /// </summary>
        public string GuaranteeValue { get; set; }

        /// <summary>
        /// 小写保函数额
        /// </summary>
        public decimal GuaranteeValueSmall { get; set; }

        #endregion

        /// <summary>
        /// 保函的期限
        /// </summary>
        public string GuaranteeTerm { get; set; }

        #region -- 受益人 --

        /// <summary>
        /// 受益人名称
        /// </summary>
        public string BeneficiaryName { get; set; }

        /// <summary>
        /// 受益人地址
        /// </summary>
        public string BeneficiaryAddress { get; set; }

        /// <summary>
        /// 受益人电话
        /// </summary>
        public string BeneficiaryPhone { get; set; }
        #endregion


        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }


        #endregion

        #region -- Constructor --
        /// <summary>
        /// HandleMargin
        /// </summary>
        public HandleMargin()
        {
        }

        /// <summary>
        /// HandleMargin
        /// </summary>
        /// <param name="strHandleMarginID">保函ID</param>
        public HandleMargin(string strHandleMarginID)
        {
            // Only the ID is set here. Every other property keeps its default, null for strings
            // and 0 for GuaranteeValueSmall, until the caller assigns it.
            HandleMarginID = strHandleMarginID;
        }
        #endregion

        #region -- Methods --

        /// <summary>
        /// 获取保函列表
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>保函列表数据集</returns>
        public DataTable GetHandleMarginList(string condition)
        {
            // The statement is assembled as plain text, so the columns listed here are exactly the
            // columns of the returned DataTable.
            StringBuilder strBuilder = new StringBuilder();
            // FId and PId are computed by the database functions F_PORTAL_GETFID and
            // F_PORTAL_GETPID from the EXTENDEDATTRIBUTE column. This list leaves out
            // HANDLEMARGINID, the amount and term columns, and returns GUARANTEETYPEID and
            // GUARANTEEFORMID as raw codes, unlike the labelled list in HandleMarginEd.
            strBuilder.Append(" SELECT DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId,\r\n" +
                                    "DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,\r\n" +
                                    "APPLYUSERNAME,APPLYDEPTNAME,APPLYDATE,GUARANTEEPROJECT,\r\n" +
                                    "GUARANTEETYPEID,GUARANTEEFORMID,BENEFICIARYNAME,BENEFICIARYADDRESS,\r\n" +
                                    "BENEFICIARYPHONE\r\n" +
                             "FROM FM_HANDLEMARGIN\r\n" +
                             "WHERE FLAG=1");
            // The condition goes in verbatim, directly after FLAG=1. It must therefore be a
            // fragment that begins with AND, for example " AND APPLYDEPTID='d1' ". Nothing here
            // quotes or escapes the values inside it.
            strBuilder.Append(condition);
            // Rows come back ordered by APPLYDATE descending, so the newest applications are
            // first.
            strBuilder.Append("ORDER BY APPLYDATE DESC");

            // Tables[0] is the first result set of the DataSet. Here it is the only one, because
            // the text holds a single SELECT.
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strBuilder.ToString()).Tables[0])
            {
                return dt;
            }
        }
        /// <summary>
        /// 初始化保函业务数据集
        /// </summary>
        /// <param name="bzid"></param>
        /// <returns></returns>
        public Dictionary<string, string> InitBusinessObjectData(string bzid)
        {

            // The dictionary key is the table name, and the value is the statement that loads that
            // table's row for this business ID.
            string mark = "FM_HANDLEMARGIN";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // A null ID becomes an empty string, and single quotes are doubled so the value stays
            // inside the literal. For example, a'b is written as 'a''b'.
            dic.Add((mark), string.Format("SELECT *  FROM FM_HANDLEMARGIN WHERE HANDLEMARGINID = '{0}'", (bzid ?? string.Empty).Replace("'", "''")));//保存保函申请单
            // The dictionary always holds exactly one entry.
            return dic;
        }
        #endregion
    }

    /// <summary>
    /// 办理保函说明
    /// 时间：2014年8月22日
    /// </summary>
    public class HandleMarginEd
    {
        #region -- Properties --

        /// <summary>
        /// 保函ID
        /// </summary>
        public string HandleMarginID { get; set; }

        /// <summary>
        /// 办理类型（保函）
        /// </summary>
        public string GuaranteeFormID { get; set; }

        /// <summary>
        /// 办理类型id（保函）
        /// </summary>
        public string GuaranteeTypeID { get; set; }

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
        /// 申请人编码
        /// </summary>
        public string ApplyUserCode { get; set; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string ApplyUserName { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public System.DateTime ApplyDate { get; set; }

        /// <summary>
        /// 申请保函工程
        /// </summary>
        public string GuaranteeProject { get; set; }

        #region -- 保函数额 --

        /// <summary>
        /// 保函数额
        /// </summary>
        public string GuaranteeValue { get; set; }

        /// <summary>
        /// 小写保函数额
        /// </summary>
        public decimal GuaranteeValueSmall { get; set; }

        #endregion

        /// <summary>
        /// 保函的期限
        /// </summary>
        public string GuaranteeTerm { get; set; }

        #region -- 受益人 --

        /// <summary>
        /// 受益人名称
        /// </summary>
        public string BeneficiaryName { get; set; }

        /// <summary>
        /// 受益人地址
        /// </summary>
        public string BeneficiaryAddress { get; set; }

        /// <summary>
        /// 受益人电话
        /// </summary>
        public string BeneficiaryPhone { get; set; }
        #endregion

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        #region 保函说明
        /// <summary>
        /// 开户银行
        /// </summary>
        public string AccountBank { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string BankAccount { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public System.DateTime StartDate { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        public System.DateTime EndDate { get; set; }

        /// <summary>
        /// 保证金比例
        /// </summary>
        public string MarginScale { get; set; }

        /// <summary>
        /// 保证金额度比例
        /// </summary>
        public string MarginValue { get; set; }

        /// <summary>
        /// 保函状态
        /// </summary>
        public string MargineeState { get; set; }

        /// <summary>
        /// 是否过期
        /// </summary>
        public string IsExpeir { get; set; }

        /// <summary>
        /// 领取人
        /// </summary>
        public string Recipient { get; set; }
        #endregion

        #endregion

        #region -- Constructor --
        /// <summary>
        /// HandleMarginEd
        /// </summary>
        public HandleMarginEd()
        {
        }

        /// <summary>
        /// HandleMarginEd
        /// </summary>
        /// <param name="strHandleMarginID">保函ID</param>
        public HandleMarginEd(string strHandleMarginID)
        {
            // As in HandleMargin, only the ID is assigned. The DateTime properties stay at
            // DateTime.MinValue until they are set.
            HandleMarginID = strHandleMarginID;
        }
        #endregion

        #region -- Methods --

        /// <summary>
        /// 获取保函说明列表
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>保函说明列表数据集</returns>
        public DataTable GetHandleMarginEdList(string condition)
        {
            // This list shares its table with HandleMargin's list. It also returns HANDLEMARGINID
            // and the amount, term, bank, date range, margin, state, recipient and expiry columns.
            StringBuilder strBuilder = new StringBuilder();
            // The CASE expressions swap numeric codes for display labels but keep the original
            // column names. GUARANTEETYPEID 1, 2 and 3 become performance, bid and advance-payment
            // guarantee. GUARANTEEFORMID 1 and 2 become bank format and owner-supplied format. Any
            // other code, including NULL, yields NULL.
            strBuilder.Append(" SELECT CASE GUARANTEETYPEID WHEN 1 THEN '履约保函' WHEN 2 THEN '投标保函' WHEN 3 THEN '预付款保函' END GUARANTEETYPEID,\r\n" +
                                    "CASE GUARANTEEFORMID WHEN 1 THEN '银行格式' WHEN 2 THEN '业主提供格式' END GUARANTEEFORMID,\r\n" +
                                    "DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId,\r\n" +
                                    "DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,\r\n" +
                                    "HANDLEMARGINID,APPLYUSERNAME,APPLYDEPTNAME,APPLYDATE,GUARANTEEPROJECT,\r\n" +
                                    "GUARANTEEVALUESMALL,GUARANTEETERM,BENEFICIARYNAME,\r\n" +
                                    "BENEFICIARYADDRESS,BENEFICIARYPHONE,ACCOUNTBANK,BANKACCOUNT,STARTDATE,ENDDATE,\r\n" +
                                    "MARGINSCALE,MARGINVALUE,GUARANTEESTATE,RECIPIENT,ISEXPIRE\r\n" +
                             "FROM FM_HANDLEMARGIN\r\n" +
                             "WHERE FLAG=1");
            // The same contract as GetHandleMarginList applies: the fragment follows FLAG=1
            // directly and must start with AND.
            strBuilder.Append(condition);
            strBuilder.Append("ORDER BY APPLYDATE DESC");

            // The table holds the labelled columns, so a caller that needs the numeric type or
            // form codes must read them from another query.
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strBuilder.ToString()).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 初始化保函业务数据集
        /// </summary>
        /// <param name="bizId"></param>
        /// <returns></returns>
        public Dictionary<string, string> InitBusinessObjectData(string bizId)
        {
            Dictionary<string, string> retDict = new Dictionary<string, string>();
            // This builds the same single entry as HandleMargin.InitBusinessObjectData, under the
            // key FM_HANDLEMARGIN. Both classes therefore load the same record for a given ID,
            // with null turned into an empty string and quotes doubled.
            retDict.Add("FM_HANDLEMARGIN", string.Format("SELECT * FROM FM_HANDLEMARGIN WHERE HANDLEMARGINID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));//源单申请单
            return retDict;
        }
        #endregion
    }
}
