/*
 * Reads and updates a purchase application held in ApplyId, together with its project materials,
 * recommended units, delegation details and stored files. It also runs the project, supplier, user
 * and count lookups used while the form is filled in. Most queries build SQL with {n} slots that
 * SqlDialectFactory's FormatSql turns into named parameters, then bind values with AddInParameter
 * or with a Dapper anonymous object. The query methods that take a condition string append it to
 * the SQL text unchanged. ApplyId must be set before any method that reads it. ChangeWorkFlow sets
 * the form's FLAG and the workflow instance's ProcessStatus for the same IDs in one command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Portal.UI;
using Belbeto.XPDL.Standard;
using System.Web;
using System.Xml.Serialization;
using EDPortal.DAL;
using Dapper;
namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 采购申请BLL 
    /// </summary>
    public class PurchaseApply
    {
        /// <summary>
        /// 采购申请ID
        /// </summary>
        public string ApplyId { get; set; }

        /// <summary>
        /// 获取业务对象数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> ht = new Dictionary<string, string>();
            // The map's key is the table name and its value is a finished SELECT. ApplyId is
            // written into the text as a quoted literal rather than a parameter, with null turned
            // into an empty string and each single quote doubled so the value stays inside the
            // literal.
            ht.Add("MBM_PURCHASEAPPLYORBGFORM", string.Format(@"SELECT * FROM MBM_PURCHASEAPPLYORBGFORM 
                                         WHERE APPLYID='{0}'", (ApplyId ?? string.Empty).Replace("'", "''")));
            return ht;
        }

        /// <summary>
        /// 查找最大的采购申请编号
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public string GetMaxCode(string year, string applyType)
        {
            // Takes the last four characters of the highest matching code as a number, adds it to
            // 1000001 and keeps the last four digits. For example, a highest code ending in 0042
            // gives 1000043 and so "0043". With no matching rows, MAX is null, ISNULL gives 0, and
            // the result is "0001". A suffix of 9999 gives 1010000 and so "0000". Codes are
            // matched on characters 3 to 6 equalling year, and only rows with APPLYORBG=0 are
            // counted.
            string sql = @"SELECT RIGHT(1000001+ISNULL(RIGHT(MAX(APPLYCODE),4),0),4)
                              FROM MBM_PURCHASEAPPLYORBGFORM 
                              WHERE SUBSTRING(APPLYCODE,3,4)={0} AND FLAG<>{1} AND APPLYBIGTYPE={2} AND APPLYORBG=0";
            // The names passed to FormatSql line up by position with the {0}, {1} and {2} slots,
            // and each must equal the name given to AddInParameter below. Every parameterised
            // query in these classes follows this rule.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "year", "flagDelete", "applyType");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "year", DbType.String, year);
            AppConfig.PortalDataBase.AddInParameter(cmd, "flagDelete", DbType.Int16, (int)PortalDataFlag.FLAG_DELETE);
            AppConfig.PortalDataBase.AddInParameter(cmd, "applyType", DbType.String, applyType);
            // The aggregate always returns one row, so the scalar is the four-character suffix as
            // a string.
            return AppConfig.PortalDataBase.ExecuteScalar(cmd).ToString();
        }

        /// <summary>
        /// 获取项目材料
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterials()
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MBM_PROJECTMATERIALS WHERE APPLYID={0}", "APPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, ApplyId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取供应商信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetSupplierInfo(string condition)
        {
            // The condition is appended after FLAG<>2, so it must be empty or begin with AND.
            string strSql = string.Format(@"SELECT SUPPLYID,SUPPLYNAME,SUPPLYCODE,ADDRESS,BANKACCOUNT,BANKNAME,TELEPHONE FROM CRM_SUPPLYENTITY WHERE FLAG<>2 {0}", condition);
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        /// <summary>
        /// 通过员工编号找该负责人ID
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetProjDesiner(string code)
        {
            // Maps an employee code to that user's UserId.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT UserId FROM OrganizationUsers WHERE UserCode={0}", "UserCode");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "UserCode", DbType.String, code);
            // Returns the first UserId found when more than one user shares the code.
            return AppConfig.PortalDataBase.ExecuteScalar(dbCommand).ToString();
        }

        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetProj(string id)
        {
            // Value sums ItemValue from the estimate table across the phases that share this
            // project's code. PreValue sums the split-phase values whose item type is the
            // contract-amount label, keyed by the market project. Both fall back to 0 through
            // ISNULL.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT SIGNSTATE,
                                                (SELECT ISNULL(SUM(ISNULL(ItemValue,0)),0) FROM MDM_PROESTIMATEVALUES TEV 
                                                    JOIN MCM_PARAMSPLITITEM TVT ON TEV.PARAMSPLITITEMID=TVT.PARAMSPLITITEMID
                                                    JOIN ESD_PROJECTPHASEENTITY P ON TEV.MARKETPROJECTID=P.MARKETPROJECTID AND TVT.PHASEID=P.PHASEID
                                                    WHERE PROJECTCODE=PE.PROJECTCODE) Value,
                                                (SELECT ISNULL(SUM(ISNULL(ITEMVALUE,0)),0) FROM MCM_SPLITPHASEVALUE 
                                                    WHERE ITEMTYPE='合同额' AND ORGANIZATIONID=PE.MARKETPROJECTID )PreValue
                                           FROM ESD_PROJECTPHASEENTITY PE WHERE PE.ORGANIZATIONID={0}", "ORGANIZATIONID");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "ORGANIZATIONID", DbType.String, id);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            // Only the first row is adjusted. The check compares text, so it fires only when Value
            // prints exactly as "0.00". For example, Value 0.00 with PreValue 12000 returns 12000
            // in Value.
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["Value"].ToString() == "0.00")
                {
                    dt.Rows[0]["Value"] = dt.Rows[0]["PreValue"];
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjInfo(string isTechProj, string condition)
        {
            string strSql = string.Empty;
            // Only the string "1" selects technical projects; any other value, including null,
            // selects project phases.
            if (isTechProj == "1")
            {
                // Columns are aliased to PROJECTNAME, PROJECTCODE, DESIGNID and DESIGNNAME so
                // callers can read either branch with the same column names. Only this branch
                // returns the implementing department columns.
                strSql = string.Format(@"SELECT TECHPROJECTID,TECHPROJECTNAME AS PROJECTNAME,TECHPROJECTCODE AS PROJECTCODE,TECHPROJECTMGRID AS DESIGNID,
                                                                                TECHPROJECTMGRNAME AS DESIGNNAME,IMPLEMENTDEPTID,IMPLEMENTDEPTNAME 
                                                                         FROM TSM_TECHPROJECTENTITY WHERE 1=1 {0}", condition);
            }
            else
            {
                // Here Value is the estimate sum divided by 10000, so it is not on the same scale
                // as GetProj's Value. For example, a sum of 250000 shows as 25. The condition
                // follows WHERE 1=1 and must be empty or start with AND.
                strSql = string.Format(@"SELECT ORGANIZATIONID,PROJECTNAME,PROJECTCODE,PHASENAME,SIGNSTATE,DESIGNID,DESIGNNAME,
                                                                                   (SELECT ISNULL(SUM(ISNULL(ItemValue,0))/10000,0) FROM MDM_PROESTIMATEVALUES TEV 
                                                                                    JOIN MCM_PARAMSPLITITEM TVT ON TEV.PARAMSPLITITEMID=TVT.PARAMSPLITITEMID
                                                                                    JOIN ESD_PROJECTPHASEENTITY P ON TEV.MARKETPROJECTID=P.MARKETPROJECTID AND TVT.PHASEID=P.PHASEID
                                                                                    WHERE PROJECTCODE=A.PROJECTCODE) Value
                                                                            FROM ESD_PROJECTPHASEENTITY A 
                                                                            LEFT JOIN ESD_PARAMPROJECTPHASE B ON A.PHASEID=B.PHASEID WHERE 1=1 {0}", condition);
            }
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        /// <summary>
        /// 获取供应商信息
        /// </summary>
        /// <param name="type">0-生产厂家，1-供应商</param>
        /// <returns></returns>
        public DataTable GetSupplier(int type)
        {
            // The left join keeps recommended units that have no supplier entity, with CONTACTER
            // and TELEPHONE left null.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT COM.*,S.CONTACTER,S.TELEPHONE  FROM MBM_RECOMMENDUNIT COM
                                                                            LEFT JOIN CRM_SUPPLYENTITY S ON COM.SUPPLYID=S.SUPPLYID
                                                                            WHERE SUPPLYTYPE={0} AND APPLYID={1}", "SUPPLYTYPE", "APPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "SUPPLYTYPE", DbType.Int32, type);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, ApplyId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取建议供应商信息
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        public DataTable GetRecommendUnit(string con)
        {
            // The doubled braces survive string.Format as {0} for FormatSql to replace afterwards,
            // while con is inserted as raw SQL after the APPLYID filter. For this reason the
            // Format call has to run before FormatSql.
            string sql = string.Format(@"SELECT * FROM MBM_RECOMMENDUNIT WHERE APPLYID={{0}} {0}", con);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "APPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, ApplyId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取ProjectWB授权明细表
        /// </summary>
        /// <returns></returns>
        public DataTable GetDelegateDetail()
        {
            // Returns the delegation detail rows whose APPLYID equals this application's ID.
            return SqlHelper.QueryBySingleField("MBM_DELEGATEDETAIL", "APPLYID", this.ApplyId);
        }

        public DataTable GetDelegateRollDetail()
        {
            // Inner joins drop any detail row whose specialty or roll ID has no match. RollCode
            // and RollName come from the WBS entity that RollID points to.
            string sql = @"SELECT A.*,B.SpecialtyName,B.SpecialtyCode,C.WBSCode RollCode,C.WBSName RollName
                                 FROM MBM_DELEGATEDETAIL A
                                 INNER JOIN EPMS_ParamSpecialty B ON A.SpecialtyID=B.ParamSpecialtyID
                                 INNER JOIN EPMS_WBSEntity C ON A.RollID=C.WBSID
                                 WHERE APPLYID={0}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "applyID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "applyID", DbType.String, this.ApplyId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 更新需采购时间
        /// </summary>
        /// <param name="time"></param>
        public void UpdateReceiveDate(string time)
        {
            // RECEIVETIME is bound from the string as given, so any conversion to a date happens
            // in the database.
            string sql = @"UPDATE MBM_PURCHASEAPPLYORBGFORM SET RECEIVETIME={0} WHERE APPLYID={1}";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "RECEIVETIME", "APPLYID");
            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                // The anonymous object's property names must match the parameter names given to
                // FormatSql above, since Dapper binds by name.
                conn.Execute(sql, new { RECEIVETIME = time, APPLYID = this.ApplyId });
            }
        }

        /// <summary>
        /// 更新意见
        /// </summary>
        public void UpdateOpinion()
        {
            // Writes the fixed value "2" into OPINION for this application.
            SqlHelper.UpdateSingleField("MBM_PURCHASEAPPLYORBGFORM", "APPLYID", this.ApplyId, "OPINION", DbType.String, "2");
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        public void DeleteSingleFile(string id)
        {
            // Removes every stored-file row whose FileSourceId equals id.
            SqlHelper.DeleteBySingleField("PortalFileStorage", "FileSourceId", id);
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        public void DeleteSingleMaterials(string id)
        {
            SqlHelper.DeleteBySingleField("MBM_PROJECTMATERIALS", "MATERIALSID", id);
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        public void DeleteUnitSingle(string id)
        {
            SqlHelper.DeleteBySingleField("MBM_RECOMMENDUNIT", "UINTID", id);
        }

        /// <summary>
        /// 删除物质明细
        /// </summary>
        public void DeleteMaterials()
        {
            // Both deletes run as one batch and reuse the same APPLYID parameter. Materials and
            // the files whose FileSourceId is the application ID are removed together.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MBM_PROJECTMATERIALS WHERE APPLYID={0};
                                                                         DELETE FROM PortalFileStorage WHERE FileSourceId={0}", "APPLYID");
            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                conn.Execute(sql, new { APPLYID = ApplyId });
            }
        }

        /// <summary>
        /// 删除ProjectWB授权明细信息
        /// </summary>
        /// <param name="delegateDetailID"></param>
        public void DeleteDelegateDetail(string delegateDetailID)
        {
            SqlHelper.DeleteBySingleField("MBM_DELEGATEDETAIL", "DELEGATEDETAILID", delegateDetailID);
        }

        /// <summary>
        /// 删除工作流
        /// </summary>
        /// <param name="bizids"></param>
        public void DeleteWorkFlow(List<string> bizids)
        {
            // Marks the forms with FLAG_DELETE and sets their workflow instances to REJECTED.
            ChangeWorkFlow(bizids, ProcessTypeStatus.REJECTED, PortalDataFlag.FLAG_DELETE);
        }

        /// <summary>
        /// 工作流
        /// </summary>
        /// <param name="bizids"></param>
        /// <param name="processStatus"></param>
        /// <param name="flag"></param>
        public void ChangeWorkFlow(List<string> bizids, ProcessTypeStatus processStatus, PortalDataFlag flag)
        {
            // Builds one {i} slot and one parameter name per ID. For example, three IDs give
            // "{0},{1},{2}" and bizid0, bizid1 and bizid2. Callers should pass at least one ID,
            // because the IN list is made only from the list's items.
            string whereIn = string.Empty;
            object[] paramNames = new object[bizids.Count];
            for (int i = 0; i < bizids.Count; i++)
            {
                whereIn += "{" + i + "},";
                paramNames[i] = "bizid" + i;
            }
            whereIn = whereIn.Trim(',');

            string sql = string.Empty;
            // Braces inside whereIn are copied as text by string.Format and are not parsed again,
            // so they reach FormatSql intact. The flag and status are written into the SQL as
            // integer literals. The same IN list filters both the form table and the workflow
            // instance table.
            sql = string.Format(@" UPDATE MBM_PURCHASEAPPLYORBGFORM SET FLAG={1} WHERE APPLYID IN ({0});
                                             UPDATE WorkflowProcessInstance SET ProcessStatus={2} WHERE BusinessId IN ({0});", whereIn, (int)flag, (int)processStatus);
            // paramNames is an object array so it can be passed as FormatSql's variable argument
            // list in slot order.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, paramNames);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // Binds each ID under the name created for its slot in the first loop.
            for (int i = 0; i < bizids.Count; i++)
            {
                AppConfig.PortalDataBase.AddInParameter(cmd, "bizid" + i, DbType.String, bizids[i]);
            }
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 打回工作流
        /// </summary>
        /// <param name="bizids"></param>
        public void ReBackWorkFlow(List<string> bizids)
        {
            // Puts the forms back to FLAG_NORMAL and their workflow instances back to RUNNING.
            ChangeWorkFlow(bizids, ProcessTypeStatus.RUNNING, PortalDataFlag.FLAG_NORMAL);
        }

        #region 判断已有合同数量
        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public string GetContractNum(string baseType, string isReturn)
        {
            // Returns the count as a string, excluding contracts with FLAG 2.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT COUNT(CONTRACTID) FROM MCM_CONTRACTENTITY WHERE BASETYPE={0} AND ISRETURN={1} AND FLAG<>2", "BASETYPE", "ISRETURN");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "BASETYPE", DbType.String, baseType);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "ISRETURN", DbType.String, isReturn);
            return AppConfig.PortalDataBase.ExecuteScalar(dbCommand).ToString();
        }
        #endregion

        #region 判断已有小组成员数量
        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public string GetMemberNum()
        {
            // Counts every leading-group member row not flagged 2, across all groups.
            // string.Format has no arguments here, so the text is used as written.
            string sql = string.Format(@"SELECT COUNT(GROUPID) FROM MBM_LEADINGGROUPMEMBERS WHERE FLAG<>2 ");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteScalar(dbCommand).ToString();
        }
        #endregion
    }
}
