/*
 * Manages education training projects and the trainee and trainer rows attached to them. The
 * instance's EducationTrainProjectId keys the project query, the trainee list and the trainee
 * import. AddTrainee first loads the current trainee list so that users already on the project are
 * skipped, then writes the new rows in one UpdateDataSet call. Projects are soft-deleted by
 * setting FLAG to 2. Trainee and trainer rows are physically deleted, either one at a time or for
 * a list of project ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.TrainManagement
{
    public class EducationTrainProject
    {
        /// <summary>
        /// Set this before GetTraineeList or AddTrainee; the first filters on it and the second
        /// stamps it on every new trainee row.
        /// </summary>
        public string EducationTrainProjectId { get; set; }

        public EducationTrainProject(){ }

        public EducationTrainProject(string id)
        {
            EducationTrainProjectId = id;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var sqlTextDictionary = new Dictionary<string, string>();

            // Returns a map from table name to the query for this project; the id is
            // quote-escaped.
            sqlTextDictionary.Add("EHR_EDUCATIONTRAINPROJECT", string.Format(@"SELECT * FROM EHR_EDUCATIONTRAINPROJECT WHERE EDUCATIONTRAINPROJECTID='{0}'
                                                                AND ISNULL(FLAG,0)<>2", EscapeSql(EducationTrainProjectId)));
            return sqlTextDictionary;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectDataOfJoinTrainee(string joinTraineeId)
        {
            var sqlTextDictionary = new Dictionary<string, string>();

            // Keyed by the trainee row's own id, which is passed in, not by the project id held on
            // the instance.
            sqlTextDictionary.Add("EHR_JOINTRAINEE", string.Format(@"SELECT * FROM EHR_JOINTRAINEE WHERE JOINTRAINEEID='{0}'
                                                                AND ISNULL(FLAG,0)<>2", EscapeSql(joinTraineeId)));
            return sqlTextDictionary;
        }

        /// <summary>
        /// 获教育培训项目信息列表
        /// </summary>
        /// <param name="strCondition">条件</param>
        /// <returns></returns>
        public DataTable GetEducationTrainProjectList(string strCondition)
        {
            // strCondition is appended verbatim, so it must be empty or begin with AND. Newest
            // training start date comes first, then underlying department code.
            var sb = string.Format(@"SELECT EDUCATIONTRAINPROJECTID,TRAINPROJECTCODE,TRAINPROJECTNAME,*
                                            FROM EHR_EDUCATIONTRAINPROJECT
                                            WHERE ISNULL(FLAG,0) <> 2
                                            {0}
                                            ORDER BY TRAINSTDATE DESC,UNDERDEPTCODE", strCondition);
            using (var dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取培训人员名单
        /// </summary>
        /// <returns></returns>
        public DataTable GetTraineeList()
        {
            // Lists the trainees of this project that are not flagged 2. AddTrainee uses this list
            // as its duplicate check.
            var sb = string.Format(@"SELECT *
                                            FROM EHR_JOINTRAINEE
                                            WHERE ISNULL(FLAG,0) <> 2
                                            AND EDUCATIONTRAINPROJECTID ='{0}'", EscapeSql(EducationTrainProjectId));
            using (var dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 导入人员
        /// </summary>
        /// <param name="userXml"></param>
        public void AddTrainee(string userXml)
        {
            // Null or empty XML returns without touching the database.
            if (!string.IsNullOrEmpty(userXml))
            {
                XmlDocument domLeft = new XmlDocument();
                domLeft.LoadXml(userXml);
                // Every <o> element at any depth is one user. Each must carry id, UserCode, name,
                // Sex, DEPTID, DEPTNAME, USERRANK and EDUCATION attributes, because a missing one
                // makes Attributes[...] null and .Value throws.
                XmlNodeList leftNodeList = domLeft.SelectNodes("//o");
                // leftTable is an empty table shaped like EHR_JOINTRAINEE that collects only new
                // rows. existTable is loaded once, before the loop.
                DataTable leftTable = CommonHelper.GetTableStruct("EHR_JOINTRAINEE");
                DataTable existTable = GetTraineeList();
                if (leftNodeList.Count > 0)
                {
                    foreach (XmlNode node in leftNodeList)
                    {
                        // A node whose id already appears as USERID on this project is skipped.
                        // The check only sees rows loaded before the loop, so the same id twice in
                        // one XML gives two new rows. Quotes are doubled because DataTable.Select
                        // also uses single-quoted literals.
                        if (existTable.Rows.Count > 0)
                            if (existTable.Select(string.Format("USERID ='{0}'",
                                                                EscapeSql(node.Attributes["id"].Value.ToString()))).Length > 0) continue;

                        DataRow user = leftTable.NewRow();
                        // A fresh key is generated for each row. Fields the XML does not supply
                        // start at 0 or empty, and FLAG 0 keeps the row visible to the FLAG<>2
                        // queries.
                        user["JOINTRAINEEID"] = Guid.NewGuid();
                        user["EDUCATIONTRAINPROJECTID"] = EducationTrainProjectId;
                        user["USERID"] = node.Attributes["id"].Value.ToString();
                        user["USERCODE"] = node.Attributes["UserCode"].Value.ToString();
                        user["USERNAME"] = node.Attributes["name"].Value.ToString();
                        user["SEX"] = node.Attributes["Sex"].Value.ToString();
                        user["DEPTID"] = node.Attributes["DEPTID"].Value.ToString();
                        user["DEPTNAME"] = node.Attributes["DEPTNAME"].Value.ToString();
                        // The USERRANK attribute is stored in the DUTY column.
                        user["DUTY"] = node.Attributes["USERRANK"].Value.ToString();
                        user["EDUCATION"] = node.Attributes["EDUCATION"].Value.ToString();
                        user["TRAININGCLASSHOUR"] = 0;
                        user["CERTIFICATENO"] = string.Empty;
                        user["SCORE"] = 0;
                        user["COST"] = 0;
                        user["TRAINING"] = string.Empty;
                        user["FLAG"] = 0;
                        leftTable.Rows.Add(user);
                    }
                    // Runs once after the loop whenever the XML had at least one <o> node, even if
                    // every node was skipped as already present.
                    AppConfig.PortalDataBase.UpdateDataSet(leftTable.DataSet, "EHR_JOINTRAINEE", leftTable.TableName);
                }
            }
        }

        /// <summary>
        /// 删除教育培训项目
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteEducationTrainProjectByIds(List<string> ids)
        {
            // Example: ids a and b build 'a','b', and Trim strips the trailing comma before the
            // text goes into IN (...). An empty list issues no SQL.
            if (ids.Count > 0)
            {
                string arrIds = string.Empty;
                foreach (var id in ids)
                {
                    arrIds += string.Format("'{0}',", EscapeSql(id));
                }

                // The {1} argument sets FLAG to 2, which hides these projects from every query
                // here. Their trainee and trainer rows are not changed by this call.
                string str = string.Format("UPDATE EHR_EDUCATIONTRAINPROJECT SET FLAG={1} WHERE EDUCATIONTRAINPROJECTID IN ({0})", arrIds.Trim(new char[] { ',' }), 2);
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str);
            }
        }

        /// <summary>
        /// 删除培训需求培训内容明细信息
        /// </summary> 
        public void DeleteDeptTrainReqDeclareDetailByDTId(string id)
        {
            // Soft-deletes a department training requirement detail row by its id, with the same
            // statement DeptTrainReqDeclare uses.
            string deleteGrid = string.Format(@"UPDATE EHR_DEPTTRAINREQDECLAREDT
                                               SET FLAG = 2
                                               WHERE DEPTTRAINREQDECLAREDTID= '{0}'", EscapeSql(id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, deleteGrid);
        }

        /// <summary>
        /// 删除参训人员
        /// </summary>
        /// <param name="id"></param>
        public void DeleteTraineeById(string id)
        {
            // Physically deletes one trainee row by its own id, with no transaction.
            string str = string.Format(@"DELETE FROM EHR_JOINTRAINEE
                                               WHERE JOINTRAINEEID= '{0}'", EscapeSql(id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str);
        }

        /// <summary>
        /// 删除参训人员
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteTraineeByProjectId(List<string> ids)
        {
            // Builds the id list the same way as DeleteEducationTrainProjectByIds, but physically
            // deletes every trainee of those projects.
            if (ids.Count > 0)
            {
                string arrIds = string.Empty;
                foreach (var id in ids)
                {
                    arrIds += string.Format("'{0}',", EscapeSql(id));
                }

                string str = string.Format(@"DELETE FROM EHR_JOINTRAINEE
                                                   WHERE EDUCATIONTRAINPROJECTID IN ({0})", arrIds.Trim(new char[] { ',' }));
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str);
            }
        }

        /// <summary>
        /// 删除培训讲师
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteTrainerByProjectId(List<string> ids)
        {
            // Same list building, applied to EHR_JOINTRAINER; trainer rows of the listed projects
            // are physically deleted.
            if (ids.Count > 0)
            {
                string arrIds = string.Empty;
                foreach (var id in ids)
                {
                    arrIds += string.Format("'{0}',", EscapeSql(id));
                }

                string str = string.Format(@"DELETE FROM EHR_JOINTRAINER
                                                   WHERE EDUCATIONTRAINPROJECTID IN ({0})", arrIds.Trim(new char[] { ',' }));
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str);
            }
        }

        /// <summary>
        /// Doubles single quotes so each id stays one SQL literal; null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
