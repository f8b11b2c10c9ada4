/*
 * Static SQL helpers for the portal database. They select, delete or update rows by one field;
 * read tree data and serial numbers through stored procedures; and list a table's column names.
 * Table and field names go into the SQL text as given, while values are bound as parameters named
 * for the current dialect.
 */
#region

using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

#endregion

namespace EDPortal.BLL
{
    public class SqlHelper
    {
        /// <summary>
        /// 按单个字段查询
        /// </summary>
        public static DataTable QueryBySingleField(string tableName, string fieldName, string value)
        {
            return QueryBySingleField(tableName, fieldName, DbType.String, value);
        }

        private static DataTable QueryBySingleField(string tableName, string fieldName, DbType type, object value)
        {
            // The dialect's ParameterIdFlag serves as both the placeholder in the SQL text and the
            // parameter name, so it must be a form the dialect accepts in both places.
            string paramName = SqlDialectFactory.DBDialectInstance.ParameterIdFlag;
            string sql = string.Format("SELECT * FROM {0} WHERE {1}={2}", tableName, fieldName, paramName);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, paramName, type, value);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 按单个字段删除
        /// </summary>
        public static void DeleteBySingleField(string tableName, string fieldName, string value)
        {
            DeleteBySingleField(tableName, fieldName, DbType.String, value);
        }

        private static void DeleteBySingleField(string tableName, string fieldName, DbType type, object value)
        {
            string paramName = SqlDialectFactory.DBDialectInstance.ParameterIdFlag;
            // No FROM keyword; both SQL Server and Oracle accept DELETE table WHERE.
            string sql = string.Format("DELETE {0} WHERE {1}={2}", tableName, fieldName, paramName);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, paramName, type, value);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// 按单个条件字段更新单个字段
        /// </summary>
        public static void UpdateSingleField(string tableName, string filterField, string filterValue, string updateField, DbType type, object updateVale)
        {
            // The public overload always binds the filter value as a string.
            UpdateSingleField(tableName, filterField, DbType.String, filterValue, updateField, type, updateVale);
        }

        private static void UpdateSingleField(string tableName, string filterField, DbType filterType, object filterValue, string updateField, DbType updateType, object updateVale)
        {
            string updateParam = "p_updatevalue";
            string idParam = "p_id";
            // Doubled braces survive string.Format as {0} and {1}, and FormatSql then replaces
            // them. For example, table T, field CHECKSTATE and filter ID give "UPDATE T SET
            // CHECKSTATE={0} WHERE ID={1}" before dialect formatting.
            string sql = string.Format("UPDATE {0} SET {1}={{0}} WHERE {2}={{1}}", tableName, updateField, filterField);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, updateParam, idParam);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // The update value is added before the id, matching the order of the names passed to
            // FormatSql.
            AppConfig.PortalDataBase.AddInParameter(cmd, updateParam, updateType, updateVale);
            AppConfig.PortalDataBase.AddInParameter(cmd, idParam, filterType, filterValue);
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// 递归获取树形数据
        /// </summary>
        public static DataTable GetItemsRecrusive(string itemId, string tableCode, string keyColumnCode, string parentColumnCode, string orderByColumnCode, RecrusiveDirection direction)
        {
            // The direction is passed to the procedure as the enum member's name, such as "Down".
            return AppConfig.PortalDataBase.ExecuteDataSet("USP_Portal_GetItemRecrusive", itemId, tableCode, keyColumnCode, parentColumnCode, orderByColumnCode, direction.ToString()).Tables[0];
        }

        public static DataTable GetItemsRecrusive(string itemId, string tableCode, string keyColumnCode, string parentColumnCode, string orderByColumnCode)
        {
            return GetItemsRecrusive(itemId, tableCode, keyColumnCode, parentColumnCode, orderByColumnCode, RecrusiveDirection.Down);
        }

        /// <summary>
        /// 获取带前缀并补零的流水号
        /// </summary>
        public static string GetSerialCode(string serialName, string flag, string prefix, int length)
        {
            // Pads on the left with zeros and never truncates. For example, serial "7" with length
            // 4 and prefix "HT" gives "HT0007", while "12345" stays "HT12345".
            string code = GetSerialCode(serialName, flag);
            while (code.Length < length)
            {
                code = "0" + code;
            }
            return prefix + code;
        }

        /// <summary>
        /// 获取流水号
        /// </summary>
        public static string GetSerialCode(string serialName, string flag)
        {
            // ExecuteScalar returning null makes ToString throw here.
            string code = AppConfig.PortalDataBase.ExecuteScalar("USP_Portal_GetSerialNumber", serialName, flag).ToString();
            return code;
        }

        /// <summary>
        /// 获取表的列名
        /// </summary>
        public static DataTable GetTableColumn(string tableName)
        {
            // Reads SQL Server catalog tables and keeps only user tables (xtype 'U'). Only the
            // column name is selected.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.name COLUMNNAME FROM  syscolumns  A LEFT JOIN systypes B 
                                 ON  A.xtype=B.xusertype INNER JOIN sysobjects D on A.id=D.id  AND  D.xtype='U' 
                                 AND  D.name<>'dtproperties'
		                         LEFT JOIN syscomments E on A.cdefault=E.id LEFT JOIN sys.extended_properties G
		                         ON A.id=G.major_id AND A.colid = G.minor_id  WHERE d.name={0}", "tablename");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "tablename", DbType.String, tableName);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }
    }
}
