/*
 * Entity for rows of MDM_PARAMPROJNATURE, readable by project type once ProjectTypeID is set.
 */
using System.Data;
using System.Data.Common;
using Belbeto.Portal;
using Belbeto.Framework;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 项目特性实体表
    /// </summary>
    public class ParamProjectNature : BaseEntity, IBizObj, IObj
    {
      

        #region 公共属性

        /// <summary>
        /// 特性ID
        /// </summary>
        public string ParamProjNatureID { get;  set; }

        /// <summary>
        /// 项目类型ID
        /// </summary>
        public string ProjectTypeID { get; set; }

        #endregion

        # region 公共方法

        /// <summary>
        /// 获取项目类型下的特性集
        /// </summary>
        /// <returns></returns>
        public DataTable GetParamProjNatureByProjTypeID()
        {
            // Uses ProjectTypeID, not ParamProjNatureID, so all rows for the type are returned.
            return SqlHelper.QueryBySingleField("MDM_PARAMPROJNATURE", "PROJECTTYPEID", ProjectTypeID);
        }
        #endregion

    }
}
