/*
 * Reads and writes production task forms and the tables attached to them: issued phases, related
 * engineering projects and the linked market project. Most methods bind this.TaskInfoFormID or an
 * argument as a named parameter, run a batch of one or more SELECTs, and return either the first
 * table or a DataSet whose tables are named in result order. CreateTaskCode builds new codes as
 * year, three-digit sequence, dash and two-digit revision, and on an adjustment raises only the
 * revision. UpdateTaskSignState works on the in-memory tables returned by
 * GetTaskAllInfoByContractID or GetTaskAllInfoByTaskID to set a task row's SIGNSTATE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Permissions;
using Belbeto.Framework;
using EDPortal.DAL;
using System.Data.Common;
using EDPortal.BLL.MM.MCM;
using System.Text.RegularExpressions;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 生产任务单
    /// </summary>
    [Table("MDM_TASKINFOFORM")]
    public class TaskInfoManageForm : BaseEntity, IBizObj
    {
        /// <summary>
        /// 生产任务单唯一标识
        /// </summary>
        [Key]
        public string TaskInfoFormID { get; set; }

        /// <summary>
        /// 市场项目ID
        /// </summary>
        public string MarketProjectID { get; set; }

        #region 分页查询

        /// <summary>
        /// 根据条件查询生产任务单信息
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public DataTable GetTaskInfoByCondition(string condition)
        {
            StringBuilder strSql = new StringBuilder();
            // Only forms in the 已下达 state are listed; string.Format writes the enum name into the
            // quoted literal.
            strSql.AppendFormat(@"SELECT TASKINFOFORMID,TASKNAME,TASKCODE,RECEIVEPROXYDATE,F.CUSTOMERNAME,F.CUSTOMERID,TASKISSUEDDATE,TASKSTATE,
                                            F.MARKETPROJECTID,F.MARKETPROJECTNAME,F.MARKETPROJECTCODE,F.MANAGERID,F.MANAGERNAME,F.PROJECTTYPEID,P.ProjectType PROJECTTYPENAME
                                    FROM MDM_TASKINFOFORM F
                                    LEFT JOIN MDM_MARKETPROJECTENTITY M ON F.MARKETPROJECTID=M.MARKETPROJECTID
                                    LEFT JOIN EPMS_ParamProjectType P ON F.PROJECTTYPEID=P.ParamProjectTypeID
                                    WHERE TASKSTATE='{0}'", MMEnum.ProjectIssuedState.已下达);
            // The condition is appended directly after the quoted state, so it must begin with a
            // space and a connective such as ' AND ...'; a null or empty condition adds nothing.
            if (!string.IsNullOrEmpty(condition))
            {
                strSql.Append(condition);
            }
            // Sorting is by code text, descending, so within one year the highest sequence comes
            // first.
            strSql.Append(" ORDER BY F.TASKCODE DESC");
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql.ToString()).Tables[0];
        }

        /// <summary>
        /// 根据条件查询生产任务阶段单信息
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public DataTable GetTaskPhaseInfoByCon(string condition)
        {
            StringBuilder strSql = new StringBuilder();
            // Uses the same state filter and condition rule as GetTaskInfoByCondition, but returns
            // one row per issued phase, with the phase name looked up from the phase parameter
            // table.
            strSql.AppendFormat(@"SELECT FP.TASKISSUEDPHASEID,F.TASKNAME,F.TASKCODE,PA.PHASENAME,F.TASKINFOFORMID,RECEIVEPROXYDATE,F.CUSTOMERNAME,F.CUSTOMERID,TASKISSUEDDATE,TASKSTATE,
                                            F.MARKETPROJECTID,F.MARKETPROJECTNAME,F.MARKETPROJECTCODE,F.MANAGERID,F.MANAGERNAME,F.PROJECTTYPEID,P.ProjectType PROJECTTYPENAME
                                    FROM MDM_TASKISSUEDPHASE FP
                                    JOIN MDM_TASKINFOFORM F ON FP.TASKINFOFORMID=F.TASKINFOFORMID
                                    LEFT JOIN MDM_MARKETPROJECTENTITY M ON F.MARKETPROJECTID=M.MARKETPROJECTID
                                    LEFT JOIN EPMS_ParamProjectType P ON F.PROJECTTYPEID=P.ParamProjectTypeID
                                    LEFT JOIN EPMS_ParamProjectPhase PA ON PA.ParamPhaseID=FP.PHASEID
                                    WHERE TASKSTATE='{0}'", MMEnum.ProjectIssuedState.已下达);
            if (!string.IsNullOrEmpty(condition))
            {
                strSql.Append(condition);
            }
            strSql.Append(" ORDER BY F.TASKCODE DESC");
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql.ToString()).Tables[0];
        }
        #endregion

        #region 生产任务单管理

        /// <summary>
        /// 根据生产任务单ID查询生产任务单信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetTaskInfoByTaskID()
        {
            //根据id查询生产任务单以及生产任务单的市场项目信息以及下达阶段项目信息信息
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                        SELECT * FROM MDM_TASKINFOFORM WHERE TASKINFOFORMID={0}
                        SELECT * FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID=(
                        SELECT  MARKETPROJECTID FROM MDM_TASKINFOFORM WHERE TASKINFOFORMID={0}
                        )", "taskInfoFormID");
            // Both SELECTs share the one taskInfoFormID parameter; the second finds the market
            // project through a subquery, so it returns no row when the form has no market
            // project.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskInfoFormID", DbType.String, this.TaskInfoFormID);
            DataSet dtResult = new DataSet();
            // Tables are named in result order: taskInfo, then projectInfo.
            AppConfig.PortalDataBase.LoadDataSet(dbCmd, dtResult, new string[] { "taskInfo", "projectInfo" });
            return dtResult;
        }

        /// <summary>
        /// 根据生产任务生产任务单ID查询关联工程项目
        /// </summary>
        /// <returns>关联的工程项目</returns>
        public DataTable GetRelateProjectInfo()
        {
            // Links are matched to projects by ORGANIZATIONID; the inner joins drop a link whose
            // form or project row is missing, while a missing phase only leaves PhaseName null.
            string strSql = @"SELECT REL.*,P.ProjectCode,P.ProjectName,PHASE.PhaseName FROM MDM_TASKREALTEPROJECT REL
                                  INNER JOIN MDM_TASKINFOFORM TASK ON REL.TASKINFOFORMID=TASK.TASKINFOFORMID
                                  INNER JOIN EPMS_ProjectEntity P ON REL.ORGANIZATIONID=P.OrganizationID
                                  LEFT JOIN EPMS_ParamProjectPhase PHASE ON P.ParamPhaseID=PHASE.ParamPhaseID
                                  WHERE REL.TASKINFOFORMID={0}";
            // The name passed to FormatSql is the same name that AddInParameter binds below.
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "taskInfoFormID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskInfoFormID", DbType.String, this.TaskInfoFormID);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCmd).Tables[0];
        }

        /// <summary>
        /// 获取阶段信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetIssuedPhases()
        {
            // Returns every issued phase of this form, with its project type name, the form's
            // market project code and the phase name.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT ISSUED.*,PTYPE.ProjectType PROJECTTYPENAME,F.MARKETPROJECTCODE,PHASE.PHASENAME
                                FROM MDM_TASKISSUEDPHASE ISSUED
                                INNER JOIN MDM_TASKINFOFORM F ON ISSUED.TASKINFOFORMID=F.TASKINFOFORMID
                                LEFT  JOIN EPMS_ParamProjectType PTYPE ON F.PROJECTTYPEID= PTYPE.ParamProjectTypeID
                                LEFT  JOIN EPMS_ParamProjectPhase PHASE ON ISSUED.PHASEID=PHASE.ParamPhaseID
                                WHERE ISSUED.TASKINFOFORMID={0}", "taskInfoFormID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskInfoFormID", DbType.String, this.TaskInfoFormID);
            DataSet dsResult = AppConfig.PortalDataBase.ExecuteScopeDataSet(dbCmd);
            return dsResult.Tables[0];
        }

        /// <summary>
        /// 获取阶段信息
        /// </summary>
        /// <param name="marketProjectID">市场项目Id</param>
        /// <returns>任务单下达阶段</returns>
        public DataTable GetIssuedPhases(string marketProjectID)
        {
            // Unlike the other overload, this one also filters on the phase row's own
            // MARKETPROJECTID and adds no lookup columns.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT ISSUED.*
                                FROM MDM_TASKISSUEDPHASE ISSUED
                                WHERE ISSUED.TASKINFOFORMID={0} AND MARKETPROJECTID={1}", "taskInfoFormID", "marketProjectID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskInfoFormID", DbType.String, this.TaskInfoFormID);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "marketProjectID", DbType.String, marketProjectID);
            DataSet dsResult = AppConfig.PortalDataBase.ExecuteScopeDataSet(dbCmd);
            return dsResult.Tables[0];
        }

        /// <summary>
        /// 根据合同ID查询对应的任务单
        /// </summary>
        /// <returns></returns>
        public DataSet GetTaskAllInfoByContractID(string contractID)
        {
            // The CTE gathers the organizations linked to the contract. The temp table then holds
            // each task form that is the ProductionTaskID of one of those projects, and the later
            // SELECTs reuse it before it is dropped.
            string strSql = @"
                                 WITH T AS(
                                    SELECT ORGANIZATIONID FROM MCM_CONTRACTRELPROJECT WHERE CONTRACTID={0})
                                ----获取工程关联生产任务单信息
                                SELECT * INTO #Temp FROM MDM_TASKINFOFORM TASK WHERE EXISTS
                                (SELECT * FROM T
                                 JOIN EPMS_ProjectEntity P ON T.ORGANIZATIONID=P.OrganizationID
                                 WHERE TASK.TASKINFOFORMID=P.ProductionTaskID)
                                ----读取工程关联生产任务单信息
                                SELECT * FROM #Temp
                                ----读取任务单下达阶段信息
                                SELECT PHASEID,TASKINFOFORMID,PROJECTCODE FROM MDM_TASKISSUEDPHASE PHASE WHERE EXISTS
                                (SELECT * FROM #Temp T WHERE PHASE.TASKINFOFORMID=T.TASKINFOFORMID)
                                 SELECT P.ProductionTaskID TASKINFOFORMID,ProjectCode PROJECTPHASECODE,CONTRACTSTATE FROM EPMS_ProjectEntity P WHERE EXISTS(
                                SELECT * FROM #Temp WHERE #Temp.TASKINFOFORMID=P.ProductionTaskID)
                                ----删除临时表
                                DROP TABLE #Temp";
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "contractID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "contractID", DbType.String, contractID);
            DataSet dsResult = new DataSet();
            // These three tables feed UpdateTaskSignState. The third lists every project of the
            // forms found, not only the contract's projects, with ProjectCode aliased to
            // PROJECTPHASECODE so it can be matched to an issued phase's PROJECTCODE.
            AppConfig.PortalDataBase.LoadScopeDataSet(dbCmd, dsResult, new string[] { "taskInfo", "issuedPhaseInfo", "projectInfo" });
            return dsResult;
        }

        /// <summary>
        /// 根据生产任务单ID查询对应的任务单
        /// </summary>
        /// <param name="taskInfoFormID">任务单ID</param>
        /// <returns></returns>
        public DataSet GetTaskAllInfoByTaskID(string taskInfoFormID)
        {
            // Returns the same three result sets and aliases as GetTaskAllInfoByContractID, but
            // for a single form, so UpdateTaskSignState can take the output of either method.
            string strSql = @"
                                SELECT * FROM MDM_TASKINFOFORM TASK WHERE TASKINFOFORMID={0}
                                SELECT PHASEID,TASKINFOFORMID,PROJECTCODE FROM MDM_TASKISSUEDPHASE PHASE WHERE TASKINFOFORMID={0}
                                SELECT P.ProductionTaskID TASKINFOFORMID,ProjectCode PROJECTPHASECODE,CONTRACTSTATE FROM EPMS_ProjectEntity P WHERE P.ProductionTaskID={0}
                                 ";
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "taskInfoFormID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskInfoFormID", DbType.String, taskInfoFormID);
            DataSet dsResult = new DataSet();
            AppConfig.PortalDataBase.LoadScopeDataSet(dbCmd, dsResult, new string[] { "taskInfo", "issuedPhaseInfo", "projectInfo" });
            return dsResult;
        }

        /// <summary>
        /// 获取已存在的任务单以及任务单下达阶段
        /// </summary>
        /// <param name="projectInfoID">工程项目信息ID</param>
        public DataSet GetExistsTaskInfo(string projectInfoID)
        {
            // Forms are found by PROJECTINFOID; the second set holds the issued phases of those
            // same forms.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                               SELECT * FROM MDM_TASKINFOFORM WHERE PROJECTINFOID={0}
                               SELECT PHASE.* FROM MDM_TASKISSUEDPHASE PHASE
                               JOIN MDM_TASKINFOFORM F ON PHASE.TASKINFOFORMID=F.TASKINFOFORMID WHERE F.PROJECTINFOID={0}", "projectInfoID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "projectInfoID", DbType.String, projectInfoID);
            using (DataSet dsResult = new DataSet())
            {
                // Tables are named taskInfo and phaseInfo in result order.
                AppConfig.PortalDataBase.LoadScopeDataSet(dbCmd, dsResult, new string[] { "taskInfo", "phaseInfo" });
                return dsResult;
            }
        }

        /// <summary>
        /// 生成生产任务单编码(ID为空时为新增否则为修改)
        /// </summary>
        /// <param name="oldTaskID">原生产任务单ID</param>
        /// <param name="isAdjust">是否为调整</param>
        /// <param name="marketProjectID">市场项目Id</param>
        /// <returns>任务单编码</returns>
        public string CreateTaskCode(bool isAdjust, string oldTaskID, string marketProjectID)
        {
            // The current year sets both the code prefix and the year filter in the second query.
            int year = DateTime.Now.Year;//年份
            string taskCode = string.Empty;//任务单编码
            int orderNumber = 1;//同年任务单序号
            //查询该市场项目的最大生产任务单编码或该年份的最大生产任务单编码（不区分市场项目）
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                SELECT TOP 1 TASKCODE FROM MDM_TASKINFOFORM WHERE MARKETPROJECTID={0} ORDER BY TASKCODE DESC
                                SELECT TOP 1 TASKCODE FROM MDM_TASKINFOFORM WHERE SUBSTRING(TASKCODE,1,4)={1} ORDER BY TASKCODE DESC
                                SELECT TASKCODE FROM MDM_TASKINFOFORM WHERE TASKINFOFORMID={2}
                             ", "marketProjectID", "year", "oldTaskID");
            // Three result sets: the highest code of this market project, the highest code whose
            // first four characters are the year, and the old form's code. TOP 1 with descending
            // order takes the highest code by text.
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "marketProjectID", DbType.String, marketProjectID);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "year", DbType.String, year.ToString());
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "oldTaskID", DbType.String, oldTaskID);
            DataSet dsResult = new DataSet();
            // Tables come back named maxCode, allMaxCode and oldTaskCode, in that order.
            AppConfig.PortalDataBase.LoadScopeDataSet(dbCmd, dsResult, new string[] { "maxCode", "allMaxCode", "oldTaskCode" });
            using (dsResult)
            {
                string maxTaskCode = string.Empty;
                DataTable dtMaxCode = dsResult.Tables["maxCode"];
                DataTable dtAllMaxCode = dsResult.Tables["allMaxCode"];
                // A new form takes the next sequence number; an adjustment keeps the old code and
                // raises only its revision.
                if (!isAdjust)
                {
                    // The market project's own highest code wins; the year-wide highest code is
                    // used only when the project has none.
                    if (dtMaxCode.Rows.Count == 0)
                    {
                        if (dtAllMaxCode.Rows.Count > 0)
                        {
                            maxTaskCode = dtAllMaxCode.Rows[0]["TASKCODE"].ToString();
                        }
                    }
                    else
                    {
                        maxTaskCode = dtMaxCode.Rows[0]["TASKCODE"].ToString();
                    }
                    string maxNumberString = string.Empty;
                    if (!string.IsNullOrEmpty(maxTaskCode))
                    {
                        // Each stored code must contain a '-', because only the part before it is
                        // kept; without one, IndexOf returns -1 and Substring throws.
                        maxTaskCode = maxTaskCode.Substring(0, maxTaskCode.IndexOf('-'));
                        if (maxTaskCode.Length > 4)
                        {
                            // Drops the four-character year, e.g. 'YYYY005' leaves '005'.
                            maxTaskCode = maxTaskCode.Substring(4, maxTaskCode.Length - 4);
                            if (IsNumeric(maxTaskCode))
                            {
                                maxNumberString = maxTaskCode;
                            }
                            else
                            {
                                // Non-digit characters are stripped from the front one at a time
                                // until the rest is all digits, e.g. 'A12' becomes '12'; if only a
                                // single non-digit is left, no number is found.
                                while (maxTaskCode.Length > 1)
                                {
                                    maxTaskCode = maxTaskCode.Substring(1, maxTaskCode.Length - 1);
                                    if (IsNumeric(maxTaskCode))
                                    {
                                        maxNumberString = maxTaskCode;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(maxNumberString))
                        {
                            if (dtAllMaxCode.Rows.Count > 0)
                            {
                                // The sequence continues only when the year-wide highest code
                                // starts with the current year, e.g. '005' gives orderNumber 6;
                                // otherwise orderNumber stays 1.
                                if (Convert.ToInt32(Convert.ToString(dtAllMaxCode.Rows[0]["TASKCODE"]).Substring(0, 4)) == year)
                                {
                                    orderNumber = Convert.ToInt32(maxNumberString) + 1;
                                }
                            }
                        }
                    }
                    // E.g. orderNumber 6 gives 'YYYY006-01'; with no usable earlier code the
                    // result is 'YYYY001-01'.
                    taskCode = string.Format("{0}{1}-{2}", year, orderNumber.ToString("000"), 1.ToString("00"));
                }
                else
                {
                    // If the old form is not found, the method returns an empty string.
                    if (dsResult.Tables["oldTaskCode"].Rows.Count > 0)
                    {
                        string oldTaskCode = dsResult.Tables["oldTaskCode"].Rows[0]["TASKCODE"].ToString();
                        // The last two characters are the revision, e.g. 'YYYY005-01' becomes
                        // 'YYYY005-02'. They must be digits, and a revision of 99 grows to three
                        // digits.
                        string lastNumber = oldTaskCode.Substring(oldTaskCode.Length - 2, 2);//-后两位数字
                        string taskCodeFirst = oldTaskCode.Substring(0, oldTaskCode.Length - 2);//之前的编码
                        taskCode = taskCodeFirst + (Convert.ToInt32(lastNumber) + 1).ToString("00");
                    }
                }
            }
            return taskCode;
        }

        /// <summary>
        /// 判断字符串是否全为数字
        /// </summary>
        /// <param name="strValue">输入的字符串</param>
        /// <returns>true:纯数字，false:非纯数字</returns>
        private bool IsNumeric(string strValue)
        {
            // Matches digits only; because of '*', the empty string also matches.
            return Regex.IsMatch(strValue, @"^\d*$");
        }


        /// <summary>
        /// 更新原生产任务单状态
        /// </summary>
        /// <param name="oldTaskFormID">原生产任务单ID</param>
        /// <param name="taskState">生产任务单状态</param>
        public void UpdateOldTaskState(string oldTaskFormID, string taskState)
        {
            // Writes the given state into TASKSTATE of the form whose key is oldTaskFormID.
            SqlHelper.UpdateSingleField("MDM_TASKINFOFORM", "TASKINFOFORMID", oldTaskFormID, "TASKSTATE", DbType.String, taskState);
        }

        /// <summary>
        /// 更新生产任务单签订状态
        /// </summary>
        /// <param name="taskRow">生产任务单数据行引用</param>
        /// <param name="dtIssuedPhaseInfo">生产任务单下达阶段表</param>
        /// <param name="dtContractRelPhaseProject">合同任务单阶段工程项目表</param>
        public void UpdateTaskSignState(DataRow taskRow, DataTable dtIssuedPhaseInfo, DataTable dtContractRelPhaseProject)
        {
            // Three flags collect the contract states seen across this form's issued phases:
            // notSign for an empty state or 0, hasSigned for 1, and noSign for 2.
            bool hasSigned = false;
            bool noSign = false;
            bool notSign = false;
            // DataTable.Select filters the in-memory tables, so they must carry TASKINFOFORMID,
            // PROJECTCODE, PROJECTPHASECODE and CONTRACTSTATE as returned by the GetTaskAllInfo
            // methods.
            DataRow[] issuePhaseRows = dtIssuedPhaseInfo.Select(string.Format("TASKINFOFORMID='{0}'", taskRow["TASKINFOFORMID"].ToString()));
            foreach (DataRow issuedPhaseRow in issuePhaseRows)
            {
                DataRow[] phaseRows = dtContractRelPhaseProject.Select(string.Format("TASKINFOFORMID='{0}' AND PROJECTPHASECODE='{1}'",
                                    taskRow["TASKINFOFORMID"].ToString(), issuedPhaseRow["PROJECTCODE"].ToString()));
                // Only the first matching project row counts; a phase with no matching project
                // leaves the flags unchanged.
                if (phaseRows.Length != 0)
                {
                    if (string.IsNullOrEmpty(Convert.ToString(phaseRows[0]["CONTRACTSTATE"])) || Convert.ToString(phaseRows[0]["CONTRACTSTATE"]) == Convert.ToString(0))
                    {
                        notSign = true;
                    }
                    if (Convert.ToString(phaseRows[0]["CONTRACTSTATE"]) == Convert.ToString(1))
                    {
                        hasSigned = true;
                    }
                    if (Convert.ToString(phaseRows[0]["CONTRACTSTATE"]) == Convert.ToString(2))
                    {
                        noSign = true;
                    }
                }
                //部分已签
                if (notSign && hasSigned)
                {
                    // A signed phase and an unsigned phase together mean partly signed. The loop
                    // stops here, and none of the branches below match, because each needs
                    // hasSigned or notSign to be false.
                    taskRow["SIGNSTATE"] = MMEnum.TaskSignState.部分已签.ToString();
                    break;
                }
            }
            //全部已签
            if (hasSigned && !notSign)
            {
                // Signed with no unsigned phase counts as all signed even when some phases are
                // marked 2, e.g. states 1 and 2.
                taskRow["SIGNSTATE"] = MMEnum.TaskSignState.全部已签.ToString();
            }
            else if (!hasSigned && !notSign && noSign)//全部不签
            {
                // Reached only when every matched phase is marked 2.
                taskRow["SIGNSTATE"] = MMEnum.TaskSignState.全部不签.ToString();
            }
            else if (!hasSigned && notSign)//全部未签
            {
                // Unsigned phases with no signed ones give this state whether or not some are
                // marked 2. If no phase matched a project, no branch runs and SIGNSTATE keeps its
                // old value.
                taskRow["SIGNSTATE"] = MMEnum.TaskSignState.全部未签.ToString();
            }
        }

        /// <summary>
        /// 拷贝原单据的关联工程项目信息
        /// </summary>
        /// <param name="oldTaskFormID">原生产任务单主键</param>
        public void CopyOldRelateProject(string oldTaskFormID)
        {
            // Each link row of the old form is copied with a fresh NEWID key and
            // this.TaskInfoFormID as its form, so the new form's ID must be set before the call.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                               INSERT INTO MDM_TASKREALTEPROJECT(TASKREALTEPROJECTID,ORGANIZATIONID,MARKETPROJECTID,TASKINFOFORMID)
                               SELECT NEWID(),ORGANIZATIONID,MARKETPROJECTID,{0}
                               FROM MDM_TASKREALTEPROJECT WHERE TASKINFOFORMID={1}
                                 ", "taskFormID", "oldTaskFormID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskFormID", DbType.String, this.TaskInfoFormID);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "oldTaskFormID", DbType.String, oldTaskFormID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(dbCmd);
        }

        /// <summary>
        /// 更换项目经理
        /// </summary>
        /// <param name="managerID">项目经理ID</param>
        /// <param name="managerName">项目经理名称</param>
        /// <param name="projectInfoID">工程项目主键参数</param>
        public void UpdateProjectManagerInfo(string managerID, string managerName, string projectInfoID)
        {
            // Every task form whose market project is linked to the given project info through
            // MDM_MIDMARKETPROJECT gets the new manager ID and name.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MP SET MANAGERID={0},MANAGERNAME={1}
                                 FROM MDM_TASKINFOFORM MP
                                 INNER JOIN MDM_MIDMARKETPROJECT F ON F.MARKETPROJECTID=MP.MARKETPROJECTID
                                 WHERE F.PROJECTINFOID={2}", "managerID", "managerName", "projectInfoID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "managerID", DbType.String, managerID);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "managerName", DbType.String, managerName);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "projectInfoID", DbType.String, projectInfoID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(dbCmd);
        }

        /// <summary>
        /// 删除生产任务关联项目
        /// </summary>
        public void DeleteRelateProjectByFormID()
        {
            // Removes every related-project link of this form.
            SqlHelper.DeleteBySingleField("MDM_TASKREALTEPROJECT", "TASKINFOFORMID", this.TaskInfoFormID);
        }

        /// <summary>
        /// 根据生产任务关联项目ID删除
        /// </summary>
        /// <param name="taskRelateProjectID">生产任务关联项目ID</param>
        public void DeleteRelateProjectByID(string taskRelateProjectID)
        {
            SqlHelper.DeleteBySingleField("MDM_TASKREALTEPROJECT", "TASKREALTEPROJECTID", taskRelateProjectID);
        }

        /// <summary>
        /// 删除生产任务下达阶段
        /// </summary>
        public void DeleteNotUsedPhaseByProjectTypeID(string projectTypeID)
        {
            // Deletes the issued phases of this form whose PHASEID is not among the phases
            // configured for the given project type.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                WITH T AS(SELECT P.ParamPhaseID FROM EPMS_ParamProjectPhase P
                                          JOIN EPMS_ParamProjectTypePhase PT ON P.ParamPhaseID=PT.ParamPhaseID
                                          WHERE ParamProjectTypeID={0})
                                DELETE FROM MDM_TASKISSUEDPHASE 
                                WHERE NOT EXISTS(SELECT * FROM T WHERE T.ParamPhaseID=MDM_TASKISSUEDPHASE.PHASEID)
                                AND TASKINFOFORMID={1}", "projectTypeID", "taskInfoFormID");
            DbCommand dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "projectTypeID", DbType.String, projectTypeID);
            AppConfig.PortalDataBase.AddInParameter(dbCmd, "taskInfoFormID", DbType.String, this.TaskInfoFormID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(dbCmd);
        }

        /// <summary>
        /// 删除生产任务关联阶段项目
        /// </summary>
        /// <param name="dbTran">事务</param>
        public void DeletePhaseByFormID(DbTransaction dbTran)
        {
            // Deletes every issued phase of this form.
            SqlHelper.DeleteBySingleField("MDM_TASKISSUEDPHASE", "TASKINFOFORMID", this.TaskInfoFormID);
        }

        /// <summary>
        /// 生产任务单业务处理
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dictStr = new Dictionary<string, string>();
            // One entry keyed by table name; quotes in the ID are doubled and null becomes empty,
            // so the value stays inside the literal.
            dictStr.Add("MDM_TASKINFOFORM", string.Format(@"
                                               SELECT * FROM MDM_TASKINFOFORM 
                                               WHERE TASKINFOFORMID='{0}'", (this.TaskInfoFormID ?? string.Empty).Replace("'", "''")));
            return dictStr;
        }
        #endregion
    }
}
