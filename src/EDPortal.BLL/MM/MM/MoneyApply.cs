/*
 * MoneyApply models a fund application row in FM_MONEYAPPLY and reads or writes it through the
 * portal database. The list method returns FLAG=1 rows filtered by a caller-supplied fragment and
 * ordered by department name. The detail method reads the FLAG=0 row for one ID.
 * GetMoneyApplyValue loads ListType and DeptCode into the instance, and SaveMoneyApplyInfo writes
 * those two fields back inside a caller's transaction. MoneyApplyID must therefore be set before
 * either of them runs. InitBussinessObjectData builds the table-name-to-SELECT map for one record.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Belbeto.SqlDialect;
using System.Text;
using System.Data.Common;
namespace EDPortal.BLL.MM.MM
{
    /// <summary>
    /// 资金申请表
    /// 时间：2014年8月22日
    /// </summary>
    public class MoneyApply
    {
        #region MoneyApplyProperties

        /// <summary>
        /// 资金申请ID
        /// </summary>
        public string MoneyApplyID { get; set; }

        /// <summary>
        /// 找回类型
        /// </summary>
        public string WorkTruckTypeID { get; set; }

        /// <summary>
        /// 办理类型ID
        /// </summary>
        public string MoneyTypeID { get; set; }

        /// <summary>
        /// 审批部门ID
        /// </summary>
        public string ApplyDeptID { get; set; }

        /// <summary>
        /// 审批部门名
        /// </summary>
        public string ApplyDeptName { get; set; }
        /// <summary>
        /// 部门代码
        /// </summary>
        public string DeptCode { get; set; }

        /// <summary>
        /// 合同类型
        /// </summary>
        public string ListType { get; set; }

        /// <summary>
        /// 申请人ID
        /// </summary>
        public string ApplyUserID { get; set; }

        /// <summary>
        /// 申请人编码
        /// </summary>
        public string ApplyUserCode { get; set; }

        /// <summary>
        /// 申请人名
        /// </summary>
        public string ApplyUserName { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime ApplyDate { get; set; }

        /// <summary>
        /// 支付日期
        /// </summary>
        public DateTime FinishDate { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string ApplyCourse { get; set; }

        /// <summary>
        /// 申请金额
        /// </summary>
        public decimal ApplyMoney { get; set; }

        /// <summary>
        /// 剩余金额
        /// </summary>
        public decimal LastLeaveMoney { get; set; }

        /// <summary>
        /// 确认金额
        /// </summary>
        public decimal ConfirmMoney { get; set; }

        /// <summary>
        /// 新单文号
        /// </summary>
        public string DocumentCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        public decimal Rate { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor MoneyApply
        /// </summary>
        public MoneyApply()
        {
        }

        /// <summary>
        /// Constructor MoneyApply
        /// </summary>
        /// <param name="MoneyApplyId">资金Id</param>
        public MoneyApply(string MoneyApplyId)
        {
            // Only the ID is set. GetMoneyApplyValue and SaveMoneyApplyInfo both rely on it.
            MoneyApplyID = MoneyApplyId;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 得到资金对象的值
        /// </summary>
        public void GetMoneyApplyValue()
        {
            // string.Format with no arguments only turns {{0}} into {0}. FormatSql then fills {0}
            // for the parameter named MONEYAPPLYID, whose value is added to the command below.
            string strSql = string.Format(
                                         @" SELECT LISTTYPE,DEPTCODE
                                             FROM   FM_MONEYAPPLY 
                                             WHERE  MONEYAPPLYID={{0}}");
            //资金Id
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "MONEYAPPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // The parameter name must match the name passed to FormatSql, or the placeholder and
            // the value will not line up.
            AppConfig.PortalDataBase.AddInParameter(cmd, "MONEYAPPLYID", DbType.String, MoneyApplyID);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                // When no row matches, ListType and DeptCode keep their previous values. A NULL
                // column becomes an empty string through ToString.
                if (dt.Rows.Count > 0)
                {
                    ListType = dt.Rows[0]["LISTTYPE"].ToString();
                    DeptCode = dt.Rows[0]["DEPTCODE"].ToString();
                }
            }
        }

        /// <summary>
        /// 获取资金列表
        /// </summary>
        /// <param name="condition">资金条件</param>
        /// <returns></returns>
        public DataTable GetMoneyApplyList(string condition)
        {
            StringBuilder strBuilder = new StringBuilder();
            // APPLYMONEY, CONFIRMMONEY and LASTLEAVEMONEY come back as stored. FId and PId are
            // computed by database functions from EXTENDEDATTRIBUTE.
            strBuilder.Append(@"SELECT
                                   DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId,
                                   DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                                   APPLYDEPTNAME,APPLYUSERNAME,TITLE,LASTLEAVEMONEY,APPLYDATE,
                                   APPLYMONEY,CONFIRMMONEY,FINISHDATE,MONEYAPPLYID
                            FROM FM_MONEYAPPLY
                            WHERE FLAG=1");

            // The fragment is inserted right after FLAG=1 without escaping, so it must begin with
            // AND.
            strBuilder.Append(condition);
            // Rows are sorted by applying department name, ascending.
            strBuilder.Append("ORDER BY APPLYDEPTNAME");

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strBuilder.ToString()).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取资金详细信息
        /// </summary>
        /// <param name="formbzid">资金Id</param>
        /// <returns></returns>
        public DataTable GetMoneyApplyDetail(string formbzid)
        {
            // The first pass yields "MONEYAPPLYID={0} AND FLAG=0": {{0}} survives as a placeholder
            // for FormatSql, and {0} receives the literal 0. This method therefore reads the
            // FLAG=0 record, while the list shows FLAG=1 rows.
            string sql = string.Format(
                                           @" SELECT * FROM FM_MONEYAPPLY WHERE MONEYAPPLYID={{0}} AND FLAG={0}", 0);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "MONEYAPPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            // The ID is bound as a string parameter, so it needs no quote escaping here.
            AppConfig.PortalDataBase.AddInParameter(cmd, "MONEYAPPLYID", DbType.String, formbzid);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取重新编号需要的代码
        /// </summary>
        /// <returns></returns>
        public DataTable GetDeptCodeList(string code)
        {
            //获取条件参数化sql
            string strSql = string.Format(@"SELECT DEPTCODE
                                           FROM FM_MONEYAPPLY
                                           WHERE MONEYAPPLYID={{0}}");
            // This uses the same two-step formatting as GetMoneyApplyValue: the doubled braces
            // become {0}, which FormatSql fills for MONEYAPPLYID.
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "MONEYAPPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);

            // The code argument is the MONEYAPPLYID value. The returned table holds the DEPTCODE
            // of the matching row, or has no rows.
            AppConfig.PortalDataBase.AddInParameter(cmd, "MONEYAPPLYID", DbType.String, code);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 修改资金信息
        /// </summary>
        public void SaveMoneyApplyInfo(DbTransaction tran)
        {
            // Only LISTTYPE and DEPTCODE are updated, both from the instance properties; other
            // columns are untouched.
            string strSql = string.Format(@"UPDATE FM_MONEYAPPLY
                                            SET    LISTTYPE={{0}},DEPTCODE={{1}}
                                            WHERE MONEYAPPLYID={{2}}");
            //审批类型、部门代码、资金Id
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "LISTTYPE", "DEPTCODE", "MONEYAPPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "LISTTYPE", DbType.String, ListType);
            AppConfig.PortalDataBase.AddInParameter(cmd, "DEPTCODE", DbType.String, DeptCode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "MONEYAPPLYID", DbType.String, MoneyApplyID);
            // The command runs on the caller's transaction, so it commits or rolls back with the
            // rest of that work. An ID that matches no row changes nothing.
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd, tran);
        }

        /// <summary>
        /// 资金初始化业务数据集
        /// </summary>
        /// <param name="bzid"></param>
        /// <returns></returns>
        public Dictionary<string, string> InitBussinessObjectData(string bzid)
        {
            string mark = "FM_MONEYAPPLY";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // A null ID becomes an empty literal and single quotes are doubled. For example, x'1
            // becomes 'x''1'.
            dic.Add((mark), string.Format("SELECT * FROM FM_MONEYAPPLY WHERE MONEYAPPLYID='{0}'", (bzid ?? string.Empty).Replace("'", "''")));//保存申请单
            return dic;
        }
        #endregion
    }


}
