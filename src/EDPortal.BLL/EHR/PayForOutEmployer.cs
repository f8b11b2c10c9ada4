/*
 * Supplies the SQL that loads one EHR_PAYFOROUTEMPLOYER row by PAYFOROUTEMPLOYERID, keyed by the
 * table name.
 */
using System;
using System.Collections.Generic;
using Belbeto.Portal;
using Belbeto.Organization;

namespace EDPortal.BLL.EHR
{
    public class PayForOutEmployer
    {
        /// <summary>
        /// 获取相关表数据信息
        /// </summary>
        /// <param name="bizId"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetBusinessObjectData(string bizid)
        {
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            // A null id becomes empty and single quotes are doubled before the id is quoted, so
            // x'y is written as 'x''y'.
            dataSet.Add("EHR_PAYFOROUTEMPLOYER", string.Format("SELECT * FROM EHR_PAYFOROUTEMPLOYER WHERE PAYFOROUTEMPLOYERID='{0}'", (bizid ?? string.Empty).Replace("'", "''")));
            return dataSet;
        }

    }
}
