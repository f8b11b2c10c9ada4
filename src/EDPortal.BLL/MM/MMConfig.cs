/*
 * Settings for the marketing module, stored through BaseConfig under a fixed Id and exposed as one
 * lazily loaded shared instance. Save, Delete and Reset each clear the cached instance, so the
 * next Instance read loads it again. DisplayName gives each setting its label; most values are
 * plain strings that other code interprets.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Belbeto.Configuration;
using Belbeto.Framework;

#endregion

namespace EDPortal.BLL.MM
{
    [Serializable]
    public class MMConfig : BaseConfig
    {
        /// <summary>
        /// Private, so outside code gets the settings through Instance rather than constructing its
        /// own copies.
        /// </summary>
        private MMConfig()
        { }

        public override Guid Id
        {
            // A new Guid object is built on each read, but always with the same value. That value
            // is the key BuildInstance uses to find the stored settings.
            get { return new Guid("3C44EDC6-E2C4-46F1-9F21-0BEC0FDA2C0C"); }
        }

        public override string Name
        {
            get { return "市场营销管理配置"; }
        }

        [DisplayName("导出打印单服务器缓存地址")]
        public string ExportFilesSaveAddress { get; set; }


        [DisplayName("测试")]
        public string Station { get; set; }

        /// <summary>
        /// Unlike its neighbours, staRole has no DisplayName label.
        /// </summary>
        public string staRole { get; set; }
        [DisplayName("部门负责人")]
        public string DeptRole { get; set; }
        [DisplayName("部门负责人（正职）")]
        public string DeptRoleChief { get; set; }
        [DisplayName("科室负责人")]
        public string ThirdDeptRole { get; set; }
        [DisplayName("市场营销室主任")]
        public string MarketDirector { get; set; }
        [DisplayName("生产任务下达签收部门")]
        public string SignDeptCode { get; set; }
        /// <summary>
        /// The threshold amount is held as text, not as a number.
        /// </summary>
        [DisplayName("合同支付需要院长审批的临界金额")]
        public string NeedPresidentAmount { get; set; }
        [DisplayName("合同评审会签部门")]
        public string ContractSignDeptCode { get; set; }
        [DisplayName("合同评审会签角色")]
        public string ContractSignRoleList { get; set; }

        [DisplayName("市场项目开发评审规模等级取值范围")]
        public string BuildSize { get; set; }

        [DisplayName("各事业部营销室")]
        public string MarketingDetpID { get; set; }
        [DisplayName("不需要拆分合同类型")]
        public string NoSplitContractType { get; set; }

        [DisplayName("总承包事业部ID")]
        public string GeneralDeptID { get; set; }

        [DisplayName("总承包事业部采购室")]
        public string GeneralThirdDeptName { get; set; }

        [DisplayName("计划工程师")]
        public string PlanEngineer { get; set; }

        [DisplayName("北京分支机构ID")]
        public string BJBranchOrgUnitID { get; set; }

        [DisplayName("上海分院ID")]
        public string SHBranchOrgUnitID { get; set; }
        [DisplayName("营销副总经理")]
        public string MarktMasterRoleName { get; set; }
        [DisplayName("财务部Code")]
        public string FinancialOrgCode { get; set; }
        [DisplayName("财务部名称")]
        public string FinancialOrgName { get; set; }
        /// <summary>
        /// 特殊角色处理
        /// </summary>
        [DisplayName("合同评审确定评审方式")]
        public string ContractCheckSpecialStep { get; set; }
        [DisplayName("生产管理部部门名称")]
        public string BusinssMgrDeptName { get; set; }
        /// <summary>
        /// 特殊步骤处理需要人员
        /// </summary>
        [DisplayName("生产任务单状态变更传阅角色人员")]
        public string TaskStateChangePassRoleName { get; set; }
        [DisplayName("工程立项审批任务来源投标")]
        public string BidName { get; set; }
        /// <summary>
        /// 总包项目服务类型
        /// </summary>
        [DisplayName("总包项目服务类型")]
        public string GeneralServiceType { get; set; }
        /// <summary>
        /// 生产任务单分配业务流程用到的，流程中是根据适用范围中的组织机构和计划类型确定生产任务单接收人员，根据步骤名称“编制生产任务单计划项目”确定生成的生产任务单需要分配的业务流程
        /// </summary>
        [DisplayName("生产任务单计划类型为计划项目的接收部门名称")]
        public string DeptCodeOfTaskPlan
        {
            get;
            set;
        }
        /// <summary>
        /// 生产任务单分配业务流程用到的，流程中是根据适用范围中的组织机构和计划类型确定生产任务单接收人员，根据步骤名称“编制生产任务单劳务协作”确定生成的生产任务单需要分配的业务流程
        /// </summary>
        [DisplayName("生产任务单计划类型为劳务协作的接收部门名称")]
        public string DeptCodeOfTaskCor
        {
            get;
            set;
        }
        /// <summary>
        /// 生产任务单分配业务流程用到的，流程中是根据适用范围中的组织机构和计划类型确定生产任务单接收人员，根据步骤名称“编制生产任务单采购分包”确定生成的生产任务单需要分配的业务流程
        /// </summary>
        [DisplayName("生产任务单计划类型为采购分包的接收部门名称")]
        public string DeptCodeOfTaskFenBao
        {
            get;
            set;
        }
        [DisplayName("人民币")]
        public string DefaultCurrencyName { get; set; }
        
        [DisplayName("收据开具出纳步骤人员")]
        public string SpecialUserCode
        {
            get;
            set;
        }
        [DisplayName("资产使用记录列表配置ListId")]
        public string AssetUsingListId
        {
            get;
            set;
        }
        /// <summary>
        /// The only list-typed setting. Its Source attribute names a selector page and the result
        /// attribute "name" for picking departments.
        /// </summary>
        [DisplayName("具有合同权限的部门")]
        [Browsable(true)]
        [Source(SourceUrl = "~/Sys/OrgUsers/OrgSelectorJson.aspx", ResultAttr = "name")]
        public List<string> ContractAccesDept
        {
            get;
            set;
        }
        public override void Save()
        {
            // Clearing the cache after the base save makes the next Instance read return the saved
            // values, not the old object.
            base.Save();
            instance = null;
        }

        public override void Delete()
        {
            base.Delete();
            instance = null;
        }

        /// <summary>
        /// Shared cache behind Instance; null means "load on next access".
        /// </summary>
        private static MMConfig instance;
        /// <summary>
        /// Lock object used only while the instance is built.
        /// </summary>
        private static object InstanceObject = new object();

        public static MMConfig Instance
        {
            get
            {
                // The outer check skips the lock once loaded. The inner check stops a second
                // waiting thread from building it again.
                if (instance == null)
                {
                    lock (InstanceObject)
                    {
                        if (instance == null)
                        {
                            //从基类获取实例
                            MMConfig created = new MMConfig();
                            // When BuildInstance returns null, the freshly constructed object with
                            // all settings unset is used instead.
                            MMConfig tmpInstance = BaseConfig.BuildInstance<MMConfig>(created.Id);
                            if (tmpInstance != null)
                            {
                                created = tmpInstance;
                            }
                            // The cache field is assigned only after the object is fully chosen,
                            // so readers never see a half-built value.
                            instance = created;
                        }
                    }
                }
                return instance;
            }
        }

        public override void Reset()
        {
            base.Reset();
            instance = null;
        }
    }
}
