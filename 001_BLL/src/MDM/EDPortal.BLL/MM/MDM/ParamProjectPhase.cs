using Belbeto.SqlDialect;
using Belbeto.Web;




namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 项目阶段
    /// </summary>
    public class ParamProjectPhase
    {
        /// <summary>
        /// 项目阶段
        /// </summary>
        public ParamProjectPhase()
        {
        }

    }
}
