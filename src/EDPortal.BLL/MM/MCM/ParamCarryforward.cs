/*
 * Reads carry-forward parameters of the contract module. GetCarryForward returns the rows for one
 * split base template as a DataTable. GetBusinessObjectData only builds the SQL text for the
 * record named by CarryforwardID, keyed by the MCM_PARAMCARRYFORWARD table name.
 */
using System;
using System.Collections.Generic;
using static AppConfig;
using System.Data;
using System.Data.Common;

namespace EDPortal.BLL.MM.MCM
{
    public class ParamCarryforward
    {
        public string CarryforwardID { get; set; }

        /// <summary>
        /// 取得所有的上报节点
        /// </summary>
        /// <param name="baseTemplateID"></param>
        /// <returns></returns>
        public DataTable GetCarryForward(string baseTemplateID)
        {
            // Both joins are inner, so a carry-forward row whose split base or schedule base is
            // missing is dropped. Rows with FLAG 2 are left out, and the rest come back ordered by
            // sort together with the two base names.
            string strSql = string.Format(@"  SELECT A.*,B.PARAMSPLITBASENAME,C.ScheduleBaseName
                                            FROM MCM_PARAMCARRYFORWARD A
                                            JOIN MCM_ParamSplitBase B ON A.PARAMSPLITBASEID=B.PARAMSPLITBASEID
                                            JOIN EPMS_ParamScheduleBase C ON C.ParamScheduleBaseID=A.ParamScheduleBaseID
                                            WHERE A.FLAG<>2 AND A.PARAMSPLITBASEID='{0}' order by A.sort", (baseTemplateID ?? string.Empty).Replace("'", "''"));
            return PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }

        /// <summary>
        /// 获取流程实体
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            dicBo.Add("MCM_PARAMCARRYFORWARD",
                                           string.Format(@"
                                               SELECT * FROM MCM_PARAMCARRYFORWARD
                                               WHERE CARRYFORWARDID='{0}'", (CarryforwardID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
