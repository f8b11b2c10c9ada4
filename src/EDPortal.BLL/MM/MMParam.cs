/*
 * Data access for MM parameter tables, city lookups and task or contract change forms. MMParam
 * reads rows whose FLAG is 1, and SetParamViewById sets FLAG to 0 so a row drops out of those
 * reads. MMParam also builds tree nodes, counts name clashes, returns table-to-query maps that
 * load one record, and stores CheckBoxList selections as semicolon-joined text in hidden fields.
 * CityEntity routes its lookups through GetCityByCon with an AND-prefixed fragment.
 * TaskConChangeForm keys its work, apart from deletion by detail id, on TaskConChangeFormID, and
 * copies the changed manager or customer from detail rows onto task forms, market projects and
 * contracts, stamping each detail's UPDATETIME.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using Belbeto.Portal.UI;
using Belbeto.Configuration;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM
{
    public class MMParam
    {
        #region 根据表名查询数据
        /// <summary>
        /// tableName and conditions are spliced in as written, with conditions placed right after
        /// the FLAG test, so a non-empty fragment must start with AND. The doubled braces survive
        /// string.Format as {0}, which FormatSql then binds to the Flag parameter, set to 1.
        /// </summary>
        public static DataTable GetInfoByTableName(string tableName, string conditions)
        {
            string strSql = string.Format(@"SELECT * FROM {0} WHERE FLAG={{0}} {1} ORDER BY SORT", tableName, conditions);
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "Flag");
            var command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, "Flag", DbType.String, 1);
            return AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
        }
        #endregion

        #region 创建树
        /// <summary>
        /// 根据节点创建树
        /// </summary>
        /// <param name="nodeParent"></param>
        public static void CreateTreeByNode(TreeNode nodeParent)
        {
            // Adds one child per MM_PARAMNAME row with FLAG 1, in SORT order, using PARAMNAME as
            // text and PARAMNAMEID as value. Existing children are kept, so calling this twice on
            // the same node lists every row twice.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT * FROM MM_PARAMNAME WHERE FLAG={0} ORDER BY SORT", "FLAG");
            var command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, "FLAG", DbType.String, 1);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                TreeNode childNode = new TreeNode();
                childNode.Text = dr["PARAMNAME"].ToString();
                childNode.Value = dr["PARAMNAMEID"].ToString();
                nodeParent.ChildNodes.Add(childNode);
            }
        }

        /// <summary>
        /// 根据节点创建树
        /// </summary>
        /// <param name="nodeParent"></param>
        public static void CreateExpendTreeByNode(TreeNode nodeParent)
        {
            // Works like CreateTreeByNode but reads MM_PARAMEXPENDNAME, using PARAMEXPENDNAME as
            // text and PARAMEXPENDNAMEID as value.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT * FROM MM_PARAMEXPENDNAME WHERE FLAG={0} ORDER BY SORT", "FLAG");
            var command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, "FLAG", DbType.String, 1);
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                TreeNode childNode = new TreeNode();
                childNode.Text = dr["PARAMEXPENDNAME"].ToString();
                childNode.Value = dr["PARAMEXPENDNAMEID"].ToString();
                nodeParent.ChildNodes.Add(childNode);
            }
        }
        #endregion


        #region 设置作废

        /// <summary>
        /// 设置单个参数失效
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="tableId"></param>
        /// <param name="id"></param>
        public static void SetParamViewById(string tableName, string tableId, string id)
        {
            // Sets FLAG to 0 where the tableId column equals id, so the row drops out of the
            // FLAG=1 reads in this class but stays in the table. tableName and tableId are spliced
            // in as written, and only id is a parameter.
            string strSql = string.Format(@"UPDATE {0} SET FLAG={{0}} WHERE {1}={{1}}", tableName, tableId);
            strSql = SqlDialectFactory.DBDialectInstance.FormatSql(strSql, "Flag", "ID");
            var command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, "FLAG", DbType.String, 0);
            AppConfig.PortalDataBase.AddInParameter(command, "ID", DbType.String, id);
            AppConfig.PortalDataBase.ExecuteNonQuery(command);
        }

        #endregion

        #region 初始化业务数据

        /// <summary>
        /// Returns a one-entry map from a table name to the query that loads that table's record
        /// for bizId. Quotes in bizId are doubled, and a null bizId is read as empty, which matches
        /// only rows whose key is empty. The three methods below follow the same shape.
        /// </summary>
        public Dictionary<string, string> InitBusinessObjectData(string bizId)
        {
            Dictionary<string, string> listTable = new Dictionary<string, string>();
            listTable.Add("MM_PARAMDETAIL", string.Format(@"SELECT * FROM MM_PARAMDETAIL WHERE PARAMDETAILID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return listTable;
        }

        /// <summary>
        /// The key MM_PATAMEXPENDDETAIL and the column PATAMDETAILID are used exactly as written,
        /// so a caller looking up the result must use this same key.
        /// </summary>
        public Dictionary<string, string> InitBusinessObjectExpendData(string bizId)
        {
            Dictionary<string, string> listTable = new Dictionary<string, string>();
            listTable.Add("MM_PATAMEXPENDDETAIL", string.Format(@"SELECT * FROM MM_PATAMEXPENDDETAIL WHERE PATAMDETAILID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return listTable;
        }

        /// <summary>
        /// A static method that maps MM_PARAMEXPENDNAME to the query loading one row by
        /// PARAMEXPENDNAMEID.
        /// </summary>
        public static Dictionary<string, string> InitBusinessExpendData(string bizId)
        {
            Dictionary<string, string> listTable = new Dictionary<string, string>();
            listTable.Add("MM_PARAMEXPENDNAME", string.Format(@"SELECT * FROM MM_PARAMEXPENDNAME WHERE PARAMEXPENDNAMEID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return listTable;
        }

        /// <summary>
        /// A static method that maps MM_PARAMNAME to the query loading one row by PARAMNAMEID.
        /// </summary>
        public static Dictionary<string, string> InitBusinessData(string bizId)
        {
            Dictionary<string, string> listTable = new Dictionary<string, string>();
            listTable.Add("MM_PARAMNAME", string.Format(@"SELECT * FROM MM_PARAMNAME WHERE PARAMNAMEID='{0}'", (bizId ?? string.Empty).Replace("'", "''")));
            return listTable;
        }



        #endregion

        #region 检查名称是否重复
        /// <summary>
        /// 检查名称是否重复
        /// </summary>
        /// <param name="checkedName"></param>
        /// <returns></returns>
        public static int GetCheckNum(string bizId, string checkedName)
        {
            // Counts other MM_PARAMNAME rows with the same name. The row being edited is excluded
            // by its own id, so 0 means the name is free. No FLAG test is applied, so rows set to
            // FLAG 0 still count. Example: editing row A named X while row B is also named X
            // returns 1.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT COUNT(*) FROM MM_PARAMNAME WHERE PARAMNAMEID<>{0} AND PARAMNAME={1}", "PARAMNAMEID", "PARAMNAME");
            var command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, "PARAMNAMEID", DbType.String, bizId);
            AppConfig.PortalDataBase.AddInParameter(command, "PARAMNAME", DbType.String, checkedName);
            return Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScalar(command));
        }

        /// <summary>
        /// 检查名称是否重复
        /// </summary>
        /// <param name="checkedName"></param>
        /// <returns></returns>
        public static int GetCheckExpendNum(string bizId, string checkedName)
        {
            // Runs the same check against MM_PARAMEXPENDNAME, excluding the row whose
            // PARAMEXPENDNAMEID is bizId.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT COUNT(*) FROM MM_PARAMEXPENDNAME WHERE PARAMEXPENDNAMEID<>{0} AND PARAMEXPENDNAME={1}", "PARAMEXPENDNAMEID", "PARAMEXPENDNAME");
            var command = AppConfig.PortalDataBase.GetSqlStringCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, "PARAMEXPENDNAMEID", DbType.String, bizId);
            AppConfig.PortalDataBase.AddInParameter(command, "PARAMEXPENDNAME", DbType.String, checkedName);
            return Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScalar(command));
        }
        #endregion

        #region 查询参数
        /// <summary>
        /// 查询参数
        /// </summary>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public static DataTable GetParam(string paramName)
        {
            // Returns only the MM_PARAMDETAIL columns for rows under the parameter name paramName,
            // in detail SORT order. Both the detail and its parameter name must have FLAG 1, so
            // setting either to 0 hides the rows. The two {1} slots share the single flag
            // parameter.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    SELECT A.* FROM MM_PARAMDETAIL A INNER JOIN MM_PARAMNAME B ON A.PARAMNAMEID=B.PARAMNAMEID 
                                    WHERE B.PARAMNAME={0} AND A.FLAG={1} AND B.FLAG={1}  ORDER BY A.SORT", "paramName", "flag");
            // Unlike the other methods, this builds a SqlCommand directly instead of calling
            // GetSqlStringCommand, which ties it to the SQL Server client types.
            var command = new System.Data.SqlClient.SqlCommand(strSql);
            AppConfig.PortalDataBase.AddInParameter(command, "paramName", DbType.String, paramName);
            AppConfig.PortalDataBase.AddInParameter(command, "flag", DbType.String, 1);
            return AppConfig.PortalDataBase.ExecuteDataSet(command).Tables[0];
        }
        #endregion

        #region 加载和保存CheckBoxList
        /// <summary>
        /// 加载CheckBoxList
        /// </summary>
        /// <param name="hiID"></param>
        /// <param name="cbCheck"></param>
        public static void LoadCheckBoxList(HtmlInputHidden hiID, CheckBoxList cbCheck)
        {
            // Selects each item whose value appears in the semicolon-separated hidden value.
            // Values not in the list are skipped, and so is the empty piece after a trailing
            // semicolon unless an item has an empty value. Nothing is cleared first, so items
            // already selected stay selected.
            string value = hiID.Value;
            string[] values = value.Split(new char[] { ';' });
            foreach (string val in values)
            {
                ListItem litem = cbCheck.Items.FindByValue(val);
                if (litem != null)
                {
                    litem.Selected = true;
                }
            }
        }

        /// <summary>
        /// 保存CheckList的值
        /// </summary>
        /// <param name="hiID"></param>
        /// <param name="cbCheck"></param>
        public static void SaveCheckBoxList(HtmlInputHidden hiID, HtmlInputHidden hiName, CheckBoxList cbCheck)
        {
            // Writes the selected values and texts in list order, each followed by a semicolon, so
            // items 1 and 3 selected give "1;3;". LoadCheckBoxList reads this value format back,
            // and with nothing selected both fields become empty.
            string name = string.Empty;
            string value = string.Empty;
            foreach (ListItem item in cbCheck.Items)
            {
                if (item.Selected)
                {
                    name += string.Format("{0};", item.Text);
                    value += string.Format("{0};", item.Value);
                }
            }
            hiID.Value = value;
            hiName.Value = name;
        }

        #endregion
    }

    /// <summary>
    /// 城市表实体
    /// </summary>
    public class CityEntity
    {
        #region 查询大类

        /// <summary>
        /// 根据类型标识查询类型信息
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="levelID"></param>
        /// <returns></returns>
        public DataTable GetCityInfoByTypeID(string typeID, string levelID)
        {
            // TYPEID is always filtered, and a null typeID is searched as empty. LEVELID is added
            // only when levelID is non-empty. Each fragment begins with a space and AND, the form
            // GetCityByCon needs.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" AND TYPEID='{0}'", (typeID ?? string.Empty).Replace("'", "''"));
            if (!string.IsNullOrEmpty(levelID))
            {
                sb.AppendFormat(" AND LEVELID='{0}'", levelID.Replace("'", "''"));
            }
            return GetCityByCon(sb.ToString());
        }

        /// <summary>
        /// 根据上级ID获取城市信息
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public DataTable GetCityByParentID(string parentID)
        {
            // Returns the cities whose PARENTID is parentID, reading a null parentID as empty.
            return GetCityByCon(string.Format(" AND PARENTID='{0}'", (parentID ?? string.Empty).Replace("'", "''")));
        }

        /// <summary>
        /// 根据条件获取相关类型信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetCityByCon(string condition)
        {
            // Returns only ID and NAME. The condition is appended right after WHERE 1=1 with no
            // space, so it must begin with a space and a connective, as in " AND PARENTID='x'". An
            // empty or null condition returns every row.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SELECT ID,NAME FROM MM_CITYENTITY");
            if (!string.IsNullOrEmpty(condition))
            {
                sb.Append(" WHERE 1=1" + condition);
            }
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sb.ToString()).Tables[0];
        }
        #endregion
    }
    /// <summary>
    /// Set TaskConChangeFormID before calling members; every method except
    /// DeleteChangeDetailByDetailID reads it.
    /// </summary>
    public class TaskConChangeForm
    {
        #region 获取任务书变更明细
        public DataTable GetTaskChangeDetailByID()
        {
            // Returns each change-detail row of the form with the task form's name, code, manager
            // and customer. The LEFT JOIN keeps detail rows that match no task form, with those
            // columns null.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT D.*,F.TASKNAME,F.TASKCODE,F.MANAGERNAME,F.MANAGERID,F.CUSTOMERNAME FROM MM_TASKCONCHANGEDETAIL D
                                 LEFT JOIN MDM_TASKINFOFORM F ON D.RELPRIMARYID=F.TASKINFOFORMID
                                 WHERE D.TASKCONCHANGEFORMID={0}", "taskConChangeFormID");
            var commond = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(commond, "taskConChangeFormID", DbType.String, TaskConChangeFormID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(commond).Tables[0];
        }
        #endregion
        /// <summary>
        /// 主键
        /// </summary>
        public string TaskConChangeFormID { get; set; }

        #region 获取合同变更项目变更明细
        /// <summary>
        /// 获取合同变更项目变更明细
        /// </summary>
        /// <returns></returns>
        public DataTable GetContractChangeDetailByID()
        {
            // The contract counterpart: each detail row is joined to the contract that
            // RELPRIMARYID points at, and to V_MM_MCM_CONTRACTINFO for the customer name.
            // Unmatched details are kept here too.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT D.*,C.CONTRACTNAME,C.CONTRACTCODE,C.UNDERTAKEUSERNAME,UNDERTAKEUSERID,V.CUSTOMERNAME FROM MM_TASKCONCHANGEDETAIL D
                                 LEFT JOIN MCM_CONTRACTENTITY C ON D.RELPRIMARYID=C.CONTRACTID
                                 LEFT JOIN V_MM_MCM_CONTRACTINFO V ON C.CONTRACTID=V.CONTRACTID  
                                 WHERE D.TASKCONCHANGEFORMID={0}", "taskConChangeFormID");
            var commond = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(commond, "taskConChangeFormID", DbType.String, TaskConChangeFormID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(commond).Tables[0];
        }
        #endregion

        #region 获取市场项目相关变更记录
        /// <summary>
        /// 获取市场项目相关变更记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetRelMarketProjByChangeID()
        {
            // Returns MANAGERID of the market projects reached from the form's detail rows through
            // their task forms. The inner joins drop details with no task form or no market
            // project, and a project reached by several details appears once per detail.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT M.MANAGERID FROM MDM_MARKETPROJECTENTITY  M
                                JOIN MDM_TASKINFOFORM T ON M.MARKETPROJECTID=T.MARKETPROJECTID
                                JOIN MM_TASKCONCHANGEDETAIL D ON T.TASKINFOFORMID=D.RELPRIMARYID
                                WHERE D.TASKCONCHANGEFORMID={0}", "taskConChangeFormID");
            var commond = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(commond, "taskConChangeFormID", DbType.String, TaskConChangeFormID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(commond).Tables[0];
        }
        #endregion

        #region  删除明细表信息
        /// <summary>
        /// 根据变更明细标识
        /// </summary>
        /// <param name="taskConChangeDetailID"></param>
        public void DeleteChangeDetailByDetailID(string taskConChangeDetailID)
        {
            // Targets one detail row by the id passed in and does not use TaskConChangeFormID.
            SqlHelper.DeleteBySingleField("MM_TASKCONCHANGEDETAIL", "TASKCONCHANGEDETAILID", taskConChangeDetailID);
        }
        /// <summary>
        /// 根据变更表单ID删除明细信息
        /// </summary>
        public void DeleteChangeDetailByID()
        {
            // Passes the form id instead, so it covers every detail row of the form.
            SqlHelper.DeleteBySingleField("MM_TASKCONCHANGEDETAIL", "TASKCONCHANGEFORMID", TaskConChangeFormID);
        }
        #endregion

        #region 执行SQL，修改数据

        /// <summary>
        /// 更新合同负责人信息
        /// </summary>
        public void UpdateContractManagerInfo()
        {
            // Runs four statements as one batch, each limited to the form's details whose
            // RELPRIMARYID is a contract id. Market projects linked to the contract through
            // MCM_CONTRACTRELMAKRT take the changed manager first, then the task forms of those
            // projects, then the contract's UNDERTAKEUSERID and UNDERTAKEUSERNAME. Last, the
            // details get UPDATETIME. The joins use ids only, so values written earlier in the
            // batch do not change which rows later statements match.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE M SET  M.MANAGERID=D.CHANGEDMANAGERID,M.MANAGERNAME=D.CHANGEDMANAGERNAME
                                FROM MDM_MARKETPROJECTENTITY M
                                JOIN MCM_CONTRACTRELMAKRT CM ON M.MARKETPROJECTID=CM.PROJECTID
                                JOIN MCM_CONTRACTENTITY C ON CM.CONTRACTID=C.CONTRACTID
                                JOIN MM_TASKCONCHANGEDETAIL D ON C.CONTRACTID=D.RELPRIMARYID
                                WHERE D.TASKCONCHANGEFORMID={0}

                                UPDATE T SET MANAGERID=D.CHANGEDMANAGERID,MANAGERNAME=D.CHANGEDMANAGERNAME
                                FROM MDM_TASKINFOFORM T 
                                JOIN MDM_MARKETPROJECTENTITY M ON T.MARKETPROJECTID=M.MARKETPROJECTID
                                JOIN MCM_CONTRACTRELMAKRT CM ON M.MARKETPROJECTID=CM.PROJECTID
                                JOIN MCM_CONTRACTENTITY C ON CM.CONTRACTID=C.CONTRACTID
                                JOIN MM_TASKCONCHANGEDETAIL D ON C.CONTRACTID=D.RELPRIMARYID
                                WHERE D.TASKCONCHANGEFORMID={0}

                                UPDATE C SET C.UNDERTAKEUSERID=D.CHANGEDMANAGERID,C.UNDERTAKEUSERNAME=D.CHANGEDMANAGERNAME
                                FROM MCM_CONTRACTENTITY C
                                JOIN MM_TASKCONCHANGEDETAIL D ON C.CONTRACTID=D.RELPRIMARYID
                                WHERE D.TASKCONCHANGEFORMID={0}

                                UPDATE MM_TASKCONCHANGEDETAIL SET UPDATETIME={1} WHERE TASKCONCHANGEFORMID={0}", "taskChangeFormID", "datetime");
            // The anonymous object's property names match the names given to FormatSql. UPDATETIME
            // receives DateTime.Now as text in the current culture's format, not as a typed date.
            AppConfig.PortalDataBase.Execute(sql, new { taskChangeFormID = TaskConChangeFormID, datetime = DateTime.Now.ToString() });
        }
        /// <summary>
        /// 更新任务书负责人信息
        /// </summary>
        public void UpdateTaskManagerInfo()
        {
            // For task-form details, the referenced task forms take the changed manager first,
            // then the market projects those task forms belong to, and then the detail rows are
            // stamped. Contracts are not touched.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE F SET  F.MANAGERID=D.CHANGEDMANAGERID,F.MANAGERNAME=D.CHANGEDMANAGERNAME
                                 FROM MDM_TASKINFOFORM F
                                 JOIN MM_TASKCONCHANGEDETAIL D ON F.TASKINFOFORMID=D.RELPRIMARYID
                                 WHERE D.TASKCONCHANGEFORMID={0}

                                 UPDATE M SET  M.MANAGERID=D.CHANGEDMANAGERID,M.MANAGERNAME=D.CHANGEDMANAGERNAME
                                 FROM MDM_MARKETPROJECTENTITY M
                                 JOIN  MDM_TASKINFOFORM F ON M.MARKETPROJECTID=F.MARKETPROJECTID
                                 JOIN MM_TASKCONCHANGEDETAIL D ON F.TASKINFOFORMID=D.RELPRIMARYID
                                 WHERE D.TASKCONCHANGEFORMID={0}

                                UPDATE MM_TASKCONCHANGEDETAIL SET UPDATETIME={1} WHERE TASKCONCHANGEFORMID={0}", "taskChangeFormID", "datetime");
            AppConfig.PortalDataBase.Execute(sql, new { taskChangeFormID = TaskConChangeFormID, datetime = DateTime.Now.ToString() });

        }
        /// <summary>
        /// 更新任务书客户信息
        /// </summary>
        public void UpdateTaskCustomerInfo()
        {
            // Copies CHANGEDCUSTOMERID and CHANGEDCUSTOMERNAME onto the referenced task forms
            // only, then stamps the details.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE F SET F.CUSTOMERID=D.CHANGEDCUSTOMERID,F.CUSTOMERNAME=D.CHANGEDCUSTOMERNAME
                                 FROM MDM_TASKINFOFORM F
                                 JOIN MM_TASKCONCHANGEDETAIL D ON F.TASKINFOFORMID=D.RELPRIMARYID
                                 WHERE D.TASKCONCHANGEFORMID={0}

                                 UPDATE MM_TASKCONCHANGEDETAIL SET UPDATETIME={1} WHERE TASKCONCHANGEFORMID={0}", "taskChangeFormID", "datetime");
            AppConfig.PortalDataBase.Execute(sql, new { taskChangeFormID = TaskConChangeFormID, datetime = DateTime.Now.ToString() });
        }
        /// <summary>
        /// 更新合同客户信息
        /// </summary>
        public void UpdateContractCustomerInfo()
        {
            // Changes only the MCM_MAINBODY row of each contract whose CUSTOMERID equals the
            // detail's ORGCUSTOMERID, so other parties on the same contract are left alone. The
            // customer code comes from CRM_CUSTOMERENTITY through a LEFT JOIN, so MAINBODYCODE
            // becomes null when the new customer id has no row there. The contact id and name are
            // updated as well.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE M SET M.CUSTOMERID=D.CHANGEDCUSTOMERID,MAINBODYCODE=CRM.CUSTOMERCODE,
                                             MAINBODYNAME=D.CHANGEDCUSTOMERNAME,CONTACTID=CHANGEDCONTACTID,CONTACTNAME=CHANGEDCONTACTNAME
                               FROM MCM_MAINBODY  M
                               JOIN MCM_CONTRACTENTITY C ON M.CONTRACTID=C.CONTRACTID
                               JOIN MM_TASKCONCHANGEDETAIL D ON C.CONTRACTID=D.RELPRIMARYID AND M.CUSTOMERID=D.ORGCUSTOMERID
                               LEFT JOIN CRM_CUSTOMERENTITY CRM ON D.CHANGEDCUSTOMERID=CRM.CUSTOMERID
                               WHERE D.TASKCONCHANGEFORMID={0}
                      
                               UPDATE MM_TASKCONCHANGEDETAIL SET UPDATETIME={1} WHERE TASKCONCHANGEFORMID={0}", "taskChangeFormID", "datetime");
            AppConfig.PortalDataBase.Execute(sql, new { taskChangeFormID = TaskConChangeFormID, datetime = DateTime.Now.ToString() });
        }
        #endregion

        #region "初始化变更表单业务数据"
        /// <summary>
        /// 初始化业务数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            // Returns a one-entry map from MM_TASKCONCHANGEFORM to the query for this form's
            // record. Quotes in the id are doubled, and a null id is searched as empty.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("MM_TASKCONCHANGEFORM", string.Format(@"
                                               SELECT * FROM MM_TASKCONCHANGEFORM 
                                               WHERE TASKCONCHANGEFORMID='{0}'", (TaskConChangeFormID ?? string.Empty).Replace("'", "''")));
            return dic;
        }
        #endregion
    }
}
