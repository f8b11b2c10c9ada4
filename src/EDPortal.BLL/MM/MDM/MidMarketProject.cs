/*
 * Holds the keys of one intermediate project and reads, updates and deletes its rows across
 * MDM_MIDMARKETPROJECT and three child tables. The child tables are MDM_MIDPROATTRIBUTE
 * (attributes), MDM_MIDPROESTIMATEVALUES (estimated values) and MDM_MIDMARKETPROJECTPHASE
 * (phases), all linked by MIDMARKETPROJECTID. Most methods take their key from the instance,
 * either MidMarketProjectID or ProjectInfoID, so that property must be set before the call.
 * Several methods instead take the key as an argument. The multi-table readers give their result
 * tables the same names as GetEmptyProjectTableStruct ("marketProjectInfo", "proAttributeInfo",
 * "estimateValue", "projectPhase"), so loaded and blank DataSets line up table by table. Update
 * reads the current row through GetProjectByMarketProjectID and saves through that table's
 * DataSet.
 */
using System;
using System.Collections.Generic;
using Belbeto.SqlDialect;
using System.Data.Common;
using System.Data;
namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 中间工程
    /// </summary>
    public class MidMarketProject
    {
        
        #region  公共属性

        /// <summary>
        /// 中间工程ID
        /// </summary>
        public string MidMarketProjectID { get; set; }

        /// <summary>
        /// 映射工程ID
        /// </summary>
        public string MarketProjectID { get; set; }

        /// <summary>
        /// 任务单ID
        /// </summary>
        public string ProjectInfoID { get; set; }

        /// <summary>
        /// 工程编号
        /// </summary>
        public string MarketProjectCode { get; set; }

       /// <summary>
        /// 版次号
        /// </summary>
        public string ProjectEditionNumber { get; set; }


        /// <summary>
        /// 是否新项目
        /// </summary>
        public string IsNewProject { get;  set; }



        #endregion



        #region  获取工程信息

        /// <summary>
        /// 获取特性
        /// </summary>
        /// <returns>特性</returns>
        public DataTable GetProjectAttribute()
        {
            // Only M's columns are selected. The LEFT JOIN to the parameter table keeps attribute
            // rows even when their PARAMPROATTRIBUTEID has no parameter row. Rows are ordered by
            // M.SORT and then by attribute name.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT M.* FROM MDM_MIDPROATTRIBUTE M
                                 LEFT JOIN  MDM_PARAMPROATTRIBUTE P ON M.PARAMPROATTRIBUTEID=P.PARAMPROATTRIBUTEID
                                 WHERE MIDMARKETPROJECTID={0}
                                 ORDER BY M.SORT,M.PARAMPROATTRIBUTENAME", "midMarketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            // Binds the instance's MidMarketProjectID to the name FormatSql was given for {0}.
            AppConfig.PortalDataBase.AddInParameter(cmd, "midMarketProjectID", DbType.String, MidMarketProjectID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }


        /// <summary>
        /// 获取中间项目工程信息
        /// </summary>
        /// <param name="isGeneralProject">是否是普通项目，true是，false小型项目</param>
        /// <returns>预估合同额</returns>
        public DataTable GetProjectEstimateValue(bool isGeneralProject)
        {
            string sqlStr = string.Empty;
            // false selects the small-project query. It maps PARAMSPLITITEMID onto
            // MCM_PARAMSPLITITEM, adds that item's PHASEID column, and orders by SORT and then by
            // item name.
            if(!isGeneralProject)
            {
                sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT MID.*,P.PHASEID FROM MDM_MIDPROESTIMATEVALUES MID
                              LEFT JOIN MCM_PARAMSPLITITEM P ON MID.PARAMSPLITITEMID=P.PARAMSPLITITEMID
                              LEFT JOIN EPMS_ParamProjectPhase PHASE ON PHASE.ParamPhaseID=P.PHASEID
                              WHERE MIDMARKETPROJECTID={0} ORDER BY SORT,MID.PARAMSPLITITEMNAME", "midMarketProjectID");
            }
            else
            {
                // true selects the general-project query. It maps the same PARAMSPLITITEMID column
                // onto MCM_PARAMGENERALCONSPLIT instead, returns only the estimate-value columns
                // and orders by SORT alone.
                sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT MID.* FROM MDM_MIDPROESTIMATEVALUES MID
                              LEFT JOIN MCM_PARAMGENERALCONSPLIT P ON MID.PARAMSPLITITEMID=P.PARAMGENERALCONSPLITID
                              WHERE MIDMARKETPROJECTID={0} ORDER BY SORT", "midMarketProjectID");
            }

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "midMarketProjectID", DbType.String, MidMarketProjectID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取阶段
        /// </summary>
        /// <returns>阶段</returns>
        public DataTable GetProjectPhase()
        {
            // LEFT JOIN adds PHASENAME. A phase row whose PHASEID has no entry in
            // EPMS_ParamProjectPhase is still returned, with a null PHASENAME.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT M.*,P.PHASENAME FROM MDM_MIDMARKETPROJECTPHASE M
                                 LEFT JOIN EPMS_ParamProjectPhase P ON M.PHASEID=P.ParamPhaseID
                                 WHERE MIDMARKETPROJECTID={0}
                                 ORDER BY SORT", "midMarketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "midMarketProjectID", DbType.String, MidMarketProjectID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 根据任务单ID，获取中间工程
        /// </summary>
        /// <returns>中间工程</returns>
        public DataTable GetProjectByProjectInfoFormID()
        {
            // Looks up by ProjectInfoID rather than MidMarketProjectID, so one task form can
            // return several intermediate projects.
            return SqlHelper.QueryBySingleField("MDM_MIDMARKETPROJECT", "PROJECTINFOID", ProjectInfoID);
        }


        /// <summary>
        /// 根据任务单ID获取工程阶段
        /// </summary>
        /// <returns>工程阶段</returns>
        public DataTable GetProjectPhaseByFormID()
        {
            // T collects the IDs of every intermediate project on the form, and the outer query
            // returns their phases. The INNER JOIN drops phases whose PHASEID is not in
            // EPMS_ParamProjectPhase. Only MIDMARKETPROJECTID and PHASENAME are returned, and no
            // order is applied.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"WITH T AS (
                                 SELECT MIDMARKETPROJECTID FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0})
 
                                SELECT MIDMARKETPROJECTID,P.PHASENAME FROM MDM_MIDMARKETPROJECTPHASE MP
                                INNER JOIN EPMS_ParamProjectPhase P ON MP.PHASEID=P.ParamPhaseID
                                WHERE EXISTS(
                                   SELECT * FROM T WHERE MP.MIDMARKETPROJECTID=T.MIDMARKETPROJECTID)", "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, ProjectInfoID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 根据中间工程ID获取中间工程
        /// </summary>
        /// <returns>中间工程</returns>
        public DataTable GetProjectByMarketProjectID()
        {
            // Filters on MIDMARKETPROJECTID using this.MidMarketProjectID; MarketProjectID plays
            // no part in this lookup.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID={0}", "midMarketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "midMarketProjectID", DbType.String, MidMarketProjectID);
            // Returns the DataSet's own first table rather than a copy. Update relies on
            // dt.DataSet and dt.TableName to write changes back.
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0])
            {
               return dt;
            }
        }

        /// <summary>
        /// 获取工程的空结构
        /// </summary>
        /// <returns>工程与修改的中间表结构DATASET</returns>
        public DataSet GetEmptyProjectTableStruct()
        {
            // TOP 0 returns column schemas with no rows. The four SELECTs run in this order, and
            // LoadScopeDataSet names the result sets by position. Reordering either the statements
            // or the name array would put schemas under the wrong names.
            string sqlStr = @"---工程中间表
                                 SELECT TOP 0* FROM MDM_MIDMARKETPROJECT
                                 ---工程特性信息
                                 SELECT TOP 0* FROM MDM_MIDPROATTRIBUTE
                                 ---工程预估合同额信息
                                 SELECT TOP 0* FROM MDM_MIDPROESTIMATEVALUES
                                 ---工程阶段信息
                                 SELECT TOP 0* FROM MDM_MIDMARKETPROJECTPHASE";
            DataSet ds = new DataSet();
            AppConfig.PortalDataBase.LoadScopeDataSet(CommandType.Text, sqlStr, ds, new string[] { "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" });
            return ds;
        }


        /// <summary>
        ///根据任务单 获取工程关联的特性、预估合同额、阶段信息
        /// </summary>
        /// <param name="projectInfoID">任务单ID</param>
        /// <returns>工程关联的特性、预估合同额、阶段信息</returns>
        public DataSet GetProjectAllInfoByFormID(string projectInfoID)
        {

            // The temp table snapshots every project on the form once, so the later EXISTS filters
            // all use the same project set. SELECT INTO produces no result set, so the first set
            // returned is the MDM_PROJECTINFOFORM row. The single parameter fills both {0}
            // placeholders.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                               SELECT * INTO #TEMPPROJECT FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0}
                                               -----要调整的任务信息
                                               SELECT * FROM MDM_PROJECTINFOFORM WHERE PROJECTINFOID={0}
                                               -----任务关联的项目
                                               SELECT * FROM  #TEMPPROJECT
                                               -----关联项目特性信息
                                               SELECT ATT.* FROM MDM_MIDPROATTRIBUTE ATT WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE ATT.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )
                                               -----任务关联项目预估合同额
                                               SELECT EVALUE.*,MP.MARKETPROJECTID,PARAMP.PHASEID AS PHASEID FROM MDM_MIDPROESTIMATEVALUES EVALUE
                                               INNER JOIN MDM_MIDMARKETPROJECT MP ON EVALUE.MIDMARKETPROJECTID=MP.MIDMARKETPROJECTID
                                               LEFT JOIN MCM_PARAMSPLITITEM PARAMP ON EVALUE.PARAMSPLITITEMID=PARAMP.PARAMSPLITITEMID
                                               WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE EVALUE.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )
                                               -----任务关联项目阶段信息
                                                SELECT PHASE.*,MP.MARKETPROJECTID FROM MDM_MIDMARKETPROJECTPHASE PHASE
                                                INNER JOIN MDM_MIDMARKETPROJECT MP ON PHASE.MIDMARKETPROJECTID=MP.MIDMARKETPROJECTID
                                                INNER JOIN EPMS_ParamProjectPhase P ON PHASE.PHASEID=P.ParamPhaseID
                                                WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE PHASE.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )

                                                DROP TABLE #TEMPPROJECT", "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, projectInfoID);
            DataSet ds = new DataSet();
            // The five names map in order to the form, its projects, attributes, estimate values
            // and phases.
            AppConfig.PortalDataBase.LoadScopeDataSet(cmd, ds, new string[] { "taskInfo", "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" });
            return ds;
        }

        /// <summary>
        /// 根据工程中间表ID 获取工程关联的特性、阶段信息
        /// </summary>
        /// <param name="midMarketProjectID">工程中间表id</param>
        /// <returns>工程关联的特性、阶段</returns>
        public DataSet GetProjectAllInfoByMidProjectID(string midMarketProjectID)
        {

            // Same snapshot pattern as GetProjectAllInfoByFormID, but keyed by the
            // midMarketProjectID argument rather than the property. It yields three sets and no
            // estimate values. Phases are not joined to EPMS_ParamProjectPhase here, so all of
            // this project's phase rows are returned.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                               SELECT * INTO #TEMPPROJECT FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID={0}
                                               -----关联的项目
                                               SELECT * FROM  #TEMPPROJECT
                                               -----项目特性信息
                                               SELECT ATT.* FROM MDM_MIDPROATTRIBUTE ATT WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE ATT.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )
                                               ----项目阶段信息
                                                SELECT PHASE.*,MP.MARKETPROJECTID FROM MDM_MIDMARKETPROJECTPHASE PHASE
                                                INNER JOIN MDM_MIDMARKETPROJECT MP ON PHASE.MIDMARKETPROJECTID=MP.MIDMARKETPROJECTID
                                                WHERE EXISTS
                                                 (SELECT * FROM #TEMPPROJECT MID 
                                                  WHERE PHASE.MIDMARKETPROJECTID=MID.MIDMARKETPROJECTID
                                                  )
                                                DROP TABLE #TEMPPROJECT", "midMarketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "midMarketProjectID", DbType.String, midMarketProjectID);
            DataSet ds = new DataSet();
            // With three result sets, "estimateValue" is absent from this DataSet, so code
            // expecting the four-table layout must check for it.
            AppConfig.PortalDataBase.LoadScopeDataSet(cmd, ds, new string[] { "marketProjectInfo", "proAttributeInfo", "projectPhase" });
            return ds;
        }
        #endregion

        #region 更新工程信息

        /// <summary>
        /// 修改项目分工信息
        /// </summary>
        /// <param name="managerID">负责人ID</param>
        /// <param name="managerName">负责人姓名</param>
        public void UpdateProjectManagerInfo(string  managerID ,string  managerName)
        {
            // Updates every intermediate project on this.ProjectInfoID in one statement. Because
            // of the INNER JOIN, nothing is updated unless a matching MDM_PROJECTINFOFORM row
            // exists.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MP SET MANAGERID={0},MANAGERNAME={1}
                                 FROM MDM_MIDMARKETPROJECT MP
                                 INNER JOIN MDM_PROJECTINFOFORM F ON F.PROJECTINFOID=MP.PROJECTINFOID
                                 WHERE F.PROJECTINFOID={2}","managerID","managerName","projectInfoID");
             DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
             AppConfig.PortalDataBase.AddInParameter(cmd, "managerID", DbType.String, managerID);
             AppConfig.PortalDataBase.AddInParameter(cmd, "managerName", DbType.String, managerName);
             AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, ProjectInfoID);
             AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);

        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Update()
        {

            // Loads the row by MidMarketProjectID and overwrites only MARKETPROJECTCODE and
            // PROJECTEDITIONNUMBER. The other properties, such as MarketProjectID and
            // IsNewProject, are not written.
            using (DataTable dt = GetProjectByMarketProjectID())
            {
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    row["MARKETPROJECTCODE"] = MarketProjectCode;
                    row["PROJECTEDITIONNUMBER"] = ProjectEditionNumber;
                }
                 // Runs whether or not a row was found. When no row matched, nothing in the table
                 // was modified before the call.
                 AppConfig.PortalDataBase.UpdateScopeDataSet(dt.DataSet, "MDM_MIDMARKETPROJECT", dt.TableName);
            }
        }

        #endregion

        #region 删除工程信息

        /// <summary>
        /// 获取其他投标单位
        /// </summary>
        /// <returns>其他投标单位</returns>
        public DataTable GetOtherBidUnit()
        {
            // Reads MBM_OTHERBIDUNIT rows linked to this project by MIDMARKETPROJECTID.
            return SqlHelper.QueryBySingleField("MBM_OTHERBIDUNIT", "MIDMARKETPROJECTID", MidMarketProjectID);
        }


        /// <summary>
        /// 删除工程
        /// </summary>
        public void DeleteProjectInfo()
        {
            // The three child tables are cleared before the project row itself, so no child row is
            // left referring to a removed project. All four statements share the one bound
            // MidMarketProjectID.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"---删除工程特性信息
                                 DELETE FROM MDM_MIDPROATTRIBUTE WHERE MIDMARKETPROJECTID={0}
                                 ---删除工程设计阶段信息
                                 DELETE FROM MDM_MIDMARKETPROJECTPHASE WHERE MIDMARKETPROJECTID={0}
                                 ---删除工程预估合同额信息
                                 DELETE FROM MDM_MIDPROESTIMATEVALUES WHERE MIDMARKETPROJECTID={0}
                                 --删除工程信息
                                 DELETE FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID={0}", "midMarketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "midMarketProjectID", DbType.String, MidMarketProjectID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// 根据中间工程ID，删除项目特性
        /// </summary>
        public void DeleteProjectAttrByMidProjectID()
        {
            // Clears every attribute row of this project while leaving the project row and its
            // other children in place.
            SqlHelper.DeleteBySingleField("MDM_MIDPROATTRIBUTE", "MIDMARKETPROJECTID", MidMarketProjectID);
        }

        /// <summary>
        /// 根据中间工程ID，删除阶段
        /// </summary>
        public void DeleteEstimateValueByMidProjectID()
        {
            // Deletes this project's rows from MDM_MIDMARKETPROJECTPHASE, the phase table.
            // Estimate-value rows are not touched.
            SqlHelper.DeleteBySingleField("MDM_MIDMARKETPROJECTPHASE", "MIDMARKETPROJECTID", MidMarketProjectID);

        }
        /// <summary>
        /// 根据任务单ID，删除工程相关信息
        /// </summary>
        public void DeleteProjectInfoByFormID()
        {
            // Clears phases, estimate values and attributes of every project on
            // this.ProjectInfoID, but keeps the MDM_MIDMARKETPROJECT rows. The temp table is
            // filled from those project rows, so this must run before
            // DeleteProjectInfoByTaskInfoID. Once the project rows are gone, their child rows can
            // no longer be found by form ID.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                 SELECT MIDMARKETPROJECTID INTO #TEMPPROJECTINFO FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0}
                                 ---删除工程设计阶段信息
                                 DELETE FROM MDM_MIDMARKETPROJECTPHASE  WHERE MIDMARKETPROJECTID IN
                                 (SELECT MIDMARKETPROJECTID FROM #TEMPPROJECTINFO MID 
                                 )
                                 ---删除工程预估合同额信息
                                 DELETE FROM MDM_MIDPROESTIMATEVALUES  WHERE MIDMARKETPROJECTID IN
                                 (SELECT MIDMARKETPROJECTID FROM #TEMPPROJECTINFO MID 
                                 )
                                 ---删除工程特性信息
                                 DELETE FROM MDM_MIDPROATTRIBUTE  WHERE MIDMARKETPROJECTID IN
                                 (SELECT MIDMARKETPROJECTID FROM #TEMPPROJECTINFO MID 
                                 )
      
                                 DROP TABLE #TEMPPROJECTINFO",
                                 "projectInfoID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, ProjectInfoID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);

        }
        /// <summary>
        /// 根据任务单ID，删除工程
        /// </summary>
        /// <param name="taskInfoID">任务单ID</param>
        public void DeleteProjectInfoByTaskInfoID(string taskInfoID)
        {
            // Removes only the project rows for the given form ID, which is passed as an argument
            // rather than taken from ProjectInfoID. Child rows are left alone, so
            // DeleteProjectInfoByFormID should run first.
            SqlHelper.DeleteBySingleField("MDM_MIDMARKETPROJECT", "PROJECTINFOID", taskInfoID);    

        }

        /// <summary>
        /// 根据类型，删除类型下没有的阶级
        /// </summary>
        /// <param name="projectTypeID"></param>
        public void DeleteNotUsedPhaseByProjectTypeID(string projectTypeID)
        {
            // T holds the phases allowed for the type through EPMS_ParamProjectTypePhase. This
            // project's phase rows outside T are deleted. For example, if the type allows phases A
            // and B and the project has A and C, only C is removed. If the type has no linked
            // phases, every phase row of the project is deleted.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                               WITH T AS(SELECT P.ParamPhaseID FROM EPMS_ParamProjectPhase P
                                          JOIN EPMS_ParamProjectTypePhase PT ON P.ParamPhaseID=PT.ParamPhaseID
                                          WHERE ParamProjectTypeID={0})
                                DELETE FROM MDM_MIDMARKETPROJECTPHASE 
                                WHERE NOT EXISTS(SELECT * FROM T WHERE T.ParamPhaseID=MDM_MIDMARKETPROJECTPHASE.PHASEID)
                                AND MIDMARKETPROJECTID={1}", "projectTypeID","midMarketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectTypeID", DbType.String, projectTypeID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "midMarketProjectID", DbType.String, MidMarketProjectID);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        #endregion

        #region 业务对象

        /// <summary>
        /// 获取业务数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            // Maps the table name to a SELECT with the ID inlined as a literal. Single quotes are
            // doubled, so "a'b" becomes WHERE MIDMARKETPROJECTID='a''b', and a null ID is treated
            // as an empty string.
            dict.Add("MDM_MIDMARKETPROJECT", String.Format(@"
                                               SELECT * FROM MDM_MIDMARKETPROJECT 
                                               WHERE MIDMARKETPROJECTID='{0}'", (this.MidMarketProjectID ?? string.Empty).Replace("'", "''")));

            return dict;
        }
        #endregion



    }
}
