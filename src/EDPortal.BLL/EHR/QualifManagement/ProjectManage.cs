/*
 * Reads project-manager qualifications, which are EHR_PRACTICEQUALIF rows with TYPEFLAG 3. It also
 * builds the single-row business-data query for PracticeQualifId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

using System.Data.SqlClient;

namespace EDPortal.BLL.EHR.QualifManagement
{
    /// <summary>
    /// 项目管理师支持类
    /// </summary>
    public class ProjectManage
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        public string PracticeQualifId { get; set; }


        /// <summary>
        /// 初始化业务数据对象
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            businessData.Add("EHR_PRACTICEQUALIF", string.Format("SELECT * FROM EHR_PRACTICEQUALIF WHERE PRACTICEQUALIFID ='{0}'", (PracticeQualifId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }

        /// <summary>
        /// 根据条件获取项目管理师列表数据
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataTable GetProjectByCondition(String conditions)
        {
            // Selects every column plus EFFECTIVEMONTH, the number of month boundaries from now to
            // EFFECTIVEENDTIME, negative once that date has passed. No Flag filter applies here.
            // The user view is joined but adds no columns; its alias U is only there for
            // conditions to use. Conditions follow AND 1=1, so they should start with AND.
            string sqlString = string.Format(@"SELECT T.*,DATEDIFF(MONTH,GETDATE(),EFFECTIVEENDTIME) AS  EFFECTIVEMONTH
                                            FROM EHR_PRACTICEQUALIF T LEFT JOIN V_EHR_USERS U ON T.PersonnelInfoID=U.UserId
                                            WHERE TYPEFLAG=3 AND 1=1 {0} ORDER BY T.QUAFLIFICATIONGETDATE DESC,T.PERSONNELCODE", conditions);

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlString).Tables[0])
            {
                return dt;
            }
        }
    }
}
