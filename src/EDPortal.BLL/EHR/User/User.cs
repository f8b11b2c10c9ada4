/*
 * Reads employee data for the HR module: filtered user lists from V_EHR_USERS, this month's
 * joiners and leavers, a user's degree certificates and position names, and the SQL that loads one
 * user's organization record and profile. Condition strings are pasted into the SQL as given.
 * userId in the static methods is bound as a parameter.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;
using Belbeto.Organization;
using Belbeto.Portal;
using System.Data.Common;
using System;

namespace EDPortal.BLL.EHR.User
{
    public class User
    {
        #region 属性
        /// <summary>
        /// Id read by GetBusinessObjectData; set by the one-argument constructor.
        /// </summary>
        public string UserId { get; set; }
        #endregion

        #region 构造函数
        public User() { }
        public User(string bizId) { UserId = bizId; }
        #endregion

        #region 方法

        /// <summary>
        /// 获取查询列表
        /// </summary>
        /// <param name="codintion"></param>
        /// <returns></returns>
        public DataTable GetUsersList(string codintion)
        {
            // Keeps rows with FLAG 1 only, with NULL counting as 0. codintion is appended and must
            // be empty or begin with AND.
            string sql = string.Format(@"SELECT * FROM V_EHR_USERS
                                              WHERE ISNULL(FLAG,0) =1 {0}", codintion);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 获取【本月】人员的入离情况（只包括年假操作权限的人员范围还有未入职的人员）
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataSet GetUserChangeCount(string condition)
        {
            DataSet ds = new DataSet();

            // The window runs from day 1 of this month to the month's end, and each end is
            // computed from today. Day 1 is today minus (day of month − 1) days, e.g. on the 17th,
            // 16 days back. The month end is today plus one month minus the day of month, e.g. on
            // the 17th of a 30-day month, the 17th of next month less 17 days is the 30th. Both
            // ends are inclusive, and casting to DATE drops the time of day.
            string sql = string.Format(@"SELECT COUNT(UserId) INCOUNT
                                            FROM V_EHR_USERS
                                            WHERE FLAG = 1
                                            AND ISNULL(ISINCORP,0)=1
                                            AND DateDiff(day,CAST(dateadd(dd,-day(getdate())+1,getdate()) AS DATE),CAST(INCORPDATE AS DATE)) >=0
                                            AND DateDiff(day,CAST(INCORPDATE AS DATE),CAST(dateadd(dd,-day(getdate()),dateadd(m,1,getdate())) AS DATE)) >=0 {0};--进入人员

                                            SELECT U.UserId,U.STATE,UC.CHANGEREASON
                                            FROM V_EHR_USERS U LEFT JOIN
                                            EHR_USERCHANGE UC ON U.UserId = UC.USERID
                                            WHERE U.FLAG = 1
                                            AND ISNULL(U.ISINCORP,0)=1
                                            AND ISNULL(UC.ISPASS,0) =1
                                            AND DateDiff(day,CAST(dateadd(dd,-day(getdate())+1,getdate()) AS DATE),CAST(UC.CHANGEDATE AS DATE)) >=0
                                            AND DateDiff(day,CAST(UC.CHANGEDATE AS DATE),CAST(dateadd(dd,-day(getdate()),dateadd(m,1,getdate())) AS DATE)) >=0 {0};--退出人员", condition);

            // Both statements run as one command. The first counts ISINCORP 1 users whose
            // INCORPDATE falls in the window. The second lists users with an approved
            // EHR_USERCHANGE row (ISPASS 1) whose CHANGEDATE falls in it, one row per such change;
            // the ISPASS test drops users without a change row despite the LEFT JOIN. condition is
            // appended to both statements.
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            // Names the result tables in order, so the count becomes "UserIn" and the change list
            // "UserOut".
            AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "UserIn", "UserOut" });

            return ds;
        }
        #endregion

        #region IProcessDataBind 成员

        /// <summary>
        /// Returns two SQL strings keyed by table name, both filtered by this UserId with null
        /// treated as empty and single quotes doubled. Because of the inner join, a user whose
        /// OrganizationId has no OrganizationOfficial row yields no OrganizationUsers row.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            dataSet.Add("OrganizationUsers", string.Format(@"SELECT U.*,O.OrgUnitName FROM OrganizationUsers U 
                                                        JOIN OrganizationOfficial O ON U.OrganizationId=O.OrgUnitId WHERE UserId='{0}'", (UserId ?? string.Empty).Replace("'", "''")));
            dataSet.Add("OrganizationUserProfile", string.Format(@"SELECT * FROM OrganizationUserProfile 
                                                        WHERE UserId='{0}'", (UserId ?? string.Empty).Replace("'", "''")));
            return dataSet;
        }

        #endregion

        /// <summary>
        /// 获取个人学历信息
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static DataTable GetEducation(string userId)
        {
            // Keeps only degree certificates (IsDegree 1) not flagged Deleted. A NULL Flag is
            // excluded as well, since <> with NULL is not true.
            string sql = string.Format(@"SELECT CertificateName
                                            FROM EHR_AcademicDegree D 
                                            WHERE IsDegree=1 AND Flag<>{0} AND D.USERID=@userId", PortalDataFlag.Deleted.GetHashCode());

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取个人所有岗位
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static string GetPositionInfo(string userId)
        {
            // The LEFT JOIN with ISNULL(P.FLAG,0) keeps links whose position is missing or not
            // flagged Deleted.
            string sql = string.Format(@"SELECT POSITIONNAME  FROM EHR_PositionUser PU  LEFT JOIN EHR_Position P ON PU.POSITIONID=P.POSITIONID  
                                        WHERE ISNULL(P.FLAG,0)<>{0} AND USERID=@userId", PortalDataFlag.Deleted.GetHashCode());

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);

            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];

            string posNames = string.Empty;

            foreach (DataRow dr in dt.Rows)
            {
                // Names are joined with a full-width comma: rows A and B give "A，B，" here and
                // "A，B" after trimming. No rows give an empty string.
                posNames = posNames + dr["POSITIONNAME"].ToString() + "，";
            }

            if (!string.IsNullOrEmpty(posNames))
            {
                // TrimEnd removes every trailing full-width comma, not only the last one.
                posNames = posNames.TrimEnd('，');
            }

            return posNames;
        }

    }
}
