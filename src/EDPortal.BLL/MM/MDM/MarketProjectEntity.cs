/*
 * Reads and writes market project rows and their child rows (attributes, design phases and
 * estimated contract values) in the portal database. Rows are keyed either by the instance's
 * MarketProjectID or by a task form ID, which MDM_MIDMARKETPROJECT maps to project IDs. Most
 * methods write SQL with {n} slots, pass it to the dialect's FormatSql with parameter names in
 * slot order, and then add parameters under those same names. Several checks build on the queries:
 * CheckCodeIsRepeat filters GetProjectInfo, and the two change-type checks format the phase rows
 * from GetProjectApprovedInfo or GetIssuedProjectPhase. Update writes the code and edition number
 * back, and CheckProjectIsApprove looks for linked projects whose edition number is still NULL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.SqlDialect;





namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 市场项目
    /// </summary>
    public class MarketProjectEntity
    {
        /// <summary>
        /// 市场中台项目ID
        /// </summary>
        public string MarketProjectID { get; set; }

        /// <summary>
        /// 市场中台项目编号
        /// </summary>
        public string MarketProjectCode { get; set; }

        /// <summary>
        /// 项目简称
        /// </summary>
        public string MarketProjectName { get; set; }


        /// <summary>
        /// 项目版次号
        /// </summary>
        public string ProjectEditionNumber { get; set; }

        /// <summary>
        /// 咨询服务类型
        /// </summary>
        public string ServiceType { get; set; }

        /// <summary>
        /// 是否通用项目
        /// </summary>
        public bool IsGeneralProject { get; set; }

        /// <summary>
        /// 初始化项目类型
        /// </summary>
        public void IniProjectType()
        {
            // The config value is compared by its ToString text; a match sets the flag, but a
            // mismatch leaves IsGeneralProject as it was, so a flag already true stays true.
            if (this.ServiceType == MMConfig.Instance.GeneralServiceType.ToString())
            {
                this.IsGeneralProject = true;
            }
        }


        /// <summary>
        /// 根据项目ID获取项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectByMarketProjectID()
        {
            const string SQL = "SELECT * FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID={0}";
            // The single name passed to FormatSql fills slot {0} and must equal the name used in
            // AddInParameter below, or the command's parameter will not match the SQL.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // The lookup uses the instance's MarketProjectID, so it must be set before this call;
            // Update relies on this method to load the row it edits.
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, this.MarketProjectID);
            using (DataTable dtData = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, cmd).Tables[0])
            {
                return dtData;
            }
        }


        /// <summary>
        /// 获取项目数据
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetProjectInfo(string condition)
        {
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            // ProjectEissued state is compared as text: the enum member's name becomes the literal
            // inside the quotes, and rows whose PROJECTSTATE is NULL are kept by the explicit IS
            // NULL test, which a plain <> comparison alone would drop.
            strSql.AppendFormat(@"SELECT MP.MARKETPROJECTID,MP.MARKETPROJECTNAME AS PROJECTNAME,MP.MARKETPROJECTCODE AS PROJECTCODE,MP.MANAGERNAME,
                                             PT.ProjectType PROJECTTYPENAME,PHASE.PHASEINFO,PROJECTTYPEID,CUSTOMERID,CUSTOMERNAME,CONTACTID,CONTACTNAME,
                                             CONTACTTELEPHONE,PROJECTCLASSID,PROJECTCLASSNAME
                                      FROM MDM_MARKETPROJECTENTITY MP
                                      LEFT JOIN V_MM_MDM_MARKETPROJECTRELPHASE PHASE ON MP.MARKETPROJECTID=PHASE.MARKETPROJECTID
                                      LEFT JOIN EPMS_ParamProjectType  PT ON MP.PROJECTTYPEID=PT.ParamProjectTypeID
                                      LEFT JOIN EPMS_ParamBusinessPlate PB ON MP.BELONGPLATEID=PB.ParamBusinessPlateID
                                      WHERE (PROJECTSTATE IS NULL OR PROJECTSTATE<>'{0}') ", MMEnum.ProjectIssuedState.废弃.ToString());
            // The condition is appended as it stands after the WHERE clause, so it has to start
            // with a connector such as " AND ..."; CheckCodeIsRepeat passes " AND
            // MARKETPROJECTCODE='...'" in this form.
            if (!string.IsNullOrEmpty(condition))
            {
                strSql.Append(condition);
            }
            DataTable dtProject = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql.ToString()).Tables[0];
            return dtProject;
        }

        /// <summary>
        /// 根据任务表单ID获取工程信息
        /// </summary>
        /// <param name="taskInfoFormID"></param>
        /// <returns></returns>
        public DataTable GetProjectInfoByTaskID(string taskInfoFormID)
        {
            // The inner SELECT is compared with =, so it must yield at most one MARKETPROJECTID;
            // when the form ID matches nothing, the outer query returns an empty table rather than
            // failing.
            const string SQL = @"
                              SELECT * FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID=
                                (SELECT MARKETPROJECTID FROM MDM_TASKINFOFORM WHERE TASKINFOFORMID={0})";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "taskInfoFormID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "taskInfoFormID", DbType.String, taskInfoFormID);

            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, cmd).Tables[0];
        }

        /// <summary>
        /// 获取项目特性信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectAttribute()
        {
            // Attributes are ordered first by SORT and then by name, so entries that share a SORT
            // value come out alphabetically.
            const string SQL = @"SELECT M.*  FROM MDM_PROATTRIBUTE M
                                 LEFT JOIN  MDM_PARAMPROATTRIBUTE P ON M.PARAMPROATTRIBUTEID=P.PARAMPROATTRIBUTEID
                                 WHERE MARKETPROJECTID={0}
                                 ORDER BY M.SORT,M.PARAMPROATTRIBUTENAME";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL,"marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, this.MarketProjectID);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 根据项目ID获取预估合同额信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectEstimateValue(bool isGeneralProject)
        {
            string sql = string.Empty;
            // General projects take their split items from a different parameter table, which is
            // why the flag picks one of two queries; the non-general query also returns PHASEID
            // from the split item so each estimate row can be tied to a phase.
            if (!isGeneralProject)
            {
                const string SQL = @"SELECT MID.*,P.PHASEID FROM MDM_PROESTIMATEVALUES MID
                              LEFT JOIN MCM_PARAMSPLITITEM P ON MID.PARAMSPLITITEMID=P.PARAMSPLITITEMID
                              LEFT JOIN EPMS_ParamProjectPhase PHASE ON PHASE.ParamPhaseID=P.PHASEID
                              WHERE MARKETPROJECTID={0} ORDER BY SORT,MID.PARAMSPLITITEMNAME";
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "marketProjectID");
            }
            else
            {
                // Only the estimate-value columns (MID.*) are returned here, so callers get no
                // PHASEID column for general projects.
                const string SQL = @"SELECT MID.* FROM MDM_PROESTIMATEVALUES MID
                              LEFT JOIN MCM_PARAMGENERALCONSPLIT P ON MID.PARAMSPLITITEMID=P.PARAMGENERALCONSPLITID
                              WHERE MARKETPROJECTID={0} ORDER BY SORT";
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "marketProjectID");
            }

            // Both branches use the same slot and parameter name, so the command setup after the
            // if/else serves either query.
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, this.MarketProjectID);
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, cmd).Tables[0];

        }

        /// <summary>
        /// 获取项目设计阶段
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectPhase()
        {
            // The inner join drops any project phase row whose PHASEID has no entry in
            // EPMS_ParamProjectPhase; the rest gain the phase's full and short names.
            const string SQL = @"  select A.*,B.PhaseName,B.PhaseNameForShort
                                            from MDM_MARKETPROJECTPHASE A
                                            join EPMS_ParamProjectPhase B on A.PHASEID=B.ParamPhaseID
                                            where A.MARKETPROJECTID={0}";
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, this.MarketProjectID);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            return dt;
        }

        /// <summary>
        /// 获取复制的项目信息
        /// </summary>
        /// <param name="marketProjectIds">复制的项目IDs</param>
        /// <returns></returns>
        public DataSet GetCopyProjectInfo(string marketProjectIds)
        {
            // marketProjectIds is placed straight into both IN lists, so the caller must supply a
            // ready list such as 'a','b'; the two SELECTs return two result sets, loaded in order
            // into the tables named in the array below.
            string strSql = string.Format(@"SELECT * FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID IN ({0})
                                               SELECT * FROM MDM_PROATTRIBUTE WHERE MARKETPROJECTID IN ({0})", marketProjectIds);
            DataSet dsData = new DataSet();
            AppConfig.PortalDataBase.LoadDataSet(CommandType.Text, strSql, dsData, new string[] { "marketProjectInfo", "proAttributeInfo" });
            return dsData;
        }

        /// <summary>
        /// 获取任务表单关联项目的全部信息（项目基本信息、项目特性信息、项目阶段信息、项目预估合同额信息）
        /// </summary>
        /// <param name="projectInfoID">项目任务ID</param>
        /// <returns></returns>
        public DataSet GetProjectAllInfoByFormID(string projectInfoID)
        {
            // The linked project IDs are gathered once into #TEMPPROJECT with DISTINCT and NULLs
            // removed; the four SELECTs then reuse that set, and the table is dropped at the end
            // of the same batch.
            string SQL = @" 
                                SELECT DISTINCT MARKETPROJECTID INTO #TEMPPROJECT FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0} AND MARKETPROJECTID IS NOT NULL
                                -----任务关联的项目
                                SELECT * FROM MDM_MARKETPROJECTENTITY MP WHERE EXISTS
                                    (SELECT * FROM #TEMPPROJECT P 
                                    WHERE MP.MARKETPROJECTID=P.MARKETPROJECTID
                                    )
                                -----关联项目特性信息
                                SELECT * FROM MDM_PROATTRIBUTE ATT WHERE EXISTS
                                    (SELECT * FROM #TEMPPROJECT P 
                                    WHERE ATT.MARKETPROJECTID=P.MARKETPROJECTID
                                    )
                                -----任务关联项目预估合同额
                                SELECT EVALUE.*,PARAMP.PHASEID AS PHASEID FROM MDM_PROESTIMATEVALUES EVALUE 
                                LEFT JOIN MCM_PARAMSPLITITEM PARAMP ON EVALUE.PARAMSPLITITEMID=PARAMP.PARAMSPLITITEMID  WHERE EXISTS
                                   (SELECT * FROM #TEMPPROJECT P 
                                    WHERE EVALUE.MARKETPROJECTID=P.MARKETPROJECTID
                                    )
                                -----任务关联项目阶段信息
                                SELECT * FROM MDM_MARKETPROJECTPHASE PHASE WHERE EXISTS
                                   (SELECT * FROM #TEMPPROJECT P 
                                    WHERE PHASE.MARKETPROJECTID=P.MARKETPROJECTID
                                    )

                                DROP TABLE #TEMPPROJECT";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            DataSet dsData = new DataSet();
            // The table names are assigned by result-set position, so this array has to follow the
            // SELECT order above: entity, attributes, estimate values, phases.
            DataBaseExtend.LoadScopeDataSet(AppConfig.PortalDataBase, cmd, dsData, new string[] { "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" });
            return dsData;
        }

        /// <summary>
        /// 根据项目ID获取项目信息（基本信息、特性、阶段与预估合同额）
        /// </summary>
        /// <returns></returns>
        public DataSet GetProjectAllInfoByProjectID()
        {
            // The same parameter fills every {0} slot, so one AddInParameter call serves all four
            // SELECTs.
            string SQL = @" 
                                -----任务关联的项目
                                SELECT * FROM MDM_MARKETPROJECTENTITY MP WHERE MARKETPROJECTID={0}
                                -----关联项目特性信息
                                SELECT * FROM MDM_PROATTRIBUTE ATT WHERE MARKETPROJECTID={0}
                                -----任务关联项目阶段信息
                                SELECT * FROM MDM_MARKETPROJECTPHASE PHASE WHERE MARKETPROJECTID={0}
                                -----任务关联合同额
                                SELECT * FROM MDM_PROESTIMATEVALUES WHERE MARKETPROJECTID={0}";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, this.MarketProjectID);
            DataSet dsData = new DataSet();
            // Here the phase SELECT comes before the estimate SELECT, so the names are listed in
            // that order, unlike in GetProjectAllInfoByFormID; callers should read tables by name,
            // not by index.
            DataBaseExtend.LoadScopeDataSet(AppConfig.PortalDataBase, cmd, dsData, new string[] { "marketProjectInfo", "proAttributeInfo", "projectPhase", "estimateValue" });
            return dsData;
        }

        /// <summary>
        /// 获取已发项目信息
        /// </summary>
        /// <param name="projectInfoID"></param>
        /// <returns></returns>
        public DataSet GetProjectApprovedInfo(string projectInfoID)
        {
            // Phases count as issued when PHASESTATE differs from the PhaseIssuedState member 未下达;
            // under SQL's <> rules a NULL PHASESTATE also fails the test and is left out. Rows are
            // sorted by project name and then phase code, so phases of one project come out
            // together.
            string SQL = @" 
                                WITH T AS (
                                SELECT DISTINCT MARKETPROJECTID  FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0} AND MARKETPROJECTID IS NOT NULL)
                                -----任务关联项目阶段信息
                                SELECT P.PHASENAME,M.MARKETPROJECTNAME,PHASE.MARKETPROJECTID FROM MDM_MARKETPROJECTPHASE PHASE
                                LEFT JOIN MDM_MARKETPROJECTENTITY M ON PHASE.MARKETPROJECTID=M.MARKETPROJECTID
                                LEFT JOIN EPMS_ParamProjectPhase P ON PHASE.PHASEID=P.ParamPhaseID
                                WHERE EXISTS
                                   (SELECT * FROM T
                                    WHERE PHASE.MARKETPROJECTID=T.MARKETPROJECTID
                                    )
                                AND PHASESTATE<>{1} ORDER BY MARKETPROJECTNAME,P.PhaseCode
                               ";
            // The two names map to {0} and {1} in that order, so projectInfoID filters the CTE and
            // phaseIssuedState is the excluded state.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "projectInfoID", "phaseIssuedState");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
			AppConfig.PortalDataBase.AddInParameter(cmd, "phaseIssuedState", DbType.String, MMEnum.PhaseIssuedState.未下达.ToString());
            DataSet dsData = new DataSet();
			AppConfig.PortalDataBase.LoadDataSet(cmd, dsData, new string[] { "projectPhase" });
            return dsData;
        }
		
		/// <summary>
        /// 获取项目信息的设计阶段
        /// </summary>
        /// <param name="marketProjectID"></param>
        /// <returns></returns>
        public DataSet GetIssuedProjectPhase(string marketProjectID)
        {
            // The filter on M.marketProjectID removes phase rows that have no matching project
            // row, so the LEFT JOIN to the project table gives the same result as an inner join
            // here.
            string SQL = @" 
                                -----任务关联项目阶段信息
                                SELECT P.PHASENAME,M.MARKETPROJECTNAME,PHASE.MARKETPROJECTID FROM MDM_MARKETPROJECTPHASE PHASE
                                LEFT JOIN MDM_MARKETPROJECTENTITY M ON PHASE.MARKETPROJECTID=M.MARKETPROJECTID
                                LEFT JOIN EPMS_ParamProjectPhase P ON PHASE.PHASEID=P.ParamPhaseID
                               where  M.marketProjectID={0}  AND PHASE.PHASESTATE<>{1} ORDER BY MARKETPROJECTNAME,P.PhaseCode
                               ";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "marketProjectID", "phaseIssuedState");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, marketProjectID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "phaseIssuedState", DbType.String, MMEnum.PhaseIssuedState.未下达.ToString());
            DataSet dsData = new DataSet();
            AppConfig.PortalDataBase.LoadDataSet(cmd, dsData, new string[] { "projectPhase" });
            return dsData;
        }

        /// <summary>
        /// 获取项目信息根据任务ID
        /// </summary>
        /// <param name="projectInfoID"></param>
        /// <returns></returns>
        public DataSet GetProjectInfoByFormID(string projectInfoID)
        {
            // Only the entity rows of the linked projects are returned, packed as one
            // "marketProjectInfo" table so the DataSet matches the first table of
            // GetProjectAllInfoByFormID.
            string SQL = @" 
                                WITH T AS(
                                   SELECT DISTINCT MARKETPROJECTID  FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0} AND MARKETPROJECTID IS NOT NULL)
                                -----任务关联的项目
                                SELECT * FROM MDM_MARKETPROJECTENTITY MP WHERE EXISTS
                                    (SELECT * FROM T
                                    WHERE MP.MARKETPROJECTID=T.MARKETPROJECTID
                                    )
                             ";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            DataSet dsData = new DataSet();
            DataBaseExtend.LoadScopeDataSet(AppConfig.PortalDataBase, cmd, dsData, new string[] { "marketProjectInfo" });
            return dsData;
        }

        /// <summary>
        /// 检测项目阶段都核发了项目编号
        /// （当其中任不一阶段没有核发项目编号时，返回false）
        /// </summary>
        /// <param name="projectInfoID"></param>
        /// <returns></returns>
        public bool CheckProjectIsApprove(string projectInfoID)
        {
            // The query counts the linked projects that still have no PROJECTEDITIONNUMBER; Update
            // is what fills that column.
            string SQL = @"WITH T AS (
                                 SELECT DISTINCT MARKETPROJECTID FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0} AND MARKETPROJECTID IS NOT NULL)
                                 SELECT COUNT(1) FROM MDM_MARKETPROJECTENTITY MP WHERE EXISTS
                                         (SELECT * FROM T  
                                            WHERE MP.MARKETPROJECTID=T.MARKETPROJECTID
                                         ) AND PROJECTEDITIONNUMBER IS NULL";

            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            // A count of zero gives true, and this also covers a form with no linked projects; a
            // null scalar gives true as well, and any positive count gives false.
            if (obj != null)
            {
                if (Convert.ToInt16(obj.ToString())> 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检测项目编号是否存在相同编号
        /// </summary>
        /// <param name="projectCode"></param>
        /// <returns></returns>
        public bool CheckCodeIsRepeat(string projectCode)
        {
            // Single quotes are doubled before the code is placed inside the literal, and a null
            // code becomes an empty string; for example, A'B becomes 'A''B'. Because the lookup
            // goes through GetProjectInfo, projects in the discarded state never count as a
            // repeat.
            using (var dtData = GetProjectInfo(string.Format(" AND MARKETPROJECTCODE='{0}'", (projectCode ?? string.Empty).Replace("'", "''"))))
            {
                if (dtData.Rows.Count >= 1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 检测是否可以改变项目类型（鉴于发的某个项目阶段编号，返回项目名称+阶段名称，以避免该项目被改变为通用项目）
        /// </summary>
        /// <param name="projectInfoID">表单ID</param>
        /// <returns></returns>
        public string CheckCanChangeProjectType(string projectInfoID)
        {
            string result = string.Empty;
            // The result lists every phase returned by GetProjectApprovedInfo; an empty string
            // means no linked project has an issued phase.
            using (var dsData = GetProjectApprovedInfo(projectInfoID))
            {
                var dtApproved = dsData.Tables["projectPhase"];
                var projList = new List<string>();
                foreach (DataRow dr in dtApproved.Rows)
                {
                    // Each project's name is written once in brackets before its first phase,
                    // which works because the query orders rows by project name. For example,
                    // project P with phases A and B followed by project Q with phase C gives
                    // 【P】A，B，【Q】C，, with a trailing comma.
                    if (!projList.Contains(dr["MARKETPROJECTID"].ToString()))
                    {
                        result += "【" + dr["MARKETPROJECTNAME"].ToString() + "】";
                        projList.Add(dr["MARKETPROJECTID"].ToString());
                    }
                    result += dr["PHASENAME"].ToString() + "，";
                }
            }
            return result;
        }

        /// <summary>
        /// 检测是否可以改变项目类型（鉴于发的某个项目阶段编号，返回项目名称+阶段名称，以避免该项目被改变为通用项目）
        /// </summary>
        /// <param name="marketProjectID">市场项目ID</param>
        /// <returns></returns>
        public string CheckMarketCanChangeProjType(string marketProjectID)
        {
            string result = string.Empty;
            // This builds the same bracketed text as CheckCanChangeProjectType, but for one market
            // project ID instead of every project linked to a form.
            using (var dsData = GetIssuedProjectPhase(marketProjectID))
            {
                var dtApproved = dsData.Tables["projectPhase"];
                var projList = new List<string>();
                foreach (DataRow dr in dtApproved.Rows)
                {
                    if (!projList.Contains(dr["MARKETPROJECTID"].ToString()))
                    {
                        result += "【" + dr["MARKETPROJECTNAME"].ToString() + "】";
                        projList.Add(dr["MARKETPROJECTID"].ToString());
                    }
                    result += dr["PHASENAME"].ToString() + "，";
                }
            }
            return result;
        }

        /// <summary>
        /// 修改项目项目负责人
        /// </summary>
        /// <param name="managerID">项目负责人ID</param>
        /// <param name="managerName">项目负责人名称</param>
        /// <param name="projectInfoID">表单ID</param>
        public void UpdateProjectManagerInfo(string managerID, string managerName, string projectInfoID)
        {
            // The slots are numbered by the order of the names passed to FormatSql, so {2} is the
            // form ID even though it appears first in the text; the CTE limits the update to
            // projects linked to that form.
            const string SQL = @"
                                 WITH T AS (
                                    SELECT DISTINCT MARKETPROJECTID FROM MDM_MIDMARKETPROJECT 
                                    WHERE PROJECTINFOID={2} AND MARKETPROJECTID IS NOT NULL
                                 )
                                 UPDATE MP SET MANAGERID={0},MANAGERNAME={1}
                                 FROM  MDM_MARKETPROJECTENTITY MP
                                 INNER JOIN T ON MP.MARKETPROJECTID=T.MARKETPROJECTID
                                 ";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "managerID", "managerName", "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "managerID", DbType.String, managerID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "managerName", DbType.String, managerName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }

        /// <summary>
        /// 更新项目数据
        /// </summary>
        public void Update()
        {
            // The row is reloaded by MarketProjectID, so that property must be set; only the code
            // and edition number columns are changed before saving.
            using (DataTable dtData = this.GetProjectByMarketProjectID())
            {
                // When no row matches, nothing is changed, but the table is still passed to the
                // save call below.
                if (dtData.Rows.Count > 0)
                {
                    DataRow dr = dtData.Rows[0];
                    dr["MARKETPROJECTCODE"] = this.MarketProjectCode;
                    dr["PROJECTEDITIONNUMBER"] = this.ProjectEditionNumber;
                }
                //保存数据
                DataBaseExtend.UpdateScopeDataSet(AppConfig.PortalDataBase, dtData.DataSet, "MDM_MARKETPROJECTENTITY", dtData.TableName);

            }

        }

        /// <summary>
        /// 更新项目数据
        /// </summary>
        /// <param name="projectInfoID">表单ID</param>
        /// <param name="projectState">项目状态</param>
        /// <param name="conFirst">并外更改条件，先于id</param>
        public void UpdateProjectState(string projectInfoID, string projectState, string conFirst)
        {
            // The text is formatted twice. string.Format fills {0} with conFirst and turns each
            // {{n}} into {n}, and then FormatSql fills {0}, {1} and {2} with the three parameters.
            // For example, conFirst " AND X=1" yields "PROJECTINFOID={1}  AND X=1 AND ...".
            string SQL = @"
                                 WITH T AS (
                                    SELECT DISTINCT MARKETPROJECTID FROM MDM_MIDMARKETPROJECT 
                                    WHERE PROJECTINFOID={{1}} {0} AND MARKETPROJECTID IS NOT NULL
                                 )
                                 UPDATE MP SET PROJECTSTATE={{0}}
                                 FROM MDM_MARKETPROJECTENTITY MP
                                 INNER JOIN T ON MP.MARKETPROJECTID=T.MARKETPROJECTID
                                 WHERE MP.PROJECTSTATE<>{{2}}";

            SQL = string.Format(SQL, conFirst);
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "projectState", "projectInfoID", "specialState");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectState", DbType.String, projectState);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "specialState", DbType.String, MMEnum.ProjectIssuedState.已下达.ToString());

            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);


        }
		
		/// <summary>
        /// 更新项目合同额
        /// </summary>
        /// <param name="contractValue">合同额</param>
        public void UpdateProjectContractValue( decimal contractValue)
        {
            // Only the CONTRACTVALUE column is changed, on the row whose MARKETPROJECTID equals
            // the instance's ID.
            SqlHelper.UpdateSingleField("MDM_MARKETPROJECTENTITY","MARKETPROJECTID",this.MarketProjectID,"CONTRACTVALUE",DbType.Decimal,contractValue);
        }
        /// <summary>
        /// 更新市场项目的投标保证数据
        /// </summary>
        /// <param name="projectInfoID">任务信息ID</param>
        public void UpdateMarketProjBidSecurityInfo(string projectInfoID)
        {
             // BIDSECURITYAMOUNT is copied from each MDM_MIDMARKETPROJECT row of the form onto the
             // market project row it points to; projects with no row for that form keep their
             // amount.
             string SQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE M SET BIDSECURITYAMOUNT=MID.BIDSECURITYAMOUNT
                                 FROM MDM_MARKETPROJECTENTITY M
                                 JOIN MDM_MIDMARKETPROJECT MID ON M.MARKETPROJECTID=MID.MARKETPROJECTID
                                 WHERE PROJECTINFOID={0}","projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(SQL);      
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }
        /// <summary>
        /// 如果市场项目的投标保证金已经退回，做用修改数据
        /// </summary>
        /// <param name="marketProjectID"></param>
        public void UpdateMarketProjBidSecurityIsReturn(string marketProjectID)
        {
        }
        /// <summary>
        /// 当前项目是否已经签署合同，
        /// </summary>
        /// <param name="marketProjectID">市场项目ID</param>
        /// <returns>已经签署，则返回true否则返回false</returns>
        public bool  CheckProjHadSignContract(string marketProjectID)
        {
            bool isHad = false;
           // A contract counts as signed only when FLAG=1 and ISRETURN=1; any such contract linked
           // through MCM_CONTRACTRELMAKRT makes the result true.
           string SQL = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT COUNT(1) NUM FROM MCM_CONTRACTRELMAKRT M
                                 JOIN MCM_CONTRACTENTITY C ON C.CONTRACTID=M.CONTRACTID
                                 WHERE C.FLAG=1 AND C.ISRETURN=1 AND M.PROJECTID={0}", "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(SQL); 
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, marketProjectID);
            object t=DataBaseExtend.ExecuteScopeScalar(AppConfig.PortalDataBase, cmd);
            // A null scalar or a zero count leaves the default of false.
            if (t != null)
            {
                if (Convert.ToInt16(t.ToString()) > 0)
                {
                    isHad = true;
                }
            }
            return isHad;
        }
      

        /// <summary>
        /// 初始预估合同额信息
        /// </summary>
        /// <param name="dtTargetTable">预估合同额信息</param>
        /// <param name="phaseID">项目阶段ID</param>
        /// <param name="dtParamSplitItem">项目阶段费用拆分参数表</param>
        /// <param name="isInitMid">是否初始化工程信息中间表</param>
        public void InitEstimateValue(DataTable dtTargetTable, string phaseID, DataTable dtParamSplitItem, bool isInitMid)
        {
            // Only the split items of the given phase are processed, and estimate rows that belong
            // to other phases are left untouched.
            DataRow[] drPhases = dtParamSplitItem.Select(string.Format("PHASEID='{0}'", phaseID));
            foreach (DataRow dr in drPhases)
            {

                // Matching is by PARAMSPLITITEMID, so a split item that already has an estimate
                // row does not get a second one, and calling this again for the same phase adds
                // nothing.
                DataRow[] drValues = dtTargetTable.Select(string.Format("PARAMSPLITITEMID='{0}'", dr["PARAMSPLITITEMID"].ToString()));

                if (drValues.Length < 1)
                {
                    DataRow drEstimateValue = dtTargetTable.NewRow();
                    // isInitMid selects the key column names of the intermediate table (MID...) or
                    // of the market project table, so dtTargetTable must have the columns of the
                    // chosen variant.
                    drEstimateValue[isInitMid ?"MIDPROESTIMATEVALUESID":"PROESTIMATEVALUESID"] = Guid.NewGuid();
                    drEstimateValue[isInitMid ? "MIDMARKETPROJECTID" : "MARKETPROJECTID"] = this.MarketProjectID;
                    drEstimateValue["PARAMSPLITITEMID"] = dr["PARAMSPLITITEMID"];
                    // The display name joins the phase and item names with an underscore; for
                    // example, phase Design and item Fee give "Design_Fee".
                    drEstimateValue["PARAMSPLITITEMNAME"] =dr["PHASENAME"] + "_" + dr["SPLITITEMNAME"];
                    dtTargetTable.Rows.Add(drEstimateValue);
                }
                else
                {
                    // Only the first matching row is renamed; its amounts and other fields are
                    // kept.
                    drValues[0]["PARAMSPLITITEMNAME"] = dr["PHASENAME"] + "_" + dr["SPLITITEMNAME"];
                }
            }
        }



        /// <summary>
        /// 删除工程信息（含往来的有效子数据）
        /// </summary>
        public void DeleteProjectInfo()
        {
            // Child rows (attributes, phases and estimate values) are deleted before the project
            // row, so no rows that point to this MARKETPROJECTID are left once the parent row is
            // gone.
            const string SQL = @"---删除工程特性信息
                                 DELETE FROM MDM_PROATTRIBUTE WHERE MARKETPROJECTID={0}
                                 ---删除工程设计阶段信息
                                 DELETE FROM MDM_MARKETPROJECTPHASE WHERE MARKETPROJECTID={0}
                                 ---删除工程预估合同额信息
                                 DELETE FROM MDM_PROESTIMATEVALUES WHERE MARKETPROJECTID={0}
                                 --删除工程信息
                                 DELETE FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID={0}";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, this.MarketProjectID);
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);

        }

        /// <summary>
        /// 删除工程特性信息
        /// </summary>
        public void DeleteProjectAttrByMidProjectID()
        {
            SqlHelper.DeleteBySingleField("MDM_PROATTRIBUTE", "MARKETPROJECTID", this.MarketProjectID);
        }

        /// <summary>
        /// 删除工程预估合同额信息
        /// </summary>
        public void DeleteEstimateValueByMidProjectID()
        {
            SqlHelper.DeleteBySingleField("MDM_PROESTIMATEVALUES", "MARKETPROJECTID", this.MarketProjectID);
        }
        /// <summary>
        /// 根据任务表单ID或工程信息（含往来的有效子数据）
        /// </summary>
        public void DeleteProjectInfoByFormID(string projectInfoID)
        {
            // Only the child rows of the projects linked to the form are removed; the
            // MDM_MARKETPROJECTENTITY rows themselves stay. The temporary table is filled once,
            // reused by all three deletes and dropped at the end.
            string SQL = @"
                                 SELECT MARKETPROJECTID INTO #TEMPPROJECTINFO FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0}
                                 ---删除工程设计阶段信息
                                 DELETE FROM MDM_MARKETPROJECTPHASE  WHERE MARKETPROJECTID IN
                                 (SELECT MARKETPROJECTID FROM #TEMPPROJECTINFO MID 
                                 )
                                 ---删除工程预估合同额信息
                                 DELETE FROM MDM_PROESTIMATEVALUES  WHERE MARKETPROJECTID IN
                                 (SELECT MARKETPROJECTID FROM #TEMPPROJECTINFO MID 
                                 )
                                 ---删除工程特性信息
                                 DELETE FROM MDM_PROATTRIBUTE  WHERE MARKETPROJECTID IN
                                 (SELECT MARKETPROJECTID FROM #TEMPPROJECTINFO MID 
                                 )
      
                                 DROP TABLE #TEMPPROJECTINFO";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }

        /// <summary>
        /// 删除当前项目阶段数据中，没有维护的数据
        /// </summary>
        /// <param name="projectTypeID"></param>
        public void DeleteNotUsedPhaseByProjectTypeID(string projectTypeID)
        {
            // The CTE holds the phases configured for the project type, and any phase of this
            // project outside that set is deleted. If the type has no configured phases, every
            // phase row of the project is removed.
            string SQL = @"
                                WITH T AS(SELECT P.ParamPhaseID FROM EPMS_ParamProjectPhase P
                                          JOIN EPMS_ParamProjectTypePhase PT ON P.ParamPhaseID=PT.ParamPhaseID
                                          WHERE ParamProjectTypeID={0})
                                DELETE FROM MDM_MARKETPROJECTPHASE 
                                WHERE NOT EXISTS(SELECT * FROM T WHERE T.ParamPhaseID=MDM_MARKETPROJECTPHASE.PHASEID)
                                AND MARKETPROJECTID={1}";
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(SQL, "projectTypeID", "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectTypeID", DbType.String, projectTypeID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, this.MarketProjectID);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }

        /// <summary>
        /// 获取投标业务的业务员的借款未还信息
        /// </summary>
        public DataRow GetBidProjectLoanNotReturnInfo()
        {
            // Only loan forms with FLAG=1 and an outstanding amount above zero are counted, and
            // only when their project comes from a bid and has a tender result. Because the query
            // aggregates without GROUP BY, it yields one row, with NUM 0 and NOTRETURNAMOUNT 0
            // when nothing matches.
            string strSQL = @"SELECT COUNT(1) AS NUM,ISNULL(SUM(ISNULL(NOTRETURNAMOUNT,0)),0) AS NOTRETURNAMOUNT FROM FRM_BIDSECURITYLOANFORM F
                                WHERE FLAG=1 AND ISNULL(NOTRETURNAMOUNT,0)>0
                                AND EXISTS(
                                ----任务来源为投标的投标工程，只要有投标结果且有投标保证金的 
                                SELECT * FROM MDM_MARKETPROJECTENTITY M WHERE M.MARKETPROJECTID=F.MARKETPROJECTID
                                AND TASKRESOURCE='投标' AND TENDERRESULT IS NOT NULL)";

            using (DataTable dtData = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSQL).Tables[0])
            {
                if (dtData.Rows.Count > 0)
                {
                    return dtData.Rows[0];
                }
            }
            return null;
        }

		/// <summary>
        /// 删除市场项目
        /// </summary>
        /// <param name="projIds"></param>
        public static void DeleteMarketProject(List<string> projIds)
        {
            // This is a soft delete: rows are kept and their FLAG is set to 2. The list is passed
            // as a parameter for the IN slot, not written into the SQL text.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
                        "UPDATE MDM_MARKETPROJECTENTITY SET FLAG={0} WHERE MARKETPROJECTID IN {1}",
                        "flag", "marketProjectIDs");
            // The anonymous object's property names, flag and marketProjectIDs, match the names
            // given to FormatSql, which is how each value reaches its slot.
            DataBaseExtend.Execute(AppConfig.PortalDataBase, sql, new { flag = 2, marketProjectIDs = projIds });
        }

        /// <summary>
        /// 标准结构化数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dictBizObjs = new Dictionary<string, string>();
            // The dictionary key is the table name and the value is a ready SELECT with the ID
            // written in as a literal; quotes are doubled and a null ID becomes an empty string.
            dictBizObjs.Add("MDM_MARKETPROJECTENTITY", string.Format(@"
                                               SELECT * FROM MDM_MARKETPROJECTENTITY 
                                               WHERE MARKETPROJECTID='{0}'", (this.MarketProjectID ?? string.Empty).Replace("'", "''")));

            return dictBizObjs;
        }
    }

}
