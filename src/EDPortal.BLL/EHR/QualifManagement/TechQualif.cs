/*
 * Manages professional-title records in EHR_TECHQUALIF. It builds the business-data query for one
 * record, lists records with user and organisation names, registers one title for many users in a
 * single transaction, and deletes records by ID. Batch registration first fills an in-memory table
 * shaped like EHR_TECHQUALIF and writes it. It then runs updates that keep a single highest title
 * and a single appointed title per user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

using Dapper;
using System.Data.SqlClient;
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.QualifManagement
{
    /// <summary>
    /// 职称支持类
    /// </summary>
    public class TechQualif
    {
        /// <summary>
        /// 职称Id
        /// </summary>
        public string TechQualifID { get; set; }


        /// <summary>
        /// 初始化业务数据对象
        /// </summary>
        /// <param name="bizId"></param>
        /// <returns></returns>
        public Dictionary<string, string> InitBusinessObjectData(string bizId)
        {
            string tableName = "EHR_TECHQUALIF";
            Dictionary<string, string> businessData = new Dictionary<string, string>();
            // The ID arrives as bizId rather than through TechQualifID; quotes are doubled and
            // null becomes empty.
            businessData.Add(tableName, string.Format(@"SELECT * FROM EHR_TECHQUALIF WHERE TECHQUALIFID = '{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return businessData;
        }

        /// <summary>
        /// 职称评定信息审批回调
        /// </summary>
        public void UpdateTechQualifInfo(DbTransaction tran)
        {
        }

        /// <summary>
        /// 获取职称列表
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public DataTable GetTechQualifByCondition(string conditions)
        {
            // Returns records whose FLAG is not 2 (NULL counts as 0), newest QUALIFYINGTIME first.
            // ISHIGHEST, ISAPPOINT and ISSPECIAL are also rendered as '是' for 1 and '否' otherwise.
            // Every join is LEFT, so a record with no matching user or unit still appears, with
            // empty name columns. GAD adds no columns and is joined only so conditions can filter
            // on it.
            string sql = string.Format(@"SELECT D.*,P.USERCODE,P.USERNAME,O.ORGUNITNAME,P.State,P.BIRTHDAY,P.Sex,
                                                    CASE ISNULL(D.ISHIGHEST,0) WHEN 1 THEN '是' ELSE '否' END AS ISHIGHEST2,
                                                    CASE ISNULL(D.ISAPPOINT,0) WHEN 1 THEN '是' ELSE '否' END AS ISAPPOINT2,
                                                    CASE ISNULL(D.ISSPECIAL,0) WHEN 1 THEN '是' ELSE '否' END AS ISSPECIAL2
                                             FROM   EHR_TECHQUALIF D LEFT JOIN V_EHR_USERS P ON D.USERID=P.USERID
                                                    LEFT JOIN OrganizationOfficial O ON P.OrgUnitId=O.ORGUNITID
                                                    LEFT JOIN V_OU_GROUPANDDEPT GAD ON P.OrgUnitId=GAD.ORGUNITID
                                             WHERE  ISNULL(D.FLAG,0)<>2  {0}
                                             ORDER  BY D.QUALIFYINGTIME DESC", conditions);
            // The fixed text contains no TYPEFLAG reference, so the TYPEFLAG parameter holding
            // PortalDataFlag.Valid takes effect only when conditions refer to it.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "TYPEFLAG");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "TYPEFLAG", DbType.String, (int)PortalDataFlag.Valid);
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }
        /// <summary>
        /// 职称批量登记
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="techQualifName"></param>
        /// <param name="techQualifLevel"></param>
        /// <param name="qualifyingTime"></param>
        /// <param name="approvalUnit"></param>
        /// <param name="isHighest"></param>
        /// <param name="isAppoint"></param>
        public void BatchAddQualif(String[] userIds, String[] userNames, string[] userCodes, string[] deptIds,
            string[] deptCodes, string[] deptNames, string techQualifName, string techQualifSeries, string techQualifLevel, string qualifyingTime,
            string approvalUnit, string isHighest, string isAppoint)
        {
            string updateSql = string.Empty;
            // Each entry of userIds yields one new row with a fresh GUID as TECHQUALIFID, so an
            // empty array inserts nothing.
            DataTable techQualifTable = Belbeto.Portal.CommonHelper.GetTableStruct("EHR_TECHQUALIF");
            for (int i = 0; i < userIds.Length; i++)
            {
                DataRow dr = techQualifTable.NewRow();
                dr["TECHQUALIFID"] = Guid.NewGuid();
                dr["USERID"] = userIds[i];
              
                // Null or empty optional values are not assigned. The column keeps the new row's
                // default instead of storing an empty string.
                if (!string.IsNullOrEmpty(techQualifName))
                {
                    dr["TECHQUALIFNAME"] = techQualifName;
                }

                if (!string.IsNullOrEmpty(techQualifLevel))
                {
                    dr["TECHQUALIFLEVEL"] = techQualifLevel;
                }
                if (!string.IsNullOrEmpty(techQualifSeries))
                {
                    dr["TECHQUALIFSERIES"] = techQualifSeries;
                }
                if (!string.IsNullOrEmpty(qualifyingTime))
                {
                    dr["QUALIFYINGTIME"] = qualifyingTime;
                }
                if (!string.IsNullOrEmpty(isHighest))
                {
                    dr["ISHIGHEST"] = isHighest;
                }
                if (!string.IsNullOrEmpty(isAppoint))
                {
                    dr["ISAPPOINT"] = isAppoint;
                }
                if (!string.IsNullOrEmpty(approvalUnit))
                {
                    dr["APPROVALUNIT"] = approvalUnit;
                }

                techQualifTable.Rows.Add(dr);
                // When isHighest is exactly "1", each user gets an UPDATE that clears ISHIGHEST on
                // their other records. The new row is excluded by its GUID, so the new title
                // becomes the user's only highest one. These statements are collected here and run
                // after the insert.
                if (isHighest == "1")
                {
                    updateSql += string.Format(@"UPDATE EHR_TECHQUALIF SET ISHIGHEST=0 WHERE USERID='{0}' AND TECHQUALIFID<>'{1}';",
                        (userIds[i] ?? string.Empty).Replace("'", "''"), dr["TECHQUALIFID"]);
                }
                // Applies the same rule to ISAPPOINT, triggered only by the exact value "1".
                if (isAppoint == "1")
                {
                    updateSql += string.Format(@"UPDATE EHR_TECHQUALIF SET ISAPPOINT=0 WHERE USERID='{0}' AND TECHQUALIFID<>'{1}';",
                        (userIds[i] ?? string.Empty).Replace("'", "''"), dr["TECHQUALIFID"]);
                }
            }
            // The insert and the flag updates share one transaction. A failure in either rolls
            // both back, and the exception is rethrown to the caller.
            using (DBTransScope dt = new DBTransScope())
            {
                dt.BeginTrans();
                try
                {
                    AppConfig.PortalDataBase.UpdateDataSet(techQualifTable.DataSet, "EHR_TECHQUALIF", techQualifTable.TableName);
                    // Skipped when neither isHighest nor isAppoint is "1", because updateSql then
                    // stays empty.
                    if (!string.IsNullOrEmpty(updateSql)) AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, updateSql);
                    dt.Commit();
                }
                catch (Exception ex)
                {
                    dt.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 根据ids删除对应的TechQualif
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteTechByIds(List<string> ids)
        {
            string updateSql = string.Empty;
            // Dapper expands the ids list bound to the prefixed ids parameter into one parameter
            // per element; with an @ prefix this gives IN (@ids1,@ids2). Matching rows are deleted
            // outright, not flagged.
            string sql = string.Format("DELETE FROM EHR_TECHQUALIF WHERE TECHQUALIFID IN {0}", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "ids");
            // The connection is opened explicitly and closed when the using block disposes it.
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                connection.Execute(sql, new { ids = ids });

            }
        }

    }
}
