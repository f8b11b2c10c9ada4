/*
 * Static factories for the MBM entity classes: nearly every method just returns a new instance.
 * One method instead loads a MidBidProject by id from MBM_MIDMARKETPROJECT through Dapper and
 * falls back to a fresh empty object when nothing matches. Some factories share a return type: the
 * contract-pay and pay-record factories both build PurchaseContractPay, and the two contract-check
 * factories both build PurchaseContractCheck.
 */
using System.Linq;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.SqlDialect;
using System.Data.SqlClient;
using EDPortal.DAL;
using Belbeto.Portal.UI.Controls;
using Belbeto.SOA;
using System.Data.Common;
using System.Collections.Generic;
using Dapper;
namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// Derives from BaseModule, yet every member shown is static and needs no instance.
    /// </summary>
    public class MBMHelper : BaseModule
    {
        #region 创建采购计划申请实体
        /// <summary>
        /// 创建采购计划申请实体
        /// </summary>
        /// <returns>PurchaseApply对象</returns>
        public static PurchaseApply CreatePurchaseApply()
        {
            // Each call returns a new object; nothing is cached or shared between callers.
            return new PurchaseApply();
        }

        #endregion

        #region 创建采购计划变更申请实体
        /// <summary>
        /// 创建采购计划变更申请实体
        /// </summary>
        /// <returns></returns>
        public static PurchaseApplyChange CreatePurchaseApplyChange()
        {
            return new PurchaseApplyChange();
        }
        #endregion

        #region 创建招标批复实体
        /// <summary>
        /// 创建招标批复实体
        /// </summary>
        /// <returns></returns>
        public static TenderAppoval CreateTenderAppoval()
        {
            return new TenderAppoval();
        }
        #endregion

        #region 创建合同审批实体
        /// <summary>
        /// 创建合同审批实体
        /// </summary>
        /// <returns></returns>
        public static PurchaseContractCheck CreatePurchaseContractCheck()
        {
            return new PurchaseContractCheck();
        }
        #endregion 

        #region 创建合同付款实体
        /// <summary>
        /// 创建合同付款实体
        /// </summary>
        /// <returns></returns>
        public static PurchaseContractPay CreatePurchaseContractPay()
        {
            return new PurchaseContractPay();
        }
        #endregion

        #region 创建付款记录实体
        /// <summary>
        /// 创建项目付款记录实体
        /// </summary>
        /// <returns></returns>
        public static PurchaseContractPay CreatePurchasePayRecord()
        {
            // Builds the same PurchaseContractPay type as CreatePurchaseContractPay, so a pay
            // record and a contract payment are one class here.
            return new PurchaseContractPay();
        }
        #endregion

        #region 创建合同审批实体
        /// <summary>
        /// 创建合同审批实体
        /// </summary>
        /// <returns></returns>
        public static PurchaseContractCheck CreatePurchaseCheck()
        {
            // Same type and construction as CreatePurchaseContractCheck.
            return new PurchaseContractCheck();
        }
        #endregion

        #region 创建公示催办单实体
        /// <summary>
        /// 创建公示催办单
        /// </summary>
        /// <returns></returns>
        public static NotReturnContract CreateNotReturnContract()
        {
            return new NotReturnContract();

        }
        #endregion

        #region 采购申请管理实体
        /// <summary>
        /// 采购申请管理实体
        /// </summary>
        /// <returns></returns>
        public static PurchaseApplyManage CreatePurchaseApplyManage()
        {
            return new PurchaseApplyManage();
        }
        #endregion

        #region 创建合同登记实体
        /// <summary>
        /// 创建合同登记实体
        /// </summary>
        /// <returns></returns>
        public static PurchaseContract CreatePurchaseContract()
        {
            return new PurchaseContract();
        }
        #endregion

        #region 合同付款

        #region  创建合同付款单实体
        /// <summary>
        /// 创建合同付款单实体
        /// </summary>
        /// <returns></returns>
        public static ContractPayForm CreateContractPay()
        {
            // The form returned has no PayId yet; its id-based queries need one set first.
            return new ContractPayForm();
        }
        #endregion
        #endregion

        #region 项目组织成员角色配置
        /// <summary>
        /// 项目组织成员角色配置
        /// </summary>
        /// <returns></returns>
        public static LeadingGroupMember CreateLeadingGroupMember()
        {
            return new LeadingGroupMember();
        }
        #endregion

        #region 默认中标计划修改实体
        /// <summary>
        /// 创建默认中标计划修改实体
        /// </summary>
        /// <returns></returns>
        public static BidPlanFixOrChange GetBidPlanFixOrChange()
        {
            // These two names differ by one word and return different types: BidPlanFixOrChange
            // here, BidPlanFixChange below.
            return new BidPlanFixOrChange();
        }

        #endregion

        #region  中标计划修改实体
        /// <summary>
        /// 创建中标计划修改实体
        /// </summary>
        /// <returns></returns>
        public static BidPlanFixChange GetBidPlanFixChange()
        {
            return new BidPlanFixChange();
        }
        #endregion
        #region 创建单个市场项目实体
        /// <summary>
        /// 创建单个市场项目实体
        /// </summary>
        /// <returns></returns>
        public static MidBidProject CreateMidMarketProjectByID(string midMarketProjectID)
        {
            // The {0} slot takes the parameter named midMarketProjectID, which Dapper fills from
            // the anonymous object's property of the same name.
            string strSql= SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *
                                                                               FROM  MBM_MIDMARKETPROJECT
                                                                               WHERE MIDMARKETPROJECTID={0}","midMarketProjectID");
            using(DbConnection conn= AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();    
                // Dapper maps each column onto the MidBidProject property whose name matches;
                // columns with no such property are ignored.
                IEnumerable<MidBidProject> res=conn.Query<MidBidProject>(strSql,new{midMarketProjectID=midMarketProjectID});
                // Only the first row is used. When no row matches, the result is an empty
                // MidBidProject rather than null, so callers must check its ids to tell a miss
                // from a hit.
                if(res.ToList().Count>0)
                    return res.ToList()[0];
                else
                    return CreateEmptyMidBidProject();
            }
        }
        #endregion

        #region 创建空的中标计划中市场项目
        /// <summary>
        /// 创建空的中标计划中市场项目
        /// </summary>
        /// <returns></returns>
        public static MidBidProject CreateEmptyMidBidProject()
        {
            // Every string property of the returned object is null.
            return new MidBidProject();
        }
        #endregion
        #region 创建标段分包实体
        /// <summary>
        /// 创建标段分包实体
        /// </summary>
        /// <returns></returns>
        public static BidProduct CreateBidProduct()
        {
            return new BidProduct();
        }
        #endregion

        #region 创建中标结果实体
        /// <summary>
        /// 创建中标结果实体
        /// </summary>
        /// <returns></returns>
        public static BidResult CreateBidResult()
        {
            return new BidResult();
        }
        #endregion

        #region 创建转常规通用流程实体
        /// <summary>
        /// 创建转常规通用流程实体
        /// </summary>
        /// <returns></returns>
        public static TenderEntity CreateTenderEntity()
        {
            return new TenderEntity();
        }
        #endregion

        #region 创建投标保证金申请实体
        /// <summary>
        /// 创建投标保证金申请实体
        /// </summary>
        /// <returns></returns>
        public static TenderCashApply CreateTenderCashApply()
        {
            return new TenderCashApply();
        }
        #endregion
        #region 创建发票登记页面实体
        /// <summary>
        /// 创建发票登记页面实体
        /// </summary>
        /// <returns></returns>
        public static InvoiceRegisterInfo CreateInvoiceRegisterForm()
        {
            // The returned form has no InvoiceRegisterFormId, so GetBusinessObjData on it builds a
            // query for the empty string until one is set.
            return new InvoiceRegisterInfo();
        }
        #endregion
    }


}
