/*
 * Holds the HR settings (root unit code, HR department id, a role name) as a BaseConfig and
 * exposes one shared instance. The first read of Instance builds it from storage under Id, or
 * falls back to a blank object. Delete and Reset drop the cached instance so the next read builds
 * it again.
 */
using System;
using System.ComponentModel;
using Belbeto.Configuration;

namespace EDPortal.BLL.EHR
{
    /// <summary>
    /// 人资管理配置
    /// </summary>
    [Serializable]
    public class EHRConfig : BaseConfig
    {
        /// <summary>
        /// Private, so Instance is the only way callers obtain an object.
        /// </summary>
        private EHRConfig() { }
        /// <summary>
        /// 获取当前类的唯一标识Id
        /// </summary>
        public override Guid Id
        {
            // Fixed value that Instance passes to BuildInstance to load the stored settings.
            get { return new Guid("4b769afe-b7aa-463f-94e8-ae2961caa5ee"); }
        }

        /// <summary>
        /// 配置名称
        /// </summary>
        public override string Name
        {
            get { return "人资管理配置"; }
        }

        /// <summary>
        /// 组织结构根节点Code
        /// </summary>
        [DisplayName("组织结构根节点Code")]
        public string RootUnitCode { get; set; }

        /// <summary>
        /// 人力资源部ID
        /// </summary>
        [DisplayName("人力资源部ID")]
        public string EHRDeptID { get; set; }

        /// <summary>
        /// 考勤管理员
        /// </summary>
        [DisplayName("考勤管理员")]
        public string RoleName1 { get; set; }

        public override void Save()
        {
            base.Save();
        }

        public override void Delete()
        {
            base.Delete();
            // Clears the cached instance after the base delete, so the next Instance read builds
            // anew instead of returning the deleted object.
            instance = null;
        }

        private static EHRConfig instance = null;
        private static object InstanceObject = new object();

        public static EHRConfig Instance
        {
            get
            {
                // Double-checked lock. The outer test skips locking once the instance is built,
                // and the inner test stops two threads that both saw null from each building one.
                if (instance == null)
                {
                    lock (InstanceObject)
                    {
                        if (instance == null)
                        {
                            EHRConfig created = new EHRConfig();
                            EHRConfig baseConfig = BuildInstance<EHRConfig>(created.Id);
                            // When BuildInstance returns null, the new object with unset
                            // properties is cached instead.
                            if (baseConfig != null)
                            {
                                created = baseConfig;
                            }
                            instance = created;
                        }
                    }
                }
                return instance;
            }
        }

        public override void Reset()
        {
            // Only drops the cached object; the next Instance read loads it again.
            instance = null;
        }
    }
}
