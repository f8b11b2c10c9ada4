/*
 * Builds the SQL and DataTable operations behind an annual in-house training plan workflow. Detail
 * rows are generated from a year's department training declarations, copied into entity rows, and
 * entity rows are then adjusted or cancelled through records in an adjustment detail table, which
 * are finally applied back to the entities. The form ID held on the instance scopes many queries,
 * and the adjustment-form methods match it against the adjustment form ID instead. FLAG = 2 marks
 * a row as deleted: most reads exclude it, and the Delete methods set it rather than removing
 * rows. Entity rows move through submission (ISSUBMIT) and review (ISEXCUTE) flags, and the Has*
 * checks return 0 when a matching row exists and 1 when none does.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.TrainManagement
{
    /// <summary>
    /// The only state is the form ID, so one instance can serve any number of calls for that form;
    /// the methods that take a record ID as an argument look rows up by that ID and do not read the
    /// property.
    /// </summary>
    public class YearInstituteTrainPlan
    {
        /// <summary>年度内训计划表ID
        /// 
        /// </summary>
        public string YearInstTrainPlanFormId { get; set; }

        /// <summary>默认构造
        /// 
        /// </summary>
        public YearInstituteTrainPlan() { }

        /// <summary>带参构造
        /// 
        /// </summary>
        /// <param name="formId"></param>
        public YearInstituteTrainPlan(string formId)
        {
            // The value is not checked. With a null ID, SqlSafe returns null and string.Format
            // prints null as empty text, so every '{0}' filter becomes '' and matches no real row.
            YearInstTrainPlanFormId = formId;
        }

        /// <summary>获取表单涉及的业务数据
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            // Each GetBusinessObjectData* method returns a one-entry dictionary keyed by the table
            // name, whose value is the query that loads the record; nothing is executed here.
            Dictionary<string, string> oData = new Dictionary<string, string>();
            // Limited to live in-plan rows (TYPE '计划内'); a form row of TYPE '计划外' with this ID is
            // found only by GetBusinessObjectDataOfUnplan.
            oData.Add("EHR_YEARINSTTRAINPLANFORM", string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANFORM WHERE YEARINSTTRAINPLANFORMID='{0}' 
                                                                    AND ISNULL(FLAG,0)<>2
                                                                    AND TYPE ='计划内'",
                                                             SqlSafe(YearInstTrainPlanFormId)));
            return oData;
        }

        /// <summary>获取非计划内表单涉及的业务数据
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectDataOfUnplan()
        {
            Dictionary<string, string> oData = new Dictionary<string, string>();
            // Same query as GetBusinessObjectData except for the TYPE filter, which here selects
            // unplanned rows ('计划外').
            oData.Add("EHR_YEARINSTTRAINPLANFORM", string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANFORM WHERE YEARINSTTRAINPLANFORMID='{0}' 
                                                                    AND ISNULL(FLAG,0)<>2
                                                                    AND TYPE ='计划外'",
                                                             SqlSafe(YearInstTrainPlanFormId)));
            return oData;
        }

        /// <summary>获取表单详细信息涉及的业务数据
        /// 
        /// </summary>
        /// <param name="detailId"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectDataDetail(string detailId)
        {
            Dictionary<string, string> oData = new Dictionary<string, string>();
            // Looks up one detail row by its own YEARINSTTRAINPLANDTID, not by form ID; deleted
            // (FLAG 2) and unplanned rows give an empty result.
            oData.Add("EHR_YEARINSTTRAINPLANDT", string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANDT WHERE YEARINSTTRAINPLANDTID='{0}'
                                                                AND ISNULL(FLAG,0)<>2
                                                                AND TYPE ='计划内'",
                                                                SqlSafe(detailId)));
            return oData;
        }

        /// <summary>获取非计划内表单详细信息涉及的业务数据
        /// 
        /// </summary>
        /// <param name="detailId"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectDataDetailOfUnplan(string detailId)
        {
            Dictionary<string, string> oData = new Dictionary<string, string>();
            // Unplanned counterpart of GetBusinessObjectDataDetail; only the TYPE literal differs.
            oData.Add("EHR_YEARINSTTRAINPLANDT", string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANDT WHERE YEARINSTTRAINPLANDTID='{0}'
                                                                AND ISNULL(FLAG,0)<>2
                                                                AND TYPE ='计划外'",
                                                                SqlSafe(detailId)));
            return oData;
        }

        /// <summary>获取表单涉及的业务数据
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectDataOfAdjust()
        {
            Dictionary<string, string> oData = new Dictionary<string, string>();
            // Here the instance's form ID is compared with TRAINPLANADJUSTFORMID, so for
            // adjustment forms the instance must be created with the adjustment form's ID. This
            // table is not filtered by TYPE.
            oData.Add("EHR_TRAINPLANADJUSTFORM", string.Format(@"SELECT * FROM EHR_TRAINPLANADJUSTFORM WHERE TRAINPLANADJUSTFORMID='{0}' 
                                                                    AND ISNULL(FLAG,0)<>2",
                                                             SqlSafe(YearInstTrainPlanFormId)));
            return oData;
        }

        /// <summary>获取表单涉及的业务数据
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectDataDetailOfAdjust(string entityId)
        {
            Dictionary<string, string> oData = new Dictionary<string, string>();
            // Keyed on the entity ID; the entity table is not filtered by TYPE, so in-plan and
            // unplanned entities are both found.
            oData.Add("EHR_YEARINSTTRAINPLANENTITY", string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANENTITY WHERE YEARINSTTRAINPLANENTITYID='{0}'
                                                                AND ISNULL(FLAG,0)<>2",
                                                                SqlSafe(entityId)));
            return oData;
        }

        /// <summary>
        /// Lists the live in-plan detail rows of the instance's form. strCondition is placed
        /// verbatim after the fixed filters and before ORDER BY, so it must be empty or begin with
        /// AND. For example, "AND REQDEPTID='X'" yields "... AND TYPE = '计划内' AND REQDEPTID='X'
        /// ORDER BY ReqDeptID,TrainMonth".
        /// </summary>
        public DataTable GetYearInstTrainPlanDetailByFormId(string strCondition)
        {
            string strSql = string.Format(@"SELECT *
                                            FROM EHR_YEARINSTTRAINPLANDT
                                            WHERE YEARINSTTRAINPLANFORMID ='{0}'
                                            AND ISNULL(FLAG,0)<>2
                                            AND TYPE = '计划内'
                                            {1}
                                            ORDER BY ReqDeptID,TrainMonth",
                                            SqlSafe(YearInstTrainPlanFormId),
                                            strCondition);
            // Only the first result table is returned. Rows are ordered by requesting department,
            // then training month.
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }
        /// <summary>
        /// Unplanned version of GetYearInstTrainPlanDetailByFormId. It has the same strCondition
        /// rule, but sorts by undertaking department code and planned start date, since unplanned
        /// rows are keyed by those columns rather than by month.
        /// </summary>
        public DataTable GetYearInstTrainUnplanDetailByFormId(string strCondition)
        {
            string strSql = string.Format(@"SELECT *
                                            FROM EHR_YEARINSTTRAINPLANDT
                                            WHERE YEARINSTTRAINPLANFORMID ='{0}'
                                            AND ISNULL(FLAG,0)<>2
                                            AND TYPE = '计划外'
                                            {1}
                                            ORDER BY UNDERDEPTCODE,PLANSTDATE",
                                            SqlSafe(YearInstTrainPlanFormId),
                                            strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// Unlike the ByFormId variants, this query is not tied to the instance's form, so
        /// strCondition alone narrows it, for example to a year or department.
        /// </summary>
        public DataTable GetYearInstTrainPlanDetail(string strCondition)
        {
            // The LEFT JOIN keeps detail rows that have no form row: FM.FLAG is then NULL, ISNULL
            // maps it to 0, and the row passes. FLAG and YEARINSTTRAINPLANFORMID exist in both
            // tables, so a strCondition that uses them must qualify them as DT. or FM.
            string strSql = string.Format(@"SELECT DT.*,
                                            DBO.F_PORTAL_GETPID(FM.EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(FM.EXTENDEDATTRIBUTE) AS FId 
                                            FROM EHR_YEARINSTTRAINPLANDT DT
                                            LEFT JOIN EHR_YEARINSTTRAINPLANFORM FM ON DT.YEARINSTTRAINPLANFORMID = FM.YEARINSTTRAINPLANFORMID
                                            WHERE ISNULL(FM.FLAG,0) <> 2
                                            AND ISNULL(DT.FLAG,0) <> 2
                                            AND DT.TYPE ='计划内'
                                            {0}
                                            ORDER BY FM.FILLDEPTCODE,DT.PLANSTDATE",
                                            strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>获取调整页面基础表数据
        /// 
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetDetailListOfAdjustmentForm(string strCondition)
        {
            // Feeds the adjustment page with entity rows but hides cancelled ones. ISNULL(MARK,0)
            // turns a missing mark into 0, which is not '取消', so unmarked and adjusted ('调整') rows
            // are both listed. strCondition must be empty or start with AND.
            string strSql = string.Format(@"SELECT *
                                            FROM EHR_YEARINSTTRAINPLANENTITY
                                            WHERE ISNULL(FLAG,0)<>2
                                            AND ISNULL(MARK,0) <> '取消' 
                                            {0}
                                            ORDER BY UNDERDEPTCODE,PLANSTDATE",
                                            strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>获取调整页面-调整基础表数据
        /// 
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetAdjustRecordByAdjustFormId(string strCondition)
        {
            // Returns the live adjustment records ('调整') of the adjustment form whose ID the
            // instance holds. The MARK filters here and in GetCancelRecordByAdjustFormId match the
            // ones UpdateYearInstTrainPlanEntity applies to its dtAdjust and dtCancel tables.
            string strSql = string.Format(@"SELECT *
                                            FROM EHR_INSTTRAINPLANADJUSTDT
                                            WHERE TRAINPLANADJUSTFORMID ='{0}'
                                            AND ISNULL(FLAG,0)<>2
                                            AND MARK = '调整'
                                            {1}
                                            ORDER BY UNDERDEPTCODE,PLANSTDATE",
                                            SqlSafe(YearInstTrainPlanFormId),
                                            strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>获取调整页面-取消基础表数据
        /// 
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetCancelRecordByAdjustFormId(string strCondition)
        {
            // Cancel-record counterpart of GetAdjustRecordByAdjustFormId; only the MARK literal
            // differs.
            string strSql = string.Format(@"SELECT * 
                                            FROM EHR_INSTTRAINPLANADJUSTDT  
                                            WHERE TRAINPLANADJUSTFORMID ='{0}'
                                            AND ISNULL(FLAG,0)<>2
                                            AND MARK = '取消'
                                            {1}
                                            ORDER BY UNDERDEPTCODE,PLANSTDATE",
                                            SqlSafe(YearInstTrainPlanFormId),
                                            strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>判断某一条记录是否取消过
        /// 
        /// </summary>
        /// <returns></returns>
        public int HasCanceled(string id)
        {
            // Searches live cancel records for the entity across every adjustment form, not only
            // the current one, so an entity cancelled on any form counts as cancelled.
            string strSql = string.Format(@"SELECT * FROM EHR_INSTTRAINPLANADJUSTDT
                                               WHERE YEARINSTTRAINPLANENTITYID='{0}'
                                               AND ISNULL(FLAG,0)<>2
                                               AND ISNULL(MARK,0) = '取消'",
                                                SqlSafe(id));
            // ExecuteScalar returns the first column of the first row, or null when no row
            // matches. Only whether a row was found matters; its value is not read.
            object objRows=AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, strSql);
            if (objRows != null)
            {
                // 0 means a live cancel record exists, and CancelRecordbyEntityId uses this result
                // to skip a second cancellation.
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>判断某一条记录是否调整过
        /// 
        /// </summary>
        /// <returns></returns>
        public int HasAdjusted(string id,string formId)
        {
            // Scoped to one entity within one adjustment form. Unlike HasCanceled, this query has
            // no FLAG filter, so a record with FLAG 2 still counts.
            string strSql = string.Format(@"SELECT * FROM EHR_INSTTRAINPLANADJUSTDT
                                               WHERE YEARINSTTRAINPLANENTITYID='{0}'
                                               AND TRAINPLANADJUSTFORMID = '{1}'
                                               AND ISNULL(MARK,0) = '调整'",
                                                SqlSafe(id), SqlSafe(formId));
            object objRows = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, strSql);
            if (objRows != null)
            {
                // 0 tells InsertAdjustRecord to remove the existing records for this entity and
                // form before it writes the new one.
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>判断该年内训计划是否已取消
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int HasCanceledInEntity(string id)
        {
            // Reads the MARK on the entity row itself. UpdateYearInstTrainPlanEntity sets that
            // MARK to '取消' when it applies a cancel record, whereas HasCanceled looks at the
            // cancel records, which exist before that step.
            string strSql = string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANENTITY
                                               WHERE YEARINSTTRAINPLANENTITYID='{0}'
                                               AND ISNULL(MARK,0) = '取消'",
                                                SqlSafe(id));
            // 0 means the entity is marked cancelled; 1 means it is not, or that no entity has
            // this ID.
            object objRows = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, strSql);
            if (objRows != null)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>获取年度内训计划明细数据
        /// 
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetYearInstTrainPlanEntityList(string strCondition)
        {
            // strCondition must be empty or start with AND. Cancelled entities are included here,
            // unlike in GetDetailListOfAdjustmentForm.
            string strSql = string.Format(@"SELECT *
                                            FROM EHR_YEARINSTTRAINPLANENTITY
                                            WHERE ISNULL(FLAG,0) <> 2
                                            {0}
                                            ORDER BY UNDERDEPTCODE,PLANSTDATE",
                                            strCondition);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>判断某一条记录是否提交过
        /// 
        /// </summary>
        /// <returns></returns>
        public int HasSubmit(string id)
        {
            // ISSUBMIT = 1 is set by SubmitExamineById and cleared by ExamineBackById and
            // BatchExamineBackByIds.
            string strSql = string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANENTITY
                                               WHERE YEARINSTTRAINPLANENTITYID='{0}'
                                               AND ISSUBMIT = 1",
                                                SqlSafe(id));
            // 0 when the entity is submitted, and 1 when it is not or the ID is unknown.
            object objRows = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, strSql);
            if (objRows != null)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>保存年度内训计划表
        /// 
        /// </summary>
        /// <param name="year"></param>
        /// <param name="globalTrans"></param>
        public void InsertYearInstTrainPlanDt(string year, DbTransaction globalTrans)
        {
            // Source rows are the department training request declarations of the given year,
            // whose year is escaped before it goes into the condition string.
            DeptTrainReqDeclare depttrainreqDeclare = new DeptTrainReqDeclare();
            DataTable dt = depttrainreqDeclare.GetDeptTrainReqDeclareDetail(string.Format(@"AND DT.YEAR='{0}'", SqlSafe(year)));
            // An empty table shaped like EHR_YEARINSTTRAINPLANDT. New rows are added to it, and
            // its DataSet and TableName are passed to UpdateDataSet, so the structure table must
            // sit in a DataSet.
            DataTable dtDetailStruct = CommonHelper.GetTableStruct("EHR_YEARINSTTRAINPLANDT");

            // One detail row is built per declaration row; an empty declaration result inserts
            // nothing.
            foreach (DataRow dr in dt.Rows)
            {

                DataRow dr1 = dtDetailStruct.NewRow();
                // Detail IDs are stored as upper-case GUID strings, while entity and adjustment
                // rows are given Guid values.
                dr1["YEARINSTTRAINPLANDTID"] = Guid.NewGuid().ToString().ToUpper();
                // Every generated row is attached to the form ID held on this instance, so it must
                // be set before the call.
                dr1["YEARINSTTRAINPLANFORMID"] = YearInstTrainPlanFormId;
                dr1["YEAR"] = dr["YEAR"];
                dr1["TrainMonth"] = dr["TrainMonth"];
                dr1["TRAINPROJECTNAME"] = dr["TRAINPROJECTNAME"];
                dr1["TRAINOBJECT"] = dr["TRAINOBJECT"];
                dr1["TRAININGFORM"] = dr["TRAININGFORM"];
                dr1["TRAININGTYPE"] = dr["TRAININGTYPE"];
                dr1["TraingPeoples"] = dr["TraingPeoples"];
                dr1["NUMBEROFTRAINING"] = dr["NUMBEROFTRAINING"];
                dr1["OneTraingDays"] = dr["OneTraingDays"];
                dr1["COSTESTIMATING"] = dr["COSTESTIMATING"];
                // Both the requesting and the undertaking department are filled from the declaring
                // department.
                dr1["ReqDeptID"] = dr["FILLDEPTID"];
                dr1["ReqDeptName"] = dr["FILLDEPTNAME"];
                dr1["UNDERDEPTID"] = dr["FILLDEPTID"];
                dr1["UNDERDEPTNAME"] = dr["FILLDEPTNAME"];  
                dr1["MEMO"] = dr["MEMO"];
                // Generated rows are always in-plan and live (FLAG 0), which is what the in-plan
                // read methods filter on.
                dr1["TYPE"] = "计划内";
                dr1["FLAG"] = 0;
                dtDetailStruct.Rows.Add(dr1);

            }
            /*开始保存数据，到此为止的任何错误，都不会对数据库产生影响*/
            try
            {
                // Written in the caller's transaction, so these inserts commit or roll back with
                // the rest of the caller's work.
                AppConfig.PortalDataBase.UpdateDataSet(dtDetailStruct.DataSet, "EHR_YEARINSTTRAINPLANDT", dtDetailStruct.TableName, globalTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 将年度内训计划表单数据转入年度内训计划详细表
        /// </summary>
        /// <param name="dt">年度内训计划详细表数据</param>
        /// <param name="globalTrans"></param>
        public void InsertYearInstTrainPlanEntity(DataTable dt,  DbTransaction globalTrans)
        {
            // Copies each given detail row into a new entity row. The entity keeps the source
            // detail ID in YEARINSTTRAINPLANDTID as its link back.
            DataTable dtDetailStruct = CommonHelper.GetTableStruct("EHR_YEARINSTTRAINPLANENTITY");

            // dt must carry every column read below, such as PERIOD, PLANSTDATE and UNDERTAKERID.
            // A missing column makes the DataRow indexer throw before anything is saved.
            foreach (DataRow dr in dt.Rows)
            {

                DataRow dr1 = dtDetailStruct.NewRow();
                dr1["YEARINSTTRAINPLANENTITYID"] = Guid.NewGuid();
                dr1["YEARINSTTRAINPLANDTID"] = dr["YEARINSTTRAINPLANDTID"];
                dr1["YEAR"] = dr["YEAR"];
                dr1["TRAINPROJECTNAME"] = dr["TRAINPROJECTNAME"];
                dr1["TRAINOBJECT"] = dr["TRAINOBJECT"];
                dr1["PERIOD"] = dr["PERIOD"];
                dr1["PLANSTDATE"] = dr["PLANSTDATE"];
                dr1["PLANENDDATE"] = dr["PLANENDDATE"];
                dr1["TRAININGCLASS"] = dr["TRAININGCLASS"];
                dr1["TRAININGLEVEL"] = dr["TRAININGLEVEL"];
                dr1["TRAINCONTENT"] = dr["TRAINCONTENT"];
                dr1["TRAININGCLASSHOUR"] = dr["TRAININGCLASSHOUR"];
                dr1["NUMBEROFTRAINING"] = dr["NUMBEROFTRAINING"];
                dr1["SOURCEOFTEACHERS"] = dr["SOURCEOFTEACHERS"];
                dr1["ASSESSMENT"] = dr["ASSESSMENT"];
                dr1["COSTESTIMATING"] = dr["COSTESTIMATING"];
                dr1["UNDERTAKERID"] = dr["UNDERTAKERID"];
                dr1["UNDERTAKERCODE"] = dr["UNDERTAKERCODE"];
                dr1["UNDERTAKERNAME"] = dr["UNDERTAKERNAME"];
                dr1["UNDERDEPTID"] = dr["UNDERDEPTID"];
                dr1["UNDERDEPTCODE"] = dr["UNDERDEPTCODE"];
                dr1["UNDERDEPTNAME"] = dr["UNDERDEPTNAME"];
                dr1["MEMO"] = dr["MEMO"];
                // TYPE and FLAG are copied rather than fixed, so unplanned or flagged source rows
                // keep those values in the entity table.
                dr1["TYPE"] = dr["TYPE"];
                dr1["FLAG"] = dr["FLAG"];
                dtDetailStruct.Rows.Add(dr1);

            }
            
            // All new entity rows are written in one call, within the caller's transaction.
            AppConfig.PortalDataBase.UpdateDataSet(dtDetailStruct.DataSet, "EHR_YEARINSTTRAINPLANENTITY", dtDetailStruct.TableName, globalTrans);
        }

        /// <summary>修改年度内训计划表详细信息
        /// 
        /// </summary>     
        /// <param name="dtTrainPlanEntity"></param>
        /// <param name="dtAdjust"></param>
        /// <param name="dtCancel"></param>
        /// <param name="adjustFormId"></param>
        public void UpdateYearInstTrainPlanEntity(DataTable dtTrainPlanEntity, DataTable dtAdjust, DataTable dtCancel, string adjustFormId,
                                               DbTransaction globalTrans)
        {
            // Applies one adjustment form to the loaded entity rows in place, then writes the
            // entity table back. Rows with no matching record keep their values.
            foreach (DataRow dr in dtTrainPlanEntity.Rows)
            {
                // The Select filter also checks adjustFormId and MARK, so dtAdjust can hold
                // records of other forms or cancel records without affecting the result.
                DataRow[] drs = dtAdjust.Select(string.Format(@"YEARINSTTRAINPLANENTITYID='{0}' AND TRAINPLANADJUSTFORMID='{1}' 
                                                                    AND MARK='调整'",
                                                                    dr["YEARINSTTRAINPLANENTITYID"], adjustFormId));
                // Only the first match is applied. InsertAdjustRecord deletes the earlier records
                // of an entity and form before it inserts a new one, so a pair normally has one
                // adjustment.
                if(drs.Length != 0)
                {
                    dr["TRAINPROJECTNAME"] = drs[0]["TRAINPROJECTNAME"];
                    dr["TRAINOBJECT"] = drs[0]["TRAINOBJECT"];
                    dr["PERIOD"] = drs[0]["PERIOD"];
                    dr["PLANSTDATE"] = drs[0]["PLANSTDATE"];
                    dr["PLANENDDATE"] = drs[0]["PLANENDDATE"];
                    dr["TRAININGCLASS"] = drs[0]["TRAININGCLASS"];
                    dr["TRAININGLEVEL"] = drs[0]["TRAININGLEVEL"];
                    dr["TRAINCONTENT"] = drs[0]["TRAINCONTENT"];
                    dr["TRAININGCLASSHOUR"] = drs[0]["TRAININGCLASSHOUR"];
                    dr["NUMBEROFTRAINING"] = drs[0]["NUMBEROFTRAINING"];
                    dr["SOURCEOFTEACHERS"] = drs[0]["SOURCEOFTEACHERS"];
                    dr["ASSESSMENT"] = drs[0]["ASSESSMENT"];
                    dr["COSTESTIMATING"] = drs[0]["COSTESTIMATING"];
                    dr["UNDERTAKERID"] = drs[0]["UNDERTAKERID"];
                    dr["UNDERTAKERCODE"] = drs[0]["UNDERTAKERCODE"];
                    dr["UNDERTAKERNAME"] = drs[0]["UNDERTAKERNAME"];
                    dr["UNDERDEPTID"] = drs[0]["UNDERDEPTID"];
                    dr["UNDERDEPTCODE"] = drs[0]["UNDERDEPTCODE"];
                    dr["UNDERDEPTNAME"] = drs[0]["UNDERDEPTNAME"];
                    // Besides the plan fields, the entity also takes the adjustment's content and
                    // reason and is marked '调整'.
                    dr["ADJUSTCONTENT"] = drs[0]["ADJUSTCONTENT"];
                    dr["ADJUSTREASON"] = drs[0]["ADJUSTREASON"];
                    dr["MEMO"] = drs[0]["MEMO"];
                    dr["MARK"] = "调整";
                }

                // Checked after the adjustment, so an entity with both an adjustment and a cancel
                // record on this form keeps the adjusted values but ends up marked '取消'.
                DataRow[] drsCancel = dtCancel.Select(string.Format(@"YEARINSTTRAINPLANENTITYID='{0}' AND TRAINPLANADJUSTFORMID='{1}' 
                                                                    AND MARK='取消'",
                                                                    dr["YEARINSTTRAINPLANENTITYID"], adjustFormId));                
                if (drsCancel.Length != 0)
                {
                    dr["MARK"] = "取消";
                }
            }
            // dtTrainPlanEntity must belong to a DataSet, because its DataSet and TableName decide
            // what is written back. The write runs in the caller's transaction.
            AppConfig.PortalDataBase.UpdateDataSet(dtTrainPlanEntity.DataSet, "EHR_YEARINSTTRAINPLANENTITY", dtTrainPlanEntity.TableName, globalTrans);
        }

        /// <summary>保存评审结果表
        /// 
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="globalTrans"></param>
        public void SaveMeetingResult(DataTable dt, DbTransaction globalTrans)
        {
            try
            {
                // Writes dt's DataSet back to EHR_YEARINSTTRAINPLANDT in the caller's transaction,
                // so dt must belong to a DataSet; the catch only rethrows.
                AppConfig.PortalDataBase.UpdateDataSet(dt.DataSet, "EHR_YEARINSTTRAINPLANDT", dt.TableName, globalTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Records an adjustment of one entity on one adjustment form, using the values in the edit
        /// controls under sourceControl, and replaces any record already stored for that pair.
        /// </summary>
        public void InsertAdjustRecord(Control sourceControl, string entityId, string adjustFormId, DbTransaction globalTrans)
        {
            // HasAdjusted returns 0 when an adjustment record for this entity and form already
            // exists.
            if (HasAdjusted(entityId,adjustFormId) == 0)
            {
                // The DELETE has no MARK filter, so before the new adjustment row is inserted it
                // removes every record of the entity on this form, cancel records included.
                string strSql = string.Format(@"DELETE FROM EHR_INSTTRAINPLANADJUSTDT
                                                       WHERE YEARINSTTRAINPLANENTITYID='{0}'
                                                       AND TRAINPLANADJUSTFORMID ='{1}'",
                                               SqlSafe(entityId), SqlSafe(adjustFormId));
                // Runs in the caller's transaction, so the delete and the insert below commit or
                // roll back together.
                AppConfig.PortalDataBase.ExecuteNonQuery(globalTrans, CommandType.Text, strSql);
            }

            DataTable dtAdjustTrainPlanStruct = CommonHelper.GetTableStruct("EHR_INSTTRAINPLANADJUSTDT");
            DataRow drAdjustTrainPlan = dtAdjustTrainPlanStruct.NewRow();
            // The new record gets a fresh Guid; it is linked to the entity and the adjustment form
            // only through the two ID columns below.
            drAdjustTrainPlan["INSTTRAINPLANADJUSTDTID"] = Guid.NewGuid();
            drAdjustTrainPlan["YEARINSTTRAINPLANENTITYID"] = entityId;
            drAdjustTrainPlan["TRAINPLANADJUSTFORMID"] = adjustFormId;


            // Each FindControl lookup must find a control of exactly the cast type. A missing
            // control gives null and a NullReferenceException, and a control of another type gives
            // an InvalidCastException; either stops the method before the insert.
            drAdjustTrainPlan["YEAR"] = ((TextBox)sourceControl.FindControl("tbYear")).Text;
            drAdjustTrainPlan["TRAINPROJECTNAME"] = ((TextBox)sourceControl.FindControl("tbTrainProName")).Text;
            drAdjustTrainPlan["TRAINOBJECT"] = ((TextBox)sourceControl.FindControl("tbTrainObject")).Text;
            drAdjustTrainPlan["PERIOD"] = ((TextBox)sourceControl.FindControl("tbPeriod")).Text;
            // The plan dates come from plain HTML inputs and are stored as the text entered, with
            // no parsing here.
            drAdjustTrainPlan["PLANSTDATE"] = ((HtmlInputText)sourceControl.FindControl("txtPlanStDate")).Value;
            drAdjustTrainPlan["PLANENDDATE"] = ((HtmlInputText)sourceControl.FindControl("txtPlanEndDate")).Value;
            // Drop-down fields store SelectedValue, which is an empty string when nothing is
            // selected.
            drAdjustTrainPlan["TRAININGCLASS"] =  ((DropDownList)sourceControl.FindControl("ddlTrainClass")).SelectedValue;
            drAdjustTrainPlan["TRAININGLEVEL"] =  ((DropDownList)sourceControl.FindControl("ddlTrainingLevel")).SelectedValue;
            drAdjustTrainPlan["TRAINCONTENT"] = ((TextBox)sourceControl.FindControl("tbTrainContent")).Text;
            drAdjustTrainPlan["TRAININGCLASSHOUR"] = ((TextBox)sourceControl.FindControl("tbTrainClassHour")).Text;
            drAdjustTrainPlan["NUMBEROFTRAINING"] = ((TextBox)sourceControl.FindControl("tbNumberOfTrain")).Text;
            drAdjustTrainPlan["SOURCEOFTEACHERS"] = ((TextBox)sourceControl.FindControl("tbSourceOfTeachers")).Text;
            drAdjustTrainPlan["ASSESSMENT"] = ((TextBox)sourceControl.FindControl("tbAssessment")).Text;
            drAdjustTrainPlan["COSTESTIMATING"] = ((TextBox)sourceControl.FindControl("tbCostEstimating")).Text;
            drAdjustTrainPlan["UNDERTAKERID"] = ((HtmlInputHidden)sourceControl.FindControl("hiUnderTakerId")).Value;
            drAdjustTrainPlan["UNDERTAKERCODE"] = ((HtmlInputHidden)sourceControl.FindControl("hiUnderTakerCode")).Value;
            // The undertaker name is read from the first child control of selUnderTaker, which
            // must be a hidden input.
            drAdjustTrainPlan["UNDERTAKERNAME"] = ((HtmlInputHidden)((WebControl)sourceControl.FindControl("selUnderTaker")).Controls[0]).Value;
            drAdjustTrainPlan["UNDERDEPTID"] = ((DropDownList)sourceControl.FindControl("ddlUnderDept")).SelectedValue;
            drAdjustTrainPlan["UNDERDEPTCODE"] = ((HtmlInputHidden)sourceControl.FindControl("hiUnderDeptCode")).Value;
            drAdjustTrainPlan["UNDERDEPTNAME"] = ((HtmlInputHidden)sourceControl.FindControl("hiUnderDeptName")).Value;
            // TYPE and FLAG come from hidden fields on the page, not from the stored entity row.
            drAdjustTrainPlan["TYPE"] = ((HtmlInputHidden)sourceControl.FindControl("hiType")).Value;
            drAdjustTrainPlan["MEMO"] = ((TextBox)sourceControl.FindControl("tbMemo")).Text;
            drAdjustTrainPlan["ADJUSTCONTENT"] = ((TextBox)sourceControl.FindControl("tbAdjustContent")).Text;
            drAdjustTrainPlan["ADJUSTREASON"] = ((TextBox)sourceControl.FindControl("tbAdjustReason")).Text;
            drAdjustTrainPlan["FLAG"] = ((HtmlInputHidden)sourceControl.FindControl("hiFlag")).Value;
            //将调整状态标示为“调整”
            drAdjustTrainPlan["MARK"] = "调整";


            dtAdjustTrainPlanStruct.Rows.Add(drAdjustTrainPlan);

            // The single new row is inserted within the caller's transaction.
            AppConfig.PortalDataBase.UpdateDataSet(dtAdjustTrainPlanStruct.DataSet, "EHR_INSTTRAINPLANADJUSTDT", dtAdjustTrainPlanStruct.TableName, globalTrans);
        }

        /// <summary>提交当前记录(修改年度内训表，设置ISSUBMIT = 1)
        /// 
        /// </summary>
        /// <param name="id"></param>
        public void SubmitExamineById(string id)
        {
            // Marks one entity as submitted. No transaction is passed, so the change takes effect
            // at once.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANENTITY
                                               SET ISSUBMIT = 1
                                               WHERE YEARINSTTRAINPLANENTITYID= '{0}'", SqlSafe(id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>评审通过当前记录(修改年度内训表,设置ISEXCUTE = 1)
        /// 
        /// </summary>
        /// <param name="id"></param>
        public void ExaminePassById(string id)
        {
            // Marks one entity as passed (ISEXCUTE = 1); ISSUBMIT is left as it is.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANENTITY
                                               SET ISEXCUTE = 1
                                               WHERE YEARINSTTRAINPLANENTITYID= '{0}'", SqlSafe(id));

            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>多条记录评审通过
        /// 
        /// </summary>
        /// <param name="ids"></param>
        public void BatchExaminePassByIds(List<string> ids)
        {
            // Builds a quoted, comma-separated ID list. Null or empty IDs are skipped, and each ID
            // is escaped by SqlSafe.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            foreach (string id in ids)
            {
                if (!String.IsNullOrEmpty(id))
                {
                    // For the ids "A", "", "B" the builder holds "'A','B',", and TrimEnd(',')
                    // below drops the last comma to give IN ('A','B').
                    sb.AppendFormat("'{0}'," , SqlSafe(id));
                }
            }

            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANENTITY
                                               SET ISEXCUTE = 1
                                               WHERE YEARINSTTRAINPLANENTITYID IN ({0})",
                                               sb.ToString().TrimEnd(','));

            // One UPDATE covers every listed ID.
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>评审退回当前记录
        /// 
        /// </summary>
        /// <param name="id"></param>
        public void ExamineBackById(string id)
        {
            // Two statements in one command clear both flags, returning the entity to the
            // unsubmitted, unpassed state; both use the same '{0}', so they target the same ID.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANENTITY
                                               SET ISSUBMIT = 0
                                               WHERE YEARINSTTRAINPLANENTITYID= '{0}';
                                               UPDATE EHR_YEARINSTTRAINPLANENTITY
                                               SET ISEXCUTE = 0
                                               WHERE YEARINSTTRAINPLANENTITYID = '{0}'", SqlSafe(id));

            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>多条记录评审退回
        /// 
        /// </summary>
        /// <param name="ids"></param>
        public void BatchExamineBackByIds(List<string> ids)
        {
            // Builds the ID list the same way as BatchExaminePassByIds: empty IDs are skipped and
            // the trailing comma is trimmed.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            foreach (string id in ids)
            {
                if (!String.IsNullOrEmpty(id))
                {
                    sb.AppendFormat("'{0}'," ,SqlSafe(id));
                }
            }
            // Both statements reuse the same IN list, so every listed entity has ISSUBMIT and
            // ISEXCUTE reset to 0.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANENTITY
                                               SET ISSUBMIT = 0
                                               WHERE YEARINSTTRAINPLANENTITYID IN ({0});
                                                UPDATE EHR_YEARINSTTRAINPLANENTITY
                                               SET ISEXCUTE = 0
                                               WHERE YEARINSTTRAINPLANENTITYID IN ({0})",
                                               sb.ToString().TrimEnd(','));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>根据年度内训计划表ID，进行年度内训计划明细表删除
        /// 
        /// </summary>
        /// <param name="globalTrans"></param>
        public void DeleteInstTrainPlanDetailByFormId(DbTransaction globalTrans)
        {
            // Soft-deletes every detail row of the instance's form by setting FLAG = 2. There is
            // no TYPE filter, so in-plan and unplanned rows of the form are both flagged.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANDT
                                               SET FLAG = 2
                                               WHERE YEARINSTTRAINPLANFORMID= '{0}'", SqlSafe(YearInstTrainPlanFormId));
            AppConfig.PortalDataBase.ExecuteNonQuery(globalTrans, CommandType.Text, strSql);
        }

        /// <summary>根据年度内训计划明细表ID，进行年度内训计划明细表删除
        /// 
        /// </summary>
        /// <param name="id"></param>
        public void DeleteInstTrainPlanDetailByDTId(string id)
        {
            // Soft-deletes one detail row by its own ID, with no transaction.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANDT
                                               SET FLAG = 2
                                               WHERE YEARINSTTRAINPLANDTID= '{0}'", SqlSafe(id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>根据年度内训计划表ID，进行年度内训计划明细表删除
        /// 
        /// </summary>
        /// <param name="globalTrans"></param>
        public void DeleteInstTrainUnplanDetailByFormId(DbTransaction globalTrans)
        {
            // Same statement as DeleteInstTrainPlanDetailByFormId, so it also flags every detail
            // row of the form, whatever its TYPE.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANDT
                                               SET FLAG = 2
                                               WHERE YEARINSTTRAINPLANFORMID= '{0}'", SqlSafe(YearInstTrainPlanFormId));
            AppConfig.PortalDataBase.ExecuteNonQuery(globalTrans, CommandType.Text, strSql);
        }

        /// <summary>根据年度内训计划明细表ID，进行年度内训计划明细表删除
        /// 
        /// </summary>
        /// <param name="id"></param>
        public void DeleteInstTrainUnplanDetailByDTId(string id)
        {
            // Same statement as DeleteInstTrainPlanDetailByDTId.
            string strSql = string.Format(@"UPDATE EHR_YEARINSTTRAINPLANDT
                                               SET FLAG = 2
                                               WHERE YEARINSTTRAINPLANDTID= '{0}'", SqlSafe(id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>根据调整单ID，进行调整记录表删除
        /// 
        /// </summary>
        /// <param name="adjustFormId"></param>
        /// <param name="globalTrans"></param>
        public void DeleteAdjustInstTrainPlanByFormId(string  adjustFormId, DbTransaction globalTrans)
        {
            // Soft-deletes every record of the adjustment form, adjustments and cancellations
            // alike. Entity rows already updated from them keep their values and MARK.
            string strSql = string.Format(@"UPDATE EHR_INSTTRAINPLANADJUSTDT
                                               SET FLAG = 2
                                               WHERE TRAINPLANADJUSTFORMID= '{0}';
                                               ", SqlSafe(adjustFormId));
            AppConfig.PortalDataBase.ExecuteNonQuery(globalTrans, CommandType.Text, strSql);

        }

        /// <summary>根据年度内训计划ID，进行年度内训计划取消
        /// 
        /// </summary>
        /// <param name="id"></param>
        public int CancelRecordbyEntityId(string id, string adjustFormId)
        {
            // If a live cancel record for this entity exists on any form, the method returns 0
            // here, so an entity gets at most one live cancel record this way.
            if (HasCanceled(id) == 0)
            {
                return 0;
            }
            // This query has no FLAG filter, so the entity is loaded even when its FLAG is 2. An
            // unknown ID gives no rows, nothing is inserted, and the method still returns 1.
            string strSql = string.Format(@"SELECT * FROM EHR_YEARINSTTRAINPLANENTITY
                                               WHERE YEARINSTTRAINPLANENTITYID='{0}'", SqlSafe(id));
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            DataTable dtCancelStruct = CommonHelper.GetTableStruct("EHR_INSTTRAINPLANADJUSTDT");
            // The entity's current values are copied into the cancel record, so the record shows
            // the plan as it stood when it was cancelled.
            foreach (DataRow dr in dt.Rows)
            {
                DataRow drCancel = dtCancelStruct.NewRow();
                drCancel["INSTTRAINPLANADJUSTDTID"] = Guid.NewGuid();
                drCancel["YEARINSTTRAINPLANENTITYID"] = dr["YEARINSTTRAINPLANENTITYID"];
                // The record belongs to the adjustment form passed in, which is how
                // GetCancelRecordByAdjustFormId and UpdateYearInstTrainPlanEntity find it.
                drCancel["TRAINPLANADJUSTFORMID"] = adjustFormId;
                drCancel["YEAR"] = dr["YEAR"];
                drCancel["TRAINPROJECTNAME"] = dr["TRAINPROJECTNAME"];
                drCancel["TRAINOBJECT"] = dr["TRAINOBJECT"];
                drCancel["PERIOD"] = dr["PERIOD"];
                drCancel["PLANSTDATE"] = dr["PLANSTDATE"];
                drCancel["PLANENDDATE"] = dr["PLANENDDATE"];
                drCancel["TRAININGCLASS"] = dr["TRAININGCLASS"];
                drCancel["TRAININGLEVEL"] = dr["TRAININGLEVEL"];
                drCancel["TRAINCONTENT"] = dr["TRAINCONTENT"];
                drCancel["TRAININGCLASSHOUR"] = dr["TRAININGCLASSHOUR"];
                drCancel["NUMBEROFTRAINING"] = dr["NUMBEROFTRAINING"];
                drCancel["SOURCEOFTEACHERS"] = dr["SOURCEOFTEACHERS"];
                drCancel["ASSESSMENT"] = dr["ASSESSMENT"];
                drCancel["COSTESTIMATING"] = dr["COSTESTIMATING"];
                drCancel["UNDERTAKERID"] = dr["UNDERTAKERID"];
                drCancel["UNDERTAKERCODE"] = dr["UNDERTAKERCODE"];
                drCancel["UNDERTAKERNAME"] = dr["UNDERTAKERNAME"];
                drCancel["UNDERDEPTID"] = dr["UNDERDEPTID"];
                drCancel["UNDERDEPTCODE"] = dr["UNDERDEPTCODE"];
                drCancel["UNDERDEPTNAME"] = dr["UNDERDEPTNAME"];
                drCancel["TYPE"] = dr["TYPE"];
                drCancel["MEMO"] = dr["MEMO"];
                drCancel["ADJUSTCONTENT"] = dr["ADJUSTCONTENT"];
                drCancel["ADJUSTREASON"] = dr["ADJUSTREASON"];
                drCancel["FLAG"] = dr["FLAG"];
                drCancel["MARK"] = "取消";

                dtCancelStruct.Rows.Add(drCancel);
            }

            // No transaction is passed here, so this insert commits on its own.
            AppConfig.PortalDataBase.UpdateDataSet(dtCancelStruct.DataSet, "EHR_INSTTRAINPLANADJUSTDT", dtCancelStruct.TableName);
            // 1 means the cancellation was recorded, or that there was nothing to record for an
            // unknown ID; 0 (above) means the entity was already cancelled.
            return 1;
        }

        /// <summary>转义SQL字符串字面量中的单引号
        /// 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlSafe(string value)
        {
            // Doubles single quotes so a value stays inside its '...' literal; for example a'b
            // becomes a''b. Null is returned as null, which string.Format then prints as empty
            // text.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
