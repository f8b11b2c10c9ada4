/*
 * Handles a change request to a personnel borrow form: the current form is identified by
 * PersonBorrowBgFormId, and a separate code names the form being changed. A code containing BG is
 * matched against PERSONBORROWBGCODE with APPLYORCHANGE '1', and any other code against
 * PERSONBORROWCODE with APPLYORCHANGE '0'; every method that takes a code branches on this test.
 * GetApplyCode lists selectable codes, and GetApplyDataByCode loads the base form and derives the
 * next change code. GetOldPerson and GetNewPersonnel split the people into those carried over from
 * the base form and those added on this form, and CreatePersonnel adds people found in neither.
 * CreateAllPersonnel then writes this form's people into MIM_BORROWPERSONNEL, inserting new users
 * and updating the end dates of users already there.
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
    /// 人员借用变更
    /// </summary>
    public class PersonnelBorrowBG
    {
        /// <summary>
        /// 人员借用Id
        /// </summary>
        public string PersonBorrowBgFormId { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public PersonnelBorrowBG()
        {

        }

        /// <summary>
        /// 获取人员申请变更数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            // Returns the query text keyed by table name rather than data, with the id quoted and
            // single quotes doubled; a null id is turned into an empty string first.
            Dictionary<string, string> res = new Dictionary<string, string>();
            res.Add("MIM_PERSONBORROWORBGFORM", string.Format(@"SELECT * FROM MIM_PERSONBORROWORBGFORM 
                                         WHERE PERSONBORROWORBGFORMID='{0}'", (PersonBorrowBgFormId ?? string.Empty).Replace("'", "''")));
            return res;
        }

        /// <summary>
        /// 获取编码Code
        /// </summary>
        /// <returns></returns>
        public string GetCode()
        {
            // Reads this form's PERSONBORROWCODE. A row with this id must exist: with no row
            // ExecuteScalar yields null and the ToString call throws.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT PERSONBORROWCODE FROM MIM_PERSONBORROWORBGFORM WHERE PERSONBORROWORBGFORMID={0}", "PERSONBORROWORBGFORMID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWORBGFORMID", DbType.String, this.PersonBorrowBgFormId);
            return AppConfig.PortalDataBase.ExecuteScalar(cmd).ToString();
        }

        #region 获取comboBox数据源
        /// <summary>
        /// 获取变更申请的编号
        /// </summary>
        /// <returns></returns>
        public DataTable GetApplyCode(int state, int isEnabled)
        {
            // The WHERE test on B.USERSTATE drops forms with no matching agreement, because a NULL
            // from the left join never equals the state.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.PERSONBORROWCODE,A.PERSONBORROWBGCODE FROM MIM_PERSONBORROWORBGFORM A 
                                                                            LEFT JOIN MIM_INTERNALAGREEMENTENTITY B ON A.INTERNALAGREEMENTID=B.INTERNALAGREEMENTID
                                                                            WHERE B.USERSTATE={0} AND A.ISENABLED={1}", "STATE", "ISENABLED");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "STATE", DbType.Int32, state);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ISENABLED", DbType.Int32, isEnabled);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // For rows that already have a change code, that code overwrites
                    // PERSONBORROWCODE, so the single column the combo box reads shows the latest
                    // code of each form. DBNull converts to an empty string and leaves the
                    // original code. Example: a row with codes X and XBG02 is returned with
                    // PERSONBORROWCODE XBG02.
                    if (!string.IsNullOrEmpty(dt.Rows[i]["PERSONBORROWBGCODE"].ToString()))
                    {
                        dt.Rows[i]["PERSONBORROWCODE"] = dt.Rows[i]["PERSONBORROWBGCODE"];
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取当前申请的旧数据
        /// </summary>
        /// <param name="applyCode"></param>
        /// <returns></returns>
        public DataTable GetOldPerson(string applyCode, DbTransaction dbTran)
        {
            string sql = string.Empty;
            // A code containing BG identifies a change form, so the base people come from the form
            // holding that change code; otherwise they come from the original application.
            if (applyCode.Contains("BG"))
            {
                // Subquery C lists the base form's people under short aliases. The left join to D,
                // this form's own detail rows, places this form's columns beside each base person
                // when the same user is on both, and NULLs otherwise. Every base person is
                // returned even if this form has no rows.
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM 
                                                                            (SELECT A.PERSONNELBORROWDETAILID AS ID,A.BORROWUSERID AS USERID,A.BORROWUSERCODE AS USERCODE,A.BORROWUSERNAME AS USERNAME,A.USERSTATION AS STATION,A.STARTDATE AS START,
                                                                                    A.ENDDATE AS ENDT FROM MIM_PERSONNELBORROWDETAIL A 
                                                                             LEFT JOIN MIM_PERSONBORROWORBGFORM B ON A.PERSONBORROWORBGFORMID=B.PERSONBORROWORBGFORMID
                                                                             WHERE B.PERSONBORROWBGCODE={0} AND B.APPLYORCHANGE='1') C
                                                                             LEFT JOIN (SELECT * FROM MIM_PERSONNELBORROWDETAIL WHERE PERSONBORROWORBGFORMID={1}) D
                                                                             ON  C.USERID=D.BORROWUSERID", "PERSONBORROWCODE", "PERSONBORROWORBGFORMID");
            }
            else
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT * FROM 
                                                                            (SELECT A.PERSONNELBORROWDETAILID AS ID,A.BORROWUSERID AS USERID,A.BORROWUSERCODE AS USERCODE,A.BORROWUSERNAME AS USERNAME,A.USERSTATION AS STATION,A.STARTDATE AS START,
                                                                                    A.ENDDATE AS ENDT FROM MIM_PERSONNELBORROWDETAIL A 
                                                                             LEFT JOIN MIM_PERSONBORROWORBGFORM B ON A.PERSONBORROWORBGFORMID=B.PERSONBORROWORBGFORMID
                                                                             WHERE B.PERSONBORROWCODE={0} AND B.APPLYORCHANGE='0') C
                                                                             LEFT JOIN (SELECT * FROM MIM_PERSONNELBORROWDETAIL WHERE PERSONBORROWORBGFORMID={1}) D
                                                                             ON  C.USERID=D.BORROWUSERID", "PERSONBORROWCODE", "PERSONBORROWORBGFORMID");

            }

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // The names passed to FormatSql for {0} and {1} are matched by these parameter names,
            // so the order of the two AddInParameter calls follows those names.
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWCODE", DbType.String, applyCode);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWORBGFORMID", DbType.String, this.PersonBorrowBgFormId);
            // With a transaction the read sees rows not yet committed on it; with null it runs
            // without one.
            if (dbTran == null)
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            }
            else
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd, dbTran).Tables[0];
            }
        }

        /// <summary>
        /// 获取当前申请的新数据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTable GetNewPersonnel(string code, DbTransaction dbTran)
        {
            string sql = string.Empty;
            // Uses the same BG test as GetOldPerson, so both methods always compare against the
            // same base form.
            if (code.Contains("BG"))
            {
                // Returns this form's people with position names, minus every user already on the
                // base form named by code. Together with GetOldPerson this separates people added
                // on this form from carried-over ones.
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                 SELECT D.POSITIONNAME,A.* FROM MIM_PERSONNELBORROWDETAIL A
                                 LEFT JOIN OrganizationUsers B ON A.BORROWUSERID=B.UserId
                                 LEFT JOIN EHR_PositionUser C ON C.USERID=B.UserId
                                 LEFT JOIN EHR_Position D ON C.POSITIONID=D.POSITIONID
                                 WHERE A.PERSONBORROWORBGFORMID={0} AND BORROWUSERID NOT IN
                                    (SELECT BORROWUSERID FROM MIM_PERSONNELBORROWDETAIL A 
                                     LEFT JOIN MIM_PERSONBORROWORBGFORM B ON A.PERSONBORROWORBGFORMID=B.PERSONBORROWORBGFORMID
                                     WHERE B.PERSONBORROWBGCODE={1} AND B.APPLYORCHANGE='1')", "PERSONBORROWORBGFORMID", "PERSONBORROWCODE");
            }
            else
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                 SELECT D.POSITIONNAME,A.* FROM MIM_PERSONNELBORROWDETAIL A
                                 LEFT JOIN OrganizationUsers B ON A.BORROWUSERID=B.UserId
                                 LEFT JOIN EHR_PositionUser C ON C.USERID=B.UserId
                                 LEFT JOIN EHR_Position D ON C.POSITIONID=D.POSITIONID
                                 WHERE A.PERSONBORROWORBGFORMID={0} AND BORROWUSERID NOT IN
                                    (SELECT BORROWUSERID FROM MIM_PERSONNELBORROWDETAIL A 
                                     LEFT JOIN MIM_PERSONBORROWORBGFORM B ON A.PERSONBORROWORBGFORMID=B.PERSONBORROWORBGFORMID
                                     WHERE B.PERSONBORROWCODE={1} AND B.APPLYORCHANGE='0')", "PERSONBORROWORBGFORMID", "PERSONBORROWCODE");
            }

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWORBGFORMID", DbType.String, this.PersonBorrowBgFormId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWCODE", DbType.String, code);
            if (dbTran == null)
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            }
            else
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd, dbTran).Tables[0];
            }
        }

        /// <summary>
        /// 根据基编号获取整个申请的数据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTable GetApplyDataByCode(string code)
        {
            DataTable dt = null;
            if (code.Contains("BG"))
            {
                // For a change code, the last two characters plus 101, cut to two digits, give the
                // next sequence. Example: a code ending 03 gives 104, so CODE becomes 04, which is
                // then prefixed below.
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT RIGHT(101+ISNULL(RIGHT(PERSONBORROWBGCODE,2),0),2) AS CODE,* FROM MIM_PERSONBORROWORBGFORM 
                                                WHERE PERSONBORROWBGCODE={0}", "PERSONBORROWBGCODE");
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWBGCODE", DbType.String, code);
                dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    string borrowCode = dt.Rows[0]["PERSONBORROWBGCODE"].ToString();
                    // The change code must be at least 14 characters long or Substring throws. Its
                    // first 14 characters are joined to the new two-digit sequence, and only the
                    // first row gets the composed code.
                    string addcode = borrowCode.Substring(0, 14);
                    dt.Rows[0]["CODE"] = addcode + dt.Rows[0]["CODE"];
                }
            }
            else
            {
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT PERSONBORROWCODE AS CODE,* FROM MIM_PERSONBORROWORBGFORM 
                                                WHERE PERSONBORROWCODE={0}", "PERSONBORROWCODE");
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWCODE", DbType.String, code);
                dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // For an original application code, the first change code is that code
                    // followed by BG01; code X gives XBG01.
                    dt.Rows[0]["CODE"] = dt.Rows[0]["CODE"] + "BG01";
                }
            }

            return dt;
        }

        /// <summary>
        /// 获取整个申请的数据
        /// </summary>
        /// <param name="dbTran"></param>
        /// <returns></returns>
        public DataTable GetAllPersonnel(DbTransaction dbTran)
        {
            // Returns every detail row of this form with the form's own columns attached; the
            // WHERE on B keeps only rows whose form exists.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                 SELECT * FROM MIM_PERSONNELBORROWDETAIL A 
                                 LEFT JOIN MIM_PERSONBORROWORBGFORM B ON A.PERSONBORROWORBGFORMID=B.PERSONBORROWORBGFORMID
                                 WHERE B.PERSONBORROWORBGFORMID={0}", "PERSONBORROWORBGFORMID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWORBGFORMID", DbType.String, PersonBorrowBgFormId);
            if (dbTran == null)
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            }
            else
            {
                return AppConfig.PortalDataBase.ExecuteDataSet(cmd, dbTran).Tables[0];
            }
        }

        #endregion

        #region 人员填报
        /// <summary>
        /// 删除人员
        /// </summary>
        public void DeletePersonnel()
        {
            // Removes every detail row of this form through SqlHelper, keyed by the form id.
            SqlHelper.DeleteBySingleField("MIM_PERSONNELBORROWDETAIL", "PERSONBORROWORBGFORMID", PersonBorrowBgFormId);
        }

        /// <summary>
        /// 删除单个人员
        /// </summary>
        /// <param name="personnelID"></param>
        public void DeleteSinglePersonnel(string personnelID)
        {
            // Removes one detail row by its own key; the form id is not part of the filter.
            SqlHelper.DeleteBySingleField("MIM_PERSONNELBORROWDETAIL", "PERSONNELBORROWDETAILID", personnelID);
        }

        /// <summary>
        /// 添加人员
        /// </summary>
        /// <param name="personnelXml"></param>
        public void CreatePersonnel(string personnelXml,string code)
        {
            // Both lookups are needed: dt leaves out users already on the base form, so oldDt is
            // checked too, which keeps carried-over users from being added again.
            DataTable dt = GetNewPersonnel(code,null);
            DataTable oldDt = GetOldPerson(code, null);

            //标准的通讯录数据的xml串
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(personnelXml);
            XmlElement root = doc.DocumentElement;
            XmlNodeList workerNodes = root.ChildNodes;//获取节点下级节点
            // Each child of the root is one person with id, UserCode and name attributes. A user
            // is added only when absent from both tables. A user listed twice in the XML is caught
            // by dt.Select, which sees the row added the first time.
            foreach (XmlNode workerNode in workerNodes)
            {
                DataRow[] drr = dt.Select(string.Format("BORROWUSERID='{0}'", workerNode.Attributes["id"].Value));
                DataRow[] oldDrr = oldDt.Select(string.Format("USERID='{0}'", workerNode.Attributes["id"].Value));
                if (drr.Length == 0 && oldDrr.Length == 0)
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
            // dt comes from GetNewPersonnel, so only the rows added above are new and inserted.
            AppConfig.PortalDataBase.UpdateDataSet(dt.DataSet, "MIM_PERSONNELBORROWDETAIL", dt.TableName);
        }

        /// <summary>
        /// 删除旧人员
        /// </summary>
        /// <param name="code"></param>
        public void DeleteOldPerson(string code)
        {
            string sql = string.Empty;
            // Deletes all detail rows of this form, but only when this form carries the given code
            // in the column the BG test selects. Otherwise the subquery finds no row and nothing
            // is removed. Example: form F with PERSONBORROWCODE X is cleared by
            // DeleteOldPerson("X") but not by DeleteOldPerson("Y").
            if (code.Contains("BG"))
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MIM_PERSONNELBORROWDETAIL WHERE 
                                                                         PERSONBORROWORBGFORMID =
                                                                            (SELECT PERSONBORROWORBGFORMID FROM MIM_PERSONBORROWORBGFORM WHERE PERSONBORROWBGCODE={0} AND PERSONBORROWORBGFORMID={1})", "PERSONBORROWCODE", "PERSONBORROWORBGFORMID");
            }
            else
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MIM_PERSONNELBORROWDETAIL WHERE 
                                                                         PERSONBORROWORBGFORMID =
                                                                            (SELECT PERSONBORROWORBGFORMID FROM MIM_PERSONBORROWORBGFORM WHERE PERSONBORROWCODE={0} AND PERSONBORROWORBGFORMID={1})", "PERSONBORROWCODE", "PERSONBORROWORBGFORMID");
            }

            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                // Runs on a newly opened connection outside any caller's transaction; the
                // anonymous object's property names must equal both parameter names given to
                // FormatSql.
                Dapper.SqlMapper.Execute(conn, sql, new { PERSONBORROWORBGFORMID = PersonBorrowBgFormId, PERSONBORROWCODE = code });
            }
        }
        #endregion

        #region 外借人员
        /// <summary>
        /// 构建外借人员
        /// </summary>
        public void CreateAllPersonnel()
        {
            // Three result sets bound to the same form id: this form's detail rows, the borrow
            // rows already recorded for the form's agreement, and that agreement id.
            string sql = @"SELECT * FROM MIM_PERSONNELBORROWDETAIL WHERE PERSONBORROWORBGFORMID={0};
                          SELECT * FROM MIM_BORROWPERSONNEL WHERE INTERNALAGREEMENTID=
                                (SELECT INTERNALAGREEMENTID FROM MIM_PERSONBORROWORBGFORM WHERE PERSONBORROWORBGFORMID={0});
                          SELECT INTERNALAGREEMENTID FROM MIM_PERSONBORROWORBGFORM WHERE PERSONBORROWORBGFORMID={0}";

            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "PERSONBORROWORBGFORMID");
            DataSet ds = new DataSet();
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PERSONBORROWORBGFORMID", DbType.String, this.PersonBorrowBgFormId);
            AppConfig.PortalDataBase.LoadDataSet(cmd, ds, new string[] { "MIM_PERSONNELBORROWDETAIL", "MIM_BORROWPERSONNEL", "MIM_PERSONBORROWORBGFORM" });
            DataTable dtPersonnel = ds.Tables["MIM_PERSONNELBORROWDETAIL"];
            DataTable dtBorrow = ds.Tables["MIM_BORROWPERSONNEL"];
            DataTable dtInter = ds.Tables["MIM_PERSONBORROWORBGFORM"];
            // With no form row nothing is inserted or changed, and the update below has nothing to
            // write.
            if (dtInter.Rows.Count > 0)
            {
                if (dtPersonnel.Rows.Count > 0)
                {
                    string userID = string.Empty;
                    for (int i = 0; i < dtPersonnel.Rows.Count; i++)
                    {
                        userID = dtPersonnel.Rows[i]["BORROWUSERID"].ToString();
                        // Borrow rows are matched by NEWBORROWUSERID. Rows added earlier in this
                        // loop are visible to Select, so a user appearing twice in the details is
                        // inserted once and then gets its end date from the later row.
                        DataRow[] dr = dtBorrow.Select(string.Format("NEWBORROWUSERID='{0}'", userID));
                        if (dr.Length == 0)
                        {
                            // A user new to the agreement gets a fresh borrow row copying code,
                            // name, station and both dates from this form.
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
                        else
                        {
                            // A user already recorded keeps its start date and station; only
                            // NEWENDDATE takes this form's end date, and only on the first
                            // matching row.
                            DataRow dr1 = dr[0];
                            dr1["NEWENDDATE"] = dtPersonnel.Rows[i]["ENDDATE"];
                        }
                    }

                }

            }

            // Writes both the rows inserted above and the end-date changes made to existing rows.
            AppConfig.PortalDataBase.UpdateDataSet(dtBorrow.DataSet, "MIM_BORROWPERSONNEL", dtBorrow.TableName);

        }
        #endregion
    }
}
