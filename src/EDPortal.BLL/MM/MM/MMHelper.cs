/*
 * Static helpers for the contract module return default objects and generate sequential document
 * codes. The Get and Create methods build new entities with default property values.
 * GetMoaneyApplyByID loads an FM_MONEYAPPLY row by ID and falls back to such an empty object when
 * nothing matches. GetSerialCode forwards to GetSqlSerialCode, which finds the highest numeric
 * suffix among codes that start with a prefix and returns the next number zero-padded;
 * GetSerialNum derives the next number from a row count instead. Codes are computed from what is
 * stored at call time and appear in the table only once the caller saves a row that uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbeto.Portal;
using Belbeto.SqlDialect;
using System.Collections;
using Belbeto.Framework;
using System.Data.Common;
namespace EDPortal.BLL.MM.MM
{
    /// <summary>
    /// 合同模块帮助类
    /// 时间：2014年8月22日
    /// </summary>
    public class MMHelper
    {

        #region 获取单据建议与编码

        /// <summary>
        /// 获取收发函建议
        /// </summary>
        /// <returns></returns>
        public static ReceiptIssued GetReceiptIssued()
        {
            // Nothing is read from the database; every property keeps its default value.
            ReceiptIssued receiptIssued = new ReceiptIssued();
            return receiptIssued;
        }

        /// <summary>
        /// 获取资金申请建议
        /// </summary>
        /// <returns></returns>
        public static MoneyApply GetMoneyApply()
        {
            MoneyApply moneyApply = new MoneyApply();
            return moneyApply;
        }


        /// <summary>
        /// 通过单号获取资金申请
        /// </summary>
        /// <param name="moneyApplyID"></param>
        /// <returns></returns>
        public static MoneyApply GetMoaneyApplyByID(string moneyApplyID)
        {
            //获取条件参数化sql
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(
                                        @" SELECT * FROM FM_MONEYAPPLY
                                 WHERE MONEYAPPLYID={0}", "moneyApplyID");
            // FormatSql is given the name moneyApplyID for {0}, and the anonymous object supplies
            // the value under that same property name. The two names must stay in step if either
            // is renamed.
            IEnumerable<MoneyApply> list = AppConfig.PortalDataBase.Query<MoneyApply>(sql, new { moneyApplyID });

            // The first matching row is returned. With no match, the caller gets a fresh empty
            // MoneyApply from GetMoneyApply rather than null.
            if (list.ToList().Count > 0)
                return list.ToList()[0];
            else
                return GetMoneyApply();

        }

        /// <summary>
        /// 获取办理保函建议
        /// </summary>
        /// <returns></returns>
        public static HandleMarginEd GetHandleMargin()
        {
            // This returns HandleMarginEd, the same type GetHandleMargionEd returns, so both
            // methods give an empty object of the extended guarantee type.
            HandleMarginEd handleMargin = new HandleMarginEd();
            return handleMargin;
        }


        /// <summary>
        /// 获取保函说明建议
        /// </summary>
        /// <returns></returns>
        public static HandleMarginEd GetHandleMargionEd()
        {
            HandleMarginEd handleMarginEd = new HandleMarginEd();
            return handleMarginEd;
        }

        public static CityEntity CreateEmptyCityEntity()
        {
            // This is a new CityEntity with default values; no data is read.
            return new CityEntity();
        }

        /// <summary>
        /// 变更工程联系单
        /// </summary>
        /// <returns></returns>
        public static TaskConChangeForm CreateEmptyChangeForm()
        {
            // This is a new TaskConChangeForm with default values; no data is read.
            return new TaskConChangeForm();
        }

        /// <summary>
        /// 获取编号
        /// </summary>
        /// <param name="startCode">编号前缀(必须带横线)</param>
        /// <param name="columnName">编码所在的字段</param>
        /// <param name="tableName">存储编码的表</param>
        /// <param name="serialLength">编码的长度</param>
        /// <param name="condition">查询编码的条件</param>
        /// <returns>编码</returns>
        public static string GetSerialCode(string startCode, string columnName, string tableName, int serialLength, string condition)
        {

            // The call forwards unchanged. The condition is appended after the prefix filter, so
            // it must begin with AND.
            return GetSqlSerialCode(startCode, columnName, tableName, serialLength, condition);
        }

        /// <summary>
        /// 获取编号
        /// </summary>
        /// <param name="startCode">编号前缀</param>
        /// <param name="columnName">编码所在的字段</param>
        /// <param name="tableName">存储编码的表</param>
        /// <param name="serialLength">编码的长度</param>
        /// <returns>编码</returns>
        public static string GetSerialCode(string startCode, string columnName, string tableName, int serialLength)
        {
            // An empty condition leaves only the prefix filter in the query.
            return GetSqlSerialCode(startCode, columnName, tableName, serialLength, string.Empty);
        }

        /// <summary>
        /// Sql Server 获取编号
        /// </summary>
        /// <param name="startCode">编号前缀(必须带横线)</param>
        /// <param name="columnName">编码所在的字段</param>
        /// <param name="tableName">存储编码的表</param>
        /// <param name="serialLength">编码的长度</param>
        /// <param name="condition">查询编码的条件</param>
        /// <returns>编码</returns>
        public static string GetSqlSerialCode(string startCode, string columnName, string tableName, int serialLength, string condition)
        {
            string getSerialCode = string.Empty;
            // The prefix is normalised to end with a dash, so "HT" and "HT-" both search for codes
            // like HT-%. A null startCode throws at this call.
            if (!startCode.EndsWith("-"))//如果没有横线自动添加
            {
                startCode += "-";
            }
            //执行sql
            string sql = string.Format(
                                        @"declare @FormCode INT
                                                    --现有系统最大的编号
                                                    select @FormCode=MAX(CAST (ISNULL(SUBSTRING({0},LEN('{3}')+1,{1}),'0') AS INT)) 
                                                    from {2}  
                                                    where  {0} like '{3}%' {4}
                                                    --如果初始编号不存在，则默认为001
                                                    if @FormCode is null 
                                                    set @FormCode='0'
                                                    --返回编号
                                                    SELECT @FormCode", columnName, serialLength, tableName, startCode.Replace("'", "''"), condition);

            // The script takes the text after the prefix, from position LEN(prefix)+1 for
            // serialLength characters, casts it to INT and keeps the maximum, or 0 when no code
            // matches. A suffix that is not numeric makes the CAST fail in the database. Only the
            // prefix has its quotes doubled; columnName, tableName and condition go into the SQL
            // as given.
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // The script ends with SELECT @FormCode, so the scalar is that single number.
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            if (obj != DBNull.Value && obj != null)
            {
                // Worked example: prefix HT-, length 3 and stored codes HT-001 and HT-007 give a
                // maximum of 7, so the result is HT-008. With no matching rows the result is
                // HT-001. PadLeft never truncates, so 999 + 1 gives HT-1000.
                getSerialCode = string.Format("{1}{0}", (Convert.ToInt32(obj) + 1).ToString().PadLeft(serialLength, '0'), startCode);
            }
            // The result stays empty only when the scalar comes back null or DBNull.
            return getSerialCode;
        }

        /// <summary>
        /// SQLSERVER 获取编号条数
        /// </summary>
        /// <param name="startCode">编号前缀(必须带横线)</param>
        /// <param name="columnName">编码所在的字段</param>
        /// <param name="tableName">存储编码的表</param>
        /// <param name="serialLength">编码的长度</param>
        /// <param name="condition">查询编码的条件</param>
        /// <returns>编码</returns>
        public static string GetSerialNum(string startCode, string columnName, string tableName, int serialLength, string condition)
        {
            string getSerialCode = string.Empty;
            // The same dash normalisation as GetSqlSerialCode applies. Here the prefix only shapes
            // the output, because the query does not filter on it.
            if (!startCode.EndsWith("-"))//如果没有横线自动添加
            {
                startCode += "-";
            }
            //执行sql
            string sql = string.Format(
                                        @"declare @FormCode INT
                                                    --现有系统最大的编号
                                                    select @FormCode=count({0})
                                                    from {1}  
                                                    where 1=1  {2}
                                                    --如果初始编号不存在，则默认为001
                                                    if @FormCode is null 
                                                    set @FormCode='0'
                                                    --返回编号
                                                    SELECT @FormCode", columnName, tableName, condition);

            // The script counts non-null values of the column across all rows that satisfy the
            // condition. COUNT returns 0, not NULL, when nothing matches, and condition must start
            // with AND because it follows 1=1.
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            object obj = AppConfig.PortalDataBase.ExecuteScalar(cmd);
            if (obj != DBNull.Value && obj != null)
            {
                // Example: prefix ZJ, length 4 and 12 counted rows give ZJ-0013. With no rows the
                // result is ZJ-0001.
                getSerialCode = string.Format("{1}{0}", (Convert.ToInt32(obj) + 1).ToString().PadLeft(serialLength, '0'), startCode);
            }
            return getSerialCode;
        }
        #endregion

    }
}
