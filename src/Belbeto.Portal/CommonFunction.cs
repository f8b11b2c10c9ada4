/*
 * A static helper class for ASP.NET Web Forms pages that reads and updates the portal database
 * through AppConfig.PortalDataBase, an Enterprise Library Database, and shapes the results for
 * controls. One group of methods builds sequence numbers and document codes from the current date
 * and the largest value already stored. Others fill DropDownList controls with years, months and
 * departments, convert money strings between yuan and ten-thousand-yuan, and find or hide grid
 * columns by header text. Shared static state is URLList, filled by InitURL, plus the lazily
 * loaded DsColor warning table used by the two GetImageBy methods and the lazily created
 * NewPortalDB with its catalog name. Many methods place table, column and condition text directly
 * into the SQL, so callers must pass valid SQL fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Organization.Standard;
using Belbeto.SqlDialect;
using Belbeto.Portal.UI.Controls;

namespace Belbeto.Portal
{
    /// <summary>
    /// 公用函数类
    /// </summary>
    public class CommonFunction
    {
        /// <summary>
        /// 判断指定某个表的字段值是否重复(根据表名、字段名、字段值、主键名、主键值!=)
        /// </summary>
        /// <param name="fieldValue">字段的值</param>
        /// <param name="fieldName">字段的名称</param>
        /// <param name="tableName">表的名称</param>
        /// <param name="tableIDName">表的主键名</param>
        /// <param name="tableIDValue">表的主键的值</param>
        /// <returns></returns>
        public static bool IsRepeat(string fieldName, string fieldValue, string tableName, string tableIDName, string tableIDValue)
        {
            // Counts rows whose field equals the value but whose key differs, so the record being
            // edited is not counted against itself; for a new record, a key value that no row
            // holds lets every match count. Table and column names go into the SQL text as given,
            // while both values are bound as string parameters.
            string sql = string.Format("SELECT COUNT(*) FROM {0} WHERE {1}=@FieldValue AND {2}!=@TableIDValue", tableName, fieldName, tableIDName);
            System.Data.Common.DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@FieldValue", DbType.String, fieldValue);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@TableIDValue", DbType.String, tableIDValue);
            // The COUNT comes back as an object and is parsed through its string form; zero means
            // unique, and any other count, e.g. 2, returns true.
            if (Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScalar(cmd).ToString()) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 生成年份列表
        /// </summary>
        /// <param name="range">范围，当前年份的前后多少年</param>
        /// <returns>返回数据表</returns>
        public static DataTable GetYearCycle(int range)
        {
            // Only ranges 1 through 20 are kept; 0, negatives and anything above 20 fall back to
            // 5.
            if (!(0 != range && range >= 0 && range <= 20) || range < 1)
                range = 5;
            DataTable dt = new DataTable();
            dt.Columns.Add("YearText");
            dt.Columns.Add("YearValue");

            // The list starts range years before the current year and has 2*range+1 rows, so in
            // year Y a range of 2 gives Y-2, Y-1, Y, Y+1, Y+2.
            int innerRange = DateTime.Now.Year - range;

            for (int i = 0; i < range * 2 + 1; i++)
            {
                DataRow dr = dt.NewRow();
                // The text column carries a year suffix for display, while the value column holds
                // the bare number.
                dr["YearText"] = innerRange.ToString() + "年";
                dr["YearValue"] = innerRange.ToString();
                dt.Rows.Add(dr);
                innerRange++;
            }

            return dt;
        }

        /// <summary>
        /// 获取季所包含的3个月
        /// </summary>
        /// <param name="Quater"></param>
        /// <returns></returns>
        public static DataTable GetAllMonthOfQuater(int Quater)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("MonthText");
            dt.Columns.Add("MonthValue");
            // Quarter q maps to months 3q-2 through 3q, e.g. 2 gives 4, 5, 6; the argument is not
            // checked, so 0 yields -2, -1, 0.
            int startMonth = Quater * 3 - 2;
            int endMonth = Quater * 3;
            for (int i = startMonth; i <= endMonth; i++)
            {
                DataRow dr = dt.NewRow();
                dr["MonthText"] = i.ToString() + "月";
                dr["MonthValue"] = i.ToString();
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 生成月份列表(1-12)，并默认选中当前月份
        /// </summary>
        /// <param name="ddl"></param>
        public static void FillMonthDll(DropDownList ddl)
        {
            // Items are appended to whatever the list already holds, so calling this twice on the
            // same list adds a second set of twelve.
            for (int i = 1; i <= 12; i++)
            {
                ListItem item = new ListItem();
                item.Text = i.ToString();
                item.Value = i.ToString();
                ddl.Items.Add(item);
            }
            // Month.ToString has no leading zero, which matches the values "1" to "12" added
            // above.
            ddl.SelectedValue = DateTime.Now.Month.ToString();
        }

        /// <summary>
        /// 得到当前日期所在季
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentQuarter()
        {
            // Months fall into groups of three; the default branch cannot be reached because Month
            // is always 1 to 12.
            switch (DateTime.Now.Month)
            {
                case 1:
                case 2:
                case 3: return 1;
                case 4:
                case 5:
                case 6: return 2;
                case 7:
                case 8:
                case 9: return 3;
                case 10:
                case 11:
                case 12: return 4;
                default: return 1;
            }
        }

        /// <summary>
        /// 生成流水号
        ///     流水号规则："年月日"+"流水序列号(每天从0001开始)"
        /// </summary>
        /// <param name="businessName">业务名称</param>
        /// <param name="prefix">生成的结果前缀</param>
        /// <param name="length">生成结果的长度</param>
        /// <returns></returns>
        public static string CreateSerialNumber(string businessName, string prefix, int length)
        {
            // The day key in yyyyMMdd form is sent with the business name so the stored procedure
            // can keep a separate sequence for each business and day; the key itself is not part
            // of the returned string.
            string daySeri = DateTime.Now.ToString("yyyyMMdd");
            string sql = "USP_GetSerialNumber";
            // This Enterprise Library overload takes a stored procedure name and assigns the array
            // values to its parameters in order, so businessName must come first and the day key
            // second.
            object number = AppConfig.PortalDataBase.ExecuteScalar(sql,
                new object[] { businessName, daySeri });
            string serial = number.ToString();
            // Left-pads with zeros up to length and never truncates, e.g. 7 with length 4 and
            // prefix "A" gives "A0007", while 12345 stays five digits.
            while (serial.Length < length)
            {
                serial = "0" + serial;
            }

            return prefix + serial;
        }

        /// <summary>
        /// 生成互提资料编号
        /// </summary>
        /// <param name="rollCode"></param>
        /// <param name="rollID"></param>
        /// <returns></returns>
        public static string CreateMutualFileCodeGH(string rollCode, string rollID)
        {
            string fileCode = string.Empty;
            // Takes the last two characters of each code in the roll and finds the largest; when
            // the roll has no rows, MAX returns NULL, which arrives as DBNull.
            string sql = @"SELECT MAX(SUBSTRING(MutualFileCode,LEN(MutualFileCode)-1,2)) AS SerialNum FROM MutualFilePlan
                    WHERE RollID=@RollID";
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // rollID must be a GUID string; new Guid throws a FormatException otherwise.
            AppConfig.PortalDataBase.AddInParameter(cmd, "@RollID", DbType.Guid, new Guid(rollID));
            object serialNum = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            // No earlier code starts the roll at 01; otherwise the stored maximum plus one is
            // padded to two digits, e.g. "07" becomes "{rollCode}-TZ-08".
            if (serialNum == DBNull.Value)
                fileCode = string.Format("{0}-TZ-{1}", rollCode, "01");
            else
                fileCode = string.Format("{0}-TZ-{1}", rollCode, (Convert.ToInt16(serialNum) + 1).ToString("00"));
            return fileCode;
        }

        /// <summary>
        /// 根据字段与表名生成当年批复编号
        /// </summary>
        /// <param name="field">字段名</param>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public static string CreateSerialNumber(string field, string tableName)
        {
            string serial = string.Empty;
            string strReturn = string.Empty;
            string thisYear = DateTime.Now.Year.ToString();
            object obj = null;
            if (!string.IsNullOrEmpty(field) && !string.IsNullOrEmpty(tableName))
            {
                // Sorts values numerically after removing hyphens, e.g. "Y-0012" sorts as the
                // integer Y0012, so the top row is the latest number of the latest year; both
                // names are placed into the SQL as given.
                string sql = string.Format("SELECT TOP 1({0}) FROM {1} ORDER BY CONVERT(int, REPLACE({0},'-','')) DESC", field, tableName);
                obj = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, sql);
            }
            // With empty arguments, no rows or a NULL value, serial stays empty and numbering
            // restarts at 0001.
            if (obj != null && DBNull.Value != obj)
            {
                serial = obj.ToString();
            }
            // The sequence continues only when the top value starts with the current year; the
            // part after the five-character "YYYY-" prefix is incremented, e.g. "Y-0012" becomes
            // "Y-0013".
            if (!string.IsNullOrEmpty(serial) && thisYear.Equals(serial.Substring(0, 4)))
            {
                int index = Convert.ToInt32(serial.Substring(5, serial.Length - 5)) + 1;
                strReturn = string.Format("{0}-{1:0000}", thisYear, index);
            }
            else
            {
                // A new year, or a table with no value yet, starts again at "{year}-0001".
                strReturn = string.Format("{0}-0001", thisYear);
            }
            return strReturn;
        }

        /// <summary>
        /// 生成文档编号
        /// 最终格式：文件编号-工程阶段-专业编号-2位流水号
        /// </summary>
        /// <param name="enumValue">文件编号</param>
        /// <param name="projectPhaseCode">工程阶段</param>
        /// <param name="specialtyCode">专业编号</param>
        /// <param name="filedName">字段名</param>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public static string CreateFileCode(string enumValue, string projectPhaseCode, string specialtyCode, string filedName, string tableName)
        {
            // Codes have the form D7.{enumValue}-{projectPhaseCode}-{specialtyCode} followed by a
            // two-digit sequence, and the first one defaults to suffix 01.
            string fileCodeFront = string.Format("D7.{0}-{1}-{2}", enumValue, projectPhaseCode, specialtyCode);
            string fileCode = string.Format("{0}01", fileCodeFront);
            // Rows match when the prefix appears anywhere in the code (CHARINDEX not zero); the
            // characters after the prefix length are converted to int and the largest is taken,
            // e.g. prefix plus "05" gives 5, so the next code ends in "06".
            string sql = string.Format(@"SELECT MAX(CONVERT(int,SUBSTRING({0},LEN(@FileCodeFront)+1,LEN({0})-LEN(@FileCodeFront)))) 
FROM {1} WHERE CHARINDEX ( @FileCodeFront , {0}) != 0", filedName, tableName);
            try
            {
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "@FileCodeFront", DbType.String, fileCodeFront);
                object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
                if (obj != null && DBNull.Value != obj)
                {
                    // MAX returns NULL when nothing matches, which leaves the default 01 in place;
                    // otherwise the maximum plus one is formatted with at least two digits.
                    fileCode = string.Format("{0}{1:00}", fileCodeFront, Convert.ToInt32(obj) + 1);
                }
            }
            catch (SqlException ex)
            {
                // A SqlException, such as a failed int conversion of the suffix, is rethrown as a
                // general Exception with a message about MAX, and the original is kept as the
                // inner exception.
                throw new Exception("要查询的列不能使用MAX函数，请查看列的类型", ex);
            }
            return fileCode;
        }

        /// <summary>
        /// 计算本年度第几周
        /// </summary>
        public static int GetWeek()
        {
            int iDay;//DateTime类型的会有一个DayOfYear属性，意为相对于本年度的天数，用此属性可以迅速算出
            int iFirstDayOfWeek;//计算本年1月的第几天是星期几
            DateTime time;
            iDay = (time = DateTime.Now).DayOfYear;
            // January 1 of the current year is built from a "yyyy-01-01" string, and its DayOfWeek
            // is taken as an integer with Sunday as 0.
            iFirstDayOfWeek = Convert.ToInt32((time = Convert.ToDateTime(string.Format("{0}-01-01", DateTime.Now.Year))).DayOfWeek);
            // Sunday is remapped to 7, so weeks run Monday to Sunday and the first week has 8 -
            // iFirstDayOfWeek days.
            iFirstDayOfWeek = iFirstDayOfWeek == 0 ? 7 : iFirstDayOfWeek;
            // Example: if January 1 is a Wednesday (3), the first week has 5 days; day 5 gives
            // Ceiling(0/7)+1 = 1, day 6 gives Ceiling(1/7)+1 = 2, and day 3 gives Ceiling(-2/7),
            // which is 0, plus 1 = 1.
            return Convert.ToInt32(Math.Ceiling((DateTime.Now.DayOfYear - (8 - iFirstDayOfWeek)) / 7d) + 1);//用天数除7，将结果向上取整，得到不含第一周的天数，再加1得到包括第一周的周数
        }

        /// <summary>
        /// 转换为界面显示数字
        /// </summary>
        /// <param name="originalValue">原数字（元）</param>
        /// <returns>界面显示数字（万元）</returns>
        public static string ChangeToViewNumber(string originalValue)
        {
            // Null or empty input returns an empty string unchanged, because formatting a null
            // argument yields "".
            string viewNumber = String.Format("{0}", originalValue);
            if (!string.IsNullOrEmpty(originalValue))
            {
                // Divides yuan by 10000 with six fixed decimals, then trims trailing zeros and a
                // trailing dot: "12345" gives "1.234500", then "1.2345"; "50000" gives "5.000000",
                // then "5.", then "5"; "0" ends as "0".
                viewNumber = String.Format("{0:0.000000}", Convert.ToDecimal(originalValue) / 10000);
                int index = viewNumber.Length - 1;
                for (; index >= 0; index--)
                {
                    if (viewNumber[index] != '0')
                    {
                        break;
                    }
                }
                viewNumber = viewNumber.Substring(0, index + 1);
                if (viewNumber[viewNumber.Length - 1] == '.')
                {
                    viewNumber = viewNumber.Substring(0, viewNumber.Length - 1);
                }
            }
            return viewNumber;
        }

        /// <summary>
        /// 转换为保存数字
        /// </summary>
        /// <param name="viewNumber">界面数字（万元）</param>
        /// <returns>保存数字（元）</returns>
        public static string ChangeToSaveNumber(string viewNumber)
        {
            string saveValue = string.Format("{0}", viewNumber);
            if (!string.IsNullOrEmpty(viewNumber))
            {
                // Decimal multiplication keeps the input's scale, so "1.2345" becomes "12345.0000"
                // rather than "12345"; non-numeric input makes Convert.ToDecimal throw.
                saveValue = String.Format("{0}", Convert.ToDecimal(viewNumber) * 10000);
            }
            return saveValue;
        }
    
        /// <summary>
        /// 将部门加载到DDL中(根据部门层次,带过滤部门)
        /// </summary>
        /// <param name="target"></param>
        /// <param name="deptLevel"></param>
        public static void FillDeptDDLByID(DropDownList target, int deptLevel)
        {
            // Selects units at the requested level whose Flag is 1, ordered by Sort; the level is
            // bound as a string parameter.
            string sql = @"SELECT u.OrganizationId,u.OrganizationName FROM OrganizationUnit u 
                                    INNER JOIN OrganizationOfficial o ON u.OrganizationId=o.OrgUnitId
                                    WHERE Flag=1 and o.OrgUnitLevel = @OrganizationOfficialLevel  ORDER BY o.Sort ASC";
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmdSelect, "@OrganizationOfficialLevel", DbType.String, string.Format("{0}", deptLevel));
            DataTable dtDept = AppConfig.PortalDataBase.ExecuteDataSet(cmdSelect).Tables[0];
            BasePage page = new BasePage();
            // Binds unit names as text and unit IDs as values, and passes a ListItem with an empty
            // value along with the data.
            PortalUIHelper.FillControlByData(target, dtDept, "OrganizationName", "OrganizationId", new ListItem("请选择", string.Empty));
        }

        /// <summary>
        /// 将部委加载到DDL中(根据部门层次,带过滤部门)
        /// </summary>
        /// <param name="target"></param>
        /// <param name="deptLevel"></param>
        public static void FillDeptDDLByCode(DropDownList target, int deptLevel)
        {
            // Same query as FillDeptDDLByID, but the list values are organization codes instead of
            // IDs.
            string sql = @"SELECT u.OrganizationCode,u.OrganizationName FROM OrganizationUnit u 
                                    INNER JOIN OrganizationOfficial o ON u.OrganizationId=o.OrgUnitId
                                    WHERE o.OrgUnitLevel = @OrganizationOfficialLevel AND Flag=1 ORDER BY o.Sort ASC";
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmdSelect, "@OrganizationOfficialLevel", DbType.String, string.Format("{0}",deptLevel));
            DataTable dtDept = AppConfig.PortalDataBase.ExecuteDataSet(cmdSelect).Tables[0];
            BasePage page = new BasePage();
            PortalUIHelper.FillControlByData(target, dtDept, "OrganizationName", "OrganizationCode", new ListItem("请选择", string.Empty));
        }


        /// <summary>
        /// 加载所有部门（type为编码）
        /// </summary>
        /// <param name="target">需要绑定数据的下拉框</param>
        public static void FillAllDeptByCode(DropDownList target)
        {
            // Loads every unit with Flag 1 and its level, ordered by Sort, and indents each name
            // by its level; nothing is cleared first and no placeholder item is added.
            string sql = @"SELECT u.OrganizationCode,u.OrganizationName,o.OrgUnitLevel FROM OrganizationUnit u 
                                    INNER JOIN OrganizationOfficial o ON u.OrganizationId=o.OrgUnitId WHERE o.Flag=1 ORDER BY o.Sort ASC";
            DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql);
            DataView dv = new DataView(ds.Tables[0]);
            for (int i = 0; i < dv.Count; i++)
            {
                string temp = string.Empty;
                DataRowView drv = dv[i];
                // A level-L unit gets L-1 indent pieces, and the last piece is a tree mark only
                // from level 3 on: level 1 has no prefix, level 2 gets "  -", and level 3 gets "
                // -" then " ├ ".
                for (int j = 1; j < Convert.ToInt32(drv["OrgUnitLevel"]); j++)
                {
                    if (j == Convert.ToInt32(drv["OrgUnitLevel"]) - 1 && j > 1)
                        temp += " ├ ";
                    else
                        temp += "  -";
                }
                ListItem member = new ListItem(temp + drv["OrganizationName"].ToString(), drv["OrganizationCode"].ToString());
                target.Items.Add(member);
            }
        }

        /// <summary>
        /// 加载所有部门（type为ID）
        /// </summary>
        /// <param name="target">需要绑定数据的下拉框</param>
        public static void FillAllDeptByID(DropDownList target)
        {
            // Reads only OrganizationOfficial and takes each unit's depth from its code instead of
            // a stored level column.
            string sql = @"SELECT OrgUnitId,OrgUnitName,OrgUnitCode FROM OrganizationOfficial o WHERE o.Flag=1 ORDER BY o.Sort ASC";
            DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql);
            DataView dv = new DataView(ds.Tables[0]);
            for (int i = 0; i < dv.Count; i++)
            {
                string temp = string.Empty;
                DataRowView drv = dv[i];
                string tempCode = Convert.ToString(drv["OrgUnitCode"]);
                // Each level uses two code characters, so an 8-character code is level 4 and gets
                // "  -  - ├ " before its name; an odd length rounds down.
                int level = tempCode.Length / 2;
                for (int j = 1; j < level; j++)
                {
                    if (j == level - 1 && j > 1)
                        temp += " ├ ";
                    else
                        temp += "  -";
                }
                ListItem member = new ListItem(temp + drv["OrgUnitName"].ToString(), drv["OrgUnitId"].ToString());
                target.Items.Add(member);
            }
        }

        /// <summary>
        /// The condition is appended after "WHERE 1=1", so it must be empty or start with a
        /// connector such as "AND ..."; the first column of the first row is returned, and no row
        /// or a NULL becomes an empty string through Convert.ToString.
        /// </summary>
        public static string GetFieldByCondition(string field, string tableName, string condition)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(field) && !string.IsNullOrEmpty(tableName))
            {
                string sql = string.Format("SELECT {0} FROM {1} WHERE 1=1 {2}", field, tableName, condition);
                result = Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, sql));
            }
            return result;
        }

        /// <summary>
        /// 根据条件获得sql字符串
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="tableName"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static DataTable GetColumnsByCondition(string columns, string tableName, string condition)
        {
            // Returns null when columns or table name is empty; otherwise the result is renamed
            // after the table, and condition follows the same "AND ..." rule as
            // GetFieldByCondition.
            DataTable dt = null;
            if (!string.IsNullOrEmpty(columns) && !string.IsNullOrEmpty(tableName))
            {
                string sql = string.Format("SELECT {0} FROM {1} WHERE 1=1 {2}", columns, tableName, condition);
                dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
                dt.TableName = tableName;
            }
            return dt;
        }
        /// <summary>
        /// 获取某表的表结构
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static DataTable GetTableStructureByTable(string tableName)
        {
            DataTable dt = null;
            if (!string.IsNullOrEmpty(tableName))
            {
                // TOP 0 returns no rows but still fills the DataTable with the table's columns and
                // their types.
                string sql = string.Format("SELECT TOP 0 * FROM {0};", tableName);
                dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            return dt;
        }

        public static int GetCountByConditon(string field, string tableName, string condition)
        {
            int num = 0;
            if (!string.IsNullOrEmpty(field) && !string.IsNullOrEmpty(tableName))
            {
                // COUNT(field) counts only rows where that field is not NULL; the result is 0 when
                // either name is empty.
                string sql = string.Format("SELECT COUNT({0}) FROM {1} WHERE 1=1 {2}", field, tableName, condition);
                num = Convert.ToInt32(AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, sql));
            }
            return num;
        }

        public static double GetSumByCondition(string field, string tableName, string condition)
        {
            double sum = 0;
            if (!string.IsNullOrEmpty(field) && !string.IsNullOrEmpty(tableName))
            {
                // SUM over no rows or only NULLs returns NULL, which leaves the result at 0.
                string sql = string.Format("SELECT SUM({0}) FROM {1} WHERE 1=1 {2}", field, tableName, condition);
                try
                {
                    object obj = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text, sql);
                    if (obj != null && DBNull.Value != obj)
                    {
                        sum = Convert.ToDouble(obj);
                    }
                }
                catch (SqlException ex)
                {
                    // Type errors from SUM, such as on a text column, surface as a general
                    // Exception with the SqlException kept as inner.
                    throw new Exception("要查询的列不能使用SUM函数，请查看列的类型", ex);
                }
            }
            return sum;
        }

        public static DataTable GetDeptByCode(string deptCode)
        {
            DataSet ds = new DataSet();
            string columns = @"SELECT OrgUnitId,OrgUnitName,OrgUnitCode FROM OrganizationOfficial o 
                                             WHERE o.Flag=1 AND OrgUnitCode=@OrganizationOfficialCode";
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(columns);
            AppConfig.PortalDataBase.AddInParameter(cmdSelect, "@OrganizationOfficialCode", DbType.String, deptCode);
            // LoadDataSet fills a table named "dept" in the new DataSet, which the return line
            // reads by name.
            AppConfig.PortalDataBase.LoadDataSet(cmdSelect, ds, "dept");
            // An empty result returns null, so callers can test for null instead of counting rows.
            return ds.Tables["dept"].Rows.Count > 0 ? ds.Tables["dept"] : null;
        }

        public static DataTable GetDeptByID(string deptId)
        {
            DataSet ds = new DataSet();
            string columns = @"SELECT OrgUnitId,OrgUnitName,OrgUnitCode FROM OrganizationOfficial o 
                                             WHERE o.Flag=1 AND OrgUnitId=@OrganizationId";
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(columns);
            AppConfig.PortalDataBase.AddInParameter(cmdSelect, "@OrganizationId", DbType.String, deptId);
            AppConfig.PortalDataBase.LoadDataSet(cmdSelect, ds, "dept");

            // This checks the table count rather than the row count, so an unknown ID comes back
            // as an empty table instead of null, unlike GetDeptByCode.
            return ds.Tables.Count > 0 ? ds.Tables["dept"] : null;
        }

        /// <summary>
        /// 获取用户所在的二级部门
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static Guid GetSecondDeptByUserID(string userId)
        {
            Guid deptId = Guid.Empty;
            // The inner select takes the first eight characters of the user's unit code and the
            // outer select finds the unit with exactly that code; the inner select must yield at
            // most one code, so a user in several units makes the query fail.
            string sql = @"Select OrgUnitId From OrganizationOfficial
                            Where OrgUnitCode=
                            (Select SUBSTRING(OrgUnitCode,1,8) From OrganizationUsers ou
                            Left Join OrganizationOfficial oo On ou.OrganizationId=oo.OrgUnitId
                            Where UserId=@userId)";
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmdSelect, "@userId", DbType.String, userId);
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmdSelect);
            // When nothing matches, ExecuteScalar returns null and the method returns Guid.Empty.
            if (obj != null)
                deptId = new Guid(obj.ToString());
            return deptId;
        }

        /// <summary>
        /// 将记录的Mark置为1
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tableName"></param>
        /// <param name="filedValue"></param>
        public static void UpdateFieldMark(string fieldName, string tableName, Guid filedValue)
        {
            // Sets Mark to 1 on every row where the named column equals the GUID; DeleteData sets
            // the same column back to 0.
            string sql = string.Format("UPDATE {0} SET Mark = 1 WHERE {1}=@FieldValue", tableName, fieldName);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@FieldValue", DbType.Guid, filedValue);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }

        /// <summary>
        /// 更新记录的接收状态
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tableName"></param>
        /// <param name="filedValue"></param>
        /// <param name="isReceived"></param>
        public static void UpdateFieldIsReceived(string fieldName, string tableName, Guid filedValue, bool isReceived)
        {
            // Both branches differ only in the constant written to IsReceived.
            string sql = string.Empty;
            if (isReceived)
            {
                sql = string.Format("UPDATE {0} SET IsReceived = 1 WHERE {1}=@FieldValue", tableName, fieldName);
            }
            else
            {
                sql = string.Format("UPDATE {0} SET IsReceived = 0 WHERE {1}=@FieldValue", tableName, fieldName);
            }
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@FieldValue", DbType.Guid, filedValue);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }

        /// <summary>
        /// 删除数据（将Mark置为0）
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tableName"></param>
        /// <param name="filedValue"></param>
        public static void DeleteData(string fieldName, string tableName, Guid filedValue)
        {
            // Rows are not removed, only flagged with Mark 0; queries that want live rows must
            // filter on Mark themselves.
            string sql = string.Format("UPDATE {0} SET Mark = 0 WHERE {1}=@FieldValue", tableName, fieldName);
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@FieldValue", DbType.Guid, filedValue);
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, cmd);
        }

        /// <summary>
        /// 加载地址配置
        /// </summary>
        public static void InitURL()
        {
            XmlDocument doc = new XmlDocument();
            // Clearing XmlResolver stops the loader from fetching external DTDs or entities
            // referenced by the file.
            doc.XmlResolver = null;
            doc.Load(AppDomain.CurrentDomain.BaseDirectory + "/Modules/General/Project/URLXML.xml");
            // Reads every url element anywhere in the file and expects key and value attributes; a
            // missing attribute makes GetNamedItem return null, and reading its Value throws.
            XmlNodeList nodes = doc.SelectNodes("//url");
            foreach (XmlNode node in nodes)
            {
                // Keys already in the shared dictionary keep their first value, so calling InitURL
                // again neither throws nor overwrites entries.
                if (!URLList.ContainsKey(node.Attributes.GetNamedItem("key").Value))
                {
                    URLList.Add(node.Attributes.GetNamedItem("key").Value, node.Attributes.GetNamedItem("value").Value);
                }
            }
        }

        /// <summary>
        /// 根据列标题获取DataGrid列的索引
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static int GetGridColumnIndex(string headerText, DataGrid grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("表格参数为实例化");
            }
            int index = -1;
            // Header comparison ignores case through ToLower, and the loop does not stop at a
            // match, so the last matching column wins; -1 means none matched.
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (grid.Columns[i].HeaderText.ToLower() == headerText.ToLower())
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// 根据列标题获取GridView列的索引
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static int GetGridColumnIndex(string headerText, GridView grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("表格参数为实例化");
            }
            int index = -1;
            // Same search as the DataGrid overload; a null headerText throws on ToLower unless the
            // grid has no columns.
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (grid.Columns[i].HeaderText.ToLower() == headerText.ToLower())
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// 根据流程包名获取表单ID
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        public static int GetFormIdByPackage(string packageName)
        {
            string sql = "SELECT FormID FROM WorkflowFormDefinition WHERE PackageName=@PackageName";
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@PackageName", DbType.String, packageName);
            object formId = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            // Returns -1 when the package has no row or its FormID is NULL; otherwise the value is
            // parsed through its string form.
            return formId == null || formId == DBNull.Value ? -1 : int.Parse(formId.ToString());
        }

        /// <summary>
        /// 获取项目的所有人员
        /// </summary>
        /// <param name="organizationId"></param>
        /// <returns></returns>
        public static Users GetProjectAllUsers(string organizationId)
        {
            Users users = null;
            string columns = "SELECT DISTINCT UserId FROM OrganizationUsersInRoles WHERE OrganizationId=@OrganizationId";
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(columns);
            // organizationId must be a GUID string, or new Guid throws.
            AppConfig.PortalDataBase.AddInParameter(dbComm, "@OrganizationId", DbType.Guid, new Guid(organizationId));
            DataSet ds = new DataSet();
            AppConfig.PortalDataBase.LoadDataSet(dbComm, ds, "project");
            List<Guid> userIdList = new List<Guid>();
            foreach (DataRow dr in ds.Tables["project"].Rows)
            {
                userIdList.Add(new Guid(dr["UserId"].ToString()));
            }
            // Returns null, not an empty Users, when the organization has no members.
            if (userIdList.Count > 0)
            {
                users = new UserFactory().CreateUsers<Guid>(userIdList);
            }
            return users;
        }

        public static Users GetOrganizationUsersByRoles(string organizationId, string roleNames)
        {
            Users users = null;
            List<Guid> userIdList = new List<Guid>();
            string roleStr = string.Empty;
            // Role names are split on ';' and each becomes its own parameter, so "A;B" produces
            // "@Role0,@Role1" inside IN (...); an empty segment, as in "A;", becomes an
            // empty-string role.
            string[] arrRoles = (roleNames ?? string.Empty).Split(';');
            for (int i = 0; i < arrRoles.Length; i++)
            {
                roleStr += "@Role" + i + ",";
            }
            roleStr = roleStr.TrimEnd(',');
            // With an empty organization or role list the query is skipped and null is returned;
            // otherwise a Users object is built even when no user matched.
            if (!string.IsNullOrEmpty(organizationId) && !string.IsNullOrEmpty(roleNames))
            {
                // Only current members, those with a NULL LeaveDate, are returned, and only for
                // roles whose OrganizationType is 1 or NULL.
                string sql = string.Format(@"SELECT DISTINCT a.UserId FROM OrganizationUsersInRoles a JOIN OrganizationRoles b ON a.RoleId=b.RoleId 
                            WHERE ISNULL(b.OrganizationType,1)=1 AND a.OrganizationId=@OrganizationId AND a.LeaveDate IS NULL AND b.RoleName IN ({0})",
                            roleStr);
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "@OrganizationId", DbType.String, organizationId);
                for (int i = 0; i < arrRoles.Length; i++)
                {
                    AppConfig.PortalDataBase.AddInParameter(cmd, "@Role" + i, DbType.String, arrRoles[i]);
                }
                DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    userIdList.Add(new Guid(dr["UserId"].ToString()));
                }
                users = new UserFactory().CreateUsers<Guid>(userIdList);
            }
            return users;
        }
        /// <summary>
        /// 获取部门名称与填报年份
        /// </summary>
        /// <param name="BudgetProjectID"></param>
        /// <returns></returns>
        public static DataSet GetDeptName(string BudgetProjectID)
        {
            string sql = string.Empty;
            DataSet ds = new DataSet();
            sql = "SELECT FillInYear,CentralizedDeptName FROM YearBudgetingFlow WHERE YearBudgetingFlowID=@YearBudgetingFlowID";
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@YearBudgetingFlowID", DbType.String, BudgetProjectID);
            ds = AppConfig.PortalDataBase.ExecuteDataSet(cmd);
            // Returns null when no row matches, so callers can test for null instead of counting
            // rows.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds;
            }
            else
                return null;
        }

        /// <summary>
        /// 根据条件获取表中一行数据的某一列或多列
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="tableName"></param>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        public static DataSet GetBudgetProjectInfo(string columnName, string tableName, string sqlWhere)
        {
            // sqlWhere is the whole WHERE clause with no "1=1" before it, so it must not be empty.
            string sql = string.Format("SELECT {0} FROM {1} WHERE {2}", columnName, tableName, sqlWhere);
            DataSet ds = new DataSet();
            ds = AppConfig.PortalDataBase.ExecuteDataSet(AppConfig.PortalDataBase.GetSqlStringCommand(sql));
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds;
            }
            else
                return null;
        }

        public static string GetDeptIDByName(string deptName)
        {
            string sql = "SELECT OrgUnitId FROM OrganizationOfficial WHERE OrgUnitName=@OrgUnitName";
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@OrgUnitName", DbType.String, deptName);
            // A name matching several units returns the first row's ID; no match gives an empty
            // string.
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据查询日期设置GridView相应列的可见性
        /// </summary>
        /// <param name="CreateDate"></param>
        /// <param name="grid"></param>
        public static void SetGridColumnVisibleByDate(DateTime CreateDate, GridView grid)
        {
            // Quarter is (month-1)/3+1, e.g. May gives (5-1)/3+1 = 2, and the estimate columns of
            // earlier quarters are hidden; columns are only ever hidden here, never shown again.
            int quarter = (CreateDate.Month - 1) / 3 + 1;
            int q1Index = GetGridColumnIndex("一季度预计", grid);
            int q2Index = GetGridColumnIndex("二季度预计", grid);
            int q3Index = GetGridColumnIndex("三季度预计", grid);
            switch (quarter)
            {
                case 1:
                    break;
                case 2:
                    // A header not found gives index -1, and Columns[-1] throws, so grids used
                    // here must have all three estimate columns.
                    grid.Columns[q1Index].Visible = false;
                    break;
                case 3:
                    grid.Columns[q1Index].Visible = false;
                    grid.Columns[q2Index].Visible = false;
                    break;
                case 4:
                    grid.Columns[q1Index].Visible = false;
                    grid.Columns[q2Index].Visible = false;
                    grid.Columns[q3Index].Visible = false;
                    break;
            }
        }

        /// <summary>
        /// 根据调整(月份/季度)设置GridView相应列的可见性
        /// </summary>
        /// <param name="adjustMonth">调整月份</param>
        /// <param name="grid"></param>
        public static void SetGridColumnVisibleByDate(int adjustMonth, GridView grid)
        {
            // Months outside 1 to 12 do no harm: 13 gives quarter 5, which matches no case, and 0
            // gives (-1)/3+1 = 1 because integer division truncates toward zero.
            int quarter = (adjustMonth - 1) / 3 + 1;
            int q1Index = GetGridColumnIndex("一季度预计", grid);
            int q2Index = GetGridColumnIndex("二季度预计", grid);
            int q3Index = GetGridColumnIndex("三季度预计", grid);
            switch (quarter)
            {
                case 1:
                    break;
                case 2:
                    grid.Columns[q1Index].Visible = false;
                    break;
                case 3:
                    grid.Columns[q1Index].Visible = false;
                    grid.Columns[q2Index].Visible = false;
                    break;
                case 4:
                    grid.Columns[q1Index].Visible = false;
                    grid.Columns[q2Index].Visible = false;
                    grid.Columns[q3Index].Visible = false;
                    break;
            }
        }

        /// <summary>
        /// 获取主管领导
        /// </summary>
        /// <returns></returns>
        public static DataSet GetHeaders()
        {
            // Returns distinct users holding a fixed role name in any organization.
            string sql = string.Format(@"Select Distinct ouir.UserId From OrganizationUsersInRoles ouir
                                Join OrganizationRoles ors On ouir.RoleId=ors.RoleId
                                Where ors.RoleName='主管院领导'");
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmdSelect);
        }

        /// <summary>
        /// 根据用户类型查询财务人员
        /// </summary>
        /// <param name="uType">1--预算专职 2--部门负责人</param>
        /// <returns></returns>
        public static DataSet GetFinancialUser(int uType)
        {
            // Only 1 and 2 choose a role name; any other value leaves the name empty, so the query
            // looks for a role with an empty name.
            string uName = string.Empty;
            if (uType == 1)
            {
                uName = "财务预算专职";
            }
            else if (uType == 2)
            {
                uName = "部门负责人";
            }
            // Also restricts results to one fixed organization ID written into the SQL.
            string sql = string.Format(@"Select ouir.UserId From OrganizationUsersInRoles ouir
                                Join OrganizationRoles ors On ouir.RoleId=ors.RoleId
                                Where ors.RoleName=@roleName And ouir.OrganizationId='59C68AF8-02A1-4FE9-A74D-6B9AB2655A16'");
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmdSelect, "@roleName", DbType.String, uName);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmdSelect);
        }

        /// <summary>
        /// 获取财务部人员
        /// </summary>
        /// <returns></returns>
        public static DataSet GetFinancialUser()
        {
            // Finds the units by a fixed unit name and returns the users of all of them.
            string sql = @"SELECT UserId FROM OrganizationUsers ou WHERE ou.OrganizationId in(SELECT OrgUnitId FROM OrganizationOfficial WHERE
                              OrgUnitName='财务部' )";
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmdSelect);
        }

        /// <summary>
        /// 获取院长
        /// </summary>
        /// <returns></returns>
        public static DataSet GetYardHeaders()
        {
            // Same shape as GetHeaders but with a different fixed role name.
            string sql = string.Format(@"Select Distinct ouir.UserId From OrganizationUsersInRoles ouir
                                Join OrganizationRoles ors On ouir.RoleId=ors.RoleId
                                Where ors.RoleName='院长'");
            DbCommand cmdSelect = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmdSelect);
        }

        /// <summary>
        /// Backing field for DsColor, filled on first read.
        /// </summary>
        static DataSet dsColor;
        public static DataSet DsColor
        {
            get
            {
                // The whole WarnData table is loaded once and kept for the life of the application
                // domain, so later changes to WarnData are not seen by the lamp lookups.
                if (dsColor == null)
                {
                    dsColor = new DataSet();
                    string sql = "SELECT * FROM WarnData";
                    dsColor = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql);
                }
                return dsColor;
            }
        }

        /// <summary>
        /// 根据【外请专家、工资外人工费】预算执行情况获取预警灯图片路径
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        public static string GetImageByOutRate(double rate)
        {
            DataTable dt = DsColor.Tables[0];
            string imageUrl = string.Empty;
            // Matches the half-open range WarnMinNum <= rate < WarnMaxNum for warning type 1, e.g.
            // 0.5 falls in a row with bounds 0.3 and 0.8; the first match's URL is returned, or an
            // empty string when no range contains the rate.
            DataRow[] drs = dt.Select(string.Format("WarnMinNum<={0} AND WarnMaxNum>{0} AND WarnType='1'", rate));
            if (drs.Length > 0)
            {
                imageUrl = drs[0]["WarnUrl"].ToString();
            }
            return imageUrl;
        }

        /// <summary>
        /// 根据总计年度项目绩效目标完成情况获取预警灯图片路径
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        public static string GetImageByIncomeRate(double rate)
        {
            DataTable dt = DsColor.Tables[0];
            string imageUrl = string.Empty;
            // Same lookup as GetImageByOutRate but for warning type 0, the income-rate lamps.
            DataRow[] drs = dt.Select(string.Format("WarnMinNum<={0} AND WarnMaxNum>{0} AND WarnType='0'", rate));
            if (drs.Length > 0)
            {
                imageUrl = drs[0]["WarnUrl"].ToString();
            }
            return imageUrl;
        }

        /// <summary>
        /// 地址配置
        /// </summary>
        public static Dictionary<string, string> URLList = new Dictionary<string, string>();

        /// <summary>
        /// Backing field for NewPortalDB, created on first read.
        /// </summary>
        static Database newPortalDB = null;
        /// <summary>
        /// 平台数据库（对新库进行操作）
        /// </summary>
        public static Database NewPortalDB
        {
            get
            {
                if (newPortalDB == null)
                {
                    // Uses the Enterprise Library connection entry named "NewDICP" from
                    // configuration.
                    newPortalDB = DatabaseFactory.CreateDatabase("NewDICP");
                }
                return newPortalDB;
            }
        }

        /// <summary>
        /// Backing field for NewPortalDBCatlog.
        /// </summary>
        static string newPortalDBCatlog;
        /// <summary>
        /// 平台数据库名
        /// </summary>
        public static string NewPortalDBCatlog
        {
            get
            {
                // The database name is taken from the connection string's Initial Catalog; if none
                // is set, SqlConnectionStringBuilder returns "", which is cached too because only
                // null triggers the lookup.
                if (newPortalDBCatlog == null)
                {
                    SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(NewPortalDB.ConnectionString);
                    newPortalDBCatlog = sb.InitialCatalog;
                }
                return newPortalDBCatlog;
            }
        }

        /// <summary>
        /// 树形表格标题列ITemplate
        /// </summary>
        public class ColumnTemplate : ITemplate
        {
            /// <summary>
            /// The tree grid kept here supplies the header text for each row during data binding.
            /// </summary>
            private TreeGridView treeGridView;

            public ColumnTemplate(TreeGridView treegridview)
            {
                treeGridView = treegridview;
            }

            /// <summary>
            /// Only creates the literal and hooks its DataBinding; the text is filled once a row is
            /// bound.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                LiteralControl literal = new LiteralControl();
                literal.ID = "topicname";
                literal.DataBinding += new EventHandler(OnDataBinding);
                container.Controls.Add(literal);
            }

            public void OnDataBinding(object sender, EventArgs e)
            {
                LiteralControl literal = (LiteralControl)sender;
                // The literal's naming container is its GridViewRow, and DataItem must be a
                // DataRowView, so the grid has to be bound to a DataTable or DataView or the cast
                // throws.
                GridViewRow row = (GridViewRow)literal.NamingContainer;
                literal.Text = treeGridView.CreateHeader((DataRowView)row.DataItem);
            }
        }

        /// <summary>
        /// 预警灯显示列ITemplate
        /// </summary>
        public class ColumnTemplateWarn : ITemplate
        {

            public ColumnTemplateWarn()
            {

            }

            /// <summary>
            /// Each row gets a disabled ImageButton and a hidden input whose IDs, ibtnWarnLamp and
            /// hiItemType, let the row's controls be found with FindControl; the template itself
            /// sets no image or value.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                ImageButton ibtnWarnLamp = new ImageButton();
                ibtnWarnLamp.ID = "ibtnWarnLamp";
                ibtnWarnLamp.Enabled = false;
                container.Controls.Add(ibtnWarnLamp);
                HtmlInputHidden hideType = new HtmlInputHidden();
                hideType.ID = "hiItemType";
                container.Controls.Add(hideType);
            }
                       
        }
    }
}
