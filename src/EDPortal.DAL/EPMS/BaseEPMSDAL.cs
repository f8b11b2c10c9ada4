using System.Data;

namespace EDPortal.DAL.EPMS
{
    /// <summary>
    /// 规划管理业务模块数据访问类（各数据库的实现由DALFactory按数据库类型加载）
    /// </summary>
    public abstract class BaseEPMSDAL
    {
        /// <summary>
        /// 获取项目（参数为空时不过滤）
        /// </summary>
        public abstract DataTable GetProj(string organizationId, string projectCode, string projectName, string productionTaskId);

        /// <summary>
        /// 获取流程实例（工作流测试）
        /// </summary>
        public abstract DataTable Test();
    }
}
