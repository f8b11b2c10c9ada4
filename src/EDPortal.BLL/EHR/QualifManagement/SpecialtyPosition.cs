/*
 * Handles specialist-talent records, which are EHR_PRACTICEQUALIF rows with TYPEFLAG 2. It lists
 * them with user details and soft-deletes them by setting their flag to PortalDataFlag.Invalid.
 * The list query hides rows that carry that flag, so a deleted ID drops out of later lists while
 * its row stays in the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

using System.Data.SqlClient;
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.QualifManagement
{
    /// <summary>
    /// 专家人才支持类
    /// </summary>
    public class SpecialtyPosition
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
        /// 根据条件获取专家人才列表
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataTable GetSpecialtyByCondition(String conditions)
        {
            // Conditions follow AND 1=1 and may use aliases T and U. U.Age is taken directly from
            // the user view, and EffectiveMonth is negative once EffectiveEndTime has passed.
            string sqlString = string.Format(@"SELECT  T.*,U.State AS State,
                                                    U.IdentityCardNO AS IdentityCardNO,U.Sex,U.Age,
                                                    DATEDIFF(MONTH,GETDATE(),EffectiveEndTime) AS EffectiveMonth
                                                    FROM EHR_PRACTICEQUALIF T LEFT JOIN V_EHR_USERS U ON T.PersonnelInfoID=U.UserId
                                                    WHERE TYPEFLAG=2 AND ISNULL(T.Flag,0)<>{0}
                                                    AND 1=1 {1} ORDER BY T.QUAFLIFICATIONGETDATE DESC,T.PERSONNELCODE ", (int)(PortalDataFlag.Invalid), conditions);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlString).Tables[0];
        }

        /// <summary>
        /// 根据ids删除对应的专家人才信息
        /// </summary>
        /// <param name="SpecialtyIds"></param>
        public void DeleteSpecialty(List<string> SpecialtyIds)
        {
            // An empty list skips the database entirely. Otherwise the IDs are joined into a
            // quoted list: a and b give 'a','b', once the trailing comma is trimmed.
            if (SpecialtyIds.Count > 0)
            {
                String idstr = string.Empty;
                foreach (String idsId in SpecialtyIds)
                {
                    idstr += string.Format("'{0}',", (idsId ?? string.Empty).Replace("'", "''"));
                }

                // The doubled braces leave a literal {0} in the text. The dialect's FormatSql then
                // receives that text together with the parameter name FLAG.
                string sqlDeleteString = string.Format(@"UPDATE  EHR_PRACTICEQUALIF SET FLAG={{0}} WHERE  PRACTICEQUALIFID IN ({0})", idstr.Trim(','));
                sqlDeleteString = SqlDialectFactory.DBDialectInstance.FormatSql(sqlDeleteString, "FLAG");
                DbCommand dbcommand = AppConfig.PortalDataBase.GetSqlStringCommand(sqlDeleteString);
                // FLAG is bound as a parameter holding the Invalid flag value, while the IDs are
                // written into the SQL text.
                AppConfig.PortalDataBase.AddInParameter(dbcommand, "FLAG", DbType.String, (int)PortalDataFlag.Invalid);
                AppConfig.PortalDataBase.ExecuteNonQuery(dbcommand);
            }
        }
    }
}
