/*
 * Static helpers that read attachment and partner rows by source id, fill a DropDownList from a
 * portal parameter list, spell a numeric amount as uppercase Chinese currency text, and issue
 * prefixed serial codes. GetPContractNo picks a prefix and hands off to GetSerialCode. The three
 * shorter GetSerialCode overloads only fill in defaults before the six-argument version reads the
 * largest numeric suffix already stored and adds one. MoneyToUpper works on text alone: it
 * normalises the amount to two decimals, maps each character right to left to a digit and a unit,
 * then collapses zeros by string replacement. No state is kept between calls, and each database
 * call goes through AppConfig.PortalDataBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Belbeto.Configuration;
using System.Web.UI;
using System.Data;


namespace EDPortal.BLL.MM
{
    public class MMNewHelper
    {
        #region 获取系统附件信息
        /// <summary>
        /// Returns the PortalFileStorage rows whose FileSourceId equals sourceId, newest createdate
        /// first, and searches a null sourceId as an empty string. Single quotes in both arguments
        /// are doubled before they are spliced into the SQL literals.
        /// </summary>
        public static DataTable GetFileInfoBySourceId(string sourceId, string fileSourceFlag)
        {
            string wheresql = string.Empty;

            // An empty or null flag adds no filter, so rows of every FileSourceFlag for the source
            // come back.
            if (!string.IsNullOrEmpty(fileSourceFlag))
            {
                wheresql += string.Format(" AND FileSourceFlag='{0}'", fileSourceFlag.Replace("'", "''"));
            }
            string sql = string.Format("SELECT * FROM PortalFileStorage WHERE FileSourceId='{0}'  {1} ORDER BY createdate DESC", (sourceId ?? string.Empty).Replace("'", "''"), wheresql);
            // Only the first result table is returned; when nothing matches it is an empty table,
            // not null.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }
        #endregion

        #region 获取项目合作单位信息
        /// <summary>
        /// Returns the MDM_ProjectdevelopJoinCompany rows whose PROJECTDEVELOPFORMID is sourceId,
        /// newest createdate first, and reads a null sourceId as an empty id.
        /// </summary>
        public static DataTable GetJoinCompanyBySourceId(string sourceId)
        {
            string wheresql = string.Empty;

            string sql = string.Format("SELECT * FROM MDM_ProjectdevelopJoinCompany WHERE PROJECTDEVELOPFORMID='{0}'  {1} ORDER BY createdate DESC", (sourceId ?? string.Empty).Replace("'", "''"), wheresql);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }
        #endregion

        #region 初始化通用参数
        /// <summary>
        /// 初始化通用参数
        /// </summary>
        /// <param name="ddlValue">DDL</param>
        /// <param name="enumKeyWord">查询key</param>
        public static void InitPortalParam(DropDownList ddlValue, string enumKeyWord)
        {
            // The items come from PortalParamFactory by keyword and are sorted in place, then
            // bound with Value as the item value and Text as the shown text.
            PortalParam portalParam = PortalParamFactory.GetPortalParam(enumKeyWord);
            portalParam.Items.Sort();
            ddlValue.DataSource = portalParam.Items;
            ddlValue.DataValueField = "Value";
            ddlValue.DataTextField = "Text";
            ddlValue.DataBind();
            // This is inserted after DataBind because binding replaces the Items collection unless
            // AppendDataBoundItems is set. Its empty value lets callers treat the "请选择" entry as
            // no choice.
            ddlValue.Items.Insert(0, new ListItem("请选择", string.Empty));
        }
        #endregion

        #region 将小写金额转换为大写金额
        /// <summary>
        /// 将小写金额转换为大写金额
        /// </summary>
        /// <param name="LowerMoney"></param>
        /// <returns></returns>
        public static string MoneyToUpper(string LowerMoney)
        {
            string functionReturnValue = null;
            bool IsNegative = false; // 是否是负数
            // A leading minus is stripped and remembered, so the digits are spelled unsigned and
            // "负" is prefixed at the end. An empty argument throws here, before any parsing.
            if (LowerMoney.Trim().Substring(0, 1) == "-")
            {
                LowerMoney = LowerMoney.Trim().Remove(0, 1);
                IsNegative = true;
            }
            string strLower = null;
            string strUpart = null;
            string strUpper = null;
            int iLower = 0;
            // Rounds to two places and reformats, so "3.456" becomes "3.46" and "12.5" stays
            // "12.5". Text that Double.Parse rejects throws a FormatException.
            LowerMoney = Math.Round(Double.Parse(LowerMoney), 2).ToString();
            // Pads the fraction to two digits, so the cents digit sits last and the decimal point
            // third from the end: "12.5" becomes "12.50" and "12" becomes "12.00".
            if (LowerMoney.IndexOf(".") > 0)
            {
                if (LowerMoney.IndexOf(".") == LowerMoney.Length - 2)
                {
                    LowerMoney = LowerMoney + "0";
                }
            }
            else
            {
                LowerMoney = LowerMoney + ".00";
            }
            strLower = LowerMoney;
            iLower = 1;
            strUpper = "";
            // Walks from the last character leftwards. iLower is the position counted from the
            // right and picks the unit, while the character picks the digit word. Each piece is
            // prepended, so strUpper reads left to right. For "12.50" the steps give 零分, 伍角, 圆
            // (the point), 贰 and 壹拾, so before cleanup the text is 壹拾贰圆伍角零分.
            while (iLower <= strLower.Length)
            {
                switch (strLower.Substring(strLower.Length - iLower, 1))
                {
                    case ".":
                        strUpart = "圆";
                        break;
                    case "0":
                        strUpart = "零";
                        break;
                    case "1":
                        strUpart = "壹";
                        break;
                    case "2":
                        strUpart = "贰";
                        break;
                    case "3":
                        strUpart = "叁";
                        break;
                    case "4":
                        strUpart = "肆";
                        break;
                    case "5":
                        strUpart = "伍";
                        break;
                    case "6":
                        strUpart = "陆";
                        break;
                    case "7":
                        strUpart = "柒";
                        break;
                    case "8":
                        strUpart = "捌";
                        break;
                    case "9":
                        strUpart = "玖";
                        break;
                }

                // Position 1 is cents and 2 is tenths. Position 3 is the point, already 圆, and 4
                // is the units digit with no unit. Positions 5 to 16 repeat 拾佰仟, with 万 at 8, 亿 at
                // 12 and 万 again at 16. Digits past position 16 get no unit.
                switch (iLower)
                {
                    case 1:
                        strUpart = strUpart + "分";
                        break;
                    case 2:
                        strUpart = strUpart + "角";
                        break;
                    case 3:
                        strUpart = strUpart + "";
                        break;
                    case 4:
                        strUpart = strUpart + "";
                        break;
                    case 5:
                        strUpart = strUpart + "拾";
                        break;
                    case 6:
                        strUpart = strUpart + "佰";
                        break;
                    case 7:
                        strUpart = strUpart + "仟";
                        break;
                    case 8:
                        strUpart = strUpart + "万";
                        break;
                    case 9:
                        strUpart = strUpart + "拾";
                        break;
                    case 10:
                        strUpart = strUpart + "佰";
                        break;
                    case 11:
                        strUpart = strUpart + "仟";
                        break;
                    case 12:
                        strUpart = strUpart + "亿";
                        break;
                    case 13:
                        strUpart = strUpart + "拾";
                        break;
                    case 14:
                        strUpart = strUpart + "佰";
                        break;
                    case 15:
                        strUpart = strUpart + "仟";
                        break;
                    case 16:
                        strUpart = strUpart + "万";
                        break;
                    default:
                        strUpart = strUpart + "";
                        break;
                }

                strUpper = strUpart + strUpper;
                iLower = iLower + 1;
            }
            // Cleanup order matters. Zeros before 拾, 佰 and 仟 first become a bare 零, then runs of 零
            // merge. 零角零分 must become 整 before 零分 and 零角 are handled, or a whole amount would end
            // in 零角整. Example "1005.00": 壹仟零佰零拾伍圆零角零分 becomes 壹仟零零伍圆零角零分, then 壹仟零伍圆零角零分, then
            // 壹仟零伍圆整.
            strUpper = strUpper.Replace("零拾", "零");
            strUpper = strUpper.Replace("零佰", "零");
            strUpper = strUpper.Replace("零仟", "零");
            strUpper = strUpper.Replace("零零零", "零");
            strUpper = strUpper.Replace("零零", "零");
            strUpper = strUpper.Replace("零角零分", "整");
            strUpper = strUpper.Replace("零分", "整");
            strUpper = strUpper.Replace("零角", "零");
            // Drops zeros sitting before 亿, 万 and 圆 so only the unit remains. The longest patterns
            // go first so a shorter rule cannot split them.
            strUpper = strUpper.Replace("零亿零万零圆", "亿圆");
            strUpper = strUpper.Replace("亿零万零圆", "亿圆");
            strUpper = strUpper.Replace("零亿零万", "亿");
            strUpper = strUpper.Replace("零万零圆", "万圆");
            strUpper = strUpper.Replace("零亿", "亿");
            strUpper = strUpper.Replace("零万", "万");
            strUpper = strUpper.Replace("零圆", "圆");
            strUpper = strUpper.Replace("零零", "零");
            // 对壹圆以下的金额的处理
            if (strUpper.Substring(0, 1) == "圆") strUpper = strUpper.Substring(1, strUpper.Length - 1);
            // After a leading 圆 is cut, a leading 零 goes too. "0.05" yields 零圆零角伍分, then 零圆零伍分,
            // then 圆零伍分, and the two strips leave 伍分.
            if (strUpper.Substring(0, 1) == "零") strUpper = strUpper.Substring(1, strUpper.Length - 1);
            if (strUpper.Substring(0, 1) == "角") strUpper = strUpper.Substring(1, strUpper.Length - 1);
            if (strUpper.Substring(0, 1) == "分") strUpper = strUpper.Substring(1, strUpper.Length - 1);
            // Zero is reduced to just 整 by this point: "0.00" gives 零圆零角零分, then 零圆整, then 圆整,
            // then 整. So it is rewritten as 零圆整.
            if (strUpper.Substring(0, 1) == "整") strUpper = "零圆整";
            functionReturnValue = strUpper;

            if (IsNegative == true)
            {
                return "负" + functionReturnValue;
            }
            return functionReturnValue;
        }
        #endregion

        #region 生成合同号
        /// <summary>
        /// 生成合同号
        /// </summary>
        /// <returns></returns>
        public static string GetPContractNo(int IsVirtual, string condition)
        {
            string orderno = "";
            // IsVirtual 1 gives codes like XN-001, counted only among rows matching condition. Any
            // other value gives the current year's digits followed directly by three digits, with
            // no dash and no condition. Both scan the ContractCode column of MCM_CONTRACTENTITY.
            if (IsVirtual == 1)
            {
                orderno = GetSerialCode("XN", "ContractCode", "MCM_CONTRACTENTITY", 3, condition);
            }
            else
            {
                orderno = GetSerialCode(DateTime.Now.Year.ToString(), "ContractCode", "MCM_CONTRACTENTITY", 3, false);
            }
            return orderno;
        }
        /// <summary>
        /// 按前缀生成流水号，前缀后接现有最大编号加1
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static string GetSerialCode(string startCode, string columnName, string tableName, int serialLength)
        {
            // Defaults to a dash after the prefix and no extra condition.
            return GetSerialCode(startCode, columnName, tableName, serialLength, true);
        }

        /// <summary>
        /// Like the four-argument form, but lets the caller skip the dash; no extra condition is
        /// added.
        /// </summary>
        public static string GetSerialCode(string startCode, string columnName, string tableName, int serialLength, bool defaultStart)
        {
            return GetSerialCode(startCode, columnName, tableName, serialLength, string.Empty, defaultStart);
        }

        /// <summary>
        /// Keeps the dash default and adds condition to the search.
        /// </summary>
        public static string GetSerialCode(string startCode, string columnName, string tableName, int serialLength, string condition)
        {
            return GetSerialCode(startCode, columnName, tableName, serialLength, condition, true);
        }

        /// <summary>
        /// Derives the next code from stored data rather than a counter. It takes the serialLength
        /// characters right after the prefix in each row of tableName whose columnName starts with
        /// the prefix, keeps only the numeric ones, and adds one to their maximum. columnName,
        /// tableName and condition go into the SQL as written, and only startCode has its quotes
        /// doubled. condition follows the LIKE test directly, so it must begin with a connective
        /// such as AND.
        /// </summary>
        public static string GetSerialCode(string startCode, string columnName, string tableName, int serialLength, string condition, bool defaultStart)
        {
            string code = string.Empty;

            if (defaultStart)
            {
                // With defaultStart the prefix ends in a dash, so "XN" and "XN-" both search for
                // and produce XN-nnn.
                if (!startCode.EndsWith("-"))
                {
                    startCode += "-";
                }
            }
            // With no matching row MAX is null and the script falls back to 0. The first code for
            // a prefix therefore ends in 1 padded to serialLength, for example XN-001.
            string sql = @"declare @FormCode INT;
                                                    WITH T AS(
                                                    SELECT SUBSTRING({0},LEN('{3}')+1,{1}) Code
                                                    FROM {2}
                                                    WHERE  {0} like '{3}%' {4} AND ISNUMERIC(SUBSTRING({0},LEN('{3}')+1,{1}))=1
                                                    )
                                                    --现有系统最大的编号
                                                    select @FormCode=MAX(CAST (ISNULL(Code,'0') AS INT)) 
                                                    from T
                                                    --如果初始编号不存在，则默认为001
                                                    if @FormCode is null 
                                                    set @FormCode='0'
                                                    --返回编号
                                                    SELECT @FormCode";
            sql = string.Format(sql, columnName, serialLength, tableName, (startCode ?? string.Empty).Replace("'", "''"), condition);

            var command = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            object obj = AppConfig.PortalDataBase.ExecuteScalar(command);
            if (obj != DBNull.Value && obj != null)
            {
                // Example: prefix XN-, length 3 and a largest stored suffix of 41 give XN-042.
                // PadLeft never shortens, so a maximum of 999 yields the four digits 1000. If the
                // scalar is null or DBNull, the method returns an empty string.
                code = string.Format("{1}{0}", (Convert.ToInt32(obj) + 1).ToString().PadLeft(serialLength, '0'), startCode);
            }
            return code;
        }
        #endregion
    }
}
