/*
 * Lists contract types from MCM_PARAMCONTRACTTYPE, skipping rows with FLAG 2, either by base type
 * or by content type. Both filters are formed as SQL fragments and passed to GetContractTypeByCon,
 * which builds and runs the query. GetBusinessObjectData composes the SQL for one type joined with
 * the name of its owning organisation unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using static AppConfig;
using Dapper;

namespace EDPortal.BLL.MM.MCM
{
    public class ParamContractType
    {
        public string ParamContractTypeID { get; set; }

        /// <summary>
        /// 根据基础类型加载合同类型
        /// </summary>
        /// <param name="baseType"></param>
        /// <returns></returns>
        public DataTable GetContractTypeByBaseType(string baseType)
        {
            // For baseType A'B the fragment is " AND BASETYPE='A''B'"; a null value is quoted as
            // empty.
            string condition = string.Format(" AND BASETYPE='{0}'", (baseType ?? string.Empty).Replace("'", "''"));
            return GetContractTypeByCon(condition);
        }

        public DataTable GetContractTypeByContentType(string contentType)
        {
            string condition = string.Format(" AND CONTENTTYPE='{0}'", (contentType ?? string.Empty).Replace("'", "''"));
            return GetContractTypeByCon(condition);
        }

        /// <summary>
        /// condition is raw SQL placed after the FLAG filter and before ORDER BY BASETYPE,TYPENAME.
        /// An empty or null condition leaves only the FLAG filter.
        /// </summary>
        public DataTable GetContractTypeByCon(string condition)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("SELECT * FROM MCM_PARAMCONTRACTTYPE WHERE FLAG<>{0}", 2);
            if (!string.IsNullOrEmpty(condition))
            {
                // condition is passed as the format string itself, so it must not contain braces.
                builder.AppendFormat(condition);
            }
            builder.Append("  ORDER BY BASETYPE,TYPENAME");
            return PortalDataBase.ExecuteDataSet(CommandType.Text, builder.ToString()).Tables[0];
        }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            // The LEFT JOIN keeps a type whose BELONGDEPTID matches no organisation unit; its
            // OrgUnitName is then null.
            dicBo.Add("MCM_PARAMCONTRACTTYPE",
                                           string.Format(@"
                                               SELECT P.*,O.OrgUnitName
                                               FROM MCM_PARAMCONTRACTTYPE P
                                               LEFT JOIN OrganizationOfficial O ON P.BELONGDEPTID=O.OrgUnitId
                                               WHERE PARAMCONTRACTTYPEID='{0}'", (ParamContractTypeID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
