/*
 * Reads and writes internal-agreement records in the portal database, joining them with project,
 * contract and task tables in another catalog named by DatabaseExtend.DicpDBCatlog. Most queries
 * are written with {n} placeholders, which the SqlDialectFactory dialect turns into named
 * parameters that are then bound on commands from AppConfig.PortalDataBase. Every write follows
 * one pattern: load the target table into a DataSet, add rows keyed by new GUIDs, then call
 * UpdateDataSet. CreateProject fills mapping rows for a form, CreateInternalAgreement turns the
 * form into an agreement entity and links the two, and CreateAgreementPro copies the mapping rows
 * onto that entity, finding it by its code.
 */
namespace EDPortal.BLL.MM.MIM
{
    #region
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Belbeto.SqlDialect;
    using Dapper;
    using EDPortal.BLL.GENERAL;
    #endregion

    public class InternalAgreement
    {
        /// <summary>
        /// Key of the form record. GetBusinessObjectData, GetProject, DeleteProject and
        /// CreateInternalAgreement read it; the other methods take their key as an argument or need
        /// none.
        /// </summary>
        public string InternalAgreementMagId { get; set; }

        public InternalAgreement()
        {

        }

        /// <summary>
        /// Returns one entry, keyed by the form table's name, whose value is a SELECT for this
        /// form's row; the query is built as text and not run here.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // The key goes into the SQL as a quoted literal, so each single quote is doubled to
            // keep it inside the literal, and a null key becomes an empty string rather than
            // throwing. For example, the key a'b becomes 'a''b'.
            dict.Add("MIM_INTERNALAGREEMENTMAGFORM", String.Format(@"SELECT * FROM MIM_INTERNALAGREEMENTMAGFORM 
                                         WHERE INTERNALAGREEMENTMAGID='{0}'", (InternalAgreementMagId ?? string.Empty).Replace("'", "''")));
            return dict;
        }

        //项目信息
        public DataTable GetProjectData(string ProjectInfoID, string id, string value, DbTransaction dbTran)
        {
            // string.Format fills only {0} with the catalog name; the doubled braces come out as
            // {0}, {1} and {2}, which FormatSql below pairs in order with ProjectInfoID, id and
            // value. Inner query MM lists the project's phases, leaving out rows with
            // IsDesignProject set to 1. The LEFT JOIN to H keeps every phase and adds this form's
            // mapping row where ORGANIZATIONID matches the phase id, so the mapping columns are
            // null for phases that have no mapping yet.
            string strProject = String.Format(@"SELECT H.INTAGREEPROMAGMAPID,* FROM
		                    (SELECT PT.TypeID,PT.TypeName AS TNAME,BT.TypeName,PE.ProjectPhaseId,PE.ProjectPhaseCode, PE.ProjectPhaseName,PT.TypeName AS ProjectPhaseType,PP.TypeName AS PhaseName,
				                    PE.DesignName as DesignName,PE.DesignID as DesignID,PE.DesignBName AS DesignBName, 
				                    (SELECT BelongPlateName FROM {0}.dbo.BMIS_ProjectBudgetRange WHERE BelongPlateID=PIN.BelongPlateID)BelongPlateName,
				                    (SELECT ISNULL(SUM(ISNULL(ItemValue,0)),0) FROM {0}.dbo.ContractSignPhaseValue 
				                     WHERE TypeID5={{2}} AND Pro_ProjectPhaseId=PE.ProjectPhaseId GROUP BY Pro_ProjectPhaseId)TotalValue1,
				                    (SELECT ISNULL(SUM(ISNULL(ItemValue,0)),0) FROM {0}.dbo.TaskEstimateValues TEV 
				                    JOIN {0}.dbo.TaskPhaseValueItems TVT ON TEV.ItemPhaseID=TVT.TaskPhaseValueItemsID
				                    JOIN {0}.dbo.ProjectEntity P ON TEV.Pro_ProjectInfoID=P.ProjectId AND TVT.TypeID=P.TypeId
				                    WHERE ProjectPhaseCode=PE.ProjectPhaseCode)TotalValue2
		                    FROM {0}.dbo.ProjectEntity PE 
		                    LEFT JOIN {0}.dbo.ProjectPhases PP ON PP.TypeID=PE.TypeID
		                    LEFT JOIN {0}.dbo.ProjectInfo PIN ON Pe.ProjectId=PIN.ProjectInfoID
		                    LEFT JOIN {0}.dbo.BMIS_ProjectBudgetRange BP ON BP.BelongPlateID=PIN.BelongPlateID
		                    LEFT JOIN {0}.dbo.ProjectType PT ON PP.Pro_TypeID=PT.TypeID
		                    LEFT JOIN {0}.dbo.TaskSource TS ON PE.TaskSourceID=TS.TaskSourceID
		                    LEFT JOIN {0}.dbo.BuildType BT ON PE.BuildTypeID=BT.BuildTypeID
		                    LEFT JOIN {0}.dbo.CapabilityClass CC ON PE.CapabilityLevelID=CC.CapabilityClassID
		                    LEFT JOIN {0}.dbo.VoltageClass VC ON PE.PressureGrade=CAST(VC.VoltageClassID AS VARCHAR(32))
		                    LEFT JOIN {0}.dbo.BuyerInfo AS BI ON PE.BuyerInfoID=BI.BuyerInfoID WHERE 1=1 AND ISNULL(PE.IsDesignProject,0)!=1 
		                    AND PIN.ProjectInfoID={{0}}) MM
                    LEFT JOIN(SELECT * FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={{1}}) H ON H.ORGANIZATIONID=MM.ProjectPhaseId"
                                                 , DatabaseExtend.DicpDBCatlog);
            // The three names must follow the placeholder order in the SQL, and they must match
            // the parameter names added below.
            strProject=SqlDialectFactory.DBDialectInstance.FormatSql(strProject, "ProjectInfoID", "id", "value");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strProject);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ProjectInfoID", DbType.String, ProjectInfoID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "id", DbType.String, id);
            AppConfig.PortalDataBase.AddInParameter(cmd, "value", DbType.String, value);

            // When a transaction is passed in, the query runs inside it, so it can see rows that
            // the transaction has written but not yet committed.
            DataTable dt = null;
            if (dbTran == null)
            {
                dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            }
            else
            {
                dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd, dbTran).Tables[0];
            }

            if (dt.Rows.Count > 0)
            {
                //以万元为单位
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A null column reads as an empty string through ToString, so nulls are left
                    // as they are and never reach Convert. TotalValue1 can be null despite its
                    // ISNULL: its subquery has a GROUP BY, so it yields no row at all when nothing
                    // matches. For example, 1250000 in TotalValue1 becomes 125.
                    if (!string.IsNullOrEmpty(dt.Rows[i]["TotalValue1"].ToString()))
                    {
                        dt.Rows[i]["TotalValue1"] = Convert.ToDouble(dt.Rows[i]["TotalValue1"]) / 10000;
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[i]["TotalValue2"].ToString()))
                    {
                        dt.Rows[i]["TotalValue2"] = Convert.ToDouble(dt.Rows[i]["TotalValue2"]) / 10000;
                    }
                    // DIVISIONPROCONTVAL and DIVISIONESTIMATEPROCONTVAL come from the joined
                    // mapping row H, so they are null, and skipped here, for phases without a
                    // mapping.
                    if (!string.IsNullOrEmpty(dt.Rows[i]["DIVISIONPROCONTVAL"].ToString()))
                    {
                        dt.Rows[i]["DIVISIONPROCONTVAL"] = Convert.ToDouble(dt.Rows[i]["DIVISIONPROCONTVAL"]) / 10000;
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[i]["DIVISIONESTIMATEPROCONTVAL"].ToString()))
                    {
                        dt.Rows[i]["DIVISIONESTIMATEPROCONTVAL"] = Convert.ToDouble(dt.Rows[i]["DIVISIONESTIMATEPROCONTVAL"]) / 10000;
                    }

                }
            }
            return dt;
        }

        // 产品信息表
        public DataTable GetProject()
        {

            // Returns this form's mapping rows unscaled, unlike GetProjectData.
            string strProject = @"SELECT * FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={0}";
            strProject = SqlDialectFactory.DBDialectInstance.FormatSql(strProject, "ID");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strProject);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ID", DbType.String, InternalAgreementMagId);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        //得到内部协议编号
        public string GetMaxCode(string year)
        {
            string str = string.Empty;
            // Works out the next four-digit sequence number for the given year among forms whose
            // FLAG is not 2. Characters 5 to 8 of the code hold the year. The last four characters
            // of the highest code are read as a number and added to 1000001, and RIGHT keeps the
            // last four digits. For example, a highest code ending in 0007 gives 1000008, which
            // yields 0008; with no match MAX is null, ISNULL gives 0, and the result is 0001.
            string sql = @"SELECT RIGHT(1000001+ISNULL(RIGHT(MAX(INTERNALAGREEMENTCODE),4),0),4) FROM MIM_INTERNALAGREEMENTMAGFORM 
                              WHERE SUBSTRING(INTERNALAGREEMENTCODE,5,4)={0} AND FLAG<>{1}";

            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "year", "flagDelete");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "year", DbType.String, year);
            AppConfig.PortalDataBase.AddInParameter(cmd, "flagDelete", DbType.Int16, 2);

            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            // An aggregate without GROUP BY always returns one row, so this branch normally runs
            // and the method returns only the sequence part, not a full code.
            if (dt.Rows.Count > 0)
            {
                str = dt.Rows[0][0].ToString();
            }
            return str;
        }

        //绑定sql语句
        public string GetBindSql(string condition)
        {
            // Builds the listing query without running it. The literal 2 fills {1}, so rows with
            // FLAG 2 are left out, and the condition text is appended after that test as it is, so
            // it has to begin with a connective such as AND. FID and PID are computed from
            // EXTENDEDATTRIBUTE by two database functions.
            string strSql = string.Format(@"SELECT *,DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FID,DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PID 
                                              FROM MIM_INTERNALAGREEMENTMAGFORM WHERE FLAG<>{1} {0}", condition, 2);
            return strSql;
        }

        //得到项目的数据
        public DataTable GetProjectDataDetail(string contractCode)
        {
            // Finds a project linked to the contract code through its sign-task rows. TOP 1 with
            // no ORDER BY returns at most one row, and which one is not fixed when several match.
            string sql = string.Format(@"SELECT TOP 1 B.ProjectInfoID,C.ProjectName,C.ProjectCode FROM {0}.dbo.ContractSignManage A 
                                LEFT JOIN {0}.dbo.ContractSignTaskInfo B ON A.ContractSignManageID=B.ContractSignManageID
                                LEFT JOIN {0}.dbo.ProjectInfo C ON C.ProjectInfoID=B.ProjectInfoID
                                WHERE A.ContractCode={{0}} AND B.ProjectInfoID IS NOT NULL", DatabaseExtend.DicpDBCatlog);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "contractCode");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "contractCode", DbType.String, contractCode);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        public DataTable GetTaskProject(string taskCode)
        {
            // Looks up a task by code together with its project's name, code and id. The test on
            // ProjectName drops tasks whose project row is missing, because the LEFT JOIN leaves
            // those columns null.
            string sql = string.Format(@"SELECT TOP 1 B.ProjectName,B.ProjectCode,B.ProjectInfoID,A.* FROM {0}.dbo.TaskInfo A 
                                LEFT JOIN {0}.dbo.ProjectInfo B ON A.ProjectInfoID=B.ProjectInfoID
                                WHERE B.ProjectName IS NOT NULL AND A.TaskCode={{0}}", DatabaseExtend.DicpDBCatlog);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "taskCode");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "taskCode", DbType.String, taskCode);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        public DataTable GetContract(string condition)
        {
            // Lists only contracts whose type has ContentType '项目类'. The condition text is
            // appended after that filter as it is, so it has to begin with a connective.
            string sql = string.Format(@"SELECT A.ContractID,A.ContractName,A.ContractCode,A.SignDate FROM {0}.dbo.Contract A 
                                            LEFT JOIN {0}.dbo.ContractType B ON A.TypeID=B.TYPEID WHERE B.ContentType='项目类'  {1}", DatabaseExtend.DicpDBCatlog, condition);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        public DataTable GetTask(string condition)
        {
            // WHERE 1=1 lets the appended condition always begin with AND.
            string sql = string.Format(@"SELECT TaskInfoID,TaskName,TaskCode FROM {0}.dbo.TaskInfo WHERE 1=1 {1}", DatabaseExtend.DicpDBCatlog,condition);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        //创建产品信息
        public void CreateProject(string projectPhaseName, string id, string value)
        {
            // Repeats the phase query from GetProjectData but picks phases by name, with {0} and
            // {1} paired with projectPhaseName and value. The second statement loads the whole
            // mapping table only so that its schema is available for NewRow and UpdateDataSet. The
            // id argument is not bound into the SQL; it only fills INTERNALAGREEMENTMAGID on the
            // new rows.
            string strProject = string.Format(@"SELECT PE.ProjectPhaseId,PE.ProjectPhaseCode, PE.ProjectPhaseName,PT.TypeName AS ProjectPhaseType,PP.TypeName AS PhaseName,
				                    PE.DesignName as DesignName,PE.DesignID as DesignID,PE.DesignBName AS DesignBName, 
				                    (SELECT BelongPlateName FROM {0}.dbo.BMIS_ProjectBudgetRange WHERE BelongPlateID=PIN.BelongPlateID)BelongPlateName,
				                    (SELECT ISNULL(SUM(ISNULL(ItemValue,0)),0) FROM {0}.dbo.ContractSignPhaseValue 
				                     WHERE TypeID5={{1}} AND Pro_ProjectPhaseId=PE.ProjectPhaseId GROUP BY Pro_ProjectPhaseId)TotalValue1,
				                    (SELECT ISNULL(SUM(ISNULL(ItemValue,0)),0) FROM {0}.dbo.TaskEstimateValues TEV 
				                    JOIN {0}.dbo.TaskPhaseValueItems TVT ON TEV.ItemPhaseID=TVT.TaskPhaseValueItemsID
				                    JOIN {0}.dbo.ProjectEntity P ON TEV.Pro_ProjectInfoID=P.ProjectId AND TVT.TypeID=P.TypeId
				                    WHERE ProjectPhaseCode=PE.ProjectPhaseCode)TotalValue2
		                     FROM {0}.dbo.ProjectEntity PE
		                     LEFT JOIN {0}.dbo.ProjectPhases PP ON PP.TypeID=PE.TypeID
		                     LEFT JOIN {0}.dbo.ProjectInfo PIN ON Pe.ProjectId=PIN.ProjectInfoID
		                     LEFT JOIN {0}.dbo.BMIS_ProjectBudgetRange BP ON BP.BelongPlateID=PIN.BelongPlateID
		                     LEFT JOIN {0}.dbo.ProjectType PT ON PP.Pro_TypeID=PT.TypeID
		                     LEFT JOIN {0}.dbo.TaskSource TS ON PE.TaskSourceID=TS.TaskSourceID
		                     LEFT JOIN {0}.dbo.BuildType BT ON PE.BuildTypeID=BT.BuildTypeID
		                     LEFT JOIN {0}.dbo.CapabilityClass CC ON PE.CapabilityLevelID=CC.CapabilityClassID
		                     LEFT JOIN {0}.dbo.VoltageClass VC ON PE.PressureGrade=CAST(VC.VoltageClassID AS VARCHAR(32))
		                     LEFT JOIN {0}.dbo.BuyerInfo AS BI ON PE.BuyerInfoID=BI.BuyerInfoID WHERE 1=1 AND ISNULL(PE.IsDesignProject,0)!=1 
		                     AND PE.ProjectPhaseName={{0}};
                         SELECT * FROM MIM_INTAGREEPROMAGMAP;"
                                                    , DatabaseExtend.DicpDBCatlog);
            strProject=SqlDialectFactory.DBDialectInstance.FormatSql(strProject, "projectPhaseName", "value");
            DataSet ds = new DataSet();

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strProject);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectPhaseName", DbType.String, projectPhaseName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "value", DbType.String, value);

            // The two result sets are named PROJECT and MIM_INTAGREEPROMAGMAP in the order the
            // statements run, and the code below looks them up by these names.
            AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "PROJECT", "MIM_INTAGREEPROMAGMAP" });

            DataTable dtProject = ds.Tables["PROJECT"];
            DataTable mimInRowDt = ds.Tables["MIM_INTAGREEPROMAGMAP"];

            //一对多处理
            if (dtProject.Rows.Count > 0)
            {

                for (int i = 0; i < dtProject.Rows.Count; i++)
                {
                    // One mapping row is added for each matching phase. PROCONTVAL and
                    // ESTIMATEPROCONTVAL get the raw totals, without the ten-thousand scaling
                    // GetProjectData applies when it reads. Nothing checks for an existing
                    // mapping, so calling this twice for the same form and phase adds a second
                    // row.
                    DataRow mimRow2 = mimInRowDt.NewRow();

                    mimRow2["INTAGREEPROMAGMAPID"] = Guid.NewGuid();
                    mimRow2["INTERNALAGREEMENTMAGID"] = id;
                    mimRow2["ORGANIZATIONID"] = dtProject.Rows[i]["ProjectPhaseId"];
                    mimRow2["PROCONTVAL"] = dtProject.Rows[i]["TotalValue1"];
                    mimRow2["ESTIMATEPROCONTVAL"] = dtProject.Rows[i]["TotalValue2"];

                    mimInRowDt.Rows.Add(mimRow2);
                }


            }

            // Only the rows added above have the Added state, so the update writes them as inserts
            // into MIM_INTAGREEPROMAGMAP. The loaded rows are left unchanged.
            AppConfig.PortalDataBase.UpdateDataSet(mimInRowDt.DataSet, "MIM_INTAGREEPROMAGMAP", mimInRowDt.TableName);


        }


        public void DeleteProject()
        {
            // Removes every mapping row of this form, using its own connection, so the delete
            // takes part in no transaction passed to other methods here.
            string sqlDelete = @"DELETE FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={0}";
            sqlDelete = SqlDialectFactory.DBDialectInstance.FormatSql(sqlDelete, "internalAgreementMagId");

            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                // Dapper takes the value from the anonymous object's property, which is named
                // InternalAgreementMagId.
                conn.Execute(sqlDelete, new { InternalAgreementMagId });
            }
        }

        /// <summary>
        /// Loads this form's row together with the whole entity table, which supplies the schema
        /// for the new row. When the form exists, a new entity row is built from its first row and
        /// stamped with the four state values as strings. If no form row matches, nothing is added
        /// and the update has no changes to write.
        /// </summary>
        public void CreateInternalAgreement(int agreeState, int userState, int judgeState, int compeState)
        {
            string sql = @"SELECT * FROM MIM_INTERNALAGREEMENTMAGFORM WHERE INTERNALAGREEMENTMAGID={0};
                          SELECT * FROM MIM_INTERNALAGREEMENTENTITY;";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "formId");
            DataSet ds = new DataSet();

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "formId", DbType.String, InternalAgreementMagId);

            AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_INTERNALAGREEMENTMAGFORM", "MIM_INTERNALAGREEMENTENTITY" });
            DataTable dtMim = ds.Tables["MIM_INTERNALAGREEMENTMAGFORM"];
            DataTable mimInRowDt = ds.Tables["MIM_INTERNALAGREEMENTENTITY"];

            if (dtMim.Rows.Count > 0)
            {
                //插入数据入内部协议表
                DataRow mimRow2 = mimInRowDt.NewRow();

                mimRow2["INTERNALAGREEMENTID"] = Guid.NewGuid();
                mimRow2["CONTRACTTID"] = dtMim.Rows[0]["CONTRACTTID"];
                mimRow2["MARKETPROJECTID"] = dtMim.Rows[0]["MARKETPROJECTID"];
                mimRow2["TASKINFOID"] = dtMim.Rows[0]["TASKINFOID"];
                mimRow2["INTERNALAGREEMENTCODE"] = dtMim.Rows[0]["INTERNALAGREEMENTCODE"];
                mimRow2["ENTRUSTDEPTID"] = dtMim.Rows[0]["ENTRUSTDEPTID"];
                mimRow2["ENTRUSTDEPTNAME"] = dtMim.Rows[0]["ENTRUSTDEPTNAME"];
                mimRow2["ENTRUSTEDDEPTID"] = dtMim.Rows[0]["ENTRUSTEDDEPTID"];
                mimRow2["ENTRUSTEDDEPTNAME"] = dtMim.Rows[0]["ENTRUSTEDDEPTNAME"];
                mimRow2["CONTRACTCODE"] = dtMim.Rows[0]["CONTRACTCODE"];
                mimRow2["CONTRACTNAME"] = dtMim.Rows[0]["CONTRACTNAME"];
                mimRow2["PROXYCODE"] = dtMim.Rows[0]["PROXYCODE"];
                mimRow2["PROXYNAME"] = dtMim.Rows[0]["PROXYNAME"];
                mimRow2["PROJECTCODE"] = dtMim.Rows[0]["PROJECTCODE"];
                mimRow2["PROJECTNAME"] = dtMim.Rows[0]["PROJECTNAME"];
                mimRow2["ENTRUSTEDFILE"] = dtMim.Rows[0]["ENTRUSTEDFILE"];
                mimRow2["ENTRUSTEDWORK"] = dtMim.Rows[0]["ENTRUSTEDWORK"];
                mimRow2["SPECIALMEMO"] = dtMim.Rows[0]["SPECIALMEMO"];
                mimRow2["ENTRUSTDRIGHTANDOBLIGATION"] = dtMim.Rows[0]["ENTRUSTDRIGHTANDOBLIGATION"];
                mimRow2["ENTRUSTDEDRIGHTANDOBLIGATION"] = dtMim.Rows[0]["ENTRUSTDEDRIGHTANDOBLIGATION"];
                mimRow2["MEMO"] = dtMim.Rows[0]["MEMO"];
                mimRow2["ENTRUSTDMANAGEROPINION"] = dtMim.Rows[0]["ENTRUSTDMANAGEROPINION"];
                mimRow2["ENTRUSTDEDMANAGEROPINION"] = dtMim.Rows[0]["ENTRUSTDEDMANAGEROPINION"];
                mimRow2["MANAGEMENTOPINION"] = dtMim.Rows[0]["MANAGEMENTOPINION"];
                mimRow2["SPLITTYPE"] = dtMim.Rows[0]["SPLITTYPE"];
                mimRow2["AGREEMENTSTATE"] = Convert.ToString(agreeState);
                mimRow2["USERSTATE"] = Convert.ToString(userState);
                mimRow2["JUDGESTATE"] = Convert.ToString(judgeState);
                mimRow2["COMPENSATIONSTATE"] = Convert.ToString(compeState);

                // Writing the new entity id back into the form row marks that row as modified, so
                // the update below stores the link from form to entity in the same call that
                // inserts the entity.
                dtMim.Rows[0]["INTERNALAGREEMENTID"] = mimRow2["INTERNALAGREEMENTID"];
                mimInRowDt.Rows.Add(mimRow2);
            }

            // The entity table comes first in the list, so the new entity is inserted before the
            // form row that refers to it is updated.
            AppConfig.PortalDataBase.UpdateDataSet(ds, new string[] { "MIM_INTERNALAGREEMENTENTITY", "MIM_INTERNALAGREEMENTMAGFORM" }, new string[] { "MIM_INTERNALAGREEMENTENTITY", "MIM_INTERNALAGREEMENTMAGFORM" });

        }

        //创建内部协议指标
        public void CreateAgreementPro(string formId, string code)
        {
            // Loads the form's mapping rows, the id of the entity that has the given code, and the
            // whole indicator table for its schema. The entity must already exist, for example
            // through CreateInternalAgreement, because the loop reads the first row of the entity
            // result; when there are mapping rows and no entity matches, that read throws.
            string sql = @"SELECT * FROM MIM_INTAGREEPROMAGMAP WHERE INTERNALAGREEMENTMAGID={0};
                          SELECT  INTERNALAGREEMENTID FROM  MIM_INTERNALAGREEMENTENTITY WHERE INTERNALAGREEMENTCODE={1};
                          SELECT * FROM MIM_INTAGREEPROMAP;";
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "formId","code");
            DataSet ds = new DataSet();

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "formId", DbType.String, formId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "code", DbType.String, code);

            AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_INTAGREEPROMAGMAP", "MIM_INTERNALAGREEMENTENTITY", "MIM_INTAGREEPROMAP" });
            DataTable dtInPro = ds.Tables["MIM_INTAGREEPROMAGMAP"];
            DataTable dtInternal = ds.Tables["MIM_INTERNALAGREEMENTENTITY"];
            DataTable dtInternalPro = ds.Tables["MIM_INTAGREEPROMAP"];

            //一对多处理
            if (dtInPro.Rows.Count > 0)
            {

                for (int i = 0; i < dtInPro.Rows.Count; i++)
                {
                    //插入数据入内部协议指标表
                    DataRow mimRow2 = dtInternalPro.NewRow();

                    mimRow2["INTAGREEPROMAPID"] = Guid.NewGuid();
                    mimRow2["ORGANIZATIONID"] = dtInPro.Rows[i]["ORGANIZATIONID"];
                    // Each new indicator row is tied to the first entity found for the code, and
                    // every row points to the same entity.
                    mimRow2["INTERNALAGREEMENTID"] = dtInternal.Rows[0]["INTERNALAGREEMENTID"];

                    mimRow2["DESIGNNAMENEW"] = dtInPro.Rows[i]["DESIGNNAME"];
                    mimRow2["PROJECTCODENEW"] = dtInPro.Rows[i]["PROJECTCODE"];
                    mimRow2["PROJECTTYPEIDNEW"] = dtInPro.Rows[i]["PROJECTTYPEID"];
                    mimRow2["PROJECTTYPENAMENEW"] = dtInPro.Rows[i]["PROJECTTYPENAME"];
                    // Empty or null source values become DBNull; the others are converted to
                    // double and copied without scaling.
                    if (!string.IsNullOrEmpty(dtInPro.Rows[i]["PROCONTVAL"].ToString()))
                    {
                        mimRow2["PROCONTVALNEW"] = Convert.ToDouble(dtInPro.Rows[i]["PROCONTVAL"]);
                    }
                    else
                    {
                        mimRow2["PROCONTVALNEW"] = DBNull.Value; 
                    }

                    if (!string.IsNullOrEmpty(dtInPro.Rows[i]["ESTIMATEPROCONTVAL"].ToString()))
                    {
                        mimRow2["ESTIMATEPROCONTVALNEW"] = Convert.ToDouble(dtInPro.Rows[i]["ESTIMATEPROCONTVAL"]);
                    }
                    else
                    {
                        mimRow2["ESTIMATEPROCONTVALNEW"] = DBNull.Value; 
                    }

                    if (!string.IsNullOrEmpty(dtInPro.Rows[i]["DIVISIONPROCONTVAL"].ToString()))
                    {
                        mimRow2["DIVISIONPROCONTVALNEW"] = Convert.ToDouble(dtInPro.Rows[i]["DIVISIONPROCONTVAL"]);
                    }
                    else
                    {
                        mimRow2["DIVISIONPROCONTVALNEW"] = DBNull.Value; 
                    }

                    if (!string.IsNullOrEmpty(dtInPro.Rows[i]["DIVISIONESTIMATEPROCONTVAL"].ToString()))
                    {
                        // The source column DIVISIONESTIMATEPROCONTVAL is stored in the column
                        // DIVISIONESTIMATEVALNEW.
                        mimRow2["DIVISIONESTIMATEVALNEW"] = Convert.ToDouble(dtInPro.Rows[i]["DIVISIONESTIMATEPROCONTVAL"]);
                    }
                    else
                    {
                        mimRow2["DIVISIONESTIMATEVALNEW"] = DBNull.Value; 
                    }

                    // REQUIREFINISHDATE must hold a date on every mapping row: Convert.ToDateTime
                    // throws on DBNull and on text it cannot parse.
                    mimRow2["REQUIREFINISHDATENEW"] = Convert.ToDateTime(dtInPro.Rows[i]["REQUIREFINISHDATE"]);

                    dtInternalPro.Rows.Add(mimRow2);
                }
            }

            // As in CreateProject, only the newly added indicator rows are inserted; the loaded
            // rows stay as they are.
            AppConfig.PortalDataBase.UpdateDataSet(dtInternalPro.DataSet, "MIM_INTAGREEPROMAP", dtInternalPro.TableName);

        }
    }
}
