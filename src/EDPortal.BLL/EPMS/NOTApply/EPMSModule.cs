/*
 * The static constructor registers, once, a single BaseEPMSDAL instance built from the module's
 * DAL type, and EPMSDAL returns that instance from the shared container.
 */
using EDPortal.DAL.EPMS;


namespace EDPortal.BLL.EPMS.NOTApply
{
    /// <summary>
    /// 业务模块规划管理
    /// </summary>
    [Module("EPMSDAL")]
    public class EPMSModule : BaseModule
    {
        static EPMSModule()
        {
            DALFactory.Container.RegisterSingle<DAL.EPMS.BaseEPMSDAL>((DAL.EPMS.BaseEPMSDAL)DALFactory.GetDALType<EPMSModule>());
        }

        /// <summary>
        /// 业务模块数据访问类
        /// </summary>
        public static BaseEPMSDAL EPMSDAL
        {
            get { return DALFactory.Container.GetInstance<BaseEPMSDAL>(); }
        }
    }
}
