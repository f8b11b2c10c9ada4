/*
 * Reads and changes one bid-plan row in MBM_BIDPLANFIXORCHANGE together with its package details,
 * market projects, bid-security figures, tender notices and quotation attachments. Most instance
 * methods key their queries on the BidPlanFixOrChangeId, ProjectInfoId or MidMarketProjectID
 * property, so those must be set before the call. Reads return the first table of a DataSet, and
 * counts and sums come back as strings from ExecuteScalar. CreatNewFile and CreatNewAttachment
 * copy files from PortalFileStorage into notice or attachment rows under the same FileId, and
 * DeleteNotices and DeleteAttachment later remove both sides by that one id list. Values inlined
 * into SQL text pass through EscapeSqlValue; the rest are bound as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Belbeto.Framework;
using Belbeto.Portal;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 制定/变更投标计划
    /// </summary>
    [Table("MBM_BIDPLANFIXORCHANGE")]
    public class BidPlanFixChange : BaseEntity, IBizObj, IObj
    {
        #region public propertis
        /// <summary>
        /// 投标制定/变更Id
        /// </summary>
        [Key]
        public string BidPlanFixOrChangeId { get; set; }
        /// <summary>
        /// 新项目信息表ID
        /// </summary>
        public string ProjectInfoId { get; set; }
        /// <summary>
        /// 市场信息ID
        /// </summary>
        public string MidMarketProjectId { get; set; }
        /// <summary>
        /// 是否按格构标工程计划
        /// </summary>
        public string IsGridPlan { get; set; }
        /// <summary>
        /// 项目类型
        /// </summary>
        public string ProjectTypeName { get; set; }
        /// <summary>
        /// 工程类型ID
        /// </summary>
        public string ProjectTypeID { get; set; }
        #endregion
     
        /// <summary>
        /// 获取业务对象数据
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.Dictionary<string, string> GetBussinessObjectData()
        {
            // Maps a table name to the SELECT text that loads this plan's row, so the caller
            // receives SQL and runs it itself; nothing is executed here.
            Dictionary<string, string> bizSchemaDic = new Dictionary<string, string>();
            // The id is inlined with its quotes doubled. A null id formats as an empty string, so
            // the text becomes WHERE BIDPLANFIXORCHANGEID=''.
            bizSchemaDic.Add("MBM_BIDPLANFIXORCHANGE", string.Format(@"SELECT * FROM MBM_BIDPLANFIXORCHANGE WHERE BIDPLANFIXORCHANGEID='{0}'", EscapeSqlValue(this.BidPlanFixOrChangeId)));          
            return bizSchemaDic;
        }
        /// <summary>
        /// 根据表单Id获取单位工程
        /// </summary>
        /// <returns></returns>
        public DataTable GetPackageDetailByFormID()
        {
            // An empty condition adds nothing after the WHERE clause, so every package detail
            // under this plan is returned.
            return GetPackageDetailInfo(string.Empty);
        }
        /// <summary>
        /// 获取投标制定/变更下所有单位工程
        /// </summary>
        /// <returns></returns>
        public DataTable GetPackageDetailInfo(string condition)
        {
            // The name passed to FormatSql matches the one given to AddInParameter below, so {0}
            // binds to this plan's id. The doubled braces leave a {0} slot for the caller's
            // condition. The LEFT JOINs keep detail rows that have no project form, province, city
            // or plate, and give nulls for the missing columns.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT D.*,F.TASKNAME,PROVINCE.NAME AS PROVINCENAME,CITY.NAME AS AREANAME,PB.BusinessPlate BELONGPLATENAME,PT.ProjectType PROJECTTYPENAME,
                         F.PROJECTTYPEID,MANAGERID,MANAGERNAME,F.BELONGPLATEID,F.ISOLD
                  FROM MBM_PACKAGEDETAIL D
                  LEFT JOIN MDM_PROJECTINFOFORM F ON D.PROJECTINFOID=F.PROJECTINFOID
                  LEFT JOIN EPMS_ParamProjectType PT ON F.PROJECTTYPEID=PT.ParamProjectTypeID
                  LEFT JOIN MM_CITYENTITY PROVINCE ON F.PROVINCE=PROVINCE.ID
                  LEFT JOIN MM_CITYENTITY CITY ON F.AREA=CITY.ID
                  LEFT JOIN EPMS_ParamBusinessPlate PB ON F.BELONGPLATEID=PB.ParamBusinessPlateID
                  WHERE D.BIDPLANFIXORCHANGEID={0} {{0}}","bidPlanFixOrChangeId");
            // The condition is spliced in verbatim after the id filter, so it must be empty or a
            // fragment that starts with AND, for example " AND D.PACKAGEDETAILID='x'".
            strSql = string.Format(strSql,condition);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "bidPlanFixOrChangeId", DbType.String, this.BidPlanFixOrChangeId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }
        /// <summary>
        /// 删除单位工程
        /// </summary>
        /// <param name="packageDetailID"></param>
        public void DeletePackageDetailByID(string packageDetailID)
        {
            // Removes the MBM_PACKAGEDETAIL rows whose PACKAGEDETAILID equals the given id. It
            // works alone and does not depend on this object's properties.
            SqlHelper.DeleteBySingleField("MBM_PACKAGEDETAIL", "PACKAGEDETAILID", packageDetailID);
        }
        /// <summary>
        /// 根据流程id修改计划状态  仅在流程结束第一步覆盖stausUpdate.js中方法
        /// </summary>
        /// <param name="status"></param>
        public void UpdatePlanStatus(int status)
        {
            // Writes status to PLANSTATUS, typed as Int16, on the row whose id is this object's
            // BidPlanFixOrChangeId.
            SqlHelper.UpdateSingleField("MBM_BIDPLANFIXORCHANGE", "BIDPLANFIXORCHANGEID", this.BidPlanFixOrChangeId, "PLANSTATUS", DbType.Int16, status);
        }
        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectInfo()
        {
            // Filters on the ProjectInfoId property, not on the plan id, and returns every market
            // project row linked to that project form.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0}","ProjectInfoId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ProjectInfoId", DbType.String, ProjectInfoId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectBybizId()
        {
            // Finds the market project through the plan's PROJECTINFOID, so it needs only
            // BidPlanFixOrChangeId. The plan's INVITEPHASE is returned next to the project code
            // and name.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT P.MARKETPROJECTCODE,P.MARKETPROJECTNAME,B.INVITEPHASE 
                                             FROM MDM_MIDMARKETPROJECT P,MBM_BIDPLANFIXORCHANGE B WHERE P.PROJECTINFOID=B.PROJECTINFOID AND B.BIDPLANFIXORCHANGEID={0}", "BidPlanFixOrChangeId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidPlanFixOrChangeId", DbType.String, BidPlanFixOrChangeId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectInfoById(string projectId)
        {
            // The two tables are filtered separately and not joined to each other. Every market
            // project with projectId is paired with this plan's row, and if either side has no
            // match the result is empty.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                SELECT P.MARKETPROJECTCODE,P.MARKETPROJECTNAME,B.INVITEPHASE FROM MDM_MIDMARKETPROJECT P,MBM_BIDPLANFIXORCHANGE B WHERE P.PROJECTINFOID={0} AND B.BIDPLANFIXORCHANGEID={1} ", "projectId", "BidPlanFixOrChangeId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "projectId", DbType.String, projectId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidPlanFixOrChangeId", DbType.String, BidPlanFixOrChangeId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMarketProjectById(string marketProjectId)
        {
            // The single escaped value sits inside one pair of quotes, so it matches one id
            // literally. For example, "a,b" becomes IN ('a,b') and is not read as two ids.
            string strSql = string.Format(@"SELECT P.MARKETPROJECTCODE,P.MARKETPROJECTNAME,B.INVITEPHASE,F.PROJECTINFOID
                               FROM MDM_MIDMARKETPROJECT P,MBM_BIDPLANFIXORCHANGE B,MDM_PROJECTINFOFORM F WHERE P.PROJECTINFOID=F.PROJECTINFOID AND P.PROJECTINFOID=B.PROJECTINFOID AND P.MIDMARKETPROJECTID IN ('{0}')",EscapeSqlValue(marketProjectId));
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
        }

        /// <summary>
        /// 撤销流程，删除投标计划流程相关内容
        /// </summary>
        public void DeleteBidPlanByFlowID(string projectInfoId)
        {
            // Both DELETE statements go in one command text, so they run in a single round trip.
            // The first uses the projectInfoId argument, not the ProjectInfoId property; the
            // second uses this object's plan id.
            string strDelete = @"DELETE FROM MDM_MIDMARKETPROJECT WHERE PROJECTINFOID={0}
                                      DELETE FROM MBM_BIDPLANFIXORCHANGE WHERE BIDPLANFIXORCHANGEID={1}";
            // FormatSql maps {0} and {1} to the named parameters in the order given, which must
            // match the two AddInParameter calls that follow.
            strDelete = SqlDialectFactory.DBDialectInstance.FormatSql(strDelete, "ProjectInfoId", "BidPlanFixOrChangeId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strDelete);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ProjectInfoId", DbType.String, projectInfoId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidPlanFixOrChangeId", DbType.String, BidPlanFixOrChangeId);
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// 获取投标计划信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetBidPlanInfo(string condition)
        {
            // Only plans with FLAG=1 are listed, and condition is appended unchanged after that
            // filter. It has to be empty or begin with AND.
            string strSql = string.Format(@"SELECT BIDPLANFIXORCHANGEID,TASKNAME,BIDNUMBER,CUSTOMERNAME,TENDERCHARACTER,RELEVANTDEPTID,RELEVANTDEPTNAME,BIDNUM,PACKAGENUMBER,STARTBIDDAY,PROJECTTYPENAME,PROJECTINFOID
                                               FROM MBM_BIDPLANFIXORCHANGE 
                                               WHERE FLAG=1 {0} ", condition);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 批量删除参与投标
        /// </summary>
        /// <param name="bizids"></param>
        public void DeleteBidProj(List<string> bizids)
        {
            // Convert.ToString on an enum value gives the member name, so ISBID is stored as the
            // enum name text, here 不投标.
            ChangeBidProjState(bizids, Convert.ToString(MMEnum.IsBid.不投标));
        }

        /// <summary>
        /// 批量撤销参与投标操作
        /// </summary>
        /// <param name="bizids"></param>
        public void ReBackBidProj(List<string> bizids)
        {
            // Sets ISBID back to the name 投标 for the given market projects.
            ChangeBidProjState(bizids, Convert.ToString(MMEnum.IsBid.投标));
        }

        /// <summary>
        /// 批量撤销废弃投标操作
        /// </summary>
        /// <param name="bizids"></param>
        public void DeleteReBackBidProj(List<string> bizids)
        {
            // Writes the name 废弃 into ISBID for the given market projects.
            ChangeBidProjState(bizids, Convert.ToString(MMEnum.IsBid.废弃));
        }

        /// <summary>
        /// 根据项目id集合修改投标项目状态 
        /// </summary>
        /// <param name="bizids"></param>
        /// <param name="state"></param>
        public void ChangeBidProjState(List<string> bizids,string state)
        {
            // Builds one UPDATE for all ids. A null list throws at bizids.Count before any SQL is
            // built.
            StringBuilder sql = new StringBuilder();
            string ids = string.Empty;
            for (int i = 0; i < bizids.Count; i++)
            {
                // Each id is escaped and quoted, then followed by a comma. For example, ["A",
                // "B'C"] gives "'A','B''C',".
                ids += string.Format("'{0}',", EscapeSqlValue(bizids[i]));
            }
            // Drops the trailing comma, so the example becomes "'A','B''C'".
            ids = ids.TrimEnd(',');
            // An empty list leaves ids empty and nothing is run; this also keeps the IN () list
            // from ever being empty.
            if (!string.IsNullOrEmpty(ids))
            {
                // Placeholder {1} takes the escaped state and {0} takes the quoted id list.
                sql.AppendFormat("UPDATE MDM_MIDMARKETPROJECT SET ISBID='{1}' WHERE MIDMARKETPROJECTID IN ({0});"
                                 , ids, EscapeSqlValue(state));
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, sql.ToString());
            }
        }

        /// <summary>
        /// 批量删除投标附件
        /// </summary>
        public void DeleteAttachment(List<string> bizids)
        {
            // Uses the same id-list building as ChangeBidProjState, so an empty list runs nothing.
            StringBuilder sql = new StringBuilder();
            string ids = string.Empty;
            for (int i = 0; i < bizids.Count; i++)
            {
                ids += string.Format("'{0}',", EscapeSqlValue(bizids[i]));
            }
            ids = ids.TrimEnd(',');
            if (!string.IsNullOrEmpty(ids))
            {
                // Deletes both the stored file and the attachment row using one id list. This
                // works because CreatNewAttachment gives OUTLINEATTACHMENTID the same value as the
                // file's FileId.
                sql.AppendFormat("DELETE FROM PortalFileStorage WHERE FileId IN ({0});",ids);
                sql.AppendFormat("DELETE FROM MBM_BIDPRODUCTATTACHMENT WHERE OUTLINEATTACHMENTID IN ({0});"
                                 ,  ids);
                // Both DELETE statements are sent as one batch, with the file rows removed first.
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, sql.ToString());
            }
        }

        /// <summary>
        /// 批量删除交易公告
        /// </summary>
        public void DeleteNotices(List<string> bizids)
        {
            // Uses the same quoted, escaped id list as DeleteAttachment.
            StringBuilder sql = new StringBuilder();
            string ids = string.Empty;
            for (int i = 0; i < bizids.Count; i++)
            {
                ids += string.Format("'{0}',", EscapeSqlValue(bizids[i]));
            }
            ids = ids.TrimEnd(',');
            if (!string.IsNullOrEmpty(ids))
            {
                // Notice rows share their id with the stored file, because CreatNewFile sets
                // BIDNOTICESID from FileId, so one list removes both.
                sql.AppendFormat("DELETE FROM PortalFileStorage WHERE FileId IN ({0});", ids);
                sql.AppendFormat("DELETE FROM MBM_BIDNOTICES WHERE BIDNOTICESID IN ({0});"
                                 , ids);
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, sql.ToString());
            }
        }

        /// <summary>
        /// 获取参与投标数
        /// </summary>
        /// <returns></returns>
        public string GetBiddingProjNum()
        {
            // The LEFT JOIN followed by G.BIDRESULTENTITYID IS NULL keeps only active plans
            // (FLAG=1) that have no bid-result row. It counts the market projects under those
            // plans.
            string sql = string.Format(@"SELECT COUNT(B.MARKETPROJECTID) 
                                         FROM MDM_MIDMARKETPROJECT B  
                                         JOIN MBM_BIDPLANFIXORCHANGE E ON E.PROJECTINFOID=B.PROJECTINFOID
                                         LEFT JOIN MBM_BIDRESULTENTITY G ON G.OLDBIDPLANFIXCHANGEID=E.BIDPLANFIXORCHANGEID
                                         WHERE E.FLAG=1 AND G.BIDRESULTENTITYID IS NULL");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // COUNT always returns one row, so the scalar is never null and the result is a
            // numeric string such as "0".
            return AppConfig.PortalDataBase.ExecuteScalar(cmd).ToString();
        }

        /// <summary>
        /// 招投标保证金未退数
        /// </summary>
        /// <returns></returns>
        public string GetBidSecurityNotBackNum()
        {
            // For each market project, the inner join picks the FLAG=1 loan form with the latest
            // LASTMODIFYDATE. Rows with an unreturned amount are then counted. TOP (100) PERCENT
            // lets SQL Server accept an ORDER BY inside the derived table.
            string sql = string.Format(@"SELECT COUNT(*) FROM 
                                            (SELECT TOP (100) PERCENT B.NOTRETURNAMOUNT FROM MDM_MIDMARKETPROJECT A
                                            JOIN MBM_BIDPLANFIXORCHANGE C ON A.PROJECTINFOID=C.PROJECTINFOID
                                            LEFT JOIN FRM_BIDSECURITYLOANFORM B ON A.MARKETPROJECTID=B.MARKETPROJECTID
                                            AND B.LASTMODIFYDATE=
                                                (SELECT MAX(LASTMODIFYDATE) FROM FRM_BIDSECURITYLOANFORM WHERE FLAG=1 AND A.MARKETPROJECTID=MARKETPROJECTID)
                                            WHERE B.NOTRETURNAMOUNT IS NOT NULL AND B.FLAG=1
                                            ORDER BY A.MARKETPROJECTID) M");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteScalar(cmd).ToString();
        }

        /// <summary>
        /// 招投标保证金未退金额
        /// </summary>
        /// <returns></returns>
        public string GetBidSecurityNotBackMoney()
        {
            // Uses the same latest-form selection as GetBidSecurityNotBackNum, but adds up
            // NOTRETURNAMOUNT instead of counting rows.
            string sql = string.Format(@"SELECT SUM(NOTRETURNAMOUNT) FROM 
                                            (SELECT TOP (100) PERCENT B.NOTRETURNAMOUNT FROM MDM_MIDMARKETPROJECT A
                                            JOIN MBM_BIDPLANFIXORCHANGE C ON A.PROJECTINFOID=C.PROJECTINFOID
                                            LEFT JOIN FRM_BIDSECURITYLOANFORM B ON A.MARKETPROJECTID=B.MARKETPROJECTID
                                            AND B.LASTMODIFYDATE=
                                                (SELECT MAX(LASTMODIFYDATE) FROM FRM_BIDSECURITYLOANFORM WHERE FLAG=1 AND A.MARKETPROJECTID=MARKETPROJECTID)
                                            WHERE B.NOTRETURNAMOUNT IS NOT NULL AND B.FLAG=1
                                            ORDER BY A.MARKETPROJECTID) M");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // When no rows qualify, SUM returns NULL. ExecuteScalar then gives DBNull, and
            // DBNull.ToString() is an empty string.
            string result = AppConfig.PortalDataBase.ExecuteScalar(cmd).ToString();
            // That empty string is replaced with "0.00", so callers always get a numeric string.
            if (string.IsNullOrEmpty(result))
            {
                result = "0.00";
            }
            return result;
        }

        /// <summary>
        /// 招投标保证金未退信息集合
        /// </summary>
        /// <returns></returns>
        public DataTable GetBidSecurityNotBackInfo(string strQuery, string strFilter, string strSort)
        {
            // Returns the rows behind the count and the sum above. TOTALMONEY adds up LOANAMOUNT
            // over all FLAG=1 loan forms of the project, not just the latest one. The WHERE on B's
            // columns drops projects that have no loan form.
            string sql = string.Format(@"SELECT A.MARKETPROJECTID,A.MARKETPROJECTCODE,A.MARKETPROJECTNAME,A.MANAGERNAME, 
                                                C.CUSTOMERNAME,C.STARTBIDDAY,B.NOTRETURNAMOUNT,
                                                (SELECT SUM(LOANAMOUNT) FROM FRM_BIDSECURITYLOANFORM WHERE FLAG=1 AND A.MARKETPROJECTID=MARKETPROJECTID)
                                                AS TOTALMONEY
                                         FROM MDM_MIDMARKETPROJECT A
                                         JOIN MBM_BIDPLANFIXORCHANGE C ON A.PROJECTINFOID=C.PROJECTINFOID
                                         LEFT JOIN FRM_BIDSECURITYLOANFORM B ON A.MARKETPROJECTID=B.MARKETPROJECTID
                                                                             AND B.LASTMODIFYDATE=
                                                                                (SELECT MAX(LASTMODIFYDATE) FROM FRM_BIDSECURITYLOANFORM 
                                                                                 WHERE FLAG=1 AND A.MARKETPROJECTID=MARKETPROJECTID)
                                         WHERE B.NOTRETURNAMOUNT IS NOT NULL AND B.FLAG=1
                                         ORDER BY A.MARKETPROJECTID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }


        /// <summary>
        /// 投标大屏看板
        /// </summary>
        /// <returns></returns>
        public DataTable GetBidProjInfo()
        {
            // Works per business plate. The CTE groups market projects of active plans by
            // BELONGPLATEID into BID, NOTBID from result projects with TENDERRESULT '0' in that
            // plate, and NOTRESULT, which reuses the subquery of GetBiddingProjNum.
            string strSql = string.Format(@"
                WITH TT AS 
                        (SELECT LEFT(BELONGPLATEID,LEN(BELONGPLATEID)-2) AS NAME, BELONGPLATEID,
                                                COUNT(A.MARKETPROJECTID) AS BID,(SELECT COUNT(T.MARKETPROJECTID)
                                                                          FROM MBM_BIDRESULTPROJECT T
                                                                          LEFT JOIN MBM_BIDRESULTENTITY M ON T.BIDRESULTENTITYID=M.BIDRESULTENTITYID
                                                                          WHERE TENDERRESULT='0'
                                                                          AND T.MARKETPROJECTID IN 
                                                                                    (SELECT MARKETPROJECTID FROM MDM_MIDMARKETPROJECT WHERE BELONGPLATEID=A.BELONGPLATEID)) AS NOTBID,
                                                (SELECT COUNT(K.MARKETPROJECTID) FROM MDM_MIDMARKETPROJECT K
                                                 JOIN MBM_BIDPLANFIXORCHANGE E ON E.PROJECTINFOID=K.PROJECTINFOID
                                                 LEFT JOIN MBM_BIDRESULTENTITY G ON G.OLDBIDPLANFIXCHANGEID=E.BIDPLANFIXORCHANGEID
                                                 WHERE E.FLAG=1 AND G.BIDRESULTENTITYID IS NULL) AS NOTRESULT
                                         FROM MDM_MIDMARKETPROJECT A 
                                         JOIN MBM_BIDPLANFIXORCHANGE B ON B.PROJECTINFOID=A.PROJECTINFOID AND B.FLAG=1
                                         GROUP BY A.BELONGPLATEID)
                SELECT LEFT(H.BusinessPlate,LEN(H.BusinessPlate)-2) AS NAME,TT.BID,TT.NOTBID,TT.NOTRESULT FROM EPMS_ParamBusinessPlate H 
                LEFT JOIN TT ON TT.BELONGPLATEID=H.BELONGPLATENAME");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        #region 投标上线图
        /// <summary>
        /// This property is separate from MidMarketProjectId above, and
        /// GetBussinessObjectBidProjData reads only this one. It must be set before that call.
        /// </summary>
        public string MidMarketProjectID { get; set; }
        /// <summary>
        /// 获取投标项目信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string,string> GetBussinessObjectBidProjData()
        {
            Dictionary<string, string> bizSchemaDic = new Dictionary<string, string>();
            // Like GetBussinessObjectData, this returns SQL keyed by a table name and does not run
            // it. DISTINCT collapses the duplicate rows that the joins to phase entities can
            // produce.
            bizSchemaDic.Add("MDM_MIDMARKETPROJECT", string.Format(@"
                                               SELECT DISTINCT B.*,C.PROJECTTYPENAME,B.MARKETPROJECTNAME,BIDPLANFIXORCHANGEID,
								                                             E.CUSTOMERNAME AS UNIT,F.FACTBIDOPENDATE,E.STARTBIDDAY,H.GAINCUSTOMERNAME,B.MANAGERNAME,
								                                              E.FLAG,G.BIDRESULTENTITYID,C.PROJECTTYPENAME AS TYPENAME,
                                                CASE WHEN H.TENDERRESULT='0' THEN '中标'
                                                WHEN H.TENDERRESULT='1' THEN '未中标'
                                                WHEN H.TENDERRESULT='2' THEN '已中止' END RESULT,
                                                STUFF((SELECT ',' + PHASENAME FROM ESD_PARAMPROJECTPHASE A
											                                  LEFT JOIN MDM_MIDMARKETPROJECTPHASE K ON A.PHASEID=K.PHASEID
											                                  LEFT JOIN MDM_MIDMARKETPROJECT C ON C.MIDMARKETPROJECTID=K.MIDMARKETPROJECTID
											                                  WHERE A.PHASEID IN 
				                                                                (SELECT PARENTPHASEID FROM ESD_PARAMPROJECTPHASE WHERE PHASECODE LIKE '%B%')
											                                  AND K.MIDMARKETPROJECTID=B.MIDMARKETPROJECTID FOR XML PATH('')),1,1,'') AS PHASENAME,
											   (SELECT TOP 1 DESIGNNAME FROM ESD_PROJECTPHASEENTITY WHERE MARKETPROJECTID=B.MARKETPROJECTID) AS DESIGNNAME
                                    FROM MDM_MIDMARKETPROJECT B 
                                    JOIN MBM_BIDPLANFIXORCHANGE E ON E.BIDPLANFIXORCHANGEID=B.PROJECTINFOID
                                    LEFT JOIN ESD_PARAMPROJECTTYPE C ON B.PROJECTTYPEID=C.PROJECTTYPEID
                                    LEFT JOIN ESD_PROJECTPHASEENTITY D ON D.MARKETPROJECTID=B.MARKETPROJECTID
                                    LEFT JOIN MBM_BIDPRODUCTENTITY F ON F.OLDBIDPLANFIXCHANGEID=E.BIDPLANFIXORCHANGEID
                                    LEFT JOIN MBM_BIDRESULTENTITY G ON G.OLDBIDPLANFIXCHANGEID=E.BIDPLANFIXORCHANGEID
                                    LEFT JOIN MBM_BIDRESULTPROJECT H ON H.BIDRESULTENTITYID=G.BIDRESULTENTITYID AND H.MARKETPROJECTID=B.MARKETPROJECTID
                                    WHERE E.FLAG<>2 AND B.MIDMARKETPROJECTID='{0}'"
                ,EscapeSqlValue(MidMarketProjectID)));
            return bizSchemaDic;
        }
        #endregion

        /// <summary>
        /// 招标文件
        /// </summary>
        public DataTable GetBidNotice(string id,string condition)
        {
            string str = string.Empty;
            // An empty id adds no filter, and the second half of the UNION is then limited only by
            // condition.
            if (!string.IsNullOrEmpty(id))
            {
                str= string.Format(" AND BIDRESULTENTITYID='{0}'",EscapeSqlValue(id));
            }

            // string.Format runs first. It turns {{0}} into {0} for FormatSql, puts condition into
            // both halves of the UNION, and adds the result-entity filter to the second half only.
            // UNION also removes notices that appear in both halves.
            string strSql = string.Format(@"SELECT A.* FROM MBM_BIDNOTICES A 
                                        JOIN MBM_BIDRESULTENTITY B ON A.BIDRESULTENTITYID=B.BIDRESULTENTITYID 
                                        WHERE B.OLDBIDPLANFIXCHANGEID= 
                                                    (SELECT PROJECTINFOID FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID={{0}}) {0}
                                        UNION
                                        SELECT A.* FROM MBM_BIDNOTICES A WHERE 1=1 {1} {0}", condition, str);
            // Maps the remaining {0} to the id parameter. That parameter matches notices whose
            // result entity has OLDBIDPLANFIXCHANGEID equal to the market project's PROJECTINFOID.
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "id");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "id", DbType.String,id);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 删除招标文件
        /// </summary>
        public void DeleteFile(string ids)
        {
            string str = string.Empty;
            if (!string.IsNullOrEmpty(ids))
            {
                // ids is inserted unchanged, so it must already be a quoted, comma-separated list
                // such as "'a','b'". Only notice rows are deleted here; PortalFileStorage is left
                // unchanged.
                str = string.Format("DELETE FROM MBM_BIDNOTICES WHERE BIDNOTICESID IN ({0});", ids);
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str.ToString());
            }
        }

        /// <summary>
        /// 创建新的招标文件
        /// </summary>
        public void CreatNewFile(string id)
        {
            // Loads every stored file whose FileSourceId equals id, meaning the files uploaded
            // under this result entity.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM PortalFileStorage WHERE FileSourceId={0}", "FileSourceId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "FileSourceId", DbType.String, id);
            DataTable storage = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            // The existing notices come from GetBidNotice, so this table has the MBM_BIDNOTICES
            // columns that the new rows fill in.
            DataTable notice = GetBidNotice(id, "");
            if (storage.Rows.Count>0)
            {
                string fileid = string.Empty;
                for (int i = 0; i < storage.Rows.Count; i++)
                {
                    fileid = storage.Rows[i]["FileId"].ToString();
                    // FileId is looked up among the existing notices. Only files without a notice
                    // get a new row; for example, with files F1 and F2 where F1 already has a
                    // notice, only F2 is added.
                    DataRow[] dr = notice.Select(string.Format("BIDNOTICESID='{0}'",fileid));
                    if (dr.Length==0)
                    {
                        DataRow n = notice.NewRow();
                        n["BIDNOTICESID"] = storage.Rows[i]["FileId"];
                        n["BIDRESULTENTITYID"] = id;
                        n["BIDNOTICESNAME"]= storage.Rows[i]["FileName"];
                        n["DATARAISEDATE"] = DateTime.Now;
                        notice.Rows.Add(n);
                    }
                }
                // Writes back the owning DataSet with the added rows into MBM_BIDNOTICES. When no
                // files are stored, nothing is written.
                AppConfig.PortalDataBase.UpdateDataSet(notice.DataSet, "MBM_BIDNOTICES", notice.TableName);
            }
        }

        /// <summary>
        /// 获取报价文件
        /// </summary>
        public DataTable GetBidAttachment(string id, string condition)
        {
            string str = string.Empty;
            if (!string.IsNullOrEmpty(id))
            {
                // A non-empty id limits the second half of the UNION to attachments of that
                // product entity.
                str = string.Format(" AND BIDPRODUCTENTITYID='{0}'", EscapeSqlValue(id));
            }

            // Uses the same two-step formatting as GetBidNotice: string.Format fills condition and
            // the id filter and leaves {0} for FormatSql to bind to the id parameter.
            string strSql = string.Format(@"SELECT A.* FROM MBM_BIDPRODUCTATTACHMENT A
                                        LEFT JOIN MBM_BIDPRODUCTENTITY B ON A.BIDPRODUCTENTITYID=B.BIDPRODUCTENTITYID 
                                        WHERE B.OLDBIDPLANFIXCHANGEID=
                                                (SELECT PROJECTINFOID FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID={{0}}) {0}
                                        UNION
                                        SELECT A.* FROM MBM_BIDPRODUCTATTACHMENT A WHERE 1=1 {1} {0}", condition, str);
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "id");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "id", DbType.String, id);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        public void DelAttachment(string ids)
        {
            string str = string.Empty;
            if (!string.IsNullOrEmpty(ids))
            {
                // ids must already be a quoted, comma-separated list. Only attachment rows are
                // removed, not the stored files.
                str = string.Format("DELETE FROM MBM_BIDPRODUCTATTACHMENT WHERE OUTLINEATTACHMENTID IN ({0});", ids);
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str.ToString());
            }
        }

        /// <summary>
        /// 创建新的报价文件
        /// </summary>
        public void CreatNewAttachment(string id)
        {
            // Works like CreatNewFile, but for quotation attachments, which are keyed by
            // OUTLINEATTACHMENTID instead of BIDNOTICESID.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM PortalFileStorage WHERE FileSourceId={0}", "FileSourceId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "FileSourceId", DbType.String, id);
            DataTable storage = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            DataTable attachment = GetBidAttachment(id, "");
            if (storage.Rows.Count > 0)
            {
                string fileid = string.Empty;
                for (int i = 0; i < storage.Rows.Count; i++)
                {
                    fileid = storage.Rows[i]["FileId"].ToString();
                    // Skips files that already have an attachment row with the same id, so running
                    // this again adds only files that are new since the last run.
                    DataRow[] dr = attachment.Select(string.Format("OUTLINEATTACHMENTID='{0}'", fileid));
                    if (dr.Length == 0)
                    {
                        DataRow n = attachment.NewRow();
                        n["OUTLINEATTACHMENTID"] = storage.Rows[i]["FileId"];
                        n["BIDPRODUCTENTITYID"] = id;
                        n["OUTLINEATTACHMENTNAME"] = storage.Rows[i]["FileName"];
                        n["DATARAISEDATE"] = DateTime.Now;
                        attachment.Rows.Add(n);
                    }
                }
                // Sends only the rows added above to MBM_BIDPRODUCTATTACHMENT. Nothing is written
                // when storage has no rows.
                AppConfig.PortalDataBase.UpdateDataSet(attachment.DataSet, "MBM_BIDPRODUCTATTACHMENT", attachment.TableName);
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside its SQL quotes. For example,
            // O'Neil becomes O''Neil, and null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
