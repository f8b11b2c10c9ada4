/*
 * Supports passport returns by reading official-passport holders together with their lent-out exit
 * documents. BusinessPassportId must be set before InitBusinessObjectData is called. That method
 * builds the same keyed SELECT on EHR_BUSINESSPASSPORT, under the same dictionary key, as
 * BusinessPassport.InitBusinessObjectData.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.ExternalAffairs
{
    /// <summary>
    /// 归还护照
    /// </summary>
    public class ReturnPassport
    {
        /// <summary>
        /// Read only by InitBusinessObjectData; the list query does not use it.
        /// </summary>
        public string  BusinessPassportId { get; set; }
        /// <summary>
        ///  初始化归还护照业务数据表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> InitBusinessObjectData()
        {
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_BUSINESSPASSPORT", string.Format(
@"SELECT * FROM EHR_BUSINESSPASSPORT WHERE BUSINESSPASSPORTID='{0}'", (BusinessPassportId ?? string.Empty).Replace("'", "''")));
            return dicData;
        }


        /// <summary>
        /// 抽取归还护照列表
        /// </summary>
        /// <param name="conditions">查询条件</param>
        /// <returns>包含归还护照信息的DataTable</returns>
        public DataTable GetReturnByCondition(string conditions)
        {
            // The filter EP.ISLOAN='是' drops holders with no exit document, so the LEFT JOIN
            // behaves like an inner join, and a holder with two lent documents appears twice. No
            // FLAG test is applied. conditions must be empty or begin with AND, and it may use BP,
            // EP or OUP.
            string strSql = string.Format(
                                      @" SELECT BP.*,EP.PASSPORTNUMBER,EP.STARTDATE,EP.ENDDATE,EP.LOANDATE
                                             FROM   EHR_BUSINESSPASSPORT BP
                                                    LEFT JOIN EHR_EXITPROVEINFO EP ON BP.BUSINESSPASSPORTID=EP.BUSINESSPASSPORTID
                                                    ---LEFT JOIN V_OU_GroupAndDept GAD ON BP.DEPTID=GAD.OrgUnitId
                                                    LEFT JOIN OrganizationUserProfile OUP ON BP.USERID=OUP.UserId
                                             WHERE  EP.ISLOAN='是' {0}
                                             ORDER BY EP.LOANDATE DESC ", conditions);

            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

    }

}
