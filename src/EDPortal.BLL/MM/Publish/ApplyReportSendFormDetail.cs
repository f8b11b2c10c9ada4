using System;
using Belbeto.Framework;

namespace EDPortal.BLL.MM.Publish
{
    /// <summary>
    /// 文件发送审批单明细
    /// </summary>
    [Table("MM_Publish_ApplyReportSendFormDetail")]
    public class ApplyReportSendFormDetail:BaseEntity
    {
        /// <summary>
        /// Primary key of MM_Publish_ApplyReportSendFormDetail. ApplyReportSendFormId ties the row
        /// to its form, and ApplyFormDetailId ties it to the application detail being sent. PapeNum
        /// and SumNum are stored independently; neither one is derived from the other here.
        /// </summary>
        [Key]
        public string ApplyReportSendFormDetailId { get; set; }
        /// <summary>
        /// 申请单明细关联ID
        /// </summary>
        public string ApplyFormDetailId { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public string ApplyReportSendFormId { get; set; }
        /// <summary>
        /// 文件编码
        /// </summary>
        public string FileCode { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 本次发送份数
        /// </summary>
        public int PapeNum { get; set; }
        /// <summary>
        /// 总数
        /// </summary>
        public int SumNum { get; set; }
        /// <summary>
        /// Version
        /// </summary>
        public string Version { get; set; }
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
