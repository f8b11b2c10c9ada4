/*
 * Loads and deletes EHR_UB_PersonnelFile records. One method returns the SQL for a single record
 * keyed by table name, one lists records with the owner's org unit name, and one deletes records
 * by id.
 */
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;
using Belbeto.Organization;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.User
{
    public class PersonnelFile
    {

        /// <summary>
        /// 获取相关表数据信息
        /// </summary>
        public static Dictionary<string, string> GetBusinessObjectData(string bizId)
        {
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            // A null id becomes empty and single quotes are doubled before quoting, e.g. a'b
            // becomes 'a''b'.
            dataSet.Add("EHR_UB_PersonnelFile", string.Format("SELECT * FROM EHR_UB_PersonnelFile WHERE PersonnelFileID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return dataSet;
        }

        /// <summary>
        /// 获取人员信息
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable GetPersonnelFileData(string query)
        {
            // Leaves out rows whose Flag equals the Deleted value. It also leaves out rows with a
            // NULL Flag, since a <> test against NULL is not true in SQL. query follows this test
            // and must start with AND when given. The inner joins drop files without a matching
            // user or org unit.
            string sql = string.Format(@"SELECT A.*,C.OrgUnitName
                                            FROM EHR_UB_PersonnelFile A
                                            JOIN OrganizationUsers B ON A.UserID=B.UserId
                                            JOIN OrganizationOfficial C ON C.OrgUnitId=B.OrganizationId

                                            WHERE A.Flag<>{0} {1} ORDER BY A.CreateDate DESC"
                                            , PortalDataFlag.Deleted.GetHashCode(), query);

            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 删除人员信息
        /// </summary>
        /// <param name="listIds"></param>
        public static void DeleteData(List<string> listIds)
        {
            // Rows are removed outright, not marked with the Deleted flag that the list query
            // filters on. An empty list runs no command.
            if (listIds.Count > 0)
            {
                string sql = string.Format(@"DELETE FROM EHR_UB_PersonnelFile WHERE PersonnelFileID IN ({1})", PortalDataFlag.Deleted.GetHashCode(), CommonHelper.FormatListToString(listIds));
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, sql);
            }
        }
    }
}
