/*
 * Reads project-info form rows from MDM_PROJECTINFOFORM, hands out the next proxy number, checks
 * whether a project can be adjusted, and copies a project's data between two DataSets.
 * InitProjectInfo drives the copy in order. It clones the main row into "marketProjectInfo", then
 * calls InitProjectAttrInfo. When no entity project is selected, it also calls InitEstimateValue,
 * InitProjectRelInfo and, for adjustments, InitEstimateValueInfo. Each helper selects child rows
 * by project ID and adds new rows with fresh GUID keys. The isInitMid flag sets the direction:
 * when true the source is keyed by MARKETPROJECTID and the target gets MID-prefixed keys, and when
 * false it is the other way round. ProjectInfoFormID and IsGeneralProject must be set before
 * copying, because InitProjectInfo and InitEstimateValue read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;
using Belbeto.Framework;
namespace EDPortal.BLL.MM.MDM
{
    public class ProjectInfoForm
    {
        /// <summary>
        /// Written into PROJECTINFOID of each new MID-keyed row that InitProjectInfo creates, and
        /// used as the lookup key in GetBusinessObjectData.
        /// </summary>
        public string ProjectInfoFormID { get; set; }
        public string ServiceType { get; set; }
        /// <summary>
        /// Picks which branch InitEstimateValue takes, and so which columns of dtParamSplitItem it
        /// expects (PHASEID/SPLITITEMNAME or PARAMGENERALCONSPLITID/GENERALSPLITNAME/PARENTID).
        /// </summary>
        public bool IsGeneralProject { get; set; }
        /// <summary>
        /// Returns task rows with display names joined in. MM_CITYENTITY is joined twice, once for
        /// the province name and once for the area name. Only rows with FLAG=1 are kept, and only
        /// those whose TASKGIVESTATE is null or differs from the literal formatted into {0}.
        /// </summary>
        public DataTable GetAllTaskInfo(string condition)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"SELECT PROJECTINFOID,TASKNAME,PROXYNUMBER,MANAGERNAME,PT.ProjectType PROJECTTYPENAME,SERVICETYPE,
                                      MP.PROJECTTYPEID,TASKRESOURCE,ISCHURCHYARD,PROVINCE,AREA,FROXYDATE,FILLUSERID,FILLUSERNAME,
                                      MANAGERID,IMPLEVEL,BELONGDEPTID,MP.BELONGPLATEID,BELONGDEPTNAME,CONDITIONDESCRIPTION,CUSTOMERID,
                                      CUSTOMERNAME,CONTACTID,CONTACTNAME,CONTACTTELEPHONE,ADDITIONINFO,OTHERTASKSOURCE,RESOURCEEXPLAIN
                                      ,PROVINCE.NAME AS PROVINCENAME,CITY.NAME AS AREANAME,PB.BusinessPlate BELONGPLATENAME
                                      FROM MDM_PROJECTINFOFORM MP
                                      LEFT JOIN EPMS_ParamProjectType PT ON MP.PROJECTTYPEID=PT.ParamProjectTypeID
                                      LEFT JOIN MM_CITYENTITY PROVINCE ON MP.PROVINCE=PROVINCE.ID
                                      LEFT JOIN MM_CITYENTITY CITY ON MP.AREA=CITY.ID
                                      LEFT JOIN EPMS_ParamBusinessPlate PB ON MP.BELONGPLATEID=PB.ParamBusinessPlateID
                                      WHERE (TASKGIVESTATE<>'{0}' OR TASKGIVESTATE IS NULL) AND MP.FLAG=1", "废弃");
            // The condition is appended directly after "MP.FLAG=1", so a non-empty value must
            // begin with its own connector, e.g. " AND MP.PROVINCE='x'" or " ORDER BY TASKNAME".
            if (!string.IsNullOrEmpty(condition))
            {
                sb.Append(condition);
            }
            // Only the first table of the returned DataSet is used.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb.ToString()).Tables[0];
        }

        /// <summary>
        /// Looks up rows of MDM_PROJECTINFOFORM by the single PROJECTINFOID field through
        /// SqlHelper.
        /// </summary>
        public DataTable GetProjectInfo(string projectInfoID)
        {
            return SqlHelper.QueryBySingleField("MDM_PROJECTINFOFORM", "PROJECTINFOID", projectInfoID);
        }

        /// <summary>
        /// Builds the next proxy number for a prefix from the largest existing PROXYNUMBER this
        /// year. With prefix "ABCDEFG" and a maximum of "ABCDEFG041", Substring(7) gives "041",
        /// which becomes 41 + 1 = 42 and returns "ABCDEFG042". With no match it returns
        /// "ABCDEFG001". Past 999 the "000" format just widens, e.g. "1000".
        /// </summary>
        public string GetProXYNum(string likeString)
        {
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT MAX(PROXYNUMBER) FROM MDM_PROJECTINFOFORM WHERE PROXYNUMBER LIKE {0}
                                   AND YEAR(CREATEDATE)={1}", "likeString", "year");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            // The trailing % turns LIKE into a prefix match on the stored number.
            AppConfig.PortalDataBase.AddInParameter(cmd, "likeString", DbType.String, likeString + "%");
            // The year filter on CREATEDATE uses the server's current year, so once a new year has
            // no rows, MAX is empty and numbering starts again at 001.
            AppConfig.PortalDataBase.AddInParameter(cmd, "year", DbType.Int16, DateTime.Now.Year);
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            // MAX over no rows yields DBNull.Value, whose ToString is empty, so that case falls
            // through to the "001" return below.
            if (obj != null)
            {
                if (!string.IsNullOrEmpty(obj.ToString()))
                {
                    return string.Format("{0}{1}", likeString, (int.Parse(obj.ToString().Substring(7)) + 1).ToString("000"));
                }
            }
            return string.Format("{0}{1}", likeString, 1.ToString("000"));
        }

        /// <summary>
        /// Returns false when at least one row has OLDPROJECTINFOID equal to the given ID and FLAG
        /// equal to 0. Returns true when the count is zero or the scalar is null.
        /// </summary>
        public bool CheckCanAdjust(string oldProjectInfoID)
        {
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT COUNT(1) FROM MDM_PROJECTINFOFORM WHERE OLDPROJECTINFOID={0} AND FLAG={1} ", "oldProjectInfoID", "deleteFlag");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "oldProjectInfoID", DbType.String, oldProjectInfoID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "deleteFlag", DbType.String, 0);
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            if (obj != null)
            {
                if (Convert.ToInt16(obj.ToString()) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies one project row and its children from dsSourceProjectInfo into
        /// dsTargetProjectInfo. When isInitMid is true, sourceRow is keyed by MARKETPROJECTID and
        /// the target row gets MIDMARKETPROJECTID. When false it is the reverse. A non-empty
        /// initMarketProjectID is reused as the new key, otherwise a new GUID is made. isSelEntity
        /// skips phase and estimate copying, and a null dtParamSplitItem skips InitEstimateValue.
        /// </summary>
        public void InitProjectInfo(DataSet dsTargetProjectInfo, DataSet dsSourceProjectInfo, bool isInitMid,bool isAdjust, DataRow sourceRow, bool isSelEntity, DataTable dtParamSplitItem,string initMarketProjectID)
        {
            string sourceMarketProjectID = string.Empty;
            string targetMarketProjectID = string.Empty;
            // The source ID comes from whichever key column identifies the side being copied from,
            // and it is later used to select that side's child rows.
            if (isInitMid)
            {
                sourceMarketProjectID = sourceRow["MARKETPROJECTID"].ToString();
            }
            else
            {
                sourceMarketProjectID = sourceRow["MIDMARKETPROJECTID"].ToString();
            }

            //产生营销项目新记录
            DataRow targetRow = dsTargetProjectInfo.Tables["marketProjectInfo"].NewRow();
            // The excluded columns are the target's own key and the fields set explicitly below,
            // so the generic copy cannot overwrite them.
            string[] excludeProps = null;
            if (isInitMid)
            {
                excludeProps = new string[] { "MIDMARKETPROJECTID", "PROJECTINFOID", "ISNEWPROJECT", "ISBID" };
                if (isSelEntity)
                {
                    // When an entity project is selected, CONTRACTVALUE is left unset on the new
                    // row as well.
                    excludeProps = new string[] { "MIDMARKETPROJECTID", "PROJECTINFOID", "ISNEWPROJECT","CONTRACTVALUE", "ISBID" };
                }
            }
            else
            {
                excludeProps = new string[] { "MARKETPROJECTID", "PROJECTSTATE" };
            }
            foreach (DataColumn column in dsTargetProjectInfo.Tables["marketProjectInfo"].Columns)
            {
                // Only columns present in both the target table and the source row's table are
                // copied, so extra columns on either side are ignored instead of throwing.
                if (excludeProps.Contains(column.ColumnName) == false && sourceRow.Table.Columns.Contains(column.ColumnName) == true)
                {
                    targetRow[column.ColumnName] = sourceRow[column.ColumnName];
                }
            }
            if (string.IsNullOrEmpty(initMarketProjectID))
            {
                targetMarketProjectID = Guid.NewGuid().ToString();
            }
            else
            {
                targetMarketProjectID = initMarketProjectID;
            }
            if (isInitMid)
            {
                targetRow["MIDMARKETPROJECTID"] = targetMarketProjectID;
                targetRow["PROJECTINFOID"] = ProjectInfoFormID;
                // The MID-keyed row keeps a link back to the project it was copied from.
                targetRow["MARKETPROJECTID"] = sourceMarketProjectID;//设置对应的正式项目Id;
            }
            else
            {
                targetRow["MARKETPROJECTID"] = targetMarketProjectID;
                // Stores the enum member's name as text, not its numeric value.
                targetRow["PROJECTSTATE"] = MMEnum.PhaseIssuedState.未立项.ToString();
                // Writes the new key back into the caller's source row, linking the MID-keyed
                // record to the newly created project.
                sourceRow["MARKETPROJECTID"] = targetMarketProjectID;//设置对应的正式项目Id
            }
            dsTargetProjectInfo.Tables["marketProjectInfo"].Rows.Add(targetRow);
            //初始化项目属性相关信息
            InitProjectAttrInfo(dsTargetProjectInfo, dsSourceProjectInfo, sourceMarketProjectID, targetMarketProjectID, isInitMid);
            // InitEstimateValue runs first because it adds estimateValue rows to the source
            // DataSet, and InitEstimateValueInfo later copies those rows into the target.
            if (!isSelEntity)//如果不是选择实体项目，则需要初始化估算值及经营数据相关信息
            {
                //先初始化项目规模填写记录，以方便后面生成项目阶段相关记录
                if (dtParamSplitItem != null)
                {
                    InitEstimateValue(dsSourceProjectInfo, sourceMarketProjectID, dtParamSplitItem);
                }
                //初始化项目阶段相关信息
                InitProjectRelInfo(dsTargetProjectInfo, dsSourceProjectInfo, sourceMarketProjectID, targetMarketProjectID, isInitMid);

                //如果是调整操作,则需要初始化估算值相关信息
                if (isAdjust)
                {
                    InitEstimateValueInfo(dsTargetProjectInfo, dsSourceProjectInfo, sourceMarketProjectID, targetMarketProjectID, isInitMid);
                }
            }
        }

        /// <summary>
        /// 更新营销项目基本信息
        /// </summary>
        /// <param name="sourceRow">来源行</param>
        /// <param name="updateRow">要更新的目标行</param>
        /// <param name="marketProjectID">目标项目ID</param>
        /// <param name="midMarketProjectID">来源项目ID</param>
        public void UpdateProjectBaseInfo(DataSet dsTargetProjectInfo, DataSet dsSourceProjectInfo, DataRow sourceRow, DataRow updateRow, string marketProjectID,string midMarketProjectID)
        {

            // Overwrites updateRow with every shared column from sourceRow except its key and
            // PROJECTSTATE. It then replaces the project's attribute rows with copies taken from
            // the MID-keyed source.
            DataRow[] updateMarketProjectAttributes = dsTargetProjectInfo.Tables["marketProjectInfo"].Select(string.Format(" MARKETPROJECTID='{0}'",marketProjectID));
            string[] excludeProps = new string[] { "MARKETPROJECTID","PROJECTSTATE" };
            foreach (DataColumn column in dsTargetProjectInfo.Tables["marketProjectInfo"].Columns)
            {
                if (excludeProps.Contains(column.ColumnName) == false && sourceRow.Table.Columns.Contains(column.ColumnName) == true)
                {
                    updateRow[column.ColumnName] = sourceRow[column.ColumnName];
                }
            }
            //先删除原来的项目属性信息，然后再生成新的
            DataRow[] updateRows = dsTargetProjectInfo.Tables["proAttributeInfo"].Select(string.Format("MARKETPROJECTID='{0}'", marketProjectID));
            // Delete marks loaded rows as Deleted so a later save removes them. Rows still in
            // Added state are dropped at once. Either way the old attributes are gone before the
            // new ones are added.
            foreach (DataRow deleteRow in updateRows)
            {
                deleteRow.Delete();
            }
            //初始化项目属性相关信息
            InitProjectAttrInfo(dsTargetProjectInfo, dsSourceProjectInfo, midMarketProjectID, marketProjectID, false);
        }

        /// <summary>
        /// 初始化项目属性信息
        /// </summary>
        public void InitProjectAttrInfo(DataSet dsTargetProjectInfo, DataSet dsSourceProjectInfo, string sourceMarketProjectID, string targetMarketProjectID, bool isInitMid)
        {
            // Selects the source attribute rows by the key column of the side being copied from.
            // If nothing matches, no target rows are added.
            DataRow[] sourceAttrRows = null;
            if (isInitMid)
            {
                sourceAttrRows = dsSourceProjectInfo.Tables["proAttributeInfo"].Select(string.Format("MARKETPROJECTID='{0}'", sourceMarketProjectID));
            }
            else
            {
                sourceAttrRows = dsSourceProjectInfo.Tables["proAttributeInfo"].Select(string.Format("MIDMARKETPROJECTID='{0}'", sourceMarketProjectID));
            }
            foreach (DataRow sourceRow in sourceAttrRows)
            {
                // Each copy gets a new GUID key and the target project ID in the column pair
                // matching the direction. Only the parameter ID, name and value are carried over.
                DataRow targetRow = dsTargetProjectInfo.Tables["proAttributeInfo"].NewRow();
                if (isInitMid)
                {
                    targetRow["MIDPROATTRIBUTEID"] = Guid.NewGuid().ToString();
                    targetRow["MIDMARKETPROJECTID"] = targetMarketProjectID;
                }
                else
                {
                    targetRow["PROATTRIBUTEID"] = Guid.NewGuid().ToString();
                    targetRow["MARKETPROJECTID"] = targetMarketProjectID;
                }
                targetRow["PARAMPROATTRIBUTEID"] = sourceRow["PARAMPROATTRIBUTEID"];
                targetRow["PARAMPROATTRIBUTENAME"] = sourceRow["PARAMPROATTRIBUTENAME"];
                targetRow["ATTRIBUTEVALUE"] = sourceRow["ATTRIBUTEVALUE"];
                dsTargetProjectInfo.Tables["proAttributeInfo"].Rows.Add(targetRow);
            }
        }

        /// <summary>
        /// 初始化项目阶段相关信息
        /// </summary>
        public void InitProjectRelInfo(DataSet dsTargetProjectInfo, DataSet dsSourceProjectInfo, string souceMarketProjectID, string targetMarketProjectID, bool isInitMid)
        {
            // Adds one target phase row for each source phase. Only PHASEID is carried over; other
            // phase columns start empty.
            DataRow[] projectPhases = null;
            if (isInitMid)
            {
                projectPhases = dsSourceProjectInfo.Tables["projectPhase"].Select(string.Format("MARKETPROJECTID='{0}'", souceMarketProjectID));
            }
            else
            {
                projectPhases = dsSourceProjectInfo.Tables["projectPhase"].Select(string.Format("MIDMARKETPROJECTID='{0}'", souceMarketProjectID));
            }
            //对每个阶段相关联的近期收入填写信息进行逐条初始化(已在前面统一初始化)
            foreach (DataRow phase in projectPhases)
            {
                AddNewProjectPhaseInfo(dsTargetProjectInfo, targetMarketProjectID, isInitMid, phase["PHASEID"].ToString());
            }
        }

        /// <summary>
        /// 添加新的项目阶段签订情况数据(实体项目自己没有阶段数据,同时也不新增近期收入记录)
        /// </summary>
        public void AddNewProjectPhaseInfo(DataSet dsTargetProjectInfo, string targetMarketProjectID, bool isInitMid, string projectPhaseID)
        {
            // A non-MID target row also gets PHASESTATE set to an enum member's name. A MID-keyed
            // row gets only its key, its project link and PHASEID.
            DataRow newMarketProjectPhaseRow = dsTargetProjectInfo.Tables["projectPhase"].NewRow();
            if (!isInitMid)
            {
                newMarketProjectPhaseRow["MARKETPROJECTPHASEID"] = Guid.NewGuid().ToString();
                newMarketProjectPhaseRow["MARKETPROJECTID"] = targetMarketProjectID;
                newMarketProjectPhaseRow["PHASESTATE"] = MMEnum.PhaseIssuedState.未下达.ToString();
            }
            else
            {
                newMarketProjectPhaseRow["MIDMARKETPROJECTPHASEID"] = Guid.NewGuid().ToString();
                newMarketProjectPhaseRow["MIDMARKETPROJECTID"] = targetMarketProjectID;
            }
            newMarketProjectPhaseRow["PHASEID"] = projectPhaseID;
            dsTargetProjectInfo.Tables["projectPhase"].Rows.Add(newMarketProjectPhaseRow);
        }

        /// <summary>
        /// 初始化自己的估算值填写信息
        /// </summary>
        public void InitEstimateValue(DataSet dsSourceProjectInfo, string midMarketProjectID ,DataTable dtParamSplitItem)
        {
            //如果不是通用类型项目，则需要生成自己的估算值记录
            if (!IsGeneralProject)
            {
                //首先获取阶段信息
                DataRow[] projectPhases = dsSourceProjectInfo.Tables["projectPhase"].Select(string.Format("MIDMARKETPROJECTID='{0}'", midMarketProjectID));
                // For each phase of the MID-keyed project, the split items whose PHASEID matches
                // become estimate rows.
                foreach (DataRow phase in projectPhases)
                {
                    //根据阶段ID获取该阶段的近期收入填写分类
                    DataRow[] dtPararecentIncomeItem = dtParamSplitItem.Select(string.Format("PHASEID='{0}'", phase["PHASEID"].ToString()));
                    foreach (DataRow item in dtPararecentIncomeItem)
                    {
                        //查看是否已经存在相同拆分项产生的规模及收入填写记录
                        DataRow[] valueRows = dsSourceProjectInfo.Tables["estimateValue"].Select(string.Format("PARAMSPLITITEMID='{0}' AND MIDMARKETPROJECTID='{1}'", item["PARAMSPLITITEMID"].ToString(), midMarketProjectID));
                        // A row is created only when none exists for the same split item and
                        // project, so repeated calls do not add duplicates.
                        if (valueRows.Length < 1)
                        {
                            //生成新的记录
                            DataRow row = dsSourceProjectInfo.Tables["estimateValue"].NewRow();
                            row["MIDPROESTIMATEVALUESID"] = Guid.NewGuid();
                            row["MIDMARKETPROJECTID"] = midMarketProjectID;
                            row["PARAMSPLITITEMID"] = item["PARAMSPLITITEMID"];
                            // The display name joins phase and split item, e.g. phase "Design"
                            // with item "Survey" gives "Design_Survey", so the same item under two
                            // phases stays distinguishable.
                            row["PARAMSPLITITEMNAME"] = item["PHASENAME"] + "_" + item["SPLITITEMNAME"];//将阶段名称添加进去，从而进行区分
                            dsSourceProjectInfo.Tables["estimateValue"].Rows.Add(row);
                        }
                    }
                }
            }
            else
            {
                //否则需要遍历通用拆分类型下的所有记录
                //避免多次保存出现重复记录
                foreach (DataRow item in dtParamSplitItem.Rows)
                {
                    //查看是否已经存在相同拆分项产生的规模及收入填写记录
                    DataRow[] valueRows = dsSourceProjectInfo.Tables["estimateValue"].Select(string.Format("PARAMSPLITITEMID='{0}' AND MIDMARKETPROJECTID='{1}'", item["PARAMGENERALCONSPLITID"].ToString(), midMarketProjectID));
                    // In the general branch every row of dtParamSplitItem is used regardless of
                    // phase, keyed by PARAMGENERALCONSPLITID, with the same duplicate check.
                    if (valueRows.Length < 1)
                    {
                        //生成新的记录
                        DataRow row = dsSourceProjectInfo.Tables["estimateValue"].NewRow();
                        row["MIDPROESTIMATEVALUESID"] = Guid.NewGuid();
                        row["MIDMARKETPROJECTID"] = midMarketProjectID;
                        row["PARAMSPLITITEMID"] = item["PARAMGENERALCONSPLITID"];
                        row["PARAMSPLITITEMNAME"] = item["GENERALSPLITNAME"];
                        // PARENTID is copied so the estimate rows keep the split items' hierarchy.
                        row["PARENTID"] = item["PARENTID"];
                        dsSourceProjectInfo.Tables["estimateValue"].Rows.Add(row);
                    }
                }
            }
        }
        /// <summary>
        /// 初始化估算值及相关证名书等信息
        /// </summary>
        public void InitEstimateValueInfo(DataSet dsTargetProjectInfo, DataSet dsSourceProjectInfo, string sourceMarketProjectID, string targetMarketProjectID, bool isInitMid)
        {
            // Despite the variable name, these are estimateValue rows selected by the source-side
            // key. Each one is copied to the target by AddNewProjectEstimateValueInfo.
            DataRow[] projectPhases = null;
            if (isInitMid)
            {
                projectPhases = dsSourceProjectInfo.Tables["estimateValue"].Select(string.Format("MARKETPROJECTID='{0}'", sourceMarketProjectID));
            }
            else
            {
                projectPhases = dsSourceProjectInfo.Tables["estimateValue"].Select(string.Format("MIDMARKETPROJECTID='{0}'", sourceMarketProjectID));
            }
            foreach (DataRow projectPhase in projectPhases)
            {
                AddNewProjectEstimateValueInfo(dsTargetProjectInfo, targetMarketProjectID, isInitMid, projectPhase);
            }
        }
        /// <summary>
        /// 复制项目规模记录
        /// </summary>
        public void AddNewProjectEstimateValueInfo(DataSet dsTargetProjectInfo, string marketProjectID, bool isInitMid, DataRow valueRow)
        {
            // Creates the copy with a new string GUID key and links it to marketProjectID in the
            // column pair matching isInitMid. The split item ID, name, ITEMVALUE and PARENTID are
            // copied unchanged.
            DataRow newValueRow = dsTargetProjectInfo.Tables["estimateValue"].NewRow();
            if (!isInitMid)
            {
                newValueRow["PROESTIMATEVALUESID"] = Guid.NewGuid().ToString();
                newValueRow["MARKETPROJECTID"] = marketProjectID;
            }
            else
            {
                newValueRow["MIDPROESTIMATEVALUESID"] = Guid.NewGuid().ToString();
                newValueRow["MIDMARKETPROJECTID"] = marketProjectID;
            }
            newValueRow["PARAMSPLITITEMID"] = valueRow["PARAMSPLITITEMID"];
            newValueRow["PARAMSPLITITEMNAME"] = valueRow["PARAMSPLITITEMNAME"];
            newValueRow["ITEMVALUE"] = valueRow["ITEMVALUE"];
            newValueRow["PARENTID"] = valueRow["PARENTID"];
            dsTargetProjectInfo.Tables["estimateValue"].Rows.Add(newValueRow);
        }
        /// <summary>
        /// Returns a single entry mapping the table name to a SELECT for this form's row. A null ID
        /// becomes an empty string, and single quotes are doubled, so "a'b" becomes "a''b".
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessDataAndSql = new Dictionary<string, string>();
            businessDataAndSql.Add("MDM_PROJECTINFOFORM", string.Format(@"
                                               SELECT * FROM MDM_PROJECTINFOFORM 
                                               WHERE PROJECTINFOID='{0}'", (ProjectInfoFormID ?? string.Empty).Replace("'", "''")));

            return businessDataAndSql;
        }
        
    }
    
}
