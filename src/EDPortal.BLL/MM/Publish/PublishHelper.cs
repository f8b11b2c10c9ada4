/*
 * Static helpers for the file-send form: a factory for an empty PublishApplyForm and two workflow
 * lookups. GetProcessActivityData returns the activity instances of every process instance whose
 * BusinessId matches, latest FinishDateTime first, and its table can be passed to GetPeopleName,
 * which needs ActivityId and PartName columns.
 */
using System;
using System.Linq;
using System.Data;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.Publish
{
    public class PublishHelper : BaseModule
    {


        /// <summary>
        /// 快速创建文件发送申请的数据结构
        /// </summary>
        public static PublishApplyForm CreateEmptyPublishApplyForm()
        {
            return new PublishApplyForm();
        }
        /// <summary>
        /// 获取活动流程信息
        /// </summary>
        public static DataTable GetProcessActivityData(string businessId)
        { 
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"select * from ProcessActivityInstance WHERE ProcessInstanceId in (select ProcessInstanceId from WorkflowProcessInstance where BusinessId={0}) ORDER BY FinishDateTime  DESC", "businessId");
            var dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "businessId", DbType.String, businessId);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        /// <summary>
        /// 获取活动名称
        /// </summary>
        public static string GetPeopleName(string activityId,DataTable DtActivityData)
        { 
            string strName=string.Empty;
            // The id is quoted into a DataTable filter; only the first returned row's PartName is
            // used, and no match gives an empty string.
            var dv = DtActivityData.Select(string.Format("ActivityId='{0}'",activityId));
             if (dv.Length>0)
             {
                 strName = dv[0]["PartName"].ToString();
             }
           return strName;
        }

    } 
}
