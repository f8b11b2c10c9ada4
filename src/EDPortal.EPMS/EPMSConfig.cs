/*
 * Keeps the design project management module's settings in one shared object reached through
 * Instance: form IDs, role and department names, storage folders and download addresses. Instance
 * builds it once under a lock, taking BuildInstance's result for the fixed Id or a default-valued
 * object when that result is null. It caches the object in a static field that Save, Delete and
 * Reset all clear. Browsable(false) hides many properties from editors that read
 * System.ComponentModel metadata, but code can still read and set them. Every setting is a plain
 * auto-property with no validation, so empty, null or malformed entries reach callers unchanged.
 */
using System;
using System.Collections.Generic;
using Belbeto.Framework;
using Belbeto.Configuration;
using System.ComponentModel;

namespace EDPortal.EPMS
{
    /// <summary>
    /// 生产管理"设计项目管理系统"配置
    /// </summary>
    [Serializable]
    public class EPMSConfig : BaseConfig
    {
        /// <summary>
        /// Shared object returned by Instance. It is null until the first read, and again after
        /// Save, Delete or Reset.
        /// </summary>
        private static EPMSConfig instance;

        /// <summary>
        /// 构造函数
        /// </summary>
        private EPMSConfig()
        {
        }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public override Guid Id
        {
            // Built from the same constant on every call. Changing it changes the argument
            // Instance passes to BuildInstance.
            get { return new Guid("E564CBFE-D9A4-452D-B3E6-B16B36D95737"); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        [System.ComponentModel.Category("基本信息")]
        public override string Name
        {
            // The value is fixed. The Category attribute only lets editors group it under that
            // heading.
            get { return "生产管理配置"; }
        }

        /// <summary>
        /// 产品的类型
        /// </summary>
        [DisplayName("产品使用的项目")]
        public string ProductProj { get; set; }

        /// <summary>
        /// 费用工程师所在部门
        /// </summary>
        [DisplayName("配置部门(费用工程师)")]
        [System.ComponentModel.Browsable(false)]
        public string DeptOfExpense
        {
            // Hidden from metadata-driven editors by Browsable(false), so it can only be set from
            // code. It stays null on the default object, because the private constructor assigns
            // nothing.
            get;
            set;
        }
        /// <summary>
        /// 质量工程师所在部门
        /// </summary>
        [DisplayName("配置部门(质量工程师)")]
        [System.ComponentModel.Browsable(false)]
        public string DeptOfQuality
        {
            // A plain string with no format check. Whether it names one department or several is
            // left to the code that reads it.
            get;
            set;
        }
        /// <summary>
        /// 经营经理所在部门
        /// </summary>
        [DisplayName("配置部门(经营经理)")]
        [System.ComponentModel.Browsable(false)]
        public string DeptOfMarket
        {
            // Like the two department settings above, it is hidden from editors and null until
            // something sets it.
            get;
            set;
        }

        /// <summary>
        /// 项目WBS流程
        /// </summary>
        [DisplayName("项目WBS流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string ProjWBSFormID
        {
            // The form ID is kept as text rather than a Guid, so a mistyped ID is not caught when
            // the value is set.
            get;
            set;
        }

        /// <summary>
        /// 专业WBS流程
        /// </summary>
        [DisplayName("专业WBS流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string SpeWBSFormID
        {
            // Hidden and unchecked like ProjWBSFormID. The two IDs are independent, and nothing
            // here relates one to the other.
            get;
            set;
        }
        /// <summary>
        /// 卷册负责人角色名
        /// </summary>
        [DisplayName("卷册负责人角色名")]
        public string RollOwnerRoleName
        {
            // It has no Browsable(false), so it shows in editors, unlike the WBS form IDs above.
            // Null or empty values are accepted.
            get;
            set;
        }
        /// <summary>
        /// 资料批量下载URL
        /// </summary>
        [DisplayName("资料批量下载URL")]
        public string FileDownLoadUrl { get; set; }

        /// <summary>
        /// 升版流程ID
        /// </summary>
        [DisplayName("升版流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string UpgradeFormID { get; set; }
        /// <summary>
        /// 内审版流程ID
        /// </summary>
        [DisplayName("内审版流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string InterFormID { get; set; }

        /// <summary>
        /// 报批版流程ID
        /// </summary>
        [DisplayName("报批版流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string ApproveFormID { get; set; }

        /// <summary>
        /// 收口版流程ID
        /// </summary>
        [DisplayName("收口版流程ID")]
        public string CloseMgrID { get; set; }

        /// <summary>
        /// OBS流程ID
        /// </summary>
        [DisplayName("OBS流程ID")]
        public string OBSFormID { get; set; }
        
        /// <summary>
        /// 文件预览临时文件存放目录
        /// </summary>
        [DisplayName("文件预览临时文件存放目录")]
        public string BaseFolderName { get; set; }
        /// <summary>
        /// 成品文件存放目录
        /// </summary>
        [DisplayName("成品文件存放目录")]
        public string ProductStorage { get; set; }
        /// <summary>
        /// 签字成品文件存放目录
        /// </summary>
        [DisplayName("签字成品文件存放目录")]
        public string SignProductStorage { get; set; }
        /// <summary>
        /// 签字PDF文件存放目录
        /// </summary>
        [DisplayName("批转PDF文件存放目录")]
        public string SignPdfStorage { get; set; }

        /// <summary>
        /// 白图上传存放的目录
        /// </summary>
        [DisplayName("白图上传存放的目录")]
        [System.ComponentModel.Browsable(false)]
        public string PLTPublishStorage { get; set; }


        /// <summary>
        /// "设计策划书"流程ID（综合专业）
        /// </summary>
        [DisplayName("项目综合计划书流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string ProjPlanFormID { get; set; }

        /// <summary>
        /// "设计策划书"流程ID（非综合专业）
        /// </summary>
        [DisplayName("专业计划书流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string SpecPlanFormID { get; set; }

        /// <summary>
        /// 设计计划书模板地址
        /// </summary>
        [DisplayName("设计计划书模板地址")]
        [System.ComponentModel.Browsable(false)]
        public string TemplateAddress
        {
            // Hidden from editors. Nothing here checks that the path exists.
            get;
            set;
        }

        /// <summary>
        /// 计划书临时存储路径
        /// </summary>
        [DisplayName("计划书临时存储路径")]
        [System.ComponentModel.Browsable(false)]
        public string ExportFilesSaveAddress
        {
            // No check is made here that the folder exists or can be written to.
            get;
            set;
        }

        /// <summary>
        /// 生产月的.....01
        /// </summary>
        [DisplayName("生产月开始时间")]
        public string ProductMonthStartDate { get; set; }
        /// <summary>
        /// 生产月的.....05
        /// </summary>
        [DisplayName("生产月结束时间")]
        public string ProductMonthEndDate { get; set; }

        /// <summary>
        /// 卷册预警天数
        /// </summary>
        [DisplayName("卷册预警天数")]
        public int RollWaringDates { get; set; }

        /// <summary>
        /// 卷册下的平均成品数
        /// </summary>
        [DisplayName("卷册下的平均成品数")]
        [System.ComponentModel.Browsable(false)]
        public int ProductNum { get; set; }

        /// <summary>
        /// 成品的平均批签批转时间s
        /// </summary>
        [DisplayName("成品的平均批签批转时间（s）")]
        [System.ComponentModel.Browsable(false)]
        public int ProductTime { get; set; }

        /// <summary>
        /// dwg签名文件上传位置
        /// </summary>
        [DisplayName("dwg签名文件上传位置")]
        [System.ComponentModel.Browsable(false)]
        public string DwgSignPath { get; set; }
        /// <summary>
        /// 图片签名文件上传位置
        /// </summary>
        [DisplayName("图片签名文件上传位置")]
        [System.ComponentModel.Browsable(false)]
        public string ImgSignPath { get; set; }
        /// <summary>
        /// 互提资料流程ID|外部资料
        /// </summary>
        [DisplayName("互提资料流程ID|外部资料流程ID")]
        public string MutualAndOutFormID { get; set; }
        /// <summary>
        /// 生产流程ID
        /// </summary>
        [DisplayName("生产流程ID")]
        [System.ComponentModel.Browsable(false)]
        public string EPMSWorkFlowID { get; set; }
        /// <summary>
        /// 批量下载目录
        /// </summary>
        [DisplayName("批量下载目录")]
        public string EPMSBatchDownloadPath { get; set; }
        /// <summary>
        /// 成品批量下载批转PDF目录
        /// </summary>
        [DisplayName("批量下载批转PDF目录")]
        public string EPMSBatchDownloadSignPdfPath { get; set; }
        /// <summary>
        /// 成品批量下载批转DWG目录
        /// </summary>
        [DisplayName("批量下载批转Dwg目录")]
        public string EPMSBatchDownloadSignDwgPath
        {
            // Set independently of EPMSBatchDownloadPath and EPMSBatchDownloadSignPdfPath. This
            // class derives none of the three folders from another.
            get;
            set;
        }

        /// <summary>
        /// 批转类型
        /// </summary>
        [DisplayName("批转类型")]
        [System.ComponentModel.Browsable(false)]
        public string CurrentConvertType { get; set; }
        /// <summary>
        /// 批转plt存放路径
        /// </summary>
        [DisplayName("批转plt路径")]
        [System.ComponentModel.Browsable(false)]
        public string ConvertPltPath
        {
            // Hidden from editors and null on the default object.
            get;
            set;
        }
        /// <summary>
        /// 批转pdf存放路径
        /// </summary>
        [DisplayName("批转pdf路径")]
        [System.ComponentModel.Browsable(false)]
        public string ConvertPdfPath
        {
            // Paired with ConvertPltPath. CurrentConvertType is a separate string, and this class
            // does not choose between the two paths based on it.
            get;
            set;
        }

        /// <summary>
        /// 成员配置是否可以配置管理人员
        /// </summary>
        [DisplayName("成员配置是否可以配置管理人员")]
        public bool CanConfigMgrUser { get; set; }

        /// <summary>
        /// 综合专业
        /// </summary>
        [DisplayName("综合专业")]
        public string ZHSpecialName { get; set; }

        /// <summary>
        /// 项目前期阶段
        /// </summary>
        [DisplayName("项目前期阶段")]
        [System.ComponentModel.Browsable(false)]
        public string PreviousProjPhase { get; set; }

        /// <summary>
        /// 是否按照生产月提取配置
        /// </summary>
        [DisplayName("是否按照生产月提取时间")]
        [System.ComponentModel.Browsable(false)]
        public string IsFilterByProductDate { get; set; }

        /// <summary>
        /// 这个勘测专业的ids
        /// </summary>
        [DisplayName("勘测专业")]
        [System.ComponentModel.Browsable(false)]
        public string SuverySpecialtyIDs { get; set; }

        /// <summary>
        /// 勘测事业部的部门Id
        /// </summary>
        [DisplayName("勘测事业部部门ID")]
        [System.ComponentModel.Browsable(false)]
        public string SuveryDeptID { get; set; }

        /// <summary>
        /// 生产部门Code
        /// </summary>
        [DisplayName("客户甲生产部门Code")]
        [System.ComponentModel.Browsable(false)]
        [Source(SourceUrl = "~/Sys/OrgUsers/OrgSelector.aspx", ResultAttr = "att3")]
        public List<string> ProductDeptCodes
        {
            // The list has no initializer, so on the default object it is null rather than empty,
            // and readers must allow for that. Duplicate entries are not filtered out.
            get;
            set;
        }
        /// <summary>
        /// 生产部门Code
        /// </summary>
        [DisplayName("客户甲生产部门Code")]
        [System.ComponentModel.Browsable(false)]
        public string ProductDeptCode
        {
            // It shares its display name with ProductDeptCodes but is a separate value. Setting
            // one does not update the other.
            get;
            set;
        }
       
        /// <summary>
	    /// 生产部门Code(对应旧平台的ManufactureDeptID)
	    /// </summary>
	    [DisplayName("客户乙生产部门Code(对应旧平台的ManufactureDeptID)")]
	    [System.ComponentModel.Browsable(false)]
	    public string ProductDeptIDRelCode { get; set; }

        /// <summary>
        /// "总承包"板块名称配置
        /// </summary>
        [DisplayName("总承包板块板块名称")]
        public string GeneralPlateName { get; set; }

        /// <summary>
        /// 项目组成员流程配置页面，需要选择的角色
        /// </summary>
        [DisplayName("项目组成员配置角色")]
        public string RoleInXMZCYPZ { get; set; }

        /// <summary>
        /// 项目管理人员批量变更，可变更人员
        /// </summary>
        [DisplayName("项目管理人员批量变更流程中可变更的角色")]
        public string BatchChangeRoleName { get; set; }

        /// <summary>
        /// 项目管理层变更流程,各个角色对应的变更的角色，各个以&号区分
        /// </summary>
        [DisplayName("项目管理层人员变更流程角色对应")]
        public string ProjMgrUserRoleScope { get; set; }

        /// <summary>
        /// 项目启动时不需要复制前期项目的子阶段编号
        /// </summary>
        [DisplayName("项目启动时不需要复制前期项目的子阶段编号")]
        [System.ComponentModel.Browsable(false)]
        public string ProjStartNotCopyPreProjCode { get; set; }


        /// <summary>
        /// 经营管理部门id
        /// </summary>
        [DisplayName("经营管理部门id")]
        [System.ComponentModel.Browsable(false)]
        public string JYManageDeptId { get; set; }

        /// <summary>
        /// 计划工程师角色
        /// </summary>
        [DisplayName("计划工程师")]
        [System.ComponentModel.Browsable(false)]
        public string PlanEngineerRole { get; set; }

        /// <summary>
        /// 设计计划进度是否依据工日
        /// </summary>
        [DisplayName("计划进度依据工日")]
        public bool PlanBasicWordDay { get; set; }
        /// <summary>
        /// 是否启用"工程设计计划"控制
        /// </summary>
        [DisplayName("是否启用\"工程设计计划\"控制")]
        public bool IsEnableProjectDesignPlan { get; set; }

        /// <summary>
        /// 项目计划填报流程是否可以直接修改计划数据
        /// </summary>
        [DisplayName("项目计划填报流程是否可以直接修改计划数据")]
        public bool MgrPlanFillIsCanModify { get; set; }

        /// <summary>
        /// 设计项目管理系统标题
        /// </summary>
        [DisplayName("设计项目管理系统标题")]
        public string PortalTitle { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            // The base save runs first. The cache is cleared only if the save returns normally.
            base.Save();
            // The next Instance read rebuilds through BuildInstance, so objects obtained before
            // the save are no longer the shared one.
            instance = null;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public override void Delete()
        {
            // A throw here leaves the cached object in place.
            base.Delete();
            // Forces a rebuild on the next Instance read instead of handing out the deleted
            // object.
            instance = null;
        }



        /// <summary>
        /// Lock object for the build in Instance. As a static field initializer, it is set before
        /// Instance first reads the static instance field.
        /// </summary>
        private static object InstanceObject = new object();
        /// <summary>
        /// 单实例
        /// </summary>
        public static EPMSConfig Instance
        {
            get
            {
                // Fast path: once cached, the object is returned without locking.
                if (instance == null)
                {
                    // Serialises first-time builds, so only one thread runs the code inside at a
                    // time.
                    lock (InstanceObject)
                    {
                        // Rechecked because another thread may have filled the cache while this
                        // one waited. Skipping the check would build a second object and replace
                        // the first one already handed out.
                        if (instance == null)
                        {
                            // Exists so that Id can be read. As the fallback it has
                            // CanConfigMgrUser, PlanBasicWordDay, IsEnableProjectDesignPlan and
                            // MgrPlanFillIsCanModify false, RollWaringDates, ProductNum and
                            // ProductTime 0, and all strings and lists null.
                            EPMSConfig created = new EPMSConfig();

                            EPMSConfig c = BuildInstance<EPMSConfig>(created.Id);
                            // When BuildInstance returns null, the default-valued object is kept,
                            // so the cache is always filled after this block.
                            if (c != null)
                            {
                                created = c;
                            }
                            // Stored under the lock, so later readers share this object until
                            // Save, Delete or Reset clears it.
                            instance = created;
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            // Only clears the cache and does not call base.Reset. The following Instance read
            // builds the object again.
            instance = null;
        }

        #region 配置

        /// <summary>
        /// 组织人员同步配置
        /// </summary>
        [DisplayName("组织人员同步接口开关")]
        [System.ComponentModel.Category("系统配置信息")]
        [System.ComponentModel.Browsable(false)]
        public string DeptUserInterface { get; set; }
        /// <summary>
        /// 出版负责人角色部门
        /// </summary>
        [DisplayName("出版负责人角色部门出版中心")]
        [System.ComponentModel.Category("出版配置信息")]
        [System.ComponentModel.Browsable(false)]
        public string PublishRoleDeptId { get; set; }
        /// <summary>
        /// A类流程出版负责人
        /// </summary>
        [DisplayName("正式出版流程负责人角色")]
        [System.ComponentModel.Category("出版配置信息")]
        [System.ComponentModel.Browsable(false)]
        public string PublishRoleA { get; set; }
        /// <summary>
        /// B类流程角色
        /// </summary>
        [DisplayName("零散出版负责人角色")]
        [System.ComponentModel.Category("出版配置信息")]
        [System.ComponentModel.Browsable(false)]
        public string PublishRoleB { get; set; }
        /// <summary>
        /// 成品发送单归档份数默认份数为1的出版类型
        /// </summary>
        [DisplayName("成品发送单归档份数默认份数为1的出版类型")]
        [System.ComponentModel.Category("出版配置信息")]
        [System.ComponentModel.Browsable(false)]
        public string PublishDefaultValue1 { get; set; }
        /// <summary>
        /// 第二步部门和角色名
        /// </summary>
        [DisplayName("出版流程第二步骤处理人部门及角色")]
        [System.ComponentModel.Category("出版配置信息")]
        [System.ComponentModel.Browsable(false)]
        public string PublishSecondActDeptAndRoleName { get; set; }
        /// <summary>
        /// 安排任务需要显示的类型
        /// </summary>
        [DisplayName("出版流程打印底图或蓝图工作安排类型")]
        [System.ComponentModel.Category("出版配置信息")]
        [System.ComponentModel.Browsable(false)]
        public string PublishWorkType { get; set; }

        /// <summary>
        /// 签名文件下载URL
        /// </summary>
        [DisplayName("签名文件下载URL")]
        public string ProductSignNatureDownLoadUrl { get; set; }

        /// <summary>
        /// 成品批量下载URL
        /// </summary>
        [DisplayName("成品批量下载URL")]
        public string ProductDownLoadUrl { get; set; }

        /// <summary>
        /// PDF成品下载URL
        /// </summary>
        [DisplayName("PDF成品下载URL")]
        public string ProductPDFDownLoadUrl { get; set; }

        /// <summary>
        /// PDF本地上传URL
        /// </summary>
        [DisplayName("PDF本地上传URL")]
        public string ProductPDFUpLoadUrl { get; set; }

        /// <summary>
        /// 出版人员工号
        /// </summary>
        [DisplayName("出版人员工号")]
        public string PublishUserCodes { get; set; }

        /// <summary>
        /// 需要上传批文的stage名称
        /// </summary>
        [DisplayName("需要批准文件的阶段名称")]
        [System.ComponentModel.Browsable(true)]
        [Source(SourceUrl = "~/EPMS/Obsolete/ProjectPhaseSelector.aspx", ResultAttr = "name")]
        public List<string> NeedPhaseNameOfApprovalDoc
        {
            // Explicitly marked Browsable(true), unlike the hidden ProductDeptCodes list. It is
            // likewise null, not empty, on the default object.
            get;
            set;
        }

        /// <summary>
        /// 二维码地址
        /// </summary>
        [DisplayName("二维码地址")]
        public string QRCodeUrl
        {
            // No format check is made here. An empty or null address is stored as given.
            get;
            set;
        }
        #endregion
    }
}
