using Belbeto.Framework;

namespace EDPortal.BLL.MM.MSM
{
    /// <summary>
    /// 项目经费分配单明细
    /// </summary>
    [Table("MSM_ProjectMoneySplitFormDetail")]
    public class ProjectMoneySplitFormDetail:BaseEntity
    {
        /// <summary>
        /// Primary key of MSM_ProjectMoneySplitFormDetail. ProjectMoneySplitFormId ties the row to
        /// its ProjectMoneySplitForm header, and ProjectSplitEntityId ties it to the
        /// ProjectSplitEntity being allocated. The money columns are decimal, so amounts keep exact
        /// fractional values. YQRatio is kept as a percentage and ZLRatio as an amount in yuan.
        /// </summary>
        [Key]
        public string ApplyFormDetailId { get; set; }
        /// <summary>
        /// 关联MoneySplitFormId
        /// </summary>
        public string ProjectMoneySplitFormId { get; set; }
        /// <summary>
        /// 申请实体关联ID
        /// </summary>
        public string ProjectSplitEntityId { get; set; }
        /// <summary>
        /// 项目阶段ID
        /// </summary>
        public string PhaseId { get; set; }
        /// <summary>
        ///合同ID
        /// </summary>
        public string ContractId { get; set; }
        /// <summary>
        /// 合同名称
        /// </summary>
        public string ContractName { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectId { get; set; }
        /// <summary>
        /// 发文收文面积
        /// </summary>
        public decimal SendMoney { get; set; }
        /// <summary>
        /// 计划经费
        /// </summary>
        public decimal PlanMoney { get; set; }
        /// <summary>
        /// 目前负责人月度时间
        /// </summary>
        public decimal NowMoney { get; set; }
        /// <summary>
        /// 累计计划拆分经费（元）
        /// </summary>
        public decimal SumPlanMoney { get; set; }
        /// <summary>
        /// 项目管理费(元)
        /// </summary>
        public decimal ManagerCost { get; set; }
        /// <summary>
        /// 院内折算比例(%)
        /// </summary>
        public decimal YQRatio { get; set; }

        /// <summary>
        /// 院内折算经费(元)
        /// </summary>
        public decimal ZLRatio { get; set; }
       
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
