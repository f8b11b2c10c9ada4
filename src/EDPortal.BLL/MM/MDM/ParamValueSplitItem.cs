/*
 * Reads estimate-value split items from MCM_PARAMSPLITITEM with their phase name and project type,
 * optionally filtered by a raw SQL fragment. GetSplitDetailByProjectTypeID builds that fragment
 * for one type.
 */
using System;
using System.Text;
using Belbeto.Configuration;
using System.Data;



namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 预估合同额拆分项目
    /// </summary>
    public class ParamValueSplitItem
    {

        /// <summary>
        /// 获取预估合同额拆分项目 
        /// </summary>
        /// <returns></returns>
        public DataTable GetEPMSSplitDetail(string condition)
        {

            StringBuilder strSb = new StringBuilder();

            // Both INNER JOINs drop split items whose phase or project type is missing. Rows with
            // FLAG 2 are excluded.
            strSb.AppendFormat(@"SELECT A.*,PHASE.PHASENAME,Mapping.ParamProjectTypeID  PROJECTTYPEID FROM MCM_PARAMSPLITITEM A
                                     INNER JOIN EPMS_ParamProjectPhase PHASE ON A.PHASEID=PHASE.ParamPhaseID
                                     INNER JOIN EPMS_ParamProjectType Mapping ON A.ParamProjectTypeID=Mapping.ParamProjectTypeID
                                     WHERE A.FLAG<>{0} 
                                              ", 2);
            if (!string.IsNullOrEmpty(condition))
            {
                // Appended as is, so the fragment must begin with " AND" and already quote its
                // literals.
                strSb.Append(condition);
            }

            // Rows are ordered by the phase's SORT rather than by the item's own order.
            strSb.Append(" ORDER BY PHASE.SORT ASC");

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSb.ToString()).Tables[0];
        }

        /// <summary>
        /// 取套定类型下的合同额拆分项目
        /// </summary>
        /// <param name="projectTypeID"></param>
        /// <returns></returns>
        public DataTable GetSplitDetailByProjectTypeID(string projectTypeID)
        {

            // Doubles single quotes in the type ID, and a null ID becomes an empty string.
            return GetEPMSSplitDetail(string.Format(" AND Mapping.ParamProjectTypeID='{0}'", (projectTypeID ?? string.Empty).Replace("'", "''")));
        }
    }
}
