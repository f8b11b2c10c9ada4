/*
 * Reads practice-qualification rows from EHR_PRACTICEQUALIF for list pages and builds headcount
 * statistics per department and per registration unit. Each query is assembled with string.Format.
 * A caller-supplied conditions fragment is spliced into the WHERE clause, and the query runs
 * against AppConfig.PortalDataBase. The two list methods return a single DataTable. The four
 * statistics methods return a DataSet of three result sets: totals per qualification name, counts
 * per name and group, and the list of groups used as columns. The only state is PracticeQualifId,
 * and only GetBusinessObjectData reads it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

using System.Data.SqlClient;
using Belbeto.Portal.UI.Controls;
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.QualifManagement
{
    /// <summary>
    /// 执业资质支持类
    /// </summary>
    public class Practice
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        public string PracticeQualifId { get; set; }

        /// <summary>
        /// 初始化业务数据对象
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // Maps the table name to a query for the one row with this PRACTICEQUALIFID. Single
            // quotes are doubled so the ID stays inside the literal: O'B becomes O''B. A null ID
            // is treated as empty instead of throwing.
            businessData.Add("EHR_PRACTICEQUALIF", string.Format("SELECT * FROM EHR_PRACTICEQUALIF WHERE PRACTICEQUALIFID ='{0}'", (PracticeQualifId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }

        /// <summary>
        /// 根据条件获取执业资格列表数据
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataTable GetPracticeByCondition(string conditions)
        {
            // Returns rows whose TYPEFLAG is 1 and whose Flag differs from PortalDataFlag.Invalid,
            // with NULL counted as 0 in both tests. Rows are ordered newest acquisition date
            // first, then by personnel code. The conditions text goes after these filters, so it
            // must be empty or start with AND, and it may use aliases T and P. The LEFT JOIN keeps
            // rows with no matching user, leaving PersonnelState, Sex and NewAge null. NewAge
            // counts year boundaries, so someone born in December already gets 1 in the next
            // January. EffectiveMonth1 turns negative once EffectiveEndTime has passed.
            string sqlString = string.Format(@"SELECT  T.*,T.AGE,P.State AS PersonnelState,
                                                  P.IdentityCardNO AS IdentityCardNO,P.Sex,DATEDIFF(YEAR,P.Birthday,GETDATE()) AS NewAge,
                                                  DATEDIFF(MONTH,GETDATE(),EffectiveEndTime) AS EffectiveMonth1
                                                  FROM EHR_PRACTICEQUALIF T 
                                                  LEFT JOIN V_EHR_USERS P ON T.PersonnelInfoID=P.UserId
                                                  WHERE ISNULL(TYPEFLAG,0)=1  AND ISNULL(T.Flag,0)<>{0} {1} 
                                                  ORDER BY T.QUAFLIFICATIONGETDATE DESC,T.PERSONNELCODE ASC ", (int)(PortalDataFlag.Invalid), conditions);
            // The statement yields one result set, so only the first table of the returned DataSet
            // is used.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlString).Tables[0];
        }

        /// <summary>
        /// 执业资格证书列表- 提醒根据条件获取执业资格列表数据
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataTable GetPracticeReminderByCondition(string conditions)
        {
            // Uses the same filters, join and computed columns as GetPracticeByCondition; only the
            // order differs, with the latest EFFECTIVEENDTIME first, then personnel code.
            // EffectiveMonth1 lets callers spot rows nearing expiry: an end time two months ahead
            // gives 2.
            string sqlString = string.Format(@"SELECT  T.*,T.AGE,P.State AS PersonnelState,
                                                    P.IdentityCardNO AS IdentityCardNO,P.Sex,DATEDIFF(YEAR,P.Birthday,GETDATE()) AS NewAge,
                                                    DATEDIFF(MONTH,GETDATE(),EffectiveEndTime) AS EffectiveMonth1
                                                    FROM EHR_PRACTICEQUALIF T LEFT JOIN V_EHR_USERS P ON T.PersonnelInfoID=P.UserId
                                                    WHERE ISNULL(TYPEFLAG,0)=1 AND ISNULL(T.FLAG,0)<>{0} {1} 
                                                    ORDER BY T.EFFECTIVEENDTIME DESC,T.PERSONNELCODE ASC ", (int)(PortalDataFlag.Invalid), conditions);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlString).Tables[0];
        }

        /// <summary>
        /// 根据条件获取部门执业资格人数统计
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataSet GetPracticeDeptStat(string conditions)
        {
            // Runs three statements over '一级' rows with TYPEFLAG 1; they come back in this order
            // as tables 0, 1 and 2. Table 0 totals holders per qualification name, counting only
            // names that appear in EHR_ParamDetail. Table 1 counts holders per name and per
            // department with OrgUnitLevel 2 and Flag 1. Table 2 lists those departments by
            // OrgUnitCode for the column layout. Table 0 is not limited to those departments, so
            // its totals need not equal the sum of table 1. The same conditions text goes into all
            // three statements, so it should only use columns under alias P.
            string sqlString = string.Format(@"
                    ---前两列的展示 资格证书名称、合计
                    SELECT DISTINCT P.QUAFLIFICATIONNAME ,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM FROM 
                    EHR_PRACTICEQUALIF P
                    JOIN EHR_ParamDetail EP ON EP.ParamDetailName=P.QUAFLIFICATIONNAME WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='一级' {0}
                    GROUP BY P.QUAFLIFICATIONNAME;
                    ---资质证书名称 对应 部门的数量
                    SELECT P.QUAFLIFICATIONNAME,OO.OrgUnitId,OO.OrgUnitName,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM 
                    FROM EHR_PRACTICEQUALIF P
                    JOIN ORGANIZATIONOFFICIAL OO ON P.DEPTID=OO.OrgUnitId
                    WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='一级' AND OO.Flag=1 AND OO.OrgUnitLevel=2 {0}
                    GROUP BY P.QUAFLIFICATIONNAME,OO.OrgUnitName,OO.OrgUnitId ;
                    ---部门列表
                    SELECT DISTINCT OO.OrgUnitId,OO.OrgUnitCode,OO.OrgUnitName FROM 
                    EHR_PRACTICEQUALIF P JOIN ORGANIZATIONOFFICIAL OO
                    ON P.DEPTID=OO.OrgUnitId WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='一级' AND OO.FLAG=1 AND OO.OrgUnitLevel=2 {0}
                    Order By OO.OrgUnitCode;
                      ", conditions);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sqlString);
        }

        /// <summary>
        /// 根据条件获取部门执业资格人数统计
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataSet GetTwoPracticeDeptStat(string conditions)
        {
            // Has the same three-table shape as GetPracticeDeptStat, with the level literal '二级'
            // in every statement. Callers read the tables by the same indexes.
            string sqlString = string.Format(@"
                    ---前两列的展示 资格证书名称、合计
                    SELECT DISTINCT P.QUAFLIFICATIONNAME ,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM FROM 
                    EHR_PRACTICEQUALIF P
                    JOIN EHR_ParamDetail EP ON EP.ParamDetailName=P.QUAFLIFICATIONNAME WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='二级' {0}
                    GROUP BY P.QUAFLIFICATIONNAME;
                    ---资质证书名称 对应 部门的数量
                    SELECT P.QUAFLIFICATIONNAME,OO.OrgUnitId,OO.OrgUnitName,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM 
                    FROM EHR_PRACTICEQUALIF P
                    JOIN ORGANIZATIONOFFICIAL OO ON P.DEPTID=OO.OrgUnitId
                    WHERE P.TYPEFLAG=1 AND OO.Flag=1 AND OO.OrgUnitLevel=2 AND P.QUAFLIFICATIONLEVEL='二级' {0}
                    GROUP BY P.QUAFLIFICATIONNAME,OO.OrgUnitName,OO.OrgUnitId ;
                    ---部门列表
                    SELECT DISTINCT OO.OrgUnitId,OO.OrgUnitCode,OO.OrgUnitName FROM 
                    EHR_PRACTICEQUALIF P JOIN ORGANIZATIONOFFICIAL OO
                    ON P.DEPTID=OO.OrgUnitId WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='二级' AND OO.FLAG=1 AND OO.OrgUnitLevel=2 {0}
                    Order By OO.OrgUnitCode;
                      ", conditions);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sqlString);
        }

        /// <summary>
        /// 一级注册执业部门人员统计 
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataSet GetPracticeUnitStat(string conditions)
        {
            // Groups '一级' rows by registration unit instead of department. Table 1 joins ISSUEUNIT
            // by name to EHR_ParamDetail entries with Flag 1. Table 2 lists those entries ordered
            // by Sort. Table 0 also leaves out rows with no ISSUEUNIT. The join alias differs
            // between statements (EP or EPD), so the shared conditions text should refer only to
            // alias P.
            string sqlString = string.Format(@"
                    ----前两列的展示 资格证书名称、合计
                    SELECT DISTINCT P.QUAFLIFICATIONNAME ,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM FROM 
                    EHR_PRACTICEQUALIF P
                    JOIN EHR_ParamDetail EP ON EP.ParamDetailName=P.QUAFLIFICATIONNAME WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='一级' AND P.ISSUEUNIT IS NOT NULL {0}
                    GROUP BY P.QUAFLIFICATIONNAME;
                    ---资质证书名称 对应 注册单位的数量
                    SELECT P.QUAFLIFICATIONNAME,EPD.ParamDetailID,EPD.ParamDetailName,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM 
                    FROM EHR_PRACTICEQUALIF P
                    JOIN EHR_ParamDetail EPD ON P.ISSUEUNIT=EPD.ParamDetailName
                    WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='一级' AND EPD.Flag=1 {0}
                    GROUP BY P.QUAFLIFICATIONNAME,EPD.ParamDetailID,EPD.ParamDetailName ;
                    ---注册单位列表
                    SELECT DISTINCT EPD.ParamDetailID,EPD.ParamDetailName,EPD.Sort FROM 
                    EHR_PRACTICEQUALIF P JOIN EHR_ParamDetail EPD
                    ON P.ISSUEUNIT=EPD.ParamDetailName WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='一级' AND EPD.FLAG=1 {0}
                    Order BY EPD.Sort;
                      ", conditions);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sqlString);
        }

        /// <summary>
        /// 二级注册执业部门人员统计 
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataSet GetTwoPracticeUnitStat(string conditions)
        {
            // Returns the same three tables as GetPracticeUnitStat for level '二级'. Here table 0
            // keeps rows whose ISSUEUNIT is NULL, so its totals can exceed the sum of the unit
            // counts in table 1.
            string sqlString = string.Format(@"
                    ---前两列的展示 资格证书名称、合计
                    SELECT DISTINCT P.QUAFLIFICATIONNAME ,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM FROM 
                    EHR_PRACTICEQUALIF P
                    JOIN EHR_ParamDetail EP ON EP.ParamDetailName=P.QUAFLIFICATIONNAME WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='二级' {0}
                    GROUP BY P.QUAFLIFICATIONNAME;
                    ---资质证书名称 对应 注册单位的数量
                    SELECT P.QUAFLIFICATIONNAME,EPD.ParamDetailID,EPD.ParamDetailName,ISNULL(COUNT(P.PERSONNELINFOID),0) AS QUAFLIFICATIONNUM 
                    FROM EHR_PRACTICEQUALIF P
                    JOIN EHR_ParamDetail EPD ON P.ISSUEUNIT=EPD.ParamDetailName
                    WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='二级' AND EPD.Flag=1 {0}
                    GROUP BY P.QUAFLIFICATIONNAME,EPD.ParamDetailID,EPD.ParamDetailName ;
                    ---注册单位列表
                    SELECT DISTINCT EPD.ParamDetailID,EPD.ParamDetailName,EPD.Sort FROM 
                    EHR_PRACTICEQUALIF P JOIN EHR_ParamDetail EPD
                    ON P.ISSUEUNIT=EPD.ParamDetailName WHERE P.TYPEFLAG=1 AND P.QUAFLIFICATIONLEVEL='二级' AND EPD.FLAG=1 {0}
                    Order BY EPD.Sort;
                      ", conditions);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sqlString);
        }
    }
}
