/*
 * Manages labor contracts across three tables: EHR_LABORCONTRACT holds each contract,
 * EHR_LABORCONTRACTEXPIRENT holds renewal notice forms, and EHR_LABORCONTRACTEXPIRENTDT holds the
 * contracts listed on each notice. An instance carries a contract id for loading one record, plus
 * a user code that GetUserIdAndDeptIdByUserCode resolves into user and department fields. The list
 * methods append a caller-supplied condition to fixed SQL, and the delete methods bind ids through
 * Dapper. The two insert paths build DataRows and hand them to UpdateDataSet. BatchAddContract
 * calls GenerateNO once per employee, so each contract code depends on how many contracts the
 * database already holds for that user code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Belbeto.Framework;
using Belbeto.Portal;
using System.Linq.Expressions;
using System.Data.Common;
using System.Xml;
using Belbeto.SqlDialect;
using Dapper;

namespace EDPortal.BLL.EHR.LaborContractManagement
{
    /// <summary>
    /// 劳动合同管理
    /// </summary>
    public class LaborContract
    {
        /// <summary>
        /// 劳动合同Id
        /// </summary>
        public string LaborContractId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 用户工号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public string DeptId { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string DeptCode { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public LaborContract() { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="bizId"></param>
        public LaborContract(string bizId)
        {
            // Stores the id that GetBusinessObjectData reads. The parameterless constructor leaves
            // it null, which that method replaces with an empty string.
            LaborContractId = bizId;
        }

        /// <summary>
        /// 获取劳动合同信息录入的业务数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            // The key is the table name and the value is the SELECT for this contract. Quotes in
            // the id are doubled, and rows flagged Deleted are excluded, with a NULL FLAG counted
            // as 0.
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_LABORCONTRACT", string.Format(
@"SELECT * FROM EHR_LABORCONTRACT WHERE LABORCONTRACTID='{0}' AND ISNULL(FLAG,0)<>{1}", (LaborContractId ?? string.Empty).Replace("'", "''"), PortalDataFlag.Deleted.GetHashCode()));
            return dicData;
        }

        /// <summary>
        /// 获取劳动合同续签通知单的业务数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectDataOfExpire(string businessId)
        {
            // Takes the notice id as an argument instead of reading LaborContractId. It applies
            // the same quote doubling and Deleted filter, this time to the notice header table.
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            dicData.Add("EHR_LABORCONTRACTEXPIRENT", string.Format(
@"SELECT * FROM EHR_LABORCONTRACTEXPIRENT WHERE LABORCONTRACTEXPIRENTID='{0}' AND ISNULL(FLAG,0)<>{1}", (businessId ?? string.Empty).Replace("'", "''"), PortalDataFlag.Deleted.GetHashCode()));
            return dicData;
        }

        /// <summary>
        /// 获取劳动合同表
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetLaborContractList(string strCondition)
        {
            // LCCount is a correlated count of the same user's contracts that are not flagged
            // Deleted, so a user with three contracts, one of them deleted, shows 2 on each of
            // their rows. {1} is the Deleted flag and {0} is the caller's condition, which must be
            // empty or begin with AND. The condition may use LC, GAD or OU; GAD is joined but not
            // selected.
            string strSql = string.Format(
                 @"SELECT LC.* ,OU.MobilePhone,OU.IDENTITYCARDNO,(SELECT count(*) FROM EHR_LABORCONTRACT T WHERE  T.USERID=LC.USERID AND ISNULL(T.FLAG,0) <> {1})LCCount
                                           FROM EHR_LABORCONTRACT LC
                                            LEFT JOIN V_OU_GroupAndDept GAD ON LC.DEPTID = GAD.OrgUnitId 
                                            LEFT JOIN V_EHR_USERS OU ON LC.USERID = OU.UserId
                                            WHERE ISNULL(LC.FLAG,0) <> {1}
                                            {0}
                                            ORDER BY STARTDATE DESC", strCondition, PortalDataFlag.Deleted.GetHashCode());

            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 获取即将过期的合同
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetLaborContractListOfDueDays(string strCondition)
        {
            // TODUEDAYS is '' when ENDDATE is NULL, because ISNULL turns it into 0, the datetime
            // base date; otherwise it is the remaining day count as text. A contract is listed if
            // it ends within 30 days, has already ended, has no end date (the NULL DATEDIFF counts
            // as 0), or has a SigningTerm of today or earlier. A contract ending in 45 days with a
            // SigningTerm next week is left out. OU.Flag <> 0 also drops contracts whose user row
            // does not match. {0} is the flag and {1} is the condition.
            string strSql = string.Format(
                 @"SELECT LC.*,CASE WHEN ISNULL(ENDDATE,0)=0 THEN '' ELSE CONVERT(VARCHAR(20),ISNULL(DATEDIFF(DAY,GETDATE(),ENDDATE),0))END AS TODUEDAYS
                                            FROM EHR_LABORCONTRACT LC
                                            LEFT JOIN V_OU_GroupAndDept GAD ON LC.DEPTID = GAD.OrgUnitId 
                                            LEFT JOIN OrganizationUsers OU ON LC.USERID = OU.UserId
                                            WHERE OU.Flag <>0 AND ISNULL(LC.FLAG,0) <> {0}
                                            AND CONTRACTTYPE != '无固定期限' and  CONTRACTSTATE = '执行中'
                                            AND (ISNULL(DATEDIFF(DAY,GETDATE(),ENDDATE),0)<=30 OR ISNULL(DATEDIFF(DAY,SigningTerm,GETDATE()),-1)>=0)
                                            {1}
                                            ORDER BY ENDDATE,DEPTCODE,USERCODE", PortalDataFlag.Deleted.GetHashCode(), strCondition);
            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 获取选择器劳动合同的数据
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetLaborContractListOfSelector(string strCondition)
        {
            // Uses the same contract set and TODUEDAYS as the due-days query, but without the
            // 30-day window or the user Flag test. Every open fixed-term contract (not '无固定期限',
            // state '执行中') can therefore be picked.
            string strSql = string.Format(
                 @"SELECT LC.USERID,LC.USERNAME,LC.USERCODE,LC.*,CASE WHEN ISNULL(ENDDATE,0)=0 THEN '' ELSE CONVERT(VARCHAR(20),ISNULL(DATEDIFF(DAY,GETDATE(),ENDDATE),0))END AS TODUEDAYS
                                            FROM EHR_LABORCONTRACT LC
                                            LEFT JOIN V_OU_GroupAndDept GAD ON LC.DEPTID = GAD.OrgUnitId 
                                            LEFT JOIN OrganizationUsers OU ON LC.USERID = OU.UserId
                                            WHERE ISNULL(LC.FLAG,0) <> {0}
                                            AND CONTRACTTYPE != '无固定期限' and  CONTRACTSTATE = '执行中'
                                            {1}
                                            ORDER BY ENDDATE,LC.DEPTCODE,LC.USERCODE", PortalDataFlag.Deleted.GetHashCode(), strCondition);
            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 获取没有有效合同的员工列表
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetNoLaborContractList(string strCondition)
        {
            // The LEFT JOIN to EHR_LABORCONTRACT combined with EL.USERID IS NULL keeps only users
            // with no contract row at all. A user whose only contract is flagged Deleted is still
            // left out, because that row still matches. The tests on OU.Flag, OUP.ISINCORP and
            // VU.FLAG also drop users without matching rows in those tables.
            string strSql = string.Format(
                 @"SELECT OU.UserId,OU.UserCode,OU.UserName,GAD.DeptName,GAD.OrgUnitName,
                                            OU.Phone,OU.MobilePhone,OU.Email,OU.Sex,OUP.Birthday,
                                            OUP.PoliticalLandscape,VU.Age,VU.SPECIALTY,OUP.UserRank,OUP.Degree,
                                            OUP.USERGRADE,OUP.STATE
                                            FROM OrganizationUsers OU 
                                            LEFT JOIN OrganizationUserProfile OUP ON OU.UserId = OUP.UserId
                                            LEFT JOIN V_OU_GroupAndDept GAD ON OU.OrganizationId = GAD.OrgUnitId
                                            LEFT JOIN V_EHR_USERS VU ON OU.UserId = VU.UserId
                                            LEFT JOIN EHR_LABORCONTRACT EL ON EL.USERID=OU.USERID
                                            WHERE OU.Flag <>0 AND OUP.ISINCORP = 1 
                                            AND VU.FLAG = 1
                                            AND EL.USERID IS NULL
                                            {0}
                                            ORDER BY GAD.DeptCode,OU.UserCode", strCondition);
            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 获取即将过期的劳动合同续签通知单的数据
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetLaborExpireContractList(string strCondition)
        {
            // Reads notice detail rows directly, taking ParentID from the department view's
            // DeptID. There is no FLAG filter, so condition (empty or AND clauses) is the only
            // thing that narrows the result, for example to one notice.
            string strSql = string.Format(
                 @"SELECT LC.*,O.DeptID AS ParentID,O.OrgUnitID
                                            FROM EHR_LABORCONTRACTEXPIRENTDT LC
                                            LEFT JOIN V_OU_GroupAndDept O ON LC.DEPTID=O.OrgUnitID
                                            WHERE 1=1
                                            {0}
                                            ORDER BY LC.ENDDATE,LC.DEPTCODE,LC.USERCODE", strCondition);
            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 获取续签通知单的签订统计
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetLaborContractExpireSignStatistics(string strCondition)
        {
            // Each detail row is paired with its notice header to expose PId and FId, taken from
            // the header's EXTENDEDATTRIBUTE, and WFlag. WFlag is '已完成' when the header Flag is 1
            // and '进行中' otherwise, including when no header matches.
            string strSql = string.Format(
                 @"SELECT LC.*,GAD.DeptID AS PARENTID,
                                            DBO.F_PORTAL_GETPID(LCNT.EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(LCNT.EXTENDEDATTRIBUTE) AS FId 
                                              ,CASE WHEN  LCNT.Flag=1 THEN '已完成' ELSE '进行中'END AS WFlag
                                            FROM EHR_LABORCONTRACTEXPIRENTDT LC
                                            LEFT JOIN V_OU_GroupAndDept GAD ON LC.DEPTID = GAD.OrgUnitId 
                                            LEFT JOIN EHR_LABORCONTRACTEXPIRENT LCNT ON LC.LABORCONTRACTEXPIRENTID = LCNT.LABORCONTRACTEXPIRENTID
                                            WHERE 1=1
                                            {0}
                                            ORDER BY LC.ENDDATE,LC.DEPTCODE,LC.USERCODE", strCondition);
            using (DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dtSource;
            }
        }

        /// <summary>
        /// 根据用户工号获取用户Id和部门Id
        /// </summary>
        public void GetUserIdAndDeptIdByUserCode()
        {
            // UserCode must be set before this call; it is bound as a parameter. The first
            // matching row fills UserId, DeptId and DeptCode, and any further rows are ignored.
            // When no user or no matching OrganizationOfficial row exists, Rows[0] throws and the
            // three properties keep their previous values.
            string parameterName = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "userCode";
            string strSql =
          string.Format(@"SELECT OU.UserId AS USERID,OOF.OrgUnitId AS DEPTID,OOF.OrgUnitCode AS DEPTCODE
                                              FROM OrganizationUsers OU
                                              JOIN OrganizationOfficial OOF ON OU.OrganizationId = OOF.OrgUnitId
                                              WHERE Ou.UserCode={0}", parameterName);

            DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, parameterName, DbType.String, UserCode);
            DataTable dtSource = AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
            UserId = dtSource.Rows[0]["USERID"].ToString();
            DeptId = dtSource.Rows[0]["DEPTID"].ToString();
            DeptCode = dtSource.Rows[0]["DEPTCODE"].ToString();
        }
        /// <summary>
        /// 批量删除劳动合同表数据
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteContractByIds(List<string> ids)
        {
            // Dapper expands ids into one parameter per element inside IN, and the rows are
            // physically removed rather than flagged.
            string strSql = string.Format(
                     @"DELETE FROM EHR_LABORCONTRACT WHERE LABORCONTRACTID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");

            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(strSql, new { ids = ids });
            }
        }

        /// <summary>
        /// 删除劳动合同续签通知单数据
        /// </summary>
        /// <param name="id"></param>
        public void DeleteContractExpireById(string id)
        {
            // The placeholder is named ids but binds the single notice id, so every detail row of
            // that notice is removed. The header row in EHR_LABORCONTRACTEXPIRENT is not touched.
            string strSql = string.Format(
                     @"DELETE FROM EHR_LABORCONTRACTEXPIRENTDT WHERE LABORCONTRACTEXPIRENTID = {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");

            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(strSql, new { ids = id });
            }
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="userCodes"></param>
        /// <param name="deptIds"></param>
        /// <param name="deptCodes"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="signingTerm"></param>
        /// <param name="employmentForm"></param>
        /// <param name="contractType"></param>
        /// <param name="contractState"></param>
        /// <param name="contractBelongTo"></param>
        public void BatchAddContract(string[] userIds, string[] userNames, string[] userCodes, string[] deptIds, string[] deptCodes, string[] deptNames,
            string startDate, string endDate, string signingTerm,
            string employmentForm, string contractType, string contractState, string contractBelongTo, string changeReason, string memo)
        {
            // userIds drives the loop, and the other five arrays are read at the same index. Each
            // of them must be at least as long, or an IndexOutOfRangeException stops the batch
            // before anything is saved. Every row gets a new Guid, and the shared values are
            // copied only when non-empty; otherwise the column keeps its DataTable default.
            DataTable dt = CommonHelper.GetTableStruct("EHR_LABORCONTRACT");

            for (int i = 0; i < userIds.Length; i++)
            {
                DataRow row = dt.NewRow();
                row["LABORCONTRACTID"] = Guid.NewGuid();
                row["USERID"] = userIds[i];
                row["USERCODE"] = userCodes[i];
                row["USERNAME"] = userNames[i];
                row["DEPTID"] = deptIds[i];
                row["DEPTCODE"] = deptCodes[i];
                row["DEPTNAME"] = deptNames[i];
                // GenerateNO counts only rows already stored in the database. Two entries with the
                // same user code in one batch therefore receive the same code, for example E01-2
                // for both when two contracts for E01 already exist.
                row["CONTRACTCODE"] = GenerateNO(userCodes[i]);
                if (!string.IsNullOrEmpty(startDate))
                {
                    row["STARTDATE"] = startDate;
                }
                if (!string.IsNullOrEmpty(endDate))
                {
                    row["ENDDATE"] = endDate;
                }
                if (!string.IsNullOrEmpty(signingTerm))
                {
                    row["SIGNINGTERM"] = signingTerm;
                }
                if (!string.IsNullOrEmpty(employmentForm))
                {
                    row["EMPLOYMENTFORM"] = employmentForm;
                }
                if (!string.IsNullOrEmpty(contractType))
                {
                    row["CONTRACTTYPE"] = contractType;
                }
                if (!string.IsNullOrEmpty(contractState))
                {
                    row["CONTRACTSTATE"] = contractState;
                }
                if (!string.IsNullOrEmpty(changeReason))
                {
                    row["CHANGEREASON"] = changeReason;
                }
                if (!string.IsNullOrEmpty(memo))
                {
                    row["MEMO"] = memo;
                }
                if (!string.IsNullOrEmpty(contractBelongTo))
                {
                    row["CONTRACTBELONGTO"] = contractBelongTo;
                }
                dt.Rows.Add(row);
            }
            // All new rows are sent in a single UpdateDataSet call after the loop, so rows built
            // at earlier indexes are not written if a later index fails.
            AppConfig.PortalDataBase.UpdateDataSet(dt.DataSet, "EHR_LABORCONTRACT", dt.TableName);
        }

        /// <summary>
        /// 待签订的合同存入过期合同列表
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="formId"></param>
        /// <param name="ds"></param>
        public void AddLaborContractToExpireNotice(string xml, string formId, DataSet ds)
        {
            // A null or empty xml does nothing. Setting XmlResolver to null stops the parser from
            // fetching external DTDs or entities.
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xml);
                // Selects every o element at any depth. Each element must carry the attributes
                // LABORCONTRACTID, id, USERCODE, name, DEPTID, DEPTCODE, DEPTNAME,
                // CONTRACTBELONGTO and ENDDATE, because an absent one makes Attributes[...] return
                // null and the access throws.
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("//o");
                // ds.Tables[0] must already hold this notice's detail rows in the
                // EHR_LABORCONTRACTEXPIRENTDT shape. New rows are appended to it, and the whole
                // table is then saved.
                DataTable dtLaborExpireContract = ds.Tables[0];
                if (xmlNodeList.Count > 0)
                {
                    foreach (XmlNode node in xmlNodeList)
                    {
                        if (dtLaborExpireContract.Rows.Count > 0)
                        {
                            // Rows added earlier in this loop sit in the same table. A contract
                            // listed twice in the xml, or already present on the notice, is
                            // therefore added only once.
                            DataRow[] dr = dtLaborExpireContract.Select(string.Format(@"LABORCONTRACTID ='{0}'", node.Attributes["LABORCONTRACTID"].Value.ToString()));
                            if (dr.Length > 0)
                            {
                                continue;
                            }
                        }
                        DataRow row = dtLaborExpireContract.NewRow();
                        row["LABORCONTRACTEXPIRENTDTID"] = Guid.NewGuid();
                        row["LABORCONTRACTEXPIRENTID"] = formId;
                        row["LABORCONTRACTID"] = node.Attributes["LABORCONTRACTID"].Value.ToString();
                        row["USERID"] = node.Attributes["id"].Value.ToString();
                        row["USERCODE"] = node.Attributes["USERCODE"].Value.ToString();
                        row["USERNAME"] = node.Attributes["name"].Value.ToString();
                        row["DEPTID"] = node.Attributes["DEPTID"].Value.ToString();
                        row["DEPTCODE"] = node.Attributes["DEPTCODE"].Value.ToString();
                        row["DEPTNAME"] = node.Attributes["DEPTNAME"].Value.ToString();
                        // An empty CONTRACTBELONGTO or ENDDATE attribute is stored as DBNull
                        // rather than as an empty string.
                        if (!string.IsNullOrEmpty(node.Attributes["CONTRACTBELONGTO"].Value.ToString()))
                        {
                            row["CONTRACTBELONGTO"] = node.Attributes["CONTRACTBELONGTO"].Value.ToString();
                        }
                        else
                        {
                            row["CONTRACTBELONGTO"] = System.DBNull.Value;
                        }
                        if (!string.IsNullOrEmpty(node.Attributes["ENDDATE"].Value.ToString()))
                        {
                            row["ENDDATE"] = node.Attributes["ENDDATE"].Value.ToString();
                        }
                        else
                        {
                            row["ENDDATE"] = System.DBNull.Value;
                        }
                        dtLaborExpireContract.Rows.Add(row);

                    }
                    // Runs whenever at least one o element exists, even if every node was skipped
                    // as a duplicate.
                    AppConfig.PortalDataBase.UpdateDataSet(dtLaborExpireContract.DataSet, "EHR_LABORCONTRACTEXPIRENTDT", dtLaborExpireContract.TableName);
                }
            }
        }

        /// <summary>
        /// 合同编号
        /// </summary>
        /// <param name="userCode">员工编码</param>
        /// <returns></returns>
        public string GenerateNO(string userCode)
        {
            string strCode = string.Empty;
            string parameterName = SqlDialectFactory.DBDialectInstance.ParameterPrefix + "userCode";
            // The count has no FLAG filter, so contracts flagged Deleted still raise the number.
            // With two stored rows for E01 the code is E01-2, and with none it is E01-0, because
            // COUNT(*) returns 0 rather than NULL.
            string strCount = string.Format(
            @"SELECT Count(*) FROM EHR_LABORCONTRACT 
                                         WHERE USERCODE ={0}", parameterName);

            DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(strCount);
            AppConfig.PortalDataBase.AddInParameter(command, parameterName, DbType.String, userCode);
            object result = AppConfig.PortalDataBase.ExecuteScalar(command);
            // Falls back to the bare user code only when the scalar comes back null or as empty
            // text.
            if (result == null || string.IsNullOrEmpty(result.ToString()))
            {
                strCode = userCode;
            }
            else
            {
                strCode = userCode + "-" + result;
            }
            return strCode;
        }
    }
}
