using Belbeto.Framework;

namespace EDPortal.BLL.MM.QM
{
    /// <summary>
    /// 公司的专业信息
    /// </summary>
    [Table("MQM_CompanyQualifiedSpecialty")]
    public class CompanyQualifiedSpecialty:BaseEntity
    {
        /// <summary>
        /// 实体编号
        /// </summary>
        [Key]
        public string CompanyQualifiedSpecialtyId { get; set; }

        /// <summary>
        /// 实体编号
        /// </summary>
        public string CompanyQualifiedEntityId { get; set; }

        /// <summary>
        /// 专业名称
        /// </summary>
        public string SpecialtyName { get; set; }
        /// <summary>
        /// 专业编号
        /// </summary>
        public string SpecialtyId { get; set; }

        /// <summary>
        /// 专业编码
        /// </summary>
        public string SpecialtyCode { get; set; }

        /// <summary>
        /// 范围备注
        /// </summary>
        public string ScopeRemark { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 扩展属性
        /// </summary>
        public string Ext { get; set; }
    }
}
