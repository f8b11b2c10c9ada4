/*
 * Finds the workflow identifiers for one business record in two ways: from the portal's workflow
 * instance tables, or from work item tables in the DICP catalog. Each method loads every row for
 * the business id with a bound parameter, then filters the rows in memory for an open step of the
 * given user. A match gives identifiers for that user's step. Otherwise the first row gives only
 * instance-level identifiers, and no rows give an empty dictionary.
 */
using System;
using System.Collections.Generic;
using Belbeto.Framework;
using System.Data.Common;
using System.Data;
using System.Data.Sql;
using EDPortal.BLL.GENERAL;
using System.Data.SqlClient;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.Common
{
    public class FormDetailLoading
    {
        /// <summary>
        /// 获取kpms实例的相关信息
        /// </summary>
        /// <param name="businessID"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetNewPlatFormActivityInstanceId(string businessID, string kpmsUserID)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            DataTable dt = new DataTable();
            // FormatSql puts the dialect's parameter marker for Business in place of {0}, so the
            // business id is bound by AddInParameter rather than spliced into the text.
            string sqlTemp = SqlDialectFactory.DBDialectInstance.FormatSql(
                @"
                            SELECT A.FormId AS FID,A.ProcessInstanceId AS PID,B.ActivityInstanceId AS AID,
                                   B.PartId,B.ActivityStatus
                            FROM WorkflowProcessInstance A
                            JOIN ProcessActivityInstance B ON B.ProcessInstanceId=A.ProcessInstanceId
                            WHERE A.BusinessId={0}"
              , "Business");

            DbCommand sqlCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sqlTemp);
            AppConfig.PortalDataBase.AddInParameter(sqlCommand, "Business", DbType.String, businessID);
            dt = AppConfig.PortalDataBase.ExecuteDataSet(sqlCommand).Tables[0];
            // GetHashCode on an enum returns its underlying integer, so this keeps rows whose
            // status equals the Running or Suspended value.
            DataRow[] drRunning = dt.Select(string.Format(" PartId='{0}' AND ActivityStatus IN ({1},{2})"
                                                          , kpmsUserID, ActivityStatus.Running.GetHashCode(), ActivityStatus.Suspended.GetHashCode()
                                                          ));

            if (drRunning.Length > 0)//kpms 存在与当前人相关的流程模板
            {
                // Only the first matching row is used; with no ORDER BY in the query, which row
                // comes first among several is up to the database.
                dict.Add("FID", Convert.ToString(drRunning[0]["FID"]));
                dict.Add("PID", Convert.ToString(drRunning[0]["PID"]));
                dict.Add("AID", Convert.ToString(drRunning[0]["AID"]));
                dict.Add("PartId", Convert.ToString(drRunning[0]["PartId"]));
            }
            else
            {
                // No open step for this user, so the first row supplies only FID and PID and AID
                // is absent; callers must check for it. With no rows the dictionary stays empty.
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    dict.Add("FID", Convert.ToString(dr["FID"]));
                    dict.Add("PID", Convert.ToString(dr["PID"]));
                    
                }
            }

            return dict;
        }

        /// <summary>
        /// 获取kpms实例的caseid,taskid和Appcode
        /// </summary>
        /// <param name="businessID"></param>
        /// <param name="kpmsUserID"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetOldPlatFormInfo(string businessID, string kpmsUserID)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();


            // The catalog name is formatted in first, and {{0}} survives that pass as {0} for
            // FormatSql to turn into the Data_Locator parameter, so the two steps can't be
            // swapped. Three-part table names mean the DICP catalog must be reachable through the
            // portal connection.
            string sql = string.Format(@"SELECT A.Proc_ID,A.APP_CODE,A.Task_ID,
                                                 D.UserId,A.Finish_Time
                                            FROM {0}.[dbo].[WF_WORK_ITEMS] A
                                            JOIN {0}.[dbo].[WF_PROC_INST] B ON A.[Proc_ID]=B.[Proc_ID]
                                            JOIN {0}.[dbo].[Org_Users] C ON C.[UserID]=A.[Part_ID]
                                            JOIN OrganizationUsers D ON D.UserCode=C.Login_ID
                                            WHERE B.Data_Locator={{0}}
                                            ORDER BY A.Task_ID", DatabaseExtend.DicpDBCatlog);
            string sqlTemp = SqlDialectFactory.DBDialectInstance.FormatSql(sql
                , "Data_Locator");

            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sqlTemp);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "Data_Locator", DbType.String, businessID);

            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
            // A work item with Finish_Time still NULL for this user counts as the user's current
            // task.
            DataRow[] drRunning = dt.Select(string.Format(" UserId='{0}'  AND Finish_Time IS NULL "
                                                          , kpmsUserID));
            if (drRunning.Length > 0)//kpms 存在与当前人相关的流程模板
            {
                // HaveWork "1" marks that the user has an open task, which TaskID then names.
                dict.Add("caseID", Convert.ToString(drRunning[0]["Proc_ID"]));
                dict.Add("TaskID", Convert.ToString(drRunning[0]["Task_ID"]));
                dict.Add("AppCode", Convert.ToString(drRunning[0]["APP_CODE"]));
                dict.Add("HaveWork", "1");
            }
            else
            {
                // The first row is the lowest Task_ID because of the ORDER BY. It supplies caseID
                // and AppCode, while TaskID is the literal "1" and HaveWork is "0".
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    dict.Add("caseID", Convert.ToString(dr["Proc_ID"]));
                    dict.Add("TaskID", "1");
                    dict.Add("AppCode", Convert.ToString(dr["APP_CODE"]));
                    dict.Add("HaveWork", "0");
                }
            }

            return dict;


        }
    }

}
