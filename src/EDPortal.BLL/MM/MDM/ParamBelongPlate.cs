using System.Data.Common;
using Belbeto.Portal;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 板块,也是部门表实体
    /// </summary>
    public class ParamBelongPlate
    {
        /// <summary>
        /// 板块
        /// </summary>
        public ParamBelongPlate()
        {
        }

    }
}
