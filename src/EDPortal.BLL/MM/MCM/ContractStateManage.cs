/*
 * Builds, for one contract state form, a single-entry dictionary keyed MCM_CONTRACTSTATEFROM. Its
 * value is a SELECT that joins the form with its contract's value, charge, completion and
 * settlement columns. ContractStateFormID must be set first; single quotes in it are doubled so it
 * stays inside the quoted literal.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using static AppConfig;
using Dapper;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MCM
{
    public class ContractStateManageForm
    {
        public string ContractStateFormID { get; set; }

        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            dicBo.Add("MCM_CONTRACTSTATEFROM",
                string.Format(@"
                                               SELECT F.*,C.CONTRACTVALUE,C.HADCHARGE,C.HADCOMPLETEVALUE,C.CHANGESETTLEVALUE FROM MCM_CONTRACTSTATEFROM F
                                               JOIN MCM_CONTRACTENTITY C ON F.CONTRACTID=C.CONTRACTID
                                               WHERE CONTRACTSTATEFROMID='{0}'", (ContractStateFormID ?? string.Empty).Replace("'", "''")));
            return dicBo;
        }
    }
}
