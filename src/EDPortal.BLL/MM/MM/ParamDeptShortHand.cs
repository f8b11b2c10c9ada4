/*
 * Looks up department abbreviations in MM_PARAMDEPTSHORTHAND, either by organisation unit and type
 * or by a raw condition fragment.
 */
using System.Data;
using System.Text;

namespace EDPortal.BLL.MM.MM
{
    /// <summary>
    /// 合同部门缩写维护
    /// 时间：2014年8月22日
    /// </summary>
    public class ParamDeptShortHand
    {
        /// <summary>
        /// 根据部门查询简称
        /// </summary>
        /// <param name="orgUnitID">组织机构ID</param>
        /// <returns></returns>
        public DataTable GetShortHandByDeptID(string orgUnitID, string shotType)
        {
            // Both values have their quotes doubled and null becomes an empty string; the built
            // fragment then goes through GetShortHandByCon.
            return GetShortHandByCon(string.Format(" AND ORGUNITID='{0}' AND SHOTTYPE='{1}'", (orgUnitID ?? string.Empty).Replace("'", "''"), (shotType ?? string.Empty).Replace("'", "''")));

        }

        /// <summary>
        /// 根据条件查询简称
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public DataTable GetShortHandByCon(string condition)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat(@"SELECT ORGUNITID,SHORTHAND FROM MM_PARAMDEPTSHORTHAND");
            if (!string.IsNullOrEmpty(condition))
            {
                // WHERE 1=1 lets the condition start with AND. A null or empty condition adds no
                // WHERE clause and returns every row.
                strSql.Append(" WHERE 1=1" + condition);
            }

            // The result has two columns, ORGUNITID and SHORTHAND.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql.ToString()).Tables[0];
        }
    }
}
