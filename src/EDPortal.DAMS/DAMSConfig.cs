/*
 * Keeps the digital archive module's settings in one shared object reached through Instance:
 * storage folders, addresses, and limits for borrowing and preview. Instance builds the object
 * once under a lock from BuildInstance with the fixed Id, keeps a default-valued object when that
 * returns null, and caches it in the static field. Save, Delete and Reset all clear that cache.
 * The next read of Instance then builds a new object rather than returning the one just changed,
 * so references taken earlier no longer point at the shared instance.
 */
using System;
using Belbeto.Configuration;
using System.ComponentModel;
namespace EDPortal.DAMS
{
    /// <summary>
    /// 数字档案馆配置
    /// </summary>
    [Serializable]
    public class DAMSConfig:BaseConfig
    {
        /// <summary>
        /// Shared object returned by Instance. Save, Delete and Reset each set it back to null.
        /// </summary>
        private static DAMSConfig instance;

        /// <summary>
        /// 构造函数
        /// </summary>
        private DAMSConfig()
        {
        }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public override Guid Id
        {
            // The same constant is used on every call. Changing it changes the argument Instance
            // passes to BuildInstance.
            get { return new Guid("95C088D9-A1B8-4050-AF5B-66DC5DB1FA19"); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get { return "数字档案馆配置"; }
        }
        /// <summary>
        /// 数字档案馆的存储路径
        /// </summary>
        [DisplayName("档案存储路径")]
        public string ArcFileStorage { get; set; }
        /// <summary>
        /// 设计院代号
        /// </summary>
        [DisplayName("设计院编号")]
        public string YardCode { get; set; }
        /// <summary>
        /// 生产管理一体化平台成品存储路径
        /// </summary>
        [DisplayName("一体化平台签字后成品存储路径")]
        public string ProductFileStorage { get; set; }
        /// <summary>
        /// 生产管理一体化平台签字前成品存储路径
        /// </summary>
        [DisplayName("一体化平台签字前成品存储路径")]
        public string NoSignProductFileStorage { get; set; }
        /// <summary>
        /// 预览成品存储路径，PDF文件
        /// </summary>
        [DisplayName("预览成品存储路径，PDF文件")]
        public string PDFProductFileStorage { get; set; }
        /// <summary>
        /// 预览成品存储路径，PLT文件
        /// </summary>
        [DisplayName("预览成品存储路径，PLT文件")]
        public string PLTProductFileStorage { get; set; }
        /// <summary>
        /// 历史成品存储路径，用于检索利用
        /// </summary>
        [DisplayName("历史成品存储路径，用于检索利用")]
        public string OldProductFileStorage { get; set; }

        /// <summary>
        /// 生产管理一体化平台生产管理系统电子表单A类最终PDF存放地址（公共的数据区）
        /// </summary>
        [DisplayName("一体化平台标准表单最终PDF路径")]
        public string StandardizedFormPDFAddress { get; set; }

        /// <summary>
        /// 数字档案馆电子表单存放位置
        /// </summary>
        [DisplayName("数字档案馆DAMS电子表单存储路径")]
        public string DAMSFormStorage { get; set; }

        /// <summary>
        /// 档案门户滚动图片存放位置
        /// </summary>
        [DisplayName("档案门户滚动图片存放位置")]
        public string PortalImages { get; set; }

        /// <summary>
        /// 档案门户新闻附件存放位置
        /// </summary>
        [DisplayName("档案门户新闻附件存放位置")]
        public string PortalAttach { get; set; }

        /// <summary>
        /// 生产管理一体化平台URL
        /// </summary>
        [DisplayName("一体化平台访问地址")]
        public string DORDELINWebAppURL { get; set; }

        /// <summary>
        /// 年报临时文件存放位置
        /// </summary>
        [DisplayName("档案年报临时存放位置")]
        public string DossierAnnualStorage { get; set; }

        /// <summary>
        /// 电子文件存放路径（非DAMS）
        /// </summary>
        [DisplayName("一体化平台文件存储根目录")]
        public string DORDELINFileStorage { get; set; }

        /// <summary>
        /// 信息部门ID
        /// </summary>
        [DisplayName("信息部门ID")]
        public string DORDELINInfoDeptID { get; set; }

        /// <summary>
        /// 可编辑的电子文件扩展名
        /// </summary>
        [DisplayName("可编辑电子文件扩展名")]
        public string EditExtendNames { get; set; }

        /// <summary>
        /// 档案管理模块的ID
        /// </summary>
        [DisplayName("档案管理模块ID")]
        public string DAMSModuleID { get; set; }

        /// <summary>
        /// 设计计划平衡流程，配置FormID
        /// </summary>
        [DisplayName("工程设计计划FormID")]
        public string ProjectDesignPlanFormID { get; set; }

        /// <summary>
        /// 共享临时目录
        /// </summary>
        [DisplayName("共享临时目录")]
        public string ShareFolder { get; set; }


        /// <summary>
        /// 打包zip、下载脊标等，临时存放路径
        /// </summary>
        [DisplayName("打包zip、下载脊标等，临时存放路径")]
        public string BatchDownTemp { get; set; }


        /// <summary>
        /// 最后一级目录为案卷的档案类型
        /// </summary>
        [DisplayName("文件最后一级目录为案卷的档案类型")]
        [System.ComponentModel.Browsable(false)]
        public string ContainDossierFolder { get; set; }

        /// <summary>
        /// 批量下载打包临时目录
        /// </summary>
        [DisplayName("批量下载临时目录")]
        [System.ComponentModel.Browsable(false)]
        public string BatchDownLoadTemp { get; set; }
        /// <summary>
        /// 扫描成品存储路径，TIF文件
        /// </summary>
        [DisplayName("扫描成品存放路径，TIF文件")]
        [System.ComponentModel.Browsable(false)]
        public string TIFProductFIleStorage { get; set; }

        /// <summary>
        /// 生产管理一体化平台生产管理系统电子表单附件批量下载路径
        /// </summary>
        [DisplayName("通用附件批量下载路径")]
        [System.ComponentModel.Browsable(false)]
        public string AttachmentBatchDownUrl { get; set; }

        /// <summary>
        /// 配置的公文流程包名
        /// </summary>
        [DisplayName("公文流程包名")]
        public string FileFormPackageNames { get; set; }

        #region 档案系统

        /// <summary>
        /// 服务器转码服务地址
        /// </summary>
        [DisplayName("地形图服务地址")]
        public string MapServiceUrl { get; set; }

        /// <summary>
        /// 借阅时长
        /// </summary>
        [DisplayName("借阅时长（月）")]
        [System.ComponentModel.Category("档案借阅")]
        public int BorrowMoths { get; set; }

        /// <summary>
        /// 续借时长
        /// </summary>
        [DisplayName("续借时长（月）")]
        [System.ComponentModel.Category("档案借阅")]
        public int ContinueBorrowMoths { get; set; }

        /// <summary>
        /// 底图最多可借阅的天数
        /// </summary>
        [DisplayName("底图最多借阅天数")]
        [System.ComponentModel.Category("档案借阅")]
        public int BaseMapMaxBorrowDays { get; set; }

        /// <summary>
        /// 档案最多借阅时长
        /// </summary>
        [DisplayName("档案最多借阅时长（月）")]
        [System.ComponentModel.Category("档案借阅")]
        public int MaxBorrowMonths { get; set; }

        /// <summary>
        /// 不需要控制借阅数量的档案类型(用分隔符)
        /// </summary>
        [DisplayName("不控制借阅数量的档案类型")]
        [System.ComponentModel.Category("档案借阅")]
        public string NoControlNumCatgory { get; set; }

        /// <summary>
        /// 预览tif缩放的宽度
        /// </summary>
        [DisplayName("预览tif缩放宽度")]
        [System.ComponentModel.Category("档案预览")]
        public int ViewTifZoomWidth { get; set; }
        #endregion

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            // The base save runs first. If it throws, the line below is skipped and the cached
            // object stays.
            base.Save();
            // After a successful save the cache is dropped, so the next Instance read calls
            // BuildInstance again. Callers holding the object they just saved keep a reference to
            // the old instance, not the newly built one.
            instance = null;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public override void Delete()
        {
            // If the base delete throws, the cache is left as it was.
            base.Delete();
            // Forces the next Instance read to rebuild instead of returning the deleted object.
            instance = null;
        }

        /// <summary>
        /// Guards the build inside Instance. As a static field initializer, it is set before
        /// Instance first touches the static instance field.
        /// </summary>
        private static object InstanceObject = new object();

        /// <summary>
        /// 单实例
        /// </summary>
        public static DAMSConfig Instance
        {
            get
            {
                // Fast path: a filled cache is returned without locking.
                if (instance == null)
                {
                    // Only one thread at a time may run the build below.
                    lock (InstanceObject)
                    {
                        // Rechecked under the lock because a thread that was waiting may find the
                        // cache already filled by the thread before it. Without this, a second
                        // object would replace the first.
                        if (instance == null)
                        {
                            // Needed only to read Id, which is an instance member. It is also the
                            // fallback, in which BorrowMoths, ContinueBorrowMoths,
                            // BaseMapMaxBorrowDays, MaxBorrowMonths and ViewTifZoomWidth are 0 and
                            // every string is null.
                            DAMSConfig created = new DAMSConfig();

                            DAMSConfig c = BuildInstance<DAMSConfig>(created.Id);
                            // When BuildInstance returns null, the default-valued object is kept
                            // rather than leaving the cache empty.
                            if (c != null)
                            {
                                created = c;
                            }
                            // Set while holding the lock, so every later reader shares this object
                            // until Save, Delete or Reset clears it.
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
            // Clears only the cache and does not call base.Reset. The following Instance read
            // builds the object again.
            instance = null;
        }
    }
}
