using System;
using Belbeto.Framework;

namespace EDPortal.BLL.MM.MSM
{
    /// <summary>
    /// 申请实体表
    /// </summary>
    [Table("MSM_ProjectSplitEntity")]
    public class ProjectSplitEntity:BaseEntity
    {
        /// <summary>
        /// Primary key of MSM_ProjectSplitEntity. ProjectMoneySplitFormDetail rows refer to it
        /// through ProjectSplitEntityId. SplitMoney is decimal, so amounts stay exact. ApplyDate is
        /// a non-nullable DateTime, so an entity built without setting it holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        [Key]
        public string ProjectSplitEntityId { get; set; }
        /// <summary>
        /// 拆分归属部门
        /// </summary>
        public string SplitDept { get; set; }
        /// <summary>
        ///拆分归属部门ID
        /// </summary>
        public string SplitDeptId { get; set; }
        /// <summary>
        /// 合同名称
        /// </summary>
        public string ContractName { get; set; }
        /// <summary>
        /// 合同编号
        /// </summary>
        public string ContractCode { get; set; }
        /// <summary>
        /// 合同ID
        /// </summary>
        public string ContractId { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectId { get; set; }
        /// <summary>
        /// 项目编号
        /// </summary>
        public string ProjectCode { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 阶段名称
        /// </summary>
        public string PhaseName { get; set; }
        /// <summary>
        /// 阶段ID
        /// </summary>
        public string PhaseId { get; set; }
        /// <summary>
        /// 拆分金额
        /// </summary>
        public decimal SplitMoney { get; set; }
        /// <summary>
        ///申请人
        /// </summary>
        public string ApplyPeople { get; set; }
        /// <summary>
        /// 申请人ID
        /// </summary>
        public string ApplyPeopleId { get; set; }
        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime  ApplyDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 扩展属性
        /// </summary>
        public string Ext { get; set; }
    }
}
