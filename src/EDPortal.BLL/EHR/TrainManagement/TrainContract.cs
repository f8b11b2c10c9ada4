/*
 * Manages training contracts and the training projects linked to each contract through detail
 * rows. The instance's TrainContractId keys the contract query, the detail list and the project
 * import. AddTrainProject loads the existing details first so that projects already on the
 * contract are skipped, then saves the new rows with one UpdateDataSet call. Contracts and their
 * details are soft-deleted together by setting FLAG to 2. A single detail row is removed with a
 * physical DELETE.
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
    public class TrainContract
    {
        /// <summary>
        /// Set this before GetTrainProjectDetailList or AddTrainProject, which filter on it and
        /// stamp it on new detail rows.
        /// </summary>
        public string TrainContractId { get; set; }

        public TrainContract(){ }

        public TrainContract(string id)
        {
            TrainContractId = id;
        }

        /// <summary>
        /// 获取业务实体数据
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            var sqlTextDictionary = new Dictionary<string, string>();

            // Maps the table name to the query for this contract, with the id quote-escaped.
            sqlTextDictionary.Add("EHR_TRAINCONTRACTENTITY", string.Format(@"SELECT * FROM EHR_TRAINCONTRACTENTITY WHERE TRAINCONTRACTID='{0}' 
                                                                    AND ISNULL(FLAG,0)<>2", EscapeSql(TrainContractId)));
            return sqlTextDictionary;
        }

        /// <summary>
        /// 获取教育培训合同列表
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetTrainContractList(string condition)
        {
            // The LEFT JOIN yields one row per detail, and DISTINCT E.* folds them back to one row
            // per contract. A contract with no details passes the D.FLAG test, since a null
            // becomes 0. A contract whose details are all flagged 2 is filtered out. condition is
            // appended verbatim and must be empty or start with AND.
            var sb = string.Format(@"SELECT DISTINCT E.*
                                            FROM EHR_TRAINCONTRACTENTITY E
                                            LEFT JOIN EHR_TRAINCONTRACTDETAIL D ON E.TRAINCONTRACTID = D.TRAINCONTRACTID
                                            WHERE ISNULL(E.FLAG,0) <> 2
                                            AND ISNULL(D.FLAG,0) <> 2
                                            {0}", condition);

            using (var dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取培训项目列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetTrainProjectDetailList()
        {
            // Lists the non-deleted detail rows of this contract. AddTrainProject uses this list
            // as its duplicate check.
            var sb = string.Format(@"SELECT *
                                            FROM EHR_TRAINCONTRACTDETAIL
                                            WHERE ISNULL(FLAG,0) <> 2
                                            AND TRAINCONTRACTID ='{0}'", EscapeSql(TrainContractId));
            using (var dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb).Tables[0])
            {
                return dt;
            }
        }

        /// <summary>
        /// 导入培训项目
        /// </summary>
        /// <param name="projectXml"></param>
        public void AddTrainProject(string projectXml)
        {
            // Null or empty XML does nothing.
            if (!string.IsNullOrEmpty(projectXml))
            {
                XmlDocument domLeft = new XmlDocument();
                domLeft.LoadXml(projectXml);
                // Each <o> element at any depth is one project and must carry id, name and
                // TRAINPROJECTNAME attributes; a missing one makes .Value throw.
                XmlNodeList leftNodeList = domLeft.SelectNodes("//o");
                DataTable leftTable = CommonHelper.GetTableStruct("EHR_TRAINCONTRACTDETAIL");
                DataTable existTable = GetTrainProjectDetailList();
                if (leftNodeList.Count > 0)
                {
                    foreach (XmlNode node in leftNodeList)
                    {
                        // A project id already linked to this contract is skipped. The check only
                        // sees rows loaded before the loop, so an id repeated within one XML is
                        // added twice.
                        if (existTable.Rows.Count > 0)
                            if (existTable.Select(string.Format("EDUCATIONTRAINPROJECTID ='{0}'",
                                                                EscapeSql(node.Attributes["id"].Value.ToString()))).Length > 0) continue;

                        DataRow user = leftTable.NewRow();
                        // A new detail key is generated for each row, and FLAG 0 keeps it visible
                        // to the FLAG<>2 queries.
                        user["TRAINCONTRACTDETAILID"] = Guid.NewGuid();
                        user["TRAINCONTRACTID"] = TrainContractId;
                        user["EDUCATIONTRAINPROJECTID"] = node.Attributes["id"].Value.ToString();
                        // The name attribute is stored as TRAINPROJECTCODE, and TRAINPROJECTNAME
                        // comes from its own attribute.
                        user["TRAINPROJECTCODE"] = node.Attributes["name"].Value.ToString();
                        user["TRAINPROJECTNAME"] = node.Attributes["TRAINPROJECTNAME"].Value.ToString();
                        user["FLAG"] = 0;
                        leftTable.Rows.Add(user);
                    }
                    // Saved once after the loop whenever at least one <o> node was present, even
                    // if all were skipped.
                    AppConfig.PortalDataBase.UpdateDataSet(leftTable.DataSet, "EHR_TRAINCONTRACTDETAIL", leftTable.TableName);
                }
            }
        }
        
        /// <summary>
        /// 删除培训合同
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteTrainContractByIds(List<string> ids)
        {
            // Example: ids a and b give 'a','b' after Trim removes the trailing comma. An empty
            // list runs nothing.
            if (ids.Count > 0)
            {
                string arrIds = string.Empty;
                foreach (var id in ids)
                {
                    arrIds += string.Format("'{0}',", EscapeSql(id));
                }

                // One batch of two UPDATEs, with FLAG 2 passed as {1}, flags the contracts and all
                // their detail rows, so none of them appear in the queries here.
                string str = string.Format(@"UPDATE EHR_TRAINCONTRACTENTITY SET FLAG={1} WHERE TRAINCONTRACTID IN ({0});
                                                  UPDATE EHR_TRAINCONTRACTDETAIL SET FLAG={1} WHERE TRAINCONTRACTID IN ({0})", arrIds.Trim(new char[] { ',' }), 2);
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str);
            }
        }

        /// <summary>
        /// 从培训合同中移除培训项目
        /// </summary>
        /// <param name="id"></param>
        public void DeleteTrainProjectFromContractById(string id)
        {
            // Physically deletes a single detail row by its own key, detaching one project from
            // its contract; the contract row is untouched.
            string str = string.Format(@"DELETE FROM EHR_TRAINCONTRACTDETAIL WHERE TRAINCONTRACTDETAILID ='{0}'", EscapeSql(id));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, str);
        }

        /// <summary>
        /// Doubles single quotes so each value stays one SQL literal; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
