/*
 * Reads and writes a personnel borrow application, identified by PersonBorrowBgFormId, together
 * with its detail rows in MIM_PERSONNELBORROWDETAIL. The id must be set before calling any method
 * that uses it; GetProjectCode, GetProjByCode and GetMaxCode are the only ones that do not.
 * Lookups supply project codes, agreements and the next serial number. The 人员填报 methods add people
 * from an address-book XML string or delete them, reading the stored rows first so each user is
 * stored once per form. CreateBorrowPersonnel then copies the form's detail rows into
 * MIM_BORROWPERSONNEL under the form's internal agreement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using EDPortal.DAL;
using System.Xml;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MIM
{
    /// <summary>
    /// 人员借用申请
    /// </summary>
    public class PersonnelBorrowApply
    {
        /// <summary>
        /// 人员借用ID
        /// </summary>
        public string PersonBorrowBgFormId { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public PersonnelBorrowApply()
        {

        }

        /// <summary>
        /// 获取当前人员借用数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            // Returns the query text keyed by table name rather than data; the id is embedded as a
            // literal with single quotes doubled, and a null id is turned into an empty string
            // before quoting.
            Dictionary<string, string> res = new Dictionary<string, string>();
            res.Add("MIM_PERSONBORROWORBGFORM", string.Format(@"SELECT * FROM MIM_PERSONBORROWORBGFORM 
                                         WHERE PERSONBORROWORBGFORMID='{0}'", (PersonBorrowBgFormId ?? string.Empty).Replace("'", "''")));
            return res;
        }

        /// <summary>
        /// 获取comboTree数据源
        /// </summary>
        /// <param name="agreementState"></param>
        /// <returns></returns>
        public DataTable GetProjectCode(int agreementState)
        {
            // DISTINCT and the NOT NULL filter give one entry per project code among agreements
            // whose USERSTATE equals agreementState; the name passed to FormatSql is the same name
            // the value is bound to below.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT DISTINCT PROJECTCODE FROM MIM_INTERNALAGREEMENTENTITY 
                                                                            WHERE PROJECTCODE IS NOT NULL AND USERSTATE ={0}", "USERSTATE");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "USERSTATE", DbType.Int32, agreementState);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取协议主体
        /// </summary>
        /// <param name="projectCode"></param>
        /// <returns></returns>
        public DataTable GetProjByCode(string projectCode)
        {
            // Several agreements may share one project code, so callers get zero or more rows,
            // each with the agreement id, code, market project id and name.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT INTERNALAGREEMENTID,INTERNALAGREEMENTCODE,MARKETPROJECTID,PROJECTNAME FROM MIM_INTERNALAGREEMENTENTITY WHERE PROJECTCODE={0}", "PROJECTCODE");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PROJECTCODE", DbType.String, projectCode);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取code
        /// </summary>
        /// <returns></returns>
        public string GetCode()
        {
            // Stays empty when no form row has this id, so callers get an empty string rather than
            // an exception; a DBNull PROJECTCODE also becomes an empty string through ToString.
            string projectCode = string.Empty;
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT PROJECTCODE FROM MIM_PERSONBORROWORBGFORM WHERE PERSONBORROWORBGFORMID={0}", "PERSONBORROWORBGFORMID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWORBGFORMID", DbType.String, PersonBorrowBgFormId);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            if (dt.Rows.Count > 0)
            {
                projectCode = dt.Rows[0]["PROJECTCODE"].ToString();
            }
            return projectCode;
        }

        /// <summary>
        /// 获取计数
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public string GetMaxCode(string year)
        {
            string count = string.Empty;
            // Builds the next four-digit serial for a year. It scans codes whose characters 5 to 8
            // equal year, whose FLAG is not 2 and that do not contain BG, adds the last four
            // characters of the highest code to 1000001 and keeps the last four digits. Example: a
            // highest code ending 0041 gives 1000042, so 0042. With no matching code MAX is NULL,
            // ISNULL supplies 0 and the result is 0001.
            string sql = @"SELECT RIGHT(1000001+ISNULL(RIGHT(MAX(PERSONBORROWCODE),4),0),4) FROM MIM_PERSONBORROWORBGFORM 
                              WHERE SUBSTRING(PERSONBORROWCODE,5,4)={0} AND FLAG<>{1} AND PERSONBORROWCODE NOT LIKE '%BG%'";
            // The two names fill {0} and {1} in that order and must equal the parameter names
            // added below.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "year", "flagDelete");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "year", DbType.String, year);
            AppConfig.PortalDataBase.AddInParameter(cmd, "flagDelete", DbType.Int16, 2);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            if (dt.Rows.Count > 0)
            {
                // An aggregate without GROUP BY returns one row, so this reads the serial string
                // computed above.
                count = dt.Rows[0][0].ToString();
            }
            return count;
        }

        #region 人员填报
        /// <summary>
        /// 获取人员
        /// </summary>
        /// <returns></returns>
        public DataTable GetPersonnel(DbTransaction dbTran)
        {
            // The left joins keep every detail row of the form even when the user has no position
            // record; a user linked to several positions appears once per position.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                 SELECT D.POSITIONNAME,A.* FROM MIM_PERSONNELBORROWDETAIL A
                                    LEFT JOIN OrganizationUsers B ON A.BORROWUSERID=B.UserId
                                    LEFT JOIN EHR_PositionUser C ON C.USERID=B.UserId
                                    LEFT JOIN EHR_Position D ON C.POSITIONID=D.POSITIONID
                                    WHERE A.PERSONBORROWORBGFORMID={0}", "PERSONBORROWORBGFORMID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWORBGFORMID", DbType.String, PersonBorrowBgFormId);
            // Passing a transaction runs the read inside it, so rows written but not yet committed
            // on that transaction are seen; null runs the read without one.
            if (dbTran == null)
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            }
            else
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd,dbTran).Tables[0] ;
            }
        }

        /// <summary>
        /// 删除人员
        /// </summary>
        public void DeletePersonnel()
        {
            // Removes all detail rows of the current form on a newly opened connection, outside
            // any caller's transaction; the anonymous object's property name must equal the
            // parameter name given to FormatSql.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MIM_PERSONNELBORROWDETAIL WHERE PERSONBORROWORBGFORMID={0}", "PERSONBORROWORBGFORMID");
            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                Dapper.SqlMapper.Execute(conn, sql, new { PERSONBORROWORBGFORMID = PersonBorrowBgFormId });
            }
        }

        /// <summary>
        /// 添加人员
        /// </summary>
        /// <param name="personnelXml"></param>
        public void CreatePersonnel(string personnelXml)
        {
            // Starts from the stored rows so the duplicate check below also covers people saved
            // earlier.
            DataTable dt = GetPersonnel(null);

            //标准的通讯录数据的xml串
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(personnelXml);
            XmlElement root = doc.DocumentElement;
            XmlNodeList workerNodes = root.ChildNodes;//获取节点下级节点
            // Each child of the root is one person and must carry id, UserCode and name
            // attributes. Rows added in this loop are visible to dt.Select, so a user listed twice
            // in the XML is added only once.
            foreach (XmlNode workerNode in workerNodes)
            {
                DataRow[] drr = dt.Select(string.Format("BORROWUSERID='{0}'", workerNode.Attributes["id"].Value));
                if (drr.Length == 0)
                {
                    DataRow pRow = dt.NewRow();
                    pRow["PERSONNELBORROWDETAILID"] = Guid.NewGuid().ToString();
                    pRow["BORROWUSERID"] = workerNode.Attributes["id"].Value;
                    pRow["BORROWUSERCODE"] = workerNode.Attributes["UserCode"].Value;
                    pRow["BORROWUSERNAME"] = workerNode.Attributes["name"].Value;
                    pRow["PERSONBORROWORBGFORMID"] = this.PersonBorrowBgFormId;
                    dt.Rows.Add(pRow);
                }
            }
            // The stored rows in dt are unchanged, so the rows added above are the only ones the
            // update has to insert.
            AppConfig.PortalDataBase.UpdateDataSet(dt.DataSet, "MIM_PERSONNELBORROWDETAIL", dt.TableName);
        }

        /// <summary>
        /// 删除单个人员
        /// </summary>
        /// <param name="personnelID"></param>
        public void DeleteSinglePersonnel(string personnelID)
        {
            // Deletes one detail row by its own key through SqlHelper; the form id is not part of
            // the filter.
            SqlHelper.DeleteBySingleField("MIM_PERSONNELBORROWDETAIL", "PERSONNELBORROWDETAILID", personnelID);
        }

        #endregion

        #region 外借人员
        /// <summary>
        /// 构建外借人员
        /// </summary>
        public void CreateBorrowPersonnel()
        {
            // Three result sets in one batch: the form's detail rows, every existing
            // MIM_BORROWPERSONNEL row, and the form's agreement id. All three use the same formId
            // parameter.
            string sql = @"SELECT A.*,B.INTERNALAGREEMENTID FROM MIM_PERSONNELBORROWDETAIL A
                                            LEFT JOIN MIM_PERSONBORROWORBGFORM B ON A.PERSONBORROWORBGFORMID=B.PERSONBORROWORBGFORMID
                                       WHERE A.PERSONBORROWORBGFORMID={0};
                                       SELECT * FROM MIM_BORROWPERSONNEL;
                                       SELECT INTERNALAGREEMENTID FROM MIM_PERSONBORROWORBGFORM WHERE PERSONBORROWORBGFORMID={0}";

            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "formId");
            DataSet ds = new DataSet();
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "formId", DbType.String, this.PersonBorrowBgFormId);
            // Names the result tables in the order the SELECTs run, so the lines below can look
            // them up by name.
            AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_PERSONNELBORROWDETAIL", "MIM_BORROWPERSONNEL", "MIM_PERSONBORROWORBGFORM" });
            DataTable dtPersonnel = ds.Tables["MIM_PERSONNELBORROWDETAIL"];
            DataTable dtBorrow = ds.Tables["MIM_BORROWPERSONNEL"];
            DataTable dtInter = ds.Tables["MIM_PERSONBORROWORBGFORM"];
            // Nothing is added unless the form row exists, because its INTERNALAGREEMENTID becomes
            // the agreement of every new row.
            if (dtInter.Rows.Count > 0)
            {
                if (dtPersonnel.Rows.Count > 0)
                {
                    // Each detail row yields a new borrow row with a fresh id, with user, station
                    // and dates copied into the NEW columns. Existing borrow rows are not
                    // compared, so each call adds one row per detail row.
                    for (int i = 0; i < dtPersonnel.Rows.Count; i++)
                    {
                        DataRow drBorrow = dtBorrow.NewRow();
                        drBorrow["BORROWPERSONNELID"] = Guid.NewGuid();
                        drBorrow["INTERNALAGREEMENTID"] = dtInter.Rows[0]["INTERNALAGREEMENTID"];
                        drBorrow["NEWBORROWUSERID"] = dtPersonnel.Rows[i]["BORROWUSERID"];
                        drBorrow["NEWBORROWUSERCODE"] = dtPersonnel.Rows[i]["BORROWUSERCODE"];
                        drBorrow["NEWBORROWUSERNAME"] = dtPersonnel.Rows[i]["BORROWUSERNAME"];
                        drBorrow["NEWUSERSTATION"] = dtPersonnel.Rows[i]["USERSTATION"];
                        drBorrow["NEWSTARTDATE"] = dtPersonnel.Rows[i]["STARTDATE"];
                        drBorrow["NEWENDDATE"] = dtPersonnel.Rows[i]["ENDDATE"];
                        dtBorrow.Rows.Add(drBorrow);
                    }
                }

            }

            // Only the rows added in the loop are new in dtBorrow, so they are what the update
            // writes; with no form row or no detail rows there is nothing to write.
            AppConfig.PortalDataBase.UpdateDataSet(dtBorrow.DataSet, "MIM_BORROWPERSONNEL", dtBorrow.TableName);
        }

        #endregion
    }
}
