using Belbeto.Framework;

namespace EDPortal.BLL.MM.MSM
{
    /// <summary>
    /// 项目经费分配单
    /// </summary>
    [Table("MSM_ProjectMoneySplitForm")]
    public class ProjectMoneySplitForm:BaseEntity
    {
        /// <summary>
        /// Primary key of MSM_ProjectMoneySplitForm. ProjectMoneySplitFormDetail rows point back to
        /// this form through their ProjectMoneySplitFormId.
        /// </summary>
        [Key]
        public string ProjectMoneySplitFormId { get; set; } 
        /// <summary>
        /// 拆分年份
        /// </summary>
        public int InYear { get; set; }
        /// <summary>
        ///拆分月份
        /// </summary>
        public int InMonth { get; set; }
        /// <summary>
        /// 拆分部门
        /// </summary>
        public string SplitDept { get; set; }
        /// <summary>
        /// 拆分部门ID
        /// </summary>
        public string SplitDeptId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 扩展属性
        /// </summary>
        public string ExtendedAttribute { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 扩展属性
        /// </summary>
        public string Ext { get; set; }
        /// <summary>
        /// 申请类型
        /// </summary>
        public int ApplyType { get; set; }
    }
}
