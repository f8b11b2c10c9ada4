/*
 * Holds the portal's system-wide settings in one shared object reached through the static Instance
 * property. The first read of Instance takes a lock and calls BuildInstance with the fixed Id. If
 * that returns null, it falls back to a fresh object with default values, and it caches the result
 * in the static instance field for every caller. Delete and Reset drop that cache so the next read
 * builds the object again, but Save leaves the cached object in place. The System.ComponentModel
 * attributes on the properties only label, group or hide them for editors that read that metadata.
 */
using System;
using System.ComponentModel;
using Belbeto.Configuration;

namespace EDPortal.BLL.Sys
{
    /// <summary>
    /// 系统配置
    /// </summary>
    [Serializable]
    public class SysConfig : BaseConfig
    {
        /// <summary>
        /// Shared object handed out by Instance. It is null before the first read, and again after
        /// Delete or Reset, which forces a rebuild on the next read.
        /// </summary>
        private static SysConfig instance;
        /// <summary>
        /// 构造函数
        /// </summary>
        private SysConfig()
        {
        }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public override Guid Id
        {
            // Every call builds a Guid from the same constant, so all instances report equal Id
            // values. Because Id is an instance member, Instance must create an object just to
            // read it before any cached object exists.
            get { return new Guid("07149176-3345-47C2-8476-2683DBBF0CCB"); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get { return "系统管理配置"; }
        }

        /// <summary>
        /// 网盘基本URL
        /// </summary>
        [System.ComponentModel.Category("云盘配置")]
        [DisplayName("云盘域名")]
        public string YPBaseURL { get; set; }
        
        /// <summary>
        /// 网盘唯一Key
        /// </summary>
        [System.ComponentModel.Category("云盘配置")]
        [DisplayName("云盘Key")]
        public string YPKey { get; set; }

        /// <summary>
        /// 网盘认证口令
        /// </summary>
        [System.ComponentModel.Category("云盘配置")]
        [DisplayName("云盘PassWord")]
        public string YPPassWord { get; set; }


        /// <summary>
        /// 主系统地址
        /// </summary>
        [DisplayName("主系统系统地址")]
        public string MainWebAppPath { get; set; }

        /// <summary>
        /// 设计项目管理系统模块ID
        /// </summary>
        [DisplayName("设计项目管理系统模块名称")]
        public string EPMSModuleName { get; set; }

        /// <summary>
        /// 设计管理系统地址
        /// </summary>
        [DisplayName("设计管理系统地址")]
        public string EPMSWebAppPath { get; set; }


        /// <summary>
        /// 数字化档案馆模块ID
        /// </summary>
        [DisplayName("档案系统模块名称")]
        public string DAMSModuleName { get; set; }
        /// <summary>
        /// 数字化档案馆地址
        /// </summary>
        [DisplayName("档案系统WebAppPath")]
        public string DAMSWebAppPath { get; set; }
        /// <summary>
        /// 标准表单模板文件路径
        /// </summary>
        [DisplayName("标准表单模板文件路径")]
        public string StandardizedFormTemplateAddress { get; set; }
        /// <summary>
        /// 临时Word文件路径
        /// </summary>
        [DisplayName("临时Word文件路径")]
        public string StandardizedFormTempAddress { get; set; }
        /// <summary>
        /// 最终PDF路径
        /// </summary>
        [DisplayName("最终PDF路径")]
        public string StandardizedFormPDFAddress { get; set; }
        /// <summary>
        /// PDF预览路径
        /// </summary>
        [DisplayName("PDF预览路径")]
        public string StandardizedFormPDFUrl { get; set; }

        /// <summary>
        /// 附件批量下载路径
        /// </summary>
        [DisplayName("附件批量下载路径")]
        public string AttachmentBatchDownUrl { get; set; }

        /// <summary>
        /// 附件批量下载临时存储路径
        /// </summary>
        [DisplayName("附件批量下载临时存储路径")]
        public string AttachmentBatchDownTempAddress { get; set; }

        /// <summary>
        /// 用户签字图片文件扩展名
        /// </summary>
        [DisplayName("用户签字图片文件扩展名")]
        public string StandardizedFormSignImageType
        {
            // Held as free text with no check here. The width, height and delete-Word-file
            // settings below are strings too, so turning them into numbers or a yes/no is left to
            // the code that reads them.
            get;
            set;
        }
        /// <summary>
        /// 用户签字图片文件宽度
        /// </summary>
        [DisplayName("用户签字图片文件宽度")]
        public string StandardizedFormSignImageWidth { get; set; }
        /// <summary>
        /// 用户签字图片文件高度
        /// </summary>
        [DisplayName("用户签字图片文件高度")]
        public string StandardizedFormSignImageHeight { get; set; }
        /// <summary>
        /// 用户签字图片文件存放路径
        /// </summary>
        [DisplayName("用户签字图片文件存放路径")]
        public string StandardizedFormSignImagePath { get; set; }
        /// <summary>
        /// 业务门户图片库路径
        /// </summary>
        [DisplayName("业务门户图片库路径")]
        public string IconStorageUrl { get; set; }
        /// <summary>
        /// 生命周期图片库路径
        /// </summary>
        [DisplayName("生命周期图片库路径")]
        public string CycleIconStorageUrl { get; set; }
        /// <summary>
        /// 按钮图片库路径
        /// </summary>
        [DisplayName("按钮图片库路径")]
        public string BtnIconStorageUrl { get; set; }
        /// <summary>
        /// 是否删除临时Word文件
        /// </summary>
        [DisplayName("是否删除临时Word文件")]
        public string StandardizedFormIsDelDocFile { get; set; }

        /// <summary>
        /// 数字化项目管理系统
        /// </summary>
        [DisplayName("旧平台DICPWebAppPath")]
        [System.ComponentModel.Browsable(false)]
        public string DICPWebAppPath { get; set; }
        /// <summary>
        /// 全面预算WebAppPath
        /// </summary>
        [DisplayName("全面预算BMKPMSPWebAppPath")]
        [System.ComponentModel.Browsable(false)]
        public string BMKPMSWebAppPath { get; set; }
        /// <summary>
        /// 项目预算WebAppPath
        /// </summary>
        [DisplayName("项目预算ProjKPMSWebAppPath")]
        [System.ComponentModel.Browsable(false)]
        public string ProjKPMSWebAppPath { get; set; }

        /// <summary>
        /// 电子签名服务器
        /// </summary>
        [DisplayName("电子签名WebService路径")]
        public string EsignWebReferencePath { get; set; }
        /// <summary>
        /// 电子签名显示路径
        /// </summary>
        [DisplayName("电子签名显示路径")]
        public string EsignDisplayPath { get; set; }

        /// <summary>
        /// 是否可以配置系统样式
        /// </summary>
        [DisplayName("是否可以配置系统样式")]
        public bool CanSetSysStyle { get; set; }

        /// <summary>
        /// 是否启用消息提醒（即时通讯）
        /// </summary>
        [DisplayName("是否启用消息提醒")]
        public bool CanDoLync { get; set; }

        /// <summary>
        /// 是否取消签名控制
        /// </summary>
        [DisplayName("是否取消签名控制")]
        public bool NoDoESignControl { get; set; }

        /// <summary>
        /// 登录Logo图片路径
        /// </summary>
        [DisplayName("登录Logo图片路径")]
        public string LogoImgUrl { get; set; }

        /// <summary>
        /// 工作台LOGO图片路径
        /// </summary>
        [DisplayName("工作台Logo图片路径")]
        public string MetroLogoImgUrl { get; set; }
        /// <summary>
        /// 企业门户站点URL
        /// </summary>
        [DisplayName("企业门户Url")]
        public string EnterprisePortalUrl { get; set; }

        /// <summary>
        /// 签章文件存放路径
        /// </summary>
        [DisplayName("签章文件路径")]
        public string SignatureFileUrl { get; set; }

        /// <summary>
        /// 红头模板文件存放路径
        /// </summary>
        [DisplayName("红头模板文件路径")]
        public string TemplateFileUrl { get; set; }

        /// <summary>
        /// 原数字化项目管理系统入口
        /// </summary>
        [DisplayName("原OA入口")]
        public string OriginalOAEntrance { get; set; }
        /// <summary>
        /// 密码开启过期修改
        /// </summary>
        [DisplayName("密码过期修改")]
        public bool OpenPasswordExpire { get; set; }
        /// <summary>
        /// 密码登录失败，最多登录失败次数
        /// </summary>
        [DisplayName("密码最多错误次数")]
        public int MaxFailNum { get; set; }
        /// <summary>
        /// 不填写回退意见的流程
        /// </summary>
        [DisplayName("允许不填写回退意见的流程表单ID")]
        public string AllowNoBackOpinionForm { get; set; }
        /// <summary>
        /// 需要隐藏通用附件按钮的流程
        /// </summary>
        [DisplayName("隐藏通用附件按钮的流程表单")]
        public string HideAttachmentBtnForm { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            // Only forwards to the base save. Unlike Delete, it does not clear the cached
            // instance, so Instance keeps returning this same object after a save.
            base.Save();
        }

        /// <summary>
        /// 删除
        /// </summary>
        public override void Delete()
        {
            // The base delete runs first. If it throws, the cache below is never cleared and
            // Instance still returns the old object.
            base.Delete();

            // Dropping the cache makes the next Instance read call BuildInstance again instead of
            // returning the deleted object.
            instance = null;
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static SysConfig Instance
        {
            get
            {
                // Fast path: once the cache is filled, reads return it without taking the lock.
                if (instance == null)
                {
                    // Only one thread at a time can enter the build below; other first-time
                    // readers wait here.
                    lock (InstanceObject)
                    {
                        // Checked again because another thread may have filled the cache while
                        // this one waited for the lock. Without this check the object would be
                        // built a second time and would replace the one already handed out.
                        if (instance == null)
                        {
                            // This object exists first so that Id can be read. It also becomes the
                            // default when BuildInstance gives nothing back.
                            SysConfig created = new SysConfig();

                            SysConfig c = BuildInstance<SysConfig>(created.Id);
                            // On a null result the default object is kept, with every string null,
                            // CanSetSysStyle, CanDoLync, NoDoESignControl and OpenPasswordExpire
                            // false, and MaxFailNum 0.
                            if (c != null)
                            {
                                created = c;
                            }
                            // Stored while the lock is still held, so later callers pass the
                            // fast-path check and share this one object.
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
            // Only clears the cache, without calling base.Reset. The next Instance read runs the
            // build through BuildInstance again.
            instance = null;
        }

        /// <summary>
        /// Lock object for the build in Instance. Although it is declared after that property, as a
        /// static field initializer it is set before Instance first reads the static instance
        /// field.
        /// </summary>
        private static object InstanceObject = new object();
    }
}
