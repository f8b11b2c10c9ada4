/*
 * Reads split base entries from MCM_PARAMSPLITBASE, whose rows point to a parent row through
 * PARENTID. Each public reader builds a SQL fragment, choosing either level-1 rows or the children
 * of a parent given by ID or by name. The child readers also filter on whether rows are complete
 * items. The fragment goes to GetSplitBaseByCon, which adds the FLAG filter and the parent's name
 * and runs the query.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static AppConfig;
using System.Data;

namespace EDPortal.BLL.MM.MCM
{
    public class ParamSplitBase
    {
        public string ParamSplitBaseID { get; set; }

        /// <summary>
        /// 获取分期基准
        /// </summary>
        /// <returns></returns>
        public DataTable GetSplitBaseTemplate()
        {
            // Selects only rows whose LEVELID is 1.
            string condition = " AND C.LEVELID=1";
            return GetSplitBaseByCon(condition);
        }

        /// <summary>
        /// 根据父ID获取明细
        /// </summary>
        /// <param name="parentBaseID"></param>
        /// <param name="isCompleteItem"></param>
        /// <returns></returns>
        public DataTable GetSplitDetailByParentID(string parentBaseID, bool isCompleteItem)
        {
            string condition = string.Format(" AND C.PARENTID='{0}'", (parentBaseID ?? string.Empty).Replace("'", "''"));
            if (isCompleteItem)
            {
                condition += " AND C.ISCOMPLETEITEM=1";
            }
            else
            {
                // ISCOMPLETEITEM is matched either as 1 or as NULL, so a row holding 0 is returned
                // by neither branch. For parentBaseID P1 and false, the fragment is " AND
                // C.PARENTID='P1' AND C.ISCOMPLETEITEM IS NULL".
                condition += " AND C.ISCOMPLETEITEM IS NULL";
            }
            return GetSplitBaseByCon(condition);
        }

        public DataTable GetSplitDetailByParentName(string parentBaseName, bool isCompleteItem)
        {
            // Filters on the parent alias P. A row with no parent never matches, because its
            // P.PARAMSPLITBASENAME from the LEFT JOIN is null.
            string condition = string.Format(" AND P.PARAMSPLITBASENAME='{0}'", (parentBaseName ?? string.Empty).Replace("'", "''"));
            if (isCompleteItem)
            {
                condition += " AND C.ISCOMPLETEITEM=1";
            }
            else
            {
                condition += " AND C.ISCOMPLETEITEM IS NULL";
            }
            return GetSplitBaseByCon(condition);
        }

        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private DataTable GetSplitBaseByCon(string condition)
        {
            StringBuilder builder = new StringBuilder();
            // C is the entry and P its parent. The parent's name comes back as PHASENAME, and rows
            // with FLAG 2 are skipped. condition is appended afterwards as raw SQL, so it must
            // begin with AND.
            builder.AppendFormat(@"SELECT C.*,P.PARAMSPLITBASENAME PHASENAME FROM MCM_PARAMSPLITBASE C 
                                     LEFT JOIN MCM_PARAMSPLITBASE P ON C.PARENTID=P.PARAMSPLITBASEID
                                     WHERE C.FLAG<>{0} ", 2);
            if (!string.IsNullOrEmpty(condition))
            {
                builder.AppendFormat(condition);
            }
            return PortalDataBase.ExecuteDataSet(CommandType.Text, builder.ToString()).Tables[0];
        }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            // Selects the single base row by ID as SQL text, without the parent name that
            // GetSplitBaseByCon adds.
            dicBo.Add("MCM_PARAMSPLITBASE",
                                           string.Format(@"
                                               SELECT * FROM MCM_PARAMSPLITBASE
                                               WHERE PARAMSPLITBASEID='{0}'", (ParamSplitBaseID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
