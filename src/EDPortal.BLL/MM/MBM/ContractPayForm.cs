/*
 * Represents one contract payment form stored in MBM_CONTRACTPAYMENTFORM and gathers the queries
 * and updates around it: the workflow's SQL lookup, the linked project payment rows and their
 * design leads, the next four-digit form number, prior payment totals per contract, counts by
 * status, and moving forms between saved and deleted states. Most instance methods read PayId, so
 * it must be set before GetBusinessObjectData, GetProj, GetMaxCode, GetProjDesignerInfo or
 * DeleteProjPaymentDetail run. The workflow side uses the static members: an activity name is
 * looked up in BusinessStatus and the matching status text is written to BUSINESSSTATUS by
 * UpdateCheckStatus.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.Portal.UI.Controls;
using Belbeto.SqlDialect;
using EDPortal.DAL;
using EDPortal.DAL.MM.MBM;
using EDPortal.BLL;
using Belbeto.XPDL.Standard;
using System.Data.Common;
using Dapper;
using System.Collections.Generic;
namespace EDPortal.BLL.MM.MBM
{
		/// <summary>
		/// 合同付款单
		/// </summary>
		[Table("MBM_CONTRACTPAYMENTFORM")]
		public class ContractPayForm: BaseEntity, IBizObj, IObj
		{
			#region 实体属性

                #region 公共属性
                /// <summary>
                /// 合同付款单流水号
                /// </summary>
                [Key]
                public string PayId
                {
                    get;
                    set;

                }

                #endregion

                #region 付款单属性

                /// <summary>
                /// 关联合同编号
                /// </summary>
                public string ContractCode
                {
                    get;
                    set;
                }

                /// <summary>
                /// 关联合同名称
                /// </summary>
                public string ContractName
                {
                    get;
                    set;
                }
                /// <summary>
                /// 关联合同类型
                /// </summary>
                public string ContractType
                {
                    get;
                    set;
                }
                /// <summary>
                /// 申请单位
                /// </summary>
                public string ApplyDeptName
                {
                    get;
                    set;
                }

                /// <summary>
                /// 申请日期
                /// </summary>
                public System.DateTime PayDate
                {
                    get;
                    set;
                }
                /// <summary>
                /// 合同额
                /// </summary>
                public decimal ContractValue
                {
                    get;
                    set;
                }
                /// <summary>
                /// 总累计金额
                /// </summary>
                public string TotalPayment
                {
                    get;
                    set;
                }

                /// <summary>
                /// 累计付费次数
                /// </summary>
                public string TotalPayNum
                {
                    get;
                    set;
                }
                /// <summary>
                /// 本次付款金额
                /// </summary>
                public decimal ThisPayment
                {
                    get;
                    set;
                }
                /// <summary>
                /// 附件数量
                /// </summary>
                public int AnnexNum
                {
                    get;
                    set;
                }

                /// <summary>
                /// 收款人
                /// </summary>
                public string Payee
                {
                    get;
                    set;
                }

                /// <summary>
                /// 开户行
                /// </summary>
                public string Bank
                {
                    get;
                    set;
                }
                /// <summary>
                /// 账号
                /// </summary>
                public string Account
                {
                    get;
                    set;
                }

                /// <summary>
                /// 支付内容
                /// </summary>
                public string PayContent
                {
                    get;
                    
                     set;
                }

		        #endregion											

            #endregion

            #region 公共接口

                /// <summary>
                /// 根据流水号取工作流需要的业务信息
                /// </summary>
                /// <returns></returns>
                public Dictionary<string, string> GetBusinessObjectData()
                {
                    // Returns SQL text rather than data, keyed by table name, for the caller to
                    // run. PayId is embedded as a quoted literal, so each single quote is doubled
                    // to keep the id inside it: an id of a'b becomes 'a''b'. A null PayId becomes
                    // an empty string, giving WHERE PAYID=''.
                    var dict = new Dictionary<string, string>();
                    dict.Add("MBM_CONTRACTPAYMENTFORM", string.Format(@"SELECT * FROM MBM_CONTRACTPAYMENTFORM 
                                         WHERE PAYID='{0}'", (PayId ?? string.Empty).Replace("'", "''")));
                    return dict;
                }

                #region 取合同产生进度申请单

                /// <summary>
                /// 取合同产生进度申请单
                /// </summary>
                /// <returns></returns>
                public DataTable GetProj()
                {
                    // Reads the project payment rows that point at this form through their PAYID
                    // column; GetProjDesignerInfo builds on this result.
                    return SqlHelper.QueryBySingleField("MBM_PROJECTPAYMENT", "PAYID", this.PayId);
                }
                #endregion

                #region 取得合同付款单编号的最大值
                /// <summary>
                /// 取得合同付款单编号的最大值
                /// </summary>
                /// <returns></returns>
                public string GetMaxCode()
                {
                    // Builds the next serial from the last four characters of the highest FILENUM
                    // among forms whose FLAG is not 2, leaving out this form's own row. SQL Server
                    // turns those four characters into a number, adds 1000001 and keeps the right
                    // four digits: a maximum ending in 0037 gives 1000038 and so "0038", while no
                    // rows gives ISNULL 0, then 1000001 and "0001". After 9999 the sum is 1010000
                    // and the result reads "0000".
                    string StrSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT RIGHT(1000001+ISNULL(RIGHT(MAX(FILENUM),4),0),4) FROM MBM_CONTRACTPAYMENTFORM WHERE FLAG<>2 AND PAYID<>{0}","PAYID");
                    DbCommand Cmd = AppConfig.PortalDataBase.GetSqlStringCommand(StrSql);
                    // The {0} slot is bound to this PAYID parameter; leaving out the current id
                    // keeps a form that is being edited from counting its own number.
                    AppConfig.PortalDataBase.AddInParameter(Cmd, "PAYID", System.Data.DbType.String, PayId);
                    // ExecuteScalar returns the single computed cell, which is handed back as
                    // text.
                    return AppConfig.PortalDataBase.ExecuteScalar(Cmd).ToString();
                }

                #endregion
                #region 获得合同信息
                /// <summary>
		        /// 获取指定合同信息
		        /// </summary>
		        /// <param name="contractId"></param>
		        /// <returns></returns>
                public DataTable GetContractInfo(string contractId)
		        {

                    // Returns contract data from MCM_CONTRACTENTITY plus two figures over forms
                    // with FLAG=1 for the same contract: TOTALPAYMENT, the sum of THISPAYMENT (0
                    // through ISNULL when there are none), and TOTALPAYNUM, their count. All three
                    // {0} slots refer to the one CONTRACTID parameter, and an unknown contract id
                    // yields an empty table.
                    string StrSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.CONTRACTID,A.CONTRACTNAME,A.CONTRACTCODE,A.CONTRACTVALUE,
                                                                                   A.CONTRACTTYPENAME,
                                                                                   (SELECT ISNULL(SUM(THISPAYMENT),0) FROM MBM_CONTRACTPAYMENTFORM WHERE FLAG=1 AND CONTRACTID={0}) AS TOTALPAYMENT,
                                                                                   (SELECT COUNT(PAYID) FROM MBM_CONTRACTPAYMENTFORM WHERE FLAG=1 AND CONTRACTID={0}) AS TOTALPAYNUM
                                                                            FROM MCM_CONTRACTENTITY A 
                                                                            WHERE CONTRACTID={0}", "CONTRACTID");

		            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(StrSql);
                    AppConfig.PortalDataBase.AddInParameter(cmd, "CONTRACTID", DbType.String, contractId);
                    // Only the first result table is returned.
                    return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
		        }

                #endregion

                #region 获取合同付款信息
                /// <summary>
                /// 获取合同付款信息
                /// </summary>
                /// <param name="condition">条件</param>
                /// <returns></returns>
                public DataTable GetContractPaymentInfoByCon(string condition)
                {
                    // The condition is appended verbatim after the trailing space, so it must be
                    // empty, which returns every row, or begin with its own clause keyword such as
                    // WHERE.
                    var strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MBM_CONTRACTPAYMENTFORM ");
                    strSql += condition;
                    var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
                    return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
                }

                #region 获取合同付款统计信息
                /// <summary>
                /// 获取合同付款统计信息
                /// </summary>
                /// <returns>DataRow</returns>
                public DataRow GetContractPayStatistic(EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus checkStatus)
                {
                    // Counts the forms in the given business status whose FLAG is not 2 and sums
                    // their THISPAYMENT, treating null amounts and an empty set as 0. An aggregate
                    // with no GROUP BY yields one row even when nothing matches, giving NUM 0 and
                    // SUMMONEY 0.
                    string strCom = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT COUNT(1) NUM,ISNULL(SUM(ISNULL(THISPAYMENT,0)),0) AS SUMMONEY\r\n                              FROM MBM_CONTRACTPAYMENTFORM \r\n                              WHERE BUSINESSSTATUS={0} AND FLAG<>2", "checkStatus");

                    DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strCom);
                    AppConfig.PortalDataBase.AddInParameter(cmd, "checkStatus", DbType.String, checkStatus);

                    using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
                    {
                        if (dt.Rows.Count > 0)
                        {
                            // SUMMONEY is overwritten in place with what
                            // CommonHelper.ChangeToViewNumber returns for it with 2 as the second
                            // argument, so callers receive that helper's output rather than the
                            // raw sum.
                            dt.Rows[0]["SUMMONEY"] = CommonHelper.ChangeToViewNumber(dt.Rows[0]["SUMMONEY"].ToString(), 2);
                            return dt.Rows[0];
                        }
                        return null;
                    }
                }

                #endregion
                #endregion

                #region 取项目阶段设计负责人信息

                /// <summary>
                /// 取项目阶段设计负责人信息
                /// </summary>
                /// <returns></returns>
                public DataTable GetProjDesignerInfo()
                {
                    // Gathers the non-empty PROJID values of this form's project payment rows,
                    // repeats included, then asks BaseDALHelper.GetOrgRoleUsersCommon for the
                    // users holding the 项目设计负责人 role on those projects.
                    List<string> allProjectIds=new List<string>();
                    using(DataTable tbl=  this.GetProj())
                    {
                        foreach(DataRow row in tbl.Rows)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(row["PROJID"])))
                            {
                                allProjectIds.Add(Convert.ToString(row["PROJID"]));
                            }
                        }
                        DataTable tblManagers = DAL.BaseDALHelper.GetOrgRoleUsersCommon(new List<string>() { EDPortal.DAL.EPMS.ProjectRole.项目设计负责人.ToString() }, allProjectIds, null, null, false, true);
                        return tblManagers;
                    }
                }

                #endregion

                #region 工作流同业务系统的接口
                /// <summary>
                /// 更新校核状态
                /// </summary>
                /// <param name="checkStatus"></param>
                /// <param name="contractPayID"></param>
                public static void UpdateCheckStatus(string checkStatus, string contractPayID)
                {
                    // Writes checkStatus into BUSINESSSTATUS of the row whose PAYID equals
                    // contractPayID, through SqlHelper.UpdateSingleField.
                    SqlHelper.UpdateSingleField("MBM_CONTRACTPAYMENTFORM", "PAYID", contractPayID, "BUSINESSSTATUS", System.Data.DbType.String, checkStatus);
                }

                /// <summary>
                /// 删除合同付款单
                /// </summary>
                /// <param name="bizids"></param>
                public void DeleteContractPay(List<string> bizids)
                {
                    // Rows are not removed: the workflow instances get the Delete process status
                    // and the forms the Deleted flag, both in one transaction.
                    ChangeContractPayFlag(bizids, ProcessTypeStatus.Delete, PortalDataFlag.Deleted);
                }
                /// <summary>
                /// 恢改合同付款单
                /// </summary>
                /// <param name="bizids"></param>
                public void ReBackContractPay(List<string> bizids)
                {
                    // Reverses DeleteContractPay: the workflow status goes back to Undifined and
                    // FLAG to Save, through the same transactional update.
                    ChangeContractPayFlag(bizids, ProcessTypeStatus.Undifined, PortalDataFlag.Save);
                }
                /// <summary>
                /// 修改合同付款单状态
                /// </summary>
                /// <param name="bizids"></param>
                /// <param name="processStatus"></param>
                /// <param name="flag"></param>
                public void ChangeContractPayFlag(List<string> bizids, ProcessTypeStatus processStatus, PortalDataFlag flag)
                {
                    // Runs two UPDATEs as one batch: ProcessStatus of the WorkflowProcessInstance
                    // rows whose BusinessId is in the list, then FLAG of the forms whose PAYID is
                    // in it. Dapper expands the bizID list into one parameter per id for both IN
                    // clauses, and both enums go in as their integer values.
                    string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE WorkflowProcessInstance SET ProcessStatus={1} WHERE BusinessId IN {0}
                                       UPDATE MBM_CONTRACTPAYMENTFORM SET FLAG={2} WHERE PAYID IN {0};", "bizID", "prcStatus", "flag");
                    using (DbConnection con = AppConfig.PortalDataBase.CreateConnection())
                    {
                        // Both statements share one transaction, so either both tables change or,
                        // when the batch throws, the rollback leaves both as they were.
                        con.Open();
                        DbTransaction tran = con.BeginTransaction();
                        try
                        {
                            con.Execute(strSql, new { bizID = bizids, prcStatus = (int)processStatus, flag = (int)flag }, tran);
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            // After the rollback the exception is passed to
                            // LogHelper.HandleException rather than rethrown here.
                            tran.Rollback();
                            LogHelper.HandleException(ex);
                        }
                    }
                }
                /// <summary>
                /// 删除项目付款条目
                /// </summary>
                /// <param name="id"></param>
                public void DeleteProjSingle(string id)
                {
                    // Removes one project payment entry by its own PAYPROJID, whereas
                    // DeleteProjPaymentDetail and DeleteProjAll match every entry carrying a given
                    // PAYID.
                    SqlHelper.DeleteBySingleField("MBM_PROJECTPAYMENT", "PAYPROJID", id);
                }
                /// <summary>
                /// 删除付款项目详细信息
                /// </summary>
                public void DeleteProjPaymentDetail()
                {
                    // Uses this instance's PayId; DeleteProjAll does the same for an id passed in.
                    SqlHelper.DeleteBySingleField("MBM_PROJECTPAYMENT", "PAYID", this.PayId);
                }
                /// <summary>
                /// 删除项目付款记录
                /// </summary>
                /// <param name="payId"></param>
                public void DeleteProjAll(string payId)
                {
                    SqlHelper.DeleteBySingleField("MBM_PROJECTPAYMENT", "PAYID", payId);
                }
                /// <summary>
                /// 获取合同审批流程状态
                /// </summary>
                /// <returns></returns>
                public static Dictionary<string, EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus> BusinessStatus
                {
                    get
                    {
                        // A new dictionary is built on each access, mapping workflow activity
                        // names to the status they imply; both form-editing steps map to 新建 and
                        // both review steps to 正在审批.
                        return new Dictionary<string, EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus>() 
                        {
                        { "填写合同付款单", EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus.新建},
                        { "修改合同付款单",EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus.新建},
                        { "校核", EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus.正在审批},
                        { "院长审批", EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus.正在审批},
                        { "付款", EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus.待付费},
                        { "结束", EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus.已付费},
                        };
                    }
                }
                /// <summary>
                /// 设置合同付款审批流程状态
                /// </summary>
                /// <param name="activityName"></param>
                /// <param name="contractPayID"></param>
                public static void UpdateBusinessStatus(string activityName, string contractPayID)
                {
                    // Activity names not in the map leave BUSINESSSTATUS unchanged. For "院长审批" the
                    // status is PayCheckStatus.正在审批, whose ToString gives the member name 正在审批,
                    // and that text is what UpdateCheckStatus stores.
                    if (BusinessStatus.Keys.Contains(activityName))
                    {
                        string status = BusinessStatus[activityName].ToString();
                        UpdateCheckStatus(status, contractPayID);
                    }
                }

                #endregion
            #endregion
		}
}
