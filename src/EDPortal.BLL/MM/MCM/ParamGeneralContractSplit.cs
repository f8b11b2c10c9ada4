/*
 * Reads general contract split parameters from MCM_PARAMGENERALCONSPLIT, a tree linked through
 * PARENTID. GetAllParamSplit is GetParamSplitByCon with no extra condition. GetBusinessObjectData
 * composes the SQL for one node together with its parent's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using static AppConfig;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace EDPortal.BLL.MM.MCM
{
    public class ParamGeneralContractSplit
    {
        public string ParamGeneralConSplitID { get; set; }

        public DataTable GetAllParamSplit()
        {
            return GetParamSplitByCon(string.Empty);
        }

        /// <summary>
        /// Returns only the id, name, flag, parent and sort columns, and only for rows whose FLAG
        /// is not 2.
        /// </summary>
        public DataTable GetParamSplitByCon(string condition)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat(@"SELECT PARAMGENERALCONSPLITID,GENERALSPLITNAME,FLAG,PARENTID,SORT
                                     FROM MCM_PARAMGENERALCONSPLIT WHERE FLAG<>{0} ", 2);
            // condition is appended as raw SQL with no check. An empty string, as passed by
            // GetAllParamSplit, adds nothing, and StringBuilder.Append ignores null.
            builder.Append(condition);
            return PortalDataBase.ExecuteDataSet(CommandType.Text, builder.ToString()).Tables[0];
        }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            // The table is joined to itself as PP so that each node carries its parent's
            // GENERALSPLITNAME as PARENTNAME. Because the join is a LEFT JOIN, a root node is
            // still returned, with PARENTNAME null.
            dicBo.Add("MCM_PARAMGENERALCONSPLIT",
                                           string.Format(@"
                                               SELECT MCM_PARAMGENERALCONSPLIT.*,PP.GENERALSPLITNAME PARENTNAME
                                               FROM MCM_PARAMGENERALCONSPLIT 
                                               LEFT JOIN MCM_PARAMGENERALCONSPLIT PP ON MCM_PARAMGENERALCONSPLIT.PARENTID=PP.PARAMGENERALCONSPLITID
                                               WHERE MCM_PARAMGENERALCONSPLIT.PARAMGENERALCONSPLITID='{0}'", (ParamGeneralConSplitID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
