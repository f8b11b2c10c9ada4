/*
 * Builds the business-data query for a single EHR_PRACTICEQUALIF row keyed by PracticeQualifId and
 * keeps no other state.
 */
using System.Collections.Generic;
using Belbeto.SqlDialect;


namespace EDPortal.BLL.EHR.QualifManagement
{
    /// <summary>
    /// 执业资质支持类
    /// </summary>
    public class PracticeListUnit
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
            // The dictionary key is the table name and the value is its SELECT. Doubling single
            // quotes keeps an ID such as A'1 inside the literal as A''1.
            businessData.Add("EHR_PRACTICEQUALIF", string.Format("SELECT * FROM EHR_PRACTICEQUALIF WHERE PRACTICEQUALIFID ='{0}'", (PracticeQualifId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }
    }
}
