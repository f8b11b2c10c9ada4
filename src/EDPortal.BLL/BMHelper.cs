/*
 * Static helpers for a portal's budget and workflow screens. Each method builds SQL text by string
 * formatting, runs it against the portal, BmKPMSSDB or DicpDB database through Enterprise Library
 * Database objects, and returns a DataTable, DataSet or single value. The budget listing
 * GetBudProDSByAppCode gets its extra filter from InitCondition, which embeds the query text
 * returned by GetFirLevProIDByAppCode and GetBudProIDsByParam as IN subqueries. The to-do lists
 * choose their SQL by the dialect that SqlDialectFactory reports and bind the user id as a
 * parameter. RunBudProVal and RollBackBudProVal change the confirmation flag on execution sheet
 * rows, call UpdateParentSum for each changed row to move its amount up the project tree, and then
 * save the sheet rows.
 */
using EDPortal.BLL.GENERAL;
using Belbeto.Organization.Standard;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.SqlDialect;
using Belbeto.XPDL;
using System;
using System.Data;
using System.Data.Common;
using System.Text;
namespace EDPortal.BLL
{
	/// <summary>
	/// All members are static, so the class holds no state of its own between calls.
	/// </summary>
	public class BMHelper : BaseModule
	{
        
        /// <summary>
        /// The condition is appended verbatim after InUse=1, so it must be empty or start with AND.
        /// The table is named through the BmKPMSSDBCatlog catalog plus .DBO, while the query runs
        /// on the portal database, so it reads across databases.
        /// </summary>
        public static DataTable GetParamCostItemsByCon(string condition)//获得
        {
            string strSql = string.Format(@"
                           SELECT ParamCostItemsID,ParamCostItemsName,ParentCostItemsID,InUse  FROM {0}.DBO.ParamCostItems WHERE InUse=1 {1}"
                           , DatabaseExtend.BmKPMSSDBCatlog, condition);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }
        /// <summary>
        /// Matches the exact name among active items only; no match gives an empty table. Quotes in
        /// the name are doubled first, so a'b is searched as 'a''b'.
        /// </summary>
        public static DataTable GetParamCostItemsByName(string costName)//获得
        {            
            return GetParamCostItemsByCon(string.Format(" AND ParamCostItemsName='{0}'", EscapeSqlText(costName)));
        }
        /// <summary>
        /// year and month are pasted into the SQL as text: month picks the monthly columns, so
        /// month 3 reads M3 and ME3. deptCode must already be a comma list of quoted codes, since
        /// it goes straight into IN(...). The last three filters come from InitCondition.
        /// </summary>
        public static DataSet GetBudProDSByAppCode(string appCode, string year, string month, string deptCode, string para1, string para2, string para3,string budProCodeOrName)
        {
            DataSet ds = new DataSet();
            string condition1 = string.Empty;
            // This text fills slot {5} of the select list. In this default form, a row that has
            // ParamBizTable set is always flagged as a summary row ('1').
            string IsAddLower = @" CASE WHEN USV1.CurrentRecordType=2 AND USV1.IsAddLower=1 THEN '1' WHEN USV1.CurrentRecordType=2 THEN '0' WHEN USV1.ParamBizTable IS NOT NULL THEN '1' WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.IsAddLower ELSE USV1.IsAddLower END AS IsAddLower,";
            // For appCode 97 the outer query keeps only rows whose ParentExeID is null, and the
            // IsAddLower expression drops the ParamBizTable branch.
            if (appCode=="97")
            {
                 condition1 = " AND ParentExeID IS NULL";
                 IsAddLower = @" CASE WHEN USV1.CurrentRecordType=2 AND USV1.IsAddLower=1 THEN '1' WHEN USV1.CurrentRecordType=2 THEN '0'  WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.IsAddLower ELSE USV1.IsAddLower END AS IsAddLower,";
            }
            // USV1 is each execution row of the year. USV2 is a type-2 child of it in the
            // requested departments, and USV3 is its parent. Each CASE takes USV3 for type-3 rows,
            // USV2 when such a child exists, and USV1 otherwise. When USV1.IsAddLower=1, the
            // amounts are summed over the non-summary rows that share its first-level project and
            // business department. NotExeY is Y minus YE: Y 100 and YE 30 give 70.
            // ConditionForDept is a plain marker that is replaced after formatting.
            string strSql = string.Format(@"SELECT BudgetProjectExecuteEntityID id,ISNULL(BusinessDeptName,'')+ISNULL(BudgetProjectCode,'') name,BudgetProjectName,*,'{0}' Year,'{1}' Month  FROM (
                                                SELECT DISTINCT
                                                    CASE WHEN USV1.CurrentRecordType=2 AND USV1.IsAddLower=1 THEN NULL WHEN USV1.CurrentRecordType=1 THEN USV1.BudgetProjectExecuteEntityID WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.BudgetProjectExecuteEntityID ELSE USV1.BudgetProjectExecuteEntityID END AS BudgetProjectExecuteEntityID,
                                                 
                                                    CASE WHEN USV1.CurrentRecordType=2 AND USV1.IsAddLower=1 THEN NULL WHEN USV1.CurrentRecordType=1 THEN USV1.ParentExeID WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.ParentExeID ELSE USV1.ParentExeID END AS ParentExeID,
                                                    CASE WHEN USV1.CurrentRecordType=3 THEN USV3.BudgetProjectID WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.BudgetProjectID ELSE USV1.BudgetProjectID END AS BudgetProjectID,
                                                    CASE WHEN USV1.CurrentRecordType=3 THEN USV3.BudgetProjectCode+case when ISNULL(USVBiz.BizCode,'')='' then '' else '(' end+ISNULL(USVBiz.BizCode,'')+case when ISNULL(USVBiz.BizCode,'')='' then '' else ')' end WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.BudgetProjectCode ELSE USV1.BudgetProjectCode END AS BudgetProjectCode,
                                                    CASE WHEN USV1.CurrentRecordType=3 THEN USV3.BudgetProjectName+'('+ISNULL(USVBiz.BizName,'')+')' WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.BudgetProjectName ELSE USV1.BudgetProjectName END AS BudgetProjectName,
                                                    CASE WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.BusinessDeptID ELSE USV1.BusinessDeptID END AS BusinessDeptID,
                                                    CASE WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.BusinessDeptCode ELSE USV1.BusinessDeptCode END AS BusinessDeptCode,
                                                    CASE WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.BusinessDeptName ELSE USV1.BusinessDeptName END AS BusinessDeptName,
                                                    CASE WHEN USV1.CurrentRecordType=2 AND USV1.IsAddLower=1 THEN NULL WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.PrepareDeptID ELSE USV1.PrepareDeptID END AS PrepareDeptID,
                                                    CASE WHEN USV1.CurrentRecordType=2 AND USV1.IsAddLower=1 THEN NULL WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.PrepareDeptCode ELSE USV1.PrepareDeptCode END AS PrepareDeptCode,
                                                    CASE WHEN USV1.CurrentRecordType=2 AND USV1.IsAddLower=1 THEN NULL WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN USV2.PrepareDeptName ELSE USV1.PrepareDeptName END AS PrepareDeptName,
                                                    CASE WHEN USV1.IsAddLower=1 THEN (SELECT SUM(ISNULL(TEMP.Y,0)) FROM USV_BudgetProjectExe TEMP WHERE TEMP.FirstLevelBudgetProjectID=USV1.FirstLevelBudgetProjectID AND TEMP.BusinessDeptID=USV1.BusinessDeptID AND TEMP.IsAddLower=0 AND TEMP.FillInYear={0}) WHEN USV1.CurrentRecordType=1 THEN ISNULL(USV1.Y,0) WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN ISNULL(USV2.Y,0) ELSE ISNULL(USV1.Y,0) END AS Y,
                                                    CASE WHEN USV1.IsAddLower=1 THEN (SELECT SUM(ISNULL(TEMP.YE,0)) FROM USV_BudgetProjectExe TEMP WHERE TEMP.FirstLevelBudgetProjectID=USV1.FirstLevelBudgetProjectID AND TEMP.BusinessDeptID=USV1.BusinessDeptID AND TEMP.IsAddLower=0 AND TEMP.FillInYear={0}) WHEN USV1.CurrentRecordType=1 THEN ISNULL(USV1.YE,0) WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN ISNULL(USV2.YE,0) ELSE ISNULL(USV1.YE,0) END AS YE,
                                                    CASE WHEN USV1.IsAddLower=1 THEN (SELECT SUM(ISNULL(TEMP.Y,0)-ISNULL(TEMP.YE,0)) FROM USV_BudgetProjectExe TEMP WHERE TEMP.FirstLevelBudgetProjectID=USV1.FirstLevelBudgetProjectID AND TEMP.BusinessDeptID=USV1.BusinessDeptID AND TEMP.IsAddLower=0 AND TEMP.FillInYear={0}) WHEN USV1.CurrentRecordType=1 THEN (ISNULL(USV1.Y,0)-ISNULL(USV1.YE,0)) WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN (ISNULL(USV2.Y,0)-ISNULL(USV2.YE,0)) ELSE (ISNULL(USV1.Y,0)-ISNULL(USV1.YE,0)) END AS NotExeY,
                                                    CASE WHEN USV1.IsAddLower=1 THEN (SELECT SUM(ISNULL(TEMP.M{1},0)) FROM USV_BudgetProjectExe TEMP WHERE TEMP.FirstLevelBudgetProjectID=USV1.FirstLevelBudgetProjectID AND TEMP.BusinessDeptID=USV1.BusinessDeptID AND TEMP.IsAddLower=0 AND TEMP.FillInYear={0}) WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN ISNULL(USV2.M{1},0) ELSE ISNULL(USV1.M{1},0) END AS M,
                                                    CASE WHEN USV1.IsAddLower=1 THEN (SELECT SUM(ISNULL(TEMP.ME{1},0)) FROM USV_BudgetProjectExe TEMP WHERE TEMP.FirstLevelBudgetProjectID=USV1.FirstLevelBudgetProjectID AND TEMP.BusinessDeptID=USV1.BusinessDeptID AND TEMP.IsAddLower=0 AND TEMP.FillInYear={0}) WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN ISNULL(USV2.ME{1},0) ELSE ISNULL(USV1.ME{1},0) END AS ME,
                                                    CASE WHEN USV1.IsAddLower=1 THEN (SELECT SUM(ISNULL(TEMP.M{1},0)-ISNULL(TEMP.ME{1},0)) FROM USV_BudgetProjectExe TEMP WHERE TEMP.FirstLevelBudgetProjectID=USV1.FirstLevelBudgetProjectID AND TEMP.BusinessDeptID=USV1.BusinessDeptID AND TEMP.IsAddLower=0 AND TEMP.FillInYear={0})  WHEN USV2.BudgetProjectExecuteEntityID IS NOT NULL THEN (ISNULL(USV2.M{1},0)-ISNULL(USV2.ME{1},0)) ELSE (ISNULL(USV1.M{1},0)-ISNULL(USV1.ME{1},0)) END AS NotExeM,
                                                    {5}
                                                    CASE WHEN USV1.CurrentRecordType=3 THEN USV3.FirstLevelBudgetProjectID ELSE USV1.FirstLevelBudgetProjectID END AS FirstLevelBudgetProjectID,
                                                    CASE WHEN USV1.CurrentRecordType=3 THEN USV3.ParamCostItemsID ELSE USV1.ParamCostItemsID END AS ParamCostItemsID,
                                                    CASE WHEN USV1.CurrentRecordType=3 THEN PCI3.ParamCostItemsName ELSE PCI1.ParamCostItemsName END AS ParamCostItemsName,
                                                    USV1.CurrentRecordType,USV1.ProjectLevel
                                                FROM USV_BudgetProjectExe USV1
                                                LEFT JOIN USV_BudgetProjectExe USV2 ON USV2.ParentExeID IS NOT NULL AND USV1.BudgetProjectExecuteEntityID=USV2.ParentExeID AND USV2.CurrentRecordType=2 AND USV2.BusinessDeptCode IN({2})
                                                LEFT JOIN USV_BizTablesView USVBiz ON USV1.BudgetProjectInfoID=USVBiz.BizID
                                                LEFT JOIN USV_BudgetProjectExe USV3 ON USV1.ParentExeID=USV3.BudgetProjectExecuteEntityID                                                
                                                LEFT JOIN ParamCostItems PCI1 ON PCI1.ParamCostItemsID=USV1.ParamCostItemsID
                                                LEFT JOIN ParamCostItems PCI3 ON PCI3.ParamCostItemsID=USV3.ParamCostItemsID
                                                WHERE USV1.FillInYear={0} AND USV1.BusinessDeptID IS NOT NULL ) NewTB
                                         WHERE 1=1 ConditionForDept {3} {4}
                                        ORDER BY NewTB.BusinessDeptCode,NewTB.BudgetProjectCode,NewTB.IsAddLower DESC",
                                            year, month, deptCode, InitCondition(appCode, para1, para2, para3, budProCodeOrName), condition1, IsAddLower);
            // A deptCode of just two quotes means no department was chosen, so the outer filter is
            // removed and every department is listed. Any other value keeps only rows whose
            // BusinessDeptCode is in the list.
            if (deptCode == "''")
            {
                strSql = strSql.Replace("ConditionForDept", "");
            }
            else
            {
                strSql = strSql.Replace("ConditionForDept", string.Format("AND NewTB.BusinessDeptCode IN ({0})", deptCode));
            }
            return DatabaseExtend.BmKPMSSDB.ExecuteDataSet(CommandType.Text, strSql);
        }
       
        #region   云审待办文件
        /// <summary>
        /// Lists open activities (process status 1 or 2, activity status 1) addressed to the user,
        /// together with those of users whose consign records name this user and are in force
        /// today. Slot {0} is the dialect's parameter marker, bound to userId below. The rows
        /// returned are the ones numbered start to end in the sort order.
        /// </summary>
        public static DataTable GetYSToDoList(int start, int end, string userId, string filter, string sort, Database db)
        {
            string sqlText = @"WITH TEMPCON AS
                        (
                        SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
                        ),
                        TEMP AS
                        (
                        SELECT W.PROCESSSTATUS,W.PROCESSINSTANCEID,W.PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,W.PROCESSINSTANCENAME,W.PROCESSNAME,W.CREATORORGANIZATIONNAME,W.CREATORNAME,
                        P.ALERTTIMES,P.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.RECEIVEDATETIME,P.READDATETIME,P.PARTID,P.PARTNAME,W.PACKAGENAME,W.PROCESSID,W.BUSINESSID
                        FROM PROCESSACTIVITYINSTANCE P,WORKFLOWPROCESSINSTANCE W WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
                        AND P.ACTIVITYSTATUS=1 
                        )
                        SELECT * FROM (SELECT {2}* FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0}
                        UNION 
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                        ) TEMPUNION) TEMPRUNUMUNIU WHERE 1=1 {3}";
            // With no sort given, the newest received items come first. The same ORDER BY text is
            // also used inside ROW_NUMBER, so numbering and output order agree.
            if (string.IsNullOrEmpty(sort))
            {
                sort = " ORDER BY RECEIVEDATETIME DESC";
            }

            // SQL Server and DB2 number the rows with ROW_NUMBER under the alias ROWNUM and test
            // the consign dates with DATEDIFF. Oracle leaves slot {2} empty and filters on its own
            // ROWNUM pseudo column, comparing against trunc(SYSDATE).
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.DB2 || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                sqlText = string.Format(sqlText, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0"
                    , " ROW_NUMBER() Over(" + sort + ") as 'ROWNUM'," //DB2使用ROW_NUMBER() OVER
                    , "AND ROWNUM>=" + start + "AND ROWNUM<=" + end);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                sqlText = string.Format(sqlText, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE"
                    , string.Empty//Oracle使用rownum
                    , "AND ROWNUM>=" + start + "AND ROWNUM<=" + end);
            }
            // filter is appended after the paging condition and before the sort, so it must begin
            // with AND or OR.
            if (!string.IsNullOrEmpty(filter))
            {
                sqlText = sqlText + filter;
            }
            sqlText = sqlText + sort;

            DbCommand cmdGi;

            cmdGi = db.GetSqlStringCommand(sqlText);
            // The parameter name is the dialect's marker itself, the same text that was put into
            // slot {0}.
            db.AddInParameter(cmdGi, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId);
            // Any exception gives an empty table, so a failed query looks the same as having no
            // items, and GetYSToDoItemsNum then reports 0.
            try
            {
                return DataBaseExtend.ExecuteScopeDataSet(db, cmdGi).Tables[0];
            }
            catch (Exception ex)
            {
                return new DataTable();
            }
        }

        /// <summary>
        /// consign selects the set of items: WaiTuo gives the user's own items whose form appears
        /// in the user's active consign records; ZhuanBan gives items of users who consigned to
        /// this user; ZhuanJian gives own items without such a consign record; any other value
        /// gives the union of own and consigned-in items. This variant also returns
        /// CreatorOrganizationId.
        /// </summary>
        public static DataTable GetYSToDoList(int start, int end, string userId, string filter, string sort, Database db, string consign)
        {
            string sqlText = @"WITH TEMPCON AS
                        (
                        SELECT USERID,FORMID FROM ACTIVITYWORKCONSIGN WHERE CONSIGNUSERID={0} AND {1}
                        ),
                        TEMP AS
                        (
                        SELECT W.PROCESSSTATUS,W.PROCESSINSTANCEID,W.PRIORITYLEVEL,W.SECRETLEVEL,W.FORMID,W.PROCESSINSTANCENAME,W.PROCESSNAME,W.CREATORORGANIZATIONNAME,W.CREATORNAME,
                        P.ALERTTIMES,P.ACTIVITYNAME,P.ACTIVITYINSTANCEID,P.RECEIVEDATETIME,P.READDATETIME,P.PARTID,P.PARTNAME,W.PACKAGENAME,W.PROCESSID,W.BUSINESSID,CreatorOrganizationId
                        FROM PROCESSACTIVITYINSTANCE P,WORKFLOWPROCESSINSTANCE W WHERE P.PROCESSINSTANCEID=W.PROCESSINSTANCEID AND W.PROCESSSTATUS IN (1,2)
                        AND P.ACTIVITYSTATUS=1 
                        )
  ";
            // consign is compared with the enum's integer written as a string, so it must be
            // passed in that numeric form.
            if (consign == ((int)ConsignType.WaiTuo).ToString())
            {
                sqlText += @"SELECT {2} * FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0} AND FORMID IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1})
                        ) TEMPUNION WHERE 1=1 {3}";
            }
            else if (consign == ((int)ConsignType.ZhuanBan).ToString())
            {
                sqlText += @"SELECT {2} * FROM (
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                        ) TEMPUNION WHERE 1=1 {3}";
            }
            else if (consign == ((int)ConsignType.ZhuanJian).ToString())
            {
                sqlText += @"SELECT {2} * FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0} AND FORMID NOT IN (SELECT FORMID FROM ACTIVITYWORKCONSIGN WHERE USERID={0} AND {1})
                        ) TEMPUNION WHERE 1=1 {3}";
            }
            else//默认为待办
            {
                sqlText += @"SELECT {2} * FROM (
                        SELECT * FROM TEMP WHERE  PARTID={0}
                        UNION 
                        SELECT TEMP.* FROM TEMP JOIN TEMPCON ON TEMP.PARTID=TEMPCON.USERID AND TEMP.FORMID=TEMPCON.FORMID 
                        ) TEMPUNION WHERE 1=1 {3}";
            }
            if (string.IsNullOrEmpty(sort))
            {
                sort = " ORDER BY RECEIVEDATETIME DESC";
            }

            // Here the database returns only the first end rows, using TOP on SQL Server and DB2
            // or ROWNUM<=end on Oracle. The rows before start are dropped in memory after the
            // query.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.DB2 || SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                sqlText = string.Format(sqlText, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "DATEDIFF(D,STARTDATE,GETDATE())>=0 AND DATEDIFF(D,ENDDATE,GETDATE())<=0"
                    , "TOP " + end //DB2使用Top
                    , string.Empty);
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                sqlText = string.Format(sqlText, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, "trunc(SYSDATE)>=STARTDATE  AND trunc(SYSDATE)<=ENDDATE"
                    , string.Empty//Oracle使用rownum
                    , "AND ROWNUM<=" + end);
            }
            if (!string.IsNullOrEmpty(filter))
            {
                sqlText = sqlText + filter;
            }
            sqlText = sqlText + sort;

            DbCommand cmdGi;

            cmdGi = db.GetSqlStringCommand(sqlText);
            db.AddInParameter(cmdGi, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, userId);
            try
            {
                DataTable dt = DataBaseExtend.ExecuteScopeDataSet(db, cmdGi).Tables[0];
                // With start 10 and end 20, SQL Server fetches 20 rows and removes 10, leaving
                // rows 11 to 20. Oracle removes start-1, that is 9, leaving rows 10 to 20. The
                // loop stops early if the table runs out of rows.
                int skip = SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle ? start - 1 : start;
                for (int i = 0; i < skip && dt.Rows.Count > 0; i++)
                {
                    dt.Rows.RemoveAt(0);
                }
                return dt;
            }
            catch (Exception ex)
            {
                return new DataTable();
            }
        }

        /// <summary>
        /// Counts through the first overload with rows 0 to 1000 and no sort, so at most 1000 items
        /// are counted. A query failure counts as 0.
        /// </summary>
        public static int GetYSToDoItemsNum(string userId, string filter, Database db)
        {
            DataTable dt = GetYSToDoList(0, 1000, userId, filter, string.Empty, db);
            return dt.Rows.Count;
        }
        #endregion

        /// <summary>
        /// 获得OA待办数据列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetOldToDoList(int appCode, int top, string userId,string condition)
        {
            // Reads DicpDB work items that are received but unfinished, or are unread '传阅' items.
            // Items with task_stat 7 or flow_tag 7 are left out. top caps the rows returned,
            // appCode -1 means all applications, and condition is appended raw.
            string strSql = "";
            DataTable consignUserTable = new DataTable();
            // If the delegation lookup throws, the table stays empty and only the user's own items
            // are listed.
            try
            {
                consignUserTable = GetDicpConsigners(userId);//获得被委托人列表
            }
            catch { }
            strSql = @"select Top {0} a.app_code,a.Task_ID,a.proc_id,b.proc_name,a.read_time,a.rece_time,
							b.impo_Level,b.Creator_Name,a.Part_Id,a.Part_Name,a.part_deptName,a.part_deptid,
							a.Current_Acti
							,b.Creator_DeptName,a.Finish_Time,a.Assignee_ID,a.Assignee_Name,
							b.Secret,b.Start_Time,c.app_name,b.End_Time,b.Data_Locator,c.APP_Type
							from wf_work_items as a join wf_proc_inst as b
							on a.proc_id=b.proc_id left outer join app_dict c on a.app_code=c.app_code						
							where ((a.finish_time is null and a.rece_time is not null) OR (a.Current_Acti='传阅' AND a.Read_Time IS NULL and a.rece_time is not null)) and a.task_stat<>7  and b.flow_tag<>7
							and a.part_id='{1}'";
            strSql = string.Format(strSql, top, EscapeSqlText(userId));
            // Each delegation row whose Start_Time to End_Time range covers the current time adds
            // an OR clause for that row's UserId within its APP_CODE. With two rows of which only
            // one is active, exactly one clause is added. If none are active, strForApp is empty
            // and the query covers the user alone.
            if (consignUserTable.Rows.Count > 0)//替跟人判断条件是：当流程的开始时间至流程的结束时间范围内则显示
            {
                string strForApp = "";
                foreach (DataRow dr in consignUserTable.Rows)
                {
                    DateTime StartTime = Convert.ToDateTime(dr["Start_Time"]);
                    DateTime EndTime = Convert.ToDateTime(dr["End_Time"]);
                    if (DateTime.Now >= StartTime && DateTime.Now <= EndTime)
                    {
                        strForApp += string.Format(" OR (a.Part_ID='{0}' And a.App_Code={1})", dr["UserId"], dr["APP_CODE"]);
                    }
                }
                strSql = @"select Top {0} a.app_code,a.Task_ID,a.proc_id,b.proc_name,a.read_time,a.rece_time,
							b.impo_Level,b.Creator_Name,a.Part_Id,a.Part_Name,a.part_deptName,a.part_deptid,
							a.Current_Acti
							,b.Creator_DeptName,a.Finish_Time,a.Assignee_ID,a.Assignee_Name,
							b.Secret,b.Start_Time,c.app_name,b.End_Time,b.Data_Locator,c.APP_Type
							from wf_work_items as a join wf_proc_inst as b
							on a.proc_id=b.proc_id left outer join app_dict c on a.app_code=c.app_code						
						where ((a.finish_time is null and a.rece_time is not null) OR (a.Current_Acti='传阅' AND a.Read_Time IS NULL and a.rece_time is not null)) and a.task_stat<>7 and b.flow_tag<>7 and (a.part_id='{1}' {2} )";
                strSql = string.Format(strSql, top, EscapeSqlText(userId), strForApp);//批量委托设置
            }
            else
            {
                strSql = @"select Top {0} a.app_code,a.Task_ID,a.proc_id,b.proc_name,a.read_time,a.rece_time,
							b.impo_Level,b.Creator_Name,a.Part_Id,a.Part_Name,a.part_deptName,a.part_deptid,
							a.Current_Acti
							,b.Creator_DeptName,a.Finish_Time,a.Assignee_ID,a.Assignee_Name,
							b.Secret,b.Start_Time,c.app_name,b.End_Time,b.Data_Locator,c.APP_Type
							from wf_work_items as a join wf_proc_inst as b
							on a.proc_id=b.proc_id left outer join app_dict c on a.app_code=c.app_code						
							where ((a.finish_time is null and a.rece_time is not null) OR (a.Current_Acti='传阅' AND a.Read_Time IS NULL and a.rece_time is not null)) and a.task_stat<>7  and b.flow_tag<>7
							and a.part_id='{1}'";
                strSql = string.Format(strSql, top, EscapeSqlText(userId));
            }
            if (appCode != -1)
            {
                // App_Code is compared as a number, so it has no quotes.
                strSql += string.Format(" And a.App_Code={0}", appCode);
            }
            if (condition != "")
            {
                strSql += condition;
            }

            // The ORDER BY is added last, after any condition text, so condition must not contain
            // its own ORDER BY.
            strSql += " order by Impo_Level desc,Rece_Time desc";
            DbCommand cmdGi = DatabaseExtend.DicpDB.GetSqlStringCommand(strSql);
            // On any exception an empty table is returned.
            try
            {
                return DatabaseExtend.DicpDB.ExecuteDataSet(cmdGi).Tables[0];
            }
            catch (Exception ex)
            {
                return new DataTable();
            }
        }

        /// <summary>
        /// 获得OA旧系统“合伙人服务管理”模块面板控件-2的待办项目数量据
        /// </summary>
        /// <returns></returns>
        public static int GetOldToDoItemsNum(string userId, string condition)
        {
            // Counts across all applications (appCode -1), capped at 1000 rows by the TOP value.
            return GetOldToDoList(-1, 1000, userId, condition).Rows.Count;
        }

        /// <summary>
        /// 获得人员被授权人列表
        /// </summary>
        /// <param name="useriId"></param>
        /// <returns></returns>
        public static DataTable GetDicpConsigners(string useriId)
        {
            // FormatSql turns {0} into the dialect's marker for a parameter named useriId, which
            // is bound below. The rows are delegations in which the user is the agent;
            // GetOldToDoList reads their Start_Time, End_Time, UserId and APP_CODE.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM Org_Delegates WHERE Agent_ID={0}", "useriId");
            using (DbConnection con = DatabaseExtend.DicpDB.CreateConnection())
            {
                con.Open();
                DbCommand command = DatabaseExtend.DicpDB.GetSqlStringCommand(strSql);
                DatabaseExtend.DicpDB.AddInParameter(command, "useriId", DbType.String, useriId);
                DataTable dt = DatabaseExtend.DicpDB.ExecuteDataSet(command).Tables[0];
                return dt;
            }
        }

        /// <summary>
        /// Returns AND fragments aimed at the outer NewTB alias of the budget query. With an
        /// appCode, each helper returns either empty text or its own SELECT, and that SELECT
        /// becomes the body of an IN list, so the database evaluates it as a subquery.
        /// </summary>
        protected static string InitCondition(string appCode, string para1, string para2, string para3,string budProCodeOrName)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(appCode))
            {
                string FirstLevelBudgetProjectID = GetFirLevProIDByAppCode(appCode);
                if (FirstLevelBudgetProjectID != "")
                {
                    sb.Append(string.Format(" AND NewTB.FirstLevelBudgetProjectID IN ({0})", FirstLevelBudgetProjectID));
                }
                string BudgetProjectIDs = GetBudProIDsByParam(appCode, para1, para2, para3);
                if (BudgetProjectIDs != "")
                {
                    sb.Append(string.Format(" AND NewTB.BudgetProjectID IN ({0})", BudgetProjectIDs));
                }
            }

            if (!string.IsNullOrEmpty(budProCodeOrName))
            {
                // Searches both name and code for the text anywhere: A1 becomes like '%A1%'.
                // Quotes are doubled, but % and _ typed by the user still act as LIKE wildcards.
                sb.Append(string.Format(" AND (NewTB.BudgetProjectName like '%{0}%' or NewTB.BudgetProjectcode like '%{0}%' )", EscapeSqlText(budProCodeOrName)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 将值中的单引号转义后用于SQL字符串常量
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(string value)
        {
            // Null comes back as null, and string.Format writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 根据用户Login获得用户的KPMS数据库中的ID
        /// </summary>
        /// <param name="loginId"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static string GetKPMSUserIdByLoginId(string loginId, Database db)
        {
            // Returns UserId from the first matching OrganizationUsers row of the given database.
            // Both no match and any exception give string.Empty.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT UserId,LoginId FROM OrganizationUsers WHERE LoginId={0}", "loginId");
            try
            {
                using (DbConnection connGi = db.CreateConnection())
                {
                    connGi.Open();
                    DbCommand cmdGi = db.GetSqlStringCommand(strSql);
                    db.AddInParameter(cmdGi, "loginId", DbType.String, loginId);
                    DataTable dt = db.ExecuteDataSet(cmdGi).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0]["UserId"].ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据用户Login获得用户的DICP数据库中的ID
        /// </summary>
        /// <param name="loginId"></param>
        /// <returns></returns>
        public static string GetDICPUserIdByLoginId(string loginId)
        {
            // Same lookup against Org_Users in DicpDB, matching on Login_ID. No row or any
            // exception gives string.Empty.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT UserId,Login_ID FROM Org_Users WHERE Login_ID={0}", "loginId");
            try
            {
                using (DbConnection connGi = DatabaseExtend.DicpDB.CreateConnection())
                {
                    connGi.Open();
                    DbCommand cmdGi = DatabaseExtend.DicpDB.GetSqlStringCommand(strSql);
                    DatabaseExtend.DicpDB.AddInParameter(cmdGi, "loginId", DbType.String, loginId);
                    DataTable dt = DatabaseExtend.DicpDB.ExecuteDataSet(cmdGi).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0]["UserId"].ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据App_Code获得一级项目的的ID串
        /// </summary>
        /// <param name="appCode"></param>
        /// <returns></returns>
        public static string GetFirLevProIDByAppCode(string appCode)
        {
            // ExecuteScalar is used only to test whether the query yields a row; the method
            // returns the query text, not the value read. A matching row whose FirstLevelProjectID
            // is NULL still gives DBNull rather than null, so only an empty result or an exception
            // yields "" and no filter.
            string strSql = string.Format(@"SELECT PFP.FirstLevelProjectID FROM ParamPlatFlow PPF
                                            LEFT JOIN ParamFlowProjects PFP ON PPF.ParamPlatFlowID=PFP.ParamPlatFlowID 
                                         WHERE PPF.App_Code='{0}'", EscapeSqlText(appCode));
            object obj = null;
            try
            {
                obj = DatabaseExtend.BmKPMSSDB.ExecuteScalar(CommandType.Text,strSql);
            }
            catch (Exception ex)
            {
            }
            if (obj != null)
            {
                return strSql;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 根据App_Code设置的科目数据和联系单的一张科目一个部门的规则获得细项目的ID串
        /// </summary>
        /// <param name="appCode"></param>
        /// <returns></returns>
        public static string GetBudProIDsByParam(string appCode, string para1, string para2, string para3)
        {
            // Each non-empty parameter becomes a LIKE test with commas on both sides, so it
            // matches a whole entry in a comma-wrapped list: 5 matches ",3,5,8," but not ",15,".
            if (!string.IsNullOrEmpty(para1))
            {
                para1 = string.Format("AND (PPD.Para1 IS NOT NULL AND PPD.Para1 LIKE '%,{0},%')", EscapeSqlText(para1));
            }
            if (!string.IsNullOrEmpty(para2))
            {
                para2 = string.Format("AND (PPD.Para2 IS NOT NULL AND PPD.Para2 LIKE '%,{0},%')", EscapeSqlText(para2));
            }
            if (!string.IsNullOrEmpty(para3))
            {
                para3 = string.Format("AND (PPD.Para3 IS NOT NULL AND PPD.Para3 LIKE '%,{0},%')", EscapeSqlText(para3));
            }

            // Like GetFirLevProIDByAppCode, this returns the query text itself when a row exists.
            // InitCondition uses that text as a subquery, so the para filters are applied inside
            // the budget query.
            string strSql = string.Format(@"SELECT PPD.ProjectID FROM ParamPlatFlow PPF
                                         LEFT JOIN ParamFlowProjects PFP ON PPF.ParamPlatFlowID=PFP.ParamPlatFlowID 
                                         INNER JOIN ParamProjectDetail PPD ON PFP.ParamFlowProjectsID=PPD.ParamFlowProjectsID
                                         WHERE PPF.App_Code='{0}' {1} {2} {3}", EscapeSqlText(appCode), para1, para2, para3);
            object obj = null;
            try
            {
                obj = DatabaseExtend.BmKPMSSDB.ExecuteScalar(CommandType.Text, strSql);
            }
            catch (Exception ex)
            {
            }
            if (obj != null)
            {
                return strSql;
            }
            else
            {
                return "";
            }
        }

        #region 预算执行跑批和回滚记录函数
        /// <summary>
        /// 预算执行跑批函数
        /// </summary>
        /// <param name="relationFlowID"></param>
        /// <param name="handleUser"></param>
        public static void RunBudProVal(string relationFlowID, User handleUser)
        {
            // Loads every sheet row linked to the business id into a table named budProExeSheet.
            // Each row not yet confirmed is marked confirmed and stamped, and its amount is pushed
            // up the tree; then all rows are written back in a single update.
            DataSet ds = new DataSet();
            string strSql = string.Format(@"SELECT * FROM BM_BUDPROEXESHEET 
                                         WHERE RELBUSSINESSID='{0}'", EscapeSqlText(relationFlowID));
            DataBaseExtend.LoadScopeDataSet(AppConfig.PortalDataBase, CommandType.Text, strSql, ds, new string[] { "budProExeSheet" });
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                // An ISCONFIRM that is DBNull turns into "" and counts as not confirmed. A bit
                // column turns into "False", and text may hold "0"; both count as not confirmed,
                // so only such rows are added, and running it twice does not add twice.
                if ((dr["ISCONFIRM"].ToString().ToLower() == "") || (dr["ISCONFIRM"].ToString().ToLower() == "false") || dr["ISCONFIRM"].ToString() == "0")
                {
                    dr["ISCONFIRM"] = "1";
                    dr["CONFIRMDATE"] = DateTime.Now.ToString();
                    dr["HANDLEUSERID"] = handleUser.UserId;
                    dr["HANDLEUSERNAME"] = handleUser.UserName;
                    // UpdateParentSum runs its UPDATE batch at once, before the sheet rows are
                    // saved below. If that save fails, the entity amounts are already changed.
                    UpdateParentSum(dr, true);
                }
            }
            
            DataBaseExtend.UpdateScopeDataSet(AppConfig.PortalDataBase, ds, "BM_BUDPROEXESHEET", "budProExeSheet");
        }

        /// <summary>
        /// 预算执行回滚
        /// </summary>
        /// <param name="relationFlowID"></param>
        /// <param name="handleUser"></param>
        public static void RollBackBudProVal(string relationFlowID,User handleUser)
        {
            DataSet ds = new DataSet();
            string strSql = string.Format(@"SELECT * FROM BM_BUDPROEXESHEET 
                                         WHERE RELBUSSINESSID='{0}'", EscapeSqlText(relationFlowID));
            DataBaseExtend.LoadScopeDataSet(AppConfig.PortalDataBase, CommandType.Text,strSql, ds, new string[] { "budProExeSheet" });

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                // Only rows currently confirmed, as "True" or "1", are reversed, so rows already
                // rolled back are not subtracted again.
                if (dr["ISCONFIRM"].ToString().ToLower() == "true" || dr["IsConfirm"].ToString().ToLower() == "1")
                {
                    dr["ISCONFIRM"] = " 0";
                    dr["CONFIRMDATE"] = DateTime.Now.ToString();
                    dr["HANDLEUSERID"] = handleUser.UserId;
                    dr["HANDLEUSERNAME"] = handleUser.UserName; 
                    // false makes UpdateParentSum subtract the amount that confirming had added.
                    UpdateParentSum(dr, false);
                }
            }
            DataBaseExtend.UpdateScopeDataSet(AppConfig.PortalDataBase, ds, "BM_BUDPROEXESHEET", "budProExeSheet");
        }

        /// <summary>
        /// 更新父节点的执行金额
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="flg"></param>
        protected static void UpdateParentSum(DataRow dr, bool flg)
        {
            string budProID = dr["BUDGETPROJECTID"].ToString();//当前预算ID
            string budProExeEntityID = dr["BUDPROEXEENTITYID"].ToString();//当前预算执行ID 
            string parentExeID = dr["PARENTEXEID"].ToString();//父节点预算执行ID
            string year = dr["YEAR"].ToString();
            string month = dr["MONTH"].ToString();
            string businessDeptID = dr["BUSINESSDEPTID"].ToString();
            string prepareDeptID = dr["PREPAREDEPTID"].ToString();
            double thisExe = Convert.ToDouble(dr["THISYE"]);//本次执行金额
            DataSet ds = new DataSet();
            // The ancestor executions come from a table function keyed by the preparing
            // department. When the row has a parent, a second function keyed by the business
            // department is added with UNION, which also removes duplicate ExeId rows.
            string strSql = "Select ExeId,plevel From " + DatabaseExtend.BmKPMSSDBCatlog + 
                                ".DBO.USF_BMIS_GetParentProjectInfo('" + new Guid(budProID) + "','"+year+"','"+prepareDeptID+"')";
            if (parentExeID != "")
            {
                strSql += " UNION Select ExeId,plevel From " + DatabaseExtend.BmKPMSSDBCatlog + 
                                ".DBO.USF_BMIS_GetParentProjectInfo2('" + new Guid(budProID) + "','" + year + "','" + businessDeptID + "')";
            }
            ds = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, CommandType.Text, strSql);
            string strSql1 = "";
            // true adds and false subtracts the same amount on four columns. With thisExe 250,
            // month 4 and true, YE, ME4, YF and MF4 each grow by 250.
            if (flg)
            {
                strSql1 = "UPDATE {3}.DBO.BMISBudgetProjectExecuteEntity SET YE=ISNULL(YE,0)+{0},ME{2}=ISNULL(ME{2},0)+{0},YF=ISNULL(YF,0)+{0},MF{2}=ISNULL(MF{2},0)+{0} WHERE BudgetProjectExecuteEntityID='{1}';";
            }
            else
            {
                strSql1 = "UPDATE {3}.DBO.BMISBudgetProjectExecuteEntity SET YE=ISNULL(YE,0)-{0},ME{2}=ISNULL(ME{2},0)-{0},YF=ISNULL(YF,0)-{0},MF{2}=ISNULL(MF{2},0)-{0} WHERE BudgetProjectExecuteEntityID='{1}';";
            }
            // One UPDATE is built for the row's own entity, one for the direct parent if there is
            // one, and one for each ancestor row. They are joined with semicolons and sent as a
            // single batch.
            string updateSql = string.Format(strSql1, thisExe, budProExeEntityID, month, DatabaseExtend.BmKPMSSDBCatlog);
            if (parentExeID != "")
            {
                updateSql += string.Format(strSql1, thisExe, parentExeID, month, DatabaseExtend.BmKPMSSDBCatlog);
            }
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                updateSql += string.Format(strSql1, thisExe, ds.Tables[0].Rows[i]["ExeId"].ToString(), month, DatabaseExtend.BmKPMSSDBCatlog);
            }
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, CommandType.Text, updateSql);
        }
        #endregion

        /// <summary>
        /// Returns up to 200 unread forwarded items for the receiver, joined with their form
        /// definition, process instance and creator organization. strCondition is appended raw
        /// after the unread test, so it must start with AND or be empty.
        /// </summary>
        public static DataTable GetForwardList(string strUserID, string strCondition)
        {
            DataTable dt = new DataTable();
            string strSQL = string.Format(@"SELECT TOP 200 * 
                                            FROM ACTIVITYINSTANCEFORWARD A
                                            JOIN WorkflowFormDefinition B ON A.FormId=B.FormID 
                                            JOIN WorkflowProcessInstance C ON A.ProcessInstanceId=C.ProcessInstanceId
                                            JOIN OrganizationOfficial D ON C.CreatorOrganizationId=D.OrgUnitId
                                            WHERE RECEIVEUSERID='{0}'
                                            AND ReadDateTime IS NULL {1}", EscapeSqlText(strUserID), strCondition);
            DbCommand cmdGi = AppConfig.PortalDataBase.GetSqlStringCommand(strSQL);
            dt = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, cmdGi).Tables[0];
            return dt;
        }
		
	}
}
