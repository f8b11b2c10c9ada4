using System;
using Belbeto.Framework;

namespace EDPortal.BLL.MM.Publish
{
    /// <summary>
    /// 文件发送审批单明细
    /// </summary>
    [Table("MM_Publish_ApplyAddCopyFormDetail")]
    public class ApplyAddCopyFormDetail:BaseEntity
    {
        /// <summary>
        /// Primary key of MM_Publish_ApplyAddCopyFormDetail. ApplyAddCopyFormId ties the row to its
        /// form, and ApplyFormDetailId ties it to the application detail it extends. Nothing in
        /// this class recomputes SumNum from SendNum, SaveNum and ArchiveNum; SumNum holds whatever
        /// value is assigned. ZheA1 is decimal, so unlike ZA4 and the other counts it can hold a
        /// fractional value.
        /// </summary>
        [Key]
        public string ApplyAddCopyFormDetaiId { get; set; }
        /// <summary>
        /// 申请单明细关联ID
        /// </summary>
        public string ApplyFormDetailId { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public string ApplyAddCopyFormId { get; set; }
        /// <summary>
        /// 文件编码
        /// </summary>
        public string FileCode { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 外发数量
        /// </summary>
        public int SendNum { get; set; }
        /// <summary>
        /// 本部存根数量
        /// </summary>
        public int SaveNum { get; set; }
        /// <summary>
        /// 档案室数量
        /// </summary>
        public int ArchiveNum { get; set; }
        /// <summary>
        /// 总数
        /// </summary>
        public int SumNum { get; set; }
        /// <summary>
        /// 带A0版数量
        /// </summary>
        public int A0 { get; set; }
        /// <summary>
        /// 带A1版数量
        /// </summary>
        public int A1 { get; set; }
        /// <summary>
        /// 带A2版数量
        /// </summary>
        public int A2 { get; set; }
        /// <summary>
        /// 带A3版数量
        /// </summary>
        public int A3 { get; set; }
        /// <summary>
        /// 带A4版数量
        /// </summary>
        public int A4 { get; set; }
        /// <summary>
        /// 其他(光盘等个数)
        /// </summary>
        public int OtherNum { get; set; }
        /// <summary>
        /// 折A4个数
        /// </summary>
        public int ZA4 { get; set; }
        /// <summary>
        /// 折A1个数
        /// </summary>
        public decimal ZheA1 { get; set; }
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

        /// <summary>
        /// 统计(加发加蓝)
        /// </summary>
        public string  PublishType { get; set; }
    
    }
}
