/*
 * Reads and writes a payroll form, its per-employee payroll detail rows and the monthly salary
 * detail table, all through SQL text run on AppConfig.PortalDataBase. A typical run seeds detail
 * rows for chosen departments with SaveInitPayroll and fills leave and overtime deductions with
 * Calculate. CalculateSalary then uses GetSalaryDetailById to join those details with basic salary
 * and allowance records, derive gross pay, deductions, taxable wages, tax and card pay per
 * employee, and store them as salary detail rows. The properties FormalWorkPayrollFormId,
 * FillDeptIds, Year and Month are shared state that several methods read, so callers set them
 * first. Single values are quoted through EscapeSql, while every strCondition or condition
 * argument goes into the WHERE clause verbatim and must be empty or begin with AND.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.Common;
using Belbeto.Portal;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace EDPortal.BLL.EHR.SalaryManagement
{
    /// <summary>
    /// Each instance is bound to one payroll form through FormalWorkPayrollFormId; the query and
    /// delete methods that take no form argument filter on that property.
    /// </summary>
    public class FormalWorkPayroll
    {
        /// <summary>
        /// Key of the payroll form; read by GetBusinessObjectData, GetPayrollDetailById and both
        /// DeletePayRollDetailById overloads, and copied into every detail row that SaveInitPayroll
        /// creates.
        /// </summary>
        public string FormalWorkPayrollFormId { get; set; }

        /// <summary>
        /// Comma separated department ids, read only by SaveInitPayroll; empty entries from doubled
        /// or trailing commas are skipped there, but the property itself must not be null because
        /// it is split directly.
        /// </summary>
        public string FillDeptIds { get; set; }

        /// <summary>
        /// Year and Month are strings quoted into SQL by DeleteSalaryDetailByYearMonth and
        /// CalculateSalary, where they are compared with the YEAR and MONTH columns.
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// Set together with Year before calling CalculateSalary or DeleteSalaryDetailByYearMonth;
        /// an unset value becomes an empty quoted literal through EscapeSql and matches only empty
        /// columns.
        /// </summary>
        public string Month { get; set; }

        #region 构造函数
        /// <summary>
        /// Leaves every property null, so the caller must set whatever the next method reads.
        /// </summary>
        public FormalWorkPayroll()
        {
        }

        /// <summary>
        /// Binds the instance to the form whose key is bizId; the other properties stay null.
        /// </summary>
        public FormalWorkPayroll(string bizId)
        {
            this.FormalWorkPayrollFormId = bizId;
        }
        #endregion

        /// <summary>
        /// Prepares a value for use inside a single-quoted SQL literal by doubling each single
        /// quote, so a'b becomes a''b; null becomes an empty string. Values that the methods below
        /// append as conditions do not pass through here.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        #region public Dictionary<string, string> GetBusinessObjectData()
        /// <summary>
        /// 根据表单实例ID获取相应的业务表单数据
        /// </summary>
        /// <returns>返回包含要加载的数据集对象</returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            //装载配置
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The only entry maps the table name to a query that selects the form row by its key,
            // so a caller gets one query per table it should load.
            dictionary.Add(
                "EHR_FORMALWORKPAYROLLFORM",
                string.Format("SELECT * FROM EHR_FORMALWORKPAYROLLFORM WHERE FORMALWORKPAYROLLFORMID='{0}'", EscapeSql(this.FormalWorkPayrollFormId)));
            return dictionary;
        }

        /// <summary>
        /// Same shape as GetBusinessObjectData, but the query selects one payroll detail row by
        /// detailId instead of using the instance's form key.
        /// </summary>
        public Dictionary<string, string> GetBusinessObjectDataDetail(string detailId)
        {
            //装载配置
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            dictionary.Add("EHR_FORMALWORKPAYROLLDETAIL",
                string.Format("SELECT * FROM EHR_FORMALWORKPAYROLLDETAIL WHERE FORMALWORKPAYROLLDETAILID='{0}'", EscapeSql(detailId)));
            return dictionary;
        }
        #endregion

        /// <summary>
        /// Returns the current form's payroll detail rows with each user's AbbrName, sorted by
        /// department code and then user code. With a userId the rows are limited to the
        /// departments tied to that user; with null or empty the whole form is returned.
        /// strCondition is placed before ORDER BY unchanged.
        /// </summary>
        public DataTable GetPayrollDetailById(string userId,string strCondition)
        {
            string sqlStr = string.Empty;
            if (!string.IsNullOrEmpty(userId))
            {
                #region 该用户所在一级单位的数据
                // The inner subquery finds the given user's DEPTID in V_EHR_USERS. The outer one
                // then collects the distinct OrgUnitId of every user who shares that DEPTID, and
                // only detail rows whose DEPTID is one of those units are kept. The equality
                // comparison needs the inner lookup to return at most one row.
                sqlStr = string.Format(
                    @"SELECT PRD.*,OU.AbbrName
                    FROM EHR_FORMALWORKPAYROLLDETAIL PRD
                    LEFT JOIN OrganizationUsers OU ON PRD.USERID = OU.UserId
                    WHERE FORMALWORKPAYROLLFORMID ='{0}'
                    AND PRD.DEPTID IN (SELECT DISTINCT OrgUnitId FROM V_EHR_USERS WHERE DEPTID = (SELECT DEPTID FROM V_EHR_USERS WHERE UserId='{1}'))
                    {2}
                    ORDER BY PRD.DEPTCODE,PRD.USERCODE", EscapeSql(FormalWorkPayrollFormId), EscapeSql(userId), strCondition);
                #endregion
            }
            else//参数未传过来就取全部的数据
            {
                #region 所有数据
                sqlStr = string.Format(
                  @"SELECT PRD.*,OU.AbbrName
                    FROM EHR_FORMALWORKPAYROLLDETAIL  PRD
                    LEFT JOIN OrganizationUsers OU ON PRD.USERID = OU.UserId
    
                    WHERE FORMALWORKPAYROLLFORMID ='{0}'
                    {1}
                    ORDER BY PRD.DEPTCODE,PRD.USERCODE", EscapeSql(FormalWorkPayrollFormId), strCondition);
                #endregion
            }
            // Only the first result table is returned; because of the LEFT JOIN, detail rows
            // without an OrganizationUsers match are still returned, with a null AbbrName.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];
        }

        /// <summary>
        /// Builds salary detail rows with the EHR_FORMALWORKSALARYDETAIL schema but does not save
        /// them. It reads payroll detail joined with form, basic salary and profile data, fills
        /// allowance and deduction items, computes pay and tax per row, and returns the new table,
        /// or null when the first query finds nothing. uId and uName become creator and last
        /// modifier. strCondition must contain the text AND YEAR, because the allowance query
        /// reuses its tail.
        /// </summary>
        public DataTable GetSalaryDetailById(string userId, string strCondition,string uId,string uName)
        {
            string sqlStr = string.Empty;
            if (!string.IsNullOrEmpty(userId))
            {
                #region 个人
                // Per-user query that starts from that USERID's detail rows across all forms, so
                // the caller's condition must narrow it to one period. ISNULL turns missing
                // amounts into 0.00. Basic salary rows with FLAG 2 are left out of the join. The
                // allowance, deduction and computed columns start as 0.00 placeholders that the
                // loop below overwrites.
                sqlStr = string.Format(
                    @"SELECT PRW.YEAR,PRW.MONTH,'' AS YEARMONTH,
                    PRD.USERID,PRD.USERCODE,PRD.USERNAME,PRD.DEPTID,PRD.DEPTCODE,PRD.DEPTNAME,OUP.COMPUTERCODE,
                    ISNULL(PRD.ABSENCEDEDUCTSUM,0.00) AS ABSENCEDEDUCTSUM,ISNULL(PRD.OVERTIEMSUM,0.00) AS OVERTIEMSUM,ISNULL(PRD.BONUSINADWANCE,0.00) AS BONUSINADWANCE,
                    ISNULL(PRD.SINGLEAWARD,0.00) AS SINGLEAWARD,ISNULL(PRD.DEPTSINGLEAWARD,0.00) AS DEPTSINGLEAWARD,ISNULL(PRD.AREAALLOWANCE,0.00) AS AREAALLOWANCE,
                    ISNULL(PRD.DEPTPERFORMENCEBONUS,0.00) AS DEPTPERFORMENCEBONUS,ISNULL(PRD.MEALALLOWANCEDEDUCT,0.00) AS MEALALLOWANCEDEDUCT,     --薪酬发放明细
                    ISNULL(BS.POSITIONSALARY,0.00) AS POSITIONSALARY,ISNULL(BS.TARGETAWARD,0.00) AS TARGETAWARD,ISNULL(BS.SKILLSALARY,0.00) AS SKILLSALARY,
                    ISNULL(BS.WORKINGAGESALARY,0.00) AS WORKINGAGESALARY,ISNULL(BS.HUNDREDALLOWANCE,0.00) AS HUNDREDALLOWANCE,ISNULL(BS.PRISEALLOWANCE,0.00) AS PRISEALLOWANCE,
                    ISNULL(BS.BOOKALLOWANCE,0.00) AS BOOKALLOWANCE,ISNULL(BS.WATERALLOWANCE,0.00) AS WATERALLOWANCE,ISNULL(BS.WASHALLOWANCE,0.00) AS WASHALLOWANCE,
                    ISNULL(BS.CHILDALLOWANCE,0.00) AS CHILDALLOWANCE,ISNULL(BS.HOUSEALLOWANCE,0.00) AS HOUSEALLOWANCE,ISNULL(BS.REGALLOWANCE,0.00) AS REGALLOWANCE,
                    ISNULL(BS.TRAFFICALLOWANCE,0.00) AS TRAFFICALLOWANCE,ISNULL(BS.MEALALLOWANCE,0.00) AS MEALALLOWANCE,ISNULL(BS.HOUSERENT,0.00) AS HOUSERENT,
                    ISNULL(BS.DEDUCTPUBLICFUND,0.00) AS DEDUCTPUBLICFUND,ISNULL(BS.DEDUCTMEDICARE,0.00) AS DEDUCTMEDICARE,ISNULL(BS.ENTERPRISEANNUITY,0.00) AS ENTERPRISEANNUITY,
                    ISNULL(BS.DEDUCTUNEMPLOYEDINS,0.00) AS DEDUCTUNEMPLOYEDINS,ISNULL(BS.DEDUCTENDOWMENTINS,0.00) AS DEDUCTENDOWMENTINS,
                    ISNULL(BS.TAXOFENTERPRISEANNUITY,0.00) AS TAXOFENTERPRISEANNUITY,ISNULL(BS.OILCARDAMOUNT,0.00) AS OILCARDAMOUNT,            --基本工资
                    0.00 AS HEATINGALLOWANCE,0.00 AS YEARLEAVEALLOWANCE,0.00 AS HOLIDAYALLOWANCE,0.00 AS OTHERAMOUNT1,0.00 AS OTHERAMOUNT2,   --补贴字段
                    0.00 AS HEATINGDEDUCT,0.00 AS WATERDEDUCT ,0.00 AS OTHERDEDUCT1,0.00 AS OTHERDEDUCT2                                      --补贴扣款字段  
                    ,0.00 AS SHOULDBESENTAMOUNT,0.00 AS SUMDEDUCT,0.00 AS ACTUALPAYAMOUNT,0.00 AS TAXABLEWAGES,0.00 AS PERSONALTAX,0.00 AS INCARDAMOUNT,0.00 AS ACTUALINCARDAMOUNT   --需要计算的字段
                    FROM  EHR_FORMALWORKPAYROLLDETAIL PRD
                    LEFT JOIN EHR_FORMALWORKPAYROLLFORM PRW ON PRD.FORMALWORKPAYROLLFORMID = PRW.FORMALWORKPAYROLLFORMID
                    LEFT JOIN EHR_FORMALWORKBASICSALARY BS ON PRD.USERID = BS.USERID AND ISNULL(BS.FLAG,0)<>2
                    LEFT JOIN OrganizationUserProfile OUP ON PRD.USERID = OUP.UserId
                    WHERE PRD.USERID='{0}'
                    AND 1=1 {1}
                    ORDER BY PRD.DEPTCODE,PRD.USERCODE", EscapeSql(userId),strCondition);
                #endregion
            }
            else
            {
                #region 全部人
                // All-user variant that starts from the form table and left joins its detail rows;
                // otherwise it uses the same columns, placeholders and joins as the per-user
                // query, and the condition alone selects the period.
                sqlStr = string.Format(
                 @"SELECT PRW.YEAR,PRW.MONTH,'' AS YEARMONTH,
                    PRD.USERID,PRD.USERCODE,PRD.USERNAME,PRD.DEPTID,PRD.DEPTCODE,PRD.DEPTNAME,OUP.COMPUTERCODE,
                    ISNULL(PRD.ABSENCEDEDUCTSUM,0.00) AS ABSENCEDEDUCTSUM,ISNULL(PRD.OVERTIEMSUM,0.00) AS OVERTIEMSUM,ISNULL(PRD.BONUSINADWANCE,0.00) AS BONUSINADWANCE,
                    ISNULL(PRD.SINGLEAWARD,0.00) AS SINGLEAWARD,ISNULL(PRD.DEPTSINGLEAWARD,0.00) AS DEPTSINGLEAWARD,ISNULL(PRD.AREAALLOWANCE,0.00) AS AREAALLOWANCE,
                    ISNULL(PRD.DEPTPERFORMENCEBONUS,0.00) AS DEPTPERFORMENCEBONUS,ISNULL(PRD.MEALALLOWANCEDEDUCT,0.00) AS MEALALLOWANCEDEDUCT,     --薪酬发放明细
                    ISNULL(BS.POSITIONSALARY,0.00) AS POSITIONSALARY,ISNULL(BS.TARGETAWARD,0.00) AS TARGETAWARD,ISNULL(BS.SKILLSALARY,0.00) AS SKILLSALARY,
                    ISNULL(BS.WORKINGAGESALARY,0.00) AS WORKINGAGESALARY,ISNULL(BS.HUNDREDALLOWANCE,0.00) AS HUNDREDALLOWANCE,ISNULL(BS.PRISEALLOWANCE,0.00) AS PRISEALLOWANCE,
                    ISNULL(BS.BOOKALLOWANCE,0.00) AS BOOKALLOWANCE,ISNULL(BS.WATERALLOWANCE,0.00) AS WATERALLOWANCE,ISNULL(BS.WASHALLOWANCE,0.00) AS WASHALLOWANCE,
                    ISNULL(BS.CHILDALLOWANCE,0.00) AS CHILDALLOWANCE,ISNULL(BS.HOUSEALLOWANCE,0.00) AS HOUSEALLOWANCE,ISNULL(BS.REGALLOWANCE,0.00) AS REGALLOWANCE,
                    ISNULL(BS.TRAFFICALLOWANCE,0.00) AS TRAFFICALLOWANCE,ISNULL(BS.MEALALLOWANCE,0.00) AS MEALALLOWANCE,ISNULL(BS.HOUSERENT,0.00) AS HOUSERENT,
                    ISNULL(BS.DEDUCTPUBLICFUND,0.00) AS DEDUCTPUBLICFUND,ISNULL(BS.DEDUCTMEDICARE,0.00) AS DEDUCTMEDICARE,ISNULL(BS.ENTERPRISEANNUITY,0.00) AS ENTERPRISEANNUITY,
                    ISNULL(BS.DEDUCTUNEMPLOYEDINS,0.00) AS DEDUCTUNEMPLOYEDINS,ISNULL(BS.DEDUCTENDOWMENTINS,0.00) AS DEDUCTENDOWMENTINS,
                    ISNULL(BS.TAXOFENTERPRISEANNUITY,0.00) AS TAXOFENTERPRISEANNUITY,ISNULL(BS.OILCARDAMOUNT,0.00) AS OILCARDAMOUNT,            --基本工资
                    0.00 AS HEATINGALLOWANCE,0.00 AS YEARLEAVEALLOWANCE,0.00 AS HOLIDAYALLOWANCE,0.00 AS OTHERAMOUNT1,0.00 AS OTHERAMOUNT2,   --补贴字段
                    0.00 AS HEATINGDEDUCT,0.00 AS WATERDEDUCT ,0.00 AS OTHERDEDUCT1,0.00 AS OTHERDEDUCT2,                                      --补贴扣款字段  
                    0.00 AS SHOULDBESENTAMOUNT,0.00 AS SUMDEDUCT,0.00 AS ACTUALPAYAMOUNT,0.00 AS TAXABLEWAGES,0.00 AS PERSONALTAX,0.00 AS INCARDAMOUNT,0.00 AS ACTUALINCARDAMOUNT   --需要计算的字段
                    FROM EHR_FORMALWORKPAYROLLFORM PRW
                    LEFT JOIN EHR_FORMALWORKPAYROLLDETAIL PRD ON PRD.FORMALWORKPAYROLLFORMID = PRW.FORMALWORKPAYROLLFORMID
                    LEFT JOIN EHR_FORMALWORKBASICSALARY BS ON PRD.USERID = BS.USERID AND ISNULL(BS.FLAG,0)<>2
                    LEFT JOIN OrganizationUserProfile OUP ON PRD.USERID = OUP.UserId
                    WHERE 1=1  {0}
                    ORDER BY PRD.DEPTCODE,PRD.USERCODE", strCondition);
                #endregion
            }

            // Empty table with the salary detail schema; the loop adds the rows it builds to this
            // table, not to the query result.
            DataTable dt = CommonHelper.GetTableStruct("EHR_FORMALWORKSALARYDETAIL");
            DataTable dtSalaryDetail = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];
            // Stays null unless detail rows were found; in that case the method returns null and
            // never reads allowances.
            DataTable dtAllow = null;
            if (dtSalaryDetail.Rows.Count > 0)
            {
                // Everything from the first AND YEAR onward is reused as the allowance filter; for
                // the condition CalculateSalary builds, AND YEAR='y' AND MONTH='m', that is the
                // whole string. Without that text IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException.
                string conditionStr = strCondition.Substring(strCondition.IndexOf("AND YEAR"));
                if (!string.IsNullOrEmpty(userId))
                {
                    #region 个人
                    // Allowance items for one user: each allowance header is joined with its list
                    // rows, giving one row per item with its label, its amount (0.00 when missing)
                    // and its tax flag.
                    sqlStr = string.Format(
                    @"SELECT AL.USERID,AL.USERCODE,AL.YEAR,AL.MONTH,
                                           ALLT.ALLOWANCECONTENT,ISNULL(ALLT.ALLOWANCEAMOUNT,0.00) AS ALLOWANCEAMOUNT,ALLT.ISNEEDTAX
                                           FROM EHR_FORMALWORKALLOWANCE AL
                                           LEFT JOIN EHR_ALLOWANCELIST ALLT ON AL.FORMALWORKALLOWANCEID = ALLT.FORMALWORKALLOWANCEID
                                           WHERE USERID ='{0}' {1}", EscapeSql(userId), conditionStr);
                    #endregion
                }
                else
                {
                    #region 全部人
                    // All users' allowance items for the period; the loop below matches them to
                    // employees in memory by USERID.
                    sqlStr = string.Format(
                       @"SELECT AL.USERID,AL.USERCODE,AL.YEAR,AL.MONTH,
                                           ALLT.ALLOWANCECONTENT,ISNULL(ALLT.ALLOWANCEAMOUNT,0.00) AS ALLOWANCEAMOUNT,ALLT.ISNEEDTAX
                                           FROM EHR_FORMALWORKALLOWANCE AL
                                           LEFT JOIN EHR_ALLOWANCELIST ALLT ON AL.FORMALWORKALLOWANCEID = ALLT.FORMALWORKALLOWANCEID
                                           WHERE 1=1  {0}", conditionStr);
                    #endregion
                }
                // Allowances are fetched once and then filtered per employee in memory, so the
                // database is not queried again inside the loop.
                dtAllow = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];
                // For each joined row, in this order: derive YEARMONTH, apply allowance items,
                // compute gross, deductions, net pay, taxable wages and tax, then copy everything
                // into a new salary detail row.
                foreach (DataRow dr in dtSalaryDetail.Rows)
                {
                    // Single-digit months get a leading zero so YEARMONTH keeps a fixed width:
                    // month 3 gives the year followed by 03, and month 11 gives the year followed
                    // by 11. MONTH must convert to an integer, so a DBNull here makes
                    // Convert.ToInt32 throw.
                    if (Convert.ToInt32(dr["MONTH"]) < 10)
                        dr["YEARMONTH"] = dr["YEAR"].ToString() + "0" + dr["MONTH"].ToString();
                    else
                        dr["YEARMONTH"] = dr["YEAR"].ToString() + dr["MONTH"].ToString();

                    #region 补贴及补贴扣款
                    // DataTable.Select narrows the in-memory allowance table to this employee's
                    // items.
                    DataRow[] drs = dtAllow.Select(string.Format("USERID = '{0}'", dr["USERID"]));
                    // These flags record whether the first or second other-payment item carries
                    // the ISNEEDTAX value checked below. They decide later whether OTHERAMOUNT1
                    // and OTHERAMOUNT2 stay in the taxable wages.
                    bool isShoudbesent = false;//是否应发1需要算入计税工资
                    bool isActualpay = false;//是否应发2需要算入计税工资
                    for (int i = 0; i < drs.Length; i++)
                    {
                        // Each item label fills exactly one placeholder column. A later item with
                        // the same label overwrites the earlier value, and labels that match no
                        // case are ignored, so their amounts count nowhere.
                        switch (drs[i]["ALLOWANCECONTENT"].ToString())
                        {
                            case "取暖补贴":
                                dr["HEATINGALLOWANCE"] = drs[i]["ALLOWANCEAMOUNT"];
                                break;
                            case "年休假补贴":
                                dr["YEARLEAVEALLOWANCE"] = drs[i]["ALLOWANCEAMOUNT"];
                                break;
                            case "节日补贴":
                                dr["HOLIDAYALLOWANCE"] = drs[i]["ALLOWANCEAMOUNT"];
                                break;
                            case "其它应发1":
                                dr["OTHERAMOUNT1"] = drs[i]["ALLOWANCEAMOUNT"];
                                // Only an exact match of this string sets the flag; any other
                                // value, including DBNull, which turns into an empty string,
                                // leaves the item out of taxable wages.
                                if (drs[i]["ISNEEDTAX"].ToString() == "是")
                                {
                                    isShoudbesent = true;
                                }
                                break;
                            case "其它应发2":
                                dr["OTHERAMOUNT2"] = drs[i]["ALLOWANCEAMOUNT"];
                                if (drs[i]["ISNEEDTAX"].ToString() == "是")
                                {
                                    isActualpay = true;
                                }
                                break;
                            case "扣取暖费":
                                // The four deduction items store the absolute amount, so an item
                                // entered as -50 or as 50 adds 50 to SUMDEDUCT either way.
                                dr["HEATINGDEDUCT"] = Math.Abs(Convert.ToDouble(drs[i]["ALLOWANCEAMOUNT"]));
                                break;
                            case "扣水费":
                                dr["WATERDEDUCT"] = Math.Abs(Convert.ToDouble(drs[i]["ALLOWANCEAMOUNT"]));
                                break;
                            case "其它扣款1":
                                dr["OTHERDEDUCT1"] = Math.Abs(Convert.ToDouble(drs[i]["ALLOWANCEAMOUNT"]));
                                break;
                            case "其它扣款2":
                                dr["OTHERDEDUCT2"] = Math.Abs(Convert.ToDouble(drs[i]["ALLOWANCEAMOUNT"]));
                                break;
                            default:
                                break;
                        }
                    }


                    // Gross pay adds every basic salary item, the detail awards and overtime, the
                    // meal allowance net of MEALALLOWANCEDEDUCT, and the allowance items.
                    // ABSENCEDEDUCTSUM is not subtracted here; it is counted in SUMDEDUCT instead.
                    dr["SHOULDBESENTAMOUNT"] = Convert.ToDouble(dr["POSITIONSALARY"])
                                            + Convert.ToDouble(dr["SKILLSALARY"]) + Convert.ToDouble(dr["WORKINGAGESALARY"]) + Convert.ToDouble(dr["TARGETAWARD"])
                                            + Convert.ToDouble(dr["HUNDREDALLOWANCE"]) + Convert.ToDouble(dr["PRISEALLOWANCE"]) + Convert.ToDouble(dr["BOOKALLOWANCE"])
                                            + Convert.ToDouble(dr["WATERALLOWANCE"]) + Convert.ToDouble(dr["WASHALLOWANCE"]) + Convert.ToDouble(dr["CHILDALLOWANCE"])
                                            + Convert.ToDouble(dr["HOUSEALLOWANCE"]) + Convert.ToDouble(dr["REGALLOWANCE"]) + Convert.ToDouble(dr["BONUSINADWANCE"])
                                            + Convert.ToDouble(dr["SINGLEAWARD"]) + Convert.ToDouble(dr["DEPTSINGLEAWARD"]) + Convert.ToDouble(dr["AREAALLOWANCE"])
                                            + Convert.ToDouble(dr["OVERTIEMSUM"]) + Convert.ToDouble(dr["DEPTPERFORMENCEBONUS"]) + Convert.ToDouble(dr["TRAFFICALLOWANCE"])
                                            + (Convert.ToDouble(dr["MEALALLOWANCE"]) - Convert.ToDouble(dr["MEALALLOWANCEDEDUCT"]))
                                            + Convert.ToDouble(dr["HEATINGALLOWANCE"]) + Convert.ToDouble(dr["YEARLEAVEALLOWANCE"]) + Convert.ToDouble(dr["HOLIDAYALLOWANCE"])
                                            + Convert.ToDouble(dr["OTHERAMOUNT1"]) + Convert.ToDouble(dr["OTHERAMOUNT2"]);

                    // Total deductions: absence deductions, rent, the fund, insurance and annuity
                    // items, and the four deduction items from the allowance list.
                    dr["SUMDEDUCT"] = Convert.ToDouble(dr["ABSENCEDEDUCTSUM"])
                                    + Convert.ToDouble(dr["HOUSERENT"]) + Convert.ToDouble(dr["DEDUCTPUBLICFUND"]) + Convert.ToDouble(dr["DEDUCTMEDICARE"])
                                    + Convert.ToDouble(dr["ENTERPRISEANNUITY"]) + Convert.ToDouble(dr["DEDUCTUNEMPLOYEDINS"]) + Convert.ToDouble(dr["DEDUCTENDOWMENTINS"])
                                    + Convert.ToDouble(dr["HEATINGDEDUCT"]) + Convert.ToDouble(dr["WATERDEDUCT"]) + Convert.ToDouble(dr["OTHERDEDUCT1"]) + Convert.ToDouble(dr["OTHERDEDUCT2"]);

                    // Net pay before tax; gross 6000 with deductions 1200 gives 4800.
                    dr["ACTUALPAYAMOUNT"] = Convert.ToDouble(dr["SHOULDBESENTAMOUNT"]) - Convert.ToDouble(dr["SUMDEDUCT"]);

                    // Taxable wages start from gross pay. The child and heating allowances, the
                    // fund, insurance and annuity deductions, 70 percent of the traffic allowance
                    // and the absence deductions are removed, and TAXOFENTERPRISEANNUITY is added
                    // back. Example: gross 8000, child 100, fund, insurance and annuity together
                    // 900, traffic 200, no absence deduction and no taxable annuity give
                    // 8000-100-900-140 = 6860.
                    dr["TAXABLEWAGES"] = Convert.ToDouble(dr["SHOULDBESENTAMOUNT"])
                                       - Convert.ToDouble(dr["CHILDALLOWANCE"]) - Convert.ToDouble(dr["DEDUCTPUBLICFUND"]) - Convert.ToDouble(dr["DEDUCTMEDICARE"])
                                       - Convert.ToDouble(dr["ENTERPRISEANNUITY"]) - Convert.ToDouble(dr["DEDUCTUNEMPLOYEDINS"]) - Convert.ToDouble(dr["DEDUCTENDOWMENTINS"])
                                       - Convert.ToDouble(dr["TRAFFICALLOWANCE"]) * 0.7 + Convert.ToDouble(dr["TAXOFENTERPRISEANNUITY"])
                                       - Convert.ToDouble(dr["HEATINGALLOWANCE"]) - Convert.ToDouble(dr["ABSENCEDEDUCTSUM"]);

                    // Other-payment items without the tax flag are taken back out, so an unflagged
                    // OTHERAMOUNT1 of 300 lowers taxable wages by 300 but still counts in gross
                    // pay.
                    if (!isShoudbesent)
                        dr["TAXABLEWAGES"] = Convert.ToDouble(dr["TAXABLEWAGES"]) - Convert.ToDouble(dr["OTHERAMOUNT1"]);
                    if (!isActualpay)
                        dr["TAXABLEWAGES"] = Convert.ToDouble(dr["TAXABLEWAGES"]) - Convert.ToDouble(dr["OTHERAMOUNT2"]);

                    // Tax comes from the final taxable wages through CalculateTax; 6860 leaves
                    // 3360 above the threshold and gives 3360*0.1-105 = 231.
                    dr["PERSONALTAX"] = CalculateTax(Convert.ToDouble(dr["TAXABLEWAGES"]));
                    // Card pay is net pay minus tax, and ACTUALINCARDAMOUNT also removes the oil
                    // card amount; net 4800, tax 231 and oil card 100 give 4569 and 4469.
                    dr["INCARDAMOUNT"] = Convert.ToDouble(dr["ACTUALPAYAMOUNT"]) - Convert.ToDouble(dr["PERSONALTAX"]);
                    dr["ACTUALINCARDAMOUNT"] = Convert.ToDouble(dr["INCARDAMOUNT"]) - Convert.ToDouble(dr["OILCARDAMOUNT"]);
                    #endregion

                    // Copies the joined row into a new salary detail row with a fresh GUID key;
                    // every column named here must exist in both tables, or the DataRow indexer
                    // throws.
                    DataRow drSD = dt.NewRow();
                    drSD["FORMALWORKSALARYDETAILID"] = Guid.NewGuid();
                    drSD["COMPUTERCODE"] = dr["COMPUTERCODE"];
                    drSD["USERID"] = dr["USERID"];
                    drSD["USERCODE"] = dr["USERCODE"];
                    drSD["USERNAME"] = dr["USERNAME"];
                    drSD["DEPTID"] = dr["DEPTID"];
                    drSD["DEPTCODE"] = dr["DEPTCODE"];
                    drSD["DEPTNAME"] = dr["DEPTNAME"];
                    drSD["YEARMONTH"] = dr["YEARMONTH"];
                    drSD["YEAR"] = dr["YEAR"];
                    drSD["MONTH"] = dr["MONTH"];
                    drSD["POSITIONSALARY"] = dr["POSITIONSALARY"];
                    drSD["SKILLSALARY"] = dr["SKILLSALARY"];
                    drSD["WORKINGAGESALARY"] = dr["WORKINGAGESALARY"];
                    drSD["TARGETAWARD"] = dr["TARGETAWARD"];
                    drSD["HUNDREDALLOWANCE"] = dr["HUNDREDALLOWANCE"];
                    drSD["PRISEALLOWANCE"] = dr["PRISEALLOWANCE"];
                    drSD["BOOKALLOWANCE"] = dr["BOOKALLOWANCE"];
                    drSD["WATERALLOWANCE"] = dr["WATERALLOWANCE"];
                    drSD["WASHALLOWANCE"] = dr["WASHALLOWANCE"];
                    drSD["CHILDALLOWANCE"] = dr["CHILDALLOWANCE"];
                    drSD["HOUSEALLOWANCE"] = dr["HOUSEALLOWANCE"];
                    drSD["REGALLOWANCE"] = dr["REGALLOWANCE"];
                    drSD["BONUSINADWANCE"] = dr["BONUSINADWANCE"];      //预发奖
                    drSD["SINGLEAWARD"] = dr["SINGLEAWARD"];            //个人奖
                    drSD["DEPTSINGLEAWARD"] = dr["DEPTSINGLEAWARD"];    //部门单项奖
                    drSD["AREAALLOWANCE"] = dr["AREAALLOWANCE"];        //地区津贴
                    drSD["OVERTIEMSUM"] = dr["OVERTIEMSUM"];            //加班补贴
                    drSD["DEPTPERFORMENCEBONUS"] = dr["DEPTPERFORMENCEBONUS"];    //部门绩效奖
                    drSD["TRAFFICALLOWANCE"] = dr["TRAFFICALLOWANCE"];
                    // The stored meal allowance is already net of the meal deduction, the same
                    // figure that went into gross pay.
                    drSD["MEALALLOWANCE"] = Convert.ToDouble(dr["MEALALLOWANCE"]) - Convert.ToDouble(dr["MEALALLOWANCEDEDUCT"]);
                    drSD["HEATINGALLOWANCE"] = dr["HEATINGALLOWANCE"];          //取暖补贴
                    drSD["YEARLEAVEALLOWANCE"] = dr["YEARLEAVEALLOWANCE"];      //年休假补贴
                    drSD["HOLIDAYALLOWANCE"] = dr["HOLIDAYALLOWANCE"];          //节日补贴
                    drSD["OTHERAMOUNT1"] = dr["OTHERAMOUNT1"];     //其它应发1
                    drSD["OTHERAMOUNT2"] = dr["OTHERAMOUNT2"];     //其它应发2
                    drSD["SHOULDBESENTAMOUNT"] = dr["SHOULDBESENTAMOUNT"];     //应发合计
                    drSD["ABSENCEDEDUCTSUM"] = dr["ABSENCEDEDUCTSUM"];        //缺勤扣款
                    drSD["HOUSERENT"] = dr["HOUSERENT"];                        //房租
                    drSD["DEDUCTPUBLICFUND"] = dr["DEDUCTPUBLICFUND"];          // 公积金
                    drSD["DEDUCTMEDICARE"] = dr["DEDUCTMEDICARE"];              //住院费
                    drSD["ENTERPRISEANNUITY"] = dr["ENTERPRISEANNUITY"];        //企业年金
                    drSD["DEDUCTUNEMPLOYEDINS"] = dr["DEDUCTUNEMPLOYEDINS"];    //失业保险
                    drSD["DEDUCTENDOWMENTINS"] = dr["DEDUCTENDOWMENTINS"];      // 养老保险
                    drSD["HEATINGDEDUCT"] = dr["HEATINGDEDUCT"];                //取暖费 
                    drSD["WATERDEDUCT"] = dr["WATERDEDUCT"];                    //水费
                    drSD["OTHERDEDUCT1"] = dr["OTHERDEDUCT1"];                  //其它扣款1
                    drSD["OTHERDEDUCT2"] = dr["OTHERDEDUCT2"];                  //其它扣款2
                    drSD["SUMDEDUCT"] = dr["SUMDEDUCT"];                        //扣款合计
                    drSD["ACTUALPAYAMOUNT"] = dr["ACTUALPAYAMOUNT"];            //实发合计
                    drSD["TAXOFENTERPRISEANNUITY"] = dr["TAXOFENTERPRISEANNUITY"];      //企业年金计税部分
                    drSD["TAXABLEWAGES"] = dr["TAXABLEWAGES"];                  //计税工资
                    drSD["PERSONALTAX"] = dr["PERSONALTAX"];                    //代扣个人所得税
                    drSD["INCARDAMOUNT"] = dr["INCARDAMOUNT"];                  //代发工资
                    drSD["OILCARDAMOUNT"] = dr["OILCARDAMOUNT"];                //油卡冲扣
                    drSD["ACTUALINCARDAMOUNT"] = dr["ACTUALINCARDAMOUNT"];      //实发工资
                    // New rows carry FLAG 1 and the caller's id and name as both creator and last
                    // modifier; both dates are stored as yyyy-MM-dd text.
                    drSD["FLAG"] = 1;
                    drSD["CREATEUSERID"] = uId;
                    drSD["CREATEUSERNAME"] = uName;
                    drSD["CREATEDATE"] = DateTime.Now.ToString("yyyy-MM-dd");
                    drSD["LASTMODIFYUSERID"] = uId;
                    drSD["LASTMODIFYUSERNAME"] = uName;
                    drSD["LASTMODIFYDATE"] = DateTime.Now.ToString("yyyy-MM-dd");
                    dt.Rows.Add(drSD);
                }
                // Rows are only added to dt in memory; CalculateSalary is the caller that writes
                // them.
                return dt;
            }

            return null;
        }

        /// <summary>
        /// Reads stored salary detail rows with AbbrName, newest year and month first, then by
        /// department and user code. With a userId it returns only that user's rows; with null or
        /// empty it returns every row that matches strCondition.
        /// </summary>
        public DataTable GetSalaryDetail(string userId, string strCondition)
        {
            string sqlStr = string.Empty;
            if (!string.IsNullOrEmpty(userId))
            {
                sqlStr = string.Format(
                    @"SELECT SD.*,OU.AbbrName
                    FROM EHR_FORMALWORKSALARYDETAIL SD 
                    LEFT JOIN OrganizationUsers OU ON SD.USERID = OU.UserId 
                    WHERE SD.USERID='{0}' {1}
                    ORDER BY YEAR DESC,MONTH DESC,DEPTCODE,USERCODE", EscapeSql(userId), strCondition);
            }
            else
            {
                sqlStr = string.Format(
                        @"SELECT SD.* ,OU.AbbrName
                    FROM EHR_FORMALWORKSALARYDETAIL SD 
                    LEFT JOIN OrganizationUsers OU ON SD.USERID = OU.UserId 
                    WHERE 1=1 {0}
                    ORDER BY YEAR DESC,MONTH DESC,DEPTCODE,USERCODE", strCondition);
            }

            // The first result table is returned even when it is empty; no null case here.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];
        }

        /// <summary>
        /// Looks up a user by UserCode in V_EHR_USERS and returns the user id, unit id and unit
        /// code through the ref parameters. Only the first matching row is used. With no match,
        /// reading Rows[0] throws before any ref value is assigned.
        /// </summary>
        public void GetUserIdAndDeptIdByUserCode(string UserCode,ref string UserId,ref string DeptId,ref string DeptCode)
        {
            string sqlStr = string.Format(
                @"SELECT UserId AS USERID,OrgUnitId AS DEPTID,OrgUnitCode AS DEPTCODE
                                              FROM V_EHR_USERS
                                              WHERE UserCode='{0}'", EscapeSql(UserCode));
            DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];
            UserId = dt.Rows[0]["USERID"].ToString();
            DeptId = dt.Rows[0]["DEPTID"].ToString();
            DeptCode = dt.Rows[0]["DEPTCODE"].ToString();
        }

        /// <summary>
        /// Selects payroll forms with two extra columns, PId and FId, which database functions
        /// compute from EXTENDEDATTRIBUTE; condition is appended after WHERE 1=1 unchanged.
        /// </summary>
        public DataTable GetFormalWorkPayrollByFilter(string condition)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(string.Format(@"SELECT *,
                    DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                    DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId 
                    FROM EHR_FORMALWORKPAYROLLFORM WHERE 1=1 "));


            strSql.Append(condition);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql.ToString()).Tables[0];
        }

        /// <summary>
        /// Removes every payroll detail row of the current form; the form row itself stays.
        /// </summary>
        public void DeletePayRollDetailById()
        {
            string strSql = string.Format("DELETE FROM EHR_FORMALWORKPAYROLLDETAIL WHERE FORMALWORKPAYROLLFORMID= '{0}'", EscapeSql(FormalWorkPayrollFormId));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>
        /// Removes the salary detail rows of every user for the instance's Year and Month, so both
        /// properties must be set first.
        /// </summary>
        public void DeleteSalaryDetailByYearMonth()
        {
            string strSql = string.Format("DELETE FROM EHR_FORMALWORKSALARYDETAIL WHERE YEAR= '{0}' AND MONTH='{1}'", EscapeSql(Year),EscapeSql(Month));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>
        /// With a UserId, removes only this form's detail rows in the departments tied to that
        /// user, using the same subquery as GetPayrollDetailById; with null or empty it removes all
        /// of the form's rows, like the parameterless overload.
        /// </summary>
        public void DeletePayRollDetailById(string UserId)
        {
            string strSql ;
            if (!string.IsNullOrEmpty(UserId))
                strSql = string.Format(@"DELETE FROM EHR_FORMALWORKPAYROLLDETAIL WHERE FORMALWORKPAYROLLFORMID = '{0}'
                            AND DEPTID IN (SELECT DISTINCT OrgUnitId FROM V_EHR_USERS WHERE DEPTID = (SELECT DEPTID FROM V_EHR_USERS WHERE UserId='{1}'))", EscapeSql(FormalWorkPayrollFormId),EscapeSql(UserId));
            else
                strSql = string.Format("DELETE FROM EHR_FORMALWORKPAYROLLDETAIL WHERE FORMALWORKPAYROLLFORMID = '{0}'", EscapeSql(FormalWorkPayrollFormId));
            AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
        }

        /// <summary>
        /// Deletes stored salary rows for the users listed in dt, using the first row's YEARMONTH
        /// for all of them; an empty table sends no statement. Rows with USERCODE A and B produce
        /// USERCODE IN ('A','B').
        /// </summary>
        public void DeleteSalaryDetailByTable(DataTable dt)
        {
            string strValue = string.Empty;
            if (dt.Rows.Count > 0)
            {
                foreach(DataRow dr in dt.Rows)
                {
                    // Each code is quoted and followed by a comma; TrimEnd then drops the final
                    // comma.
                    strValue =string.Format("{0}'{1}',",strValue,EscapeSql(dr["USERCODE"]));
                }
                strValue = strValue.TrimEnd(',');

                string strSql = string.Format("DELETE FROM EHR_FORMALWORKSALARYDETAIL WHERE YEARMONTH= '{0}' AND USERCODE IN ({1})", EscapeSql(dt.Rows[0]["YEARMONTH"]),strValue);
                AppConfig.PortalDataBase.ExecuteNonQuery(CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// 薪酬核算明细初始化
        /// </summary>
        public void SaveInitPayroll(DbTransaction globalTransaction)
        {
            // Collects one new detail row per matched user into an empty table with the payroll
            // detail schema, then inserts them all in one UpdateDataSet call under the caller's
            // transaction.
            DataTable dt = CommonHelper.GetTableStruct("EHR_FORMALWORKPAYROLLDETAIL");
            DataSet dataSet = dt.DataSet;

            // Split keeps empty entries, and the check below skips them, so a,b, queries only a
            // and b. A user found under two listed departments gets two detail rows.
            string[] arrDept = FillDeptIds.Split(',');
            foreach (string str in arrDept)
            {
              if (str != string.Empty)
              {
                    // Selects the department's users whose FORMALEXTERNAL equals the fixed label
                    // used here. These lookups run outside globalTransaction; only the insert
                    // below uses it.
                    string strSql=string.Format(
                        @"SELECT UserId,UserCode,UserName,OrgUnitId,OrgUnitName,OrgUnitCode
                                                      FROM V_EHR_USERS
                                                      WHERE DEPTID ='{0}' AND FORMALEXTERNAL = '正式工'
                                                      ",EscapeSql(str));
                    DataTable dtUsers = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
                    foreach (DataRow dr in dtUsers.Rows)
                    {
                        DataRow drPay = dt.NewRow();
                        // Each row gets a new GUID key and the current form key; leave, overtime
                        // and amount columns are not set here and are filled later by Calculate or
                        // by edits.
                        drPay["FORMALWORKPAYROLLDETAILID"] = Guid.NewGuid();
                        drPay["FORMALWORKPAYROLLFORMID"] = FormalWorkPayrollFormId;
                        drPay["USERID"] = dr["UserId"];
                        drPay["USERCODE"] = dr["UserCode"];
                        drPay["USERNAME"] = dr["UserName"];
                        drPay["DEPTID"] = dr["OrgUnitId"];
                        drPay["DEPTCODE"] = dr["OrgUnitCode"];
                        drPay["DEPTNAME"] = dr["OrgUnitName"];
                        dt.Rows.Add(drPay);
                    }
            }
           }

            try 
            {
                // Inserts the added rows through the DataSet that owns dt. A failure is rethrown
                // with a fixed message and the original as InnerException, leaving commit or
                // rollback to whoever owns globalTransaction.
                AppConfig.PortalDataBase.UpdateDataSet(dataSet, "EHR_FORMALWORKPAYROLLDETAIL", dataSet.Tables[0].TableName, globalTransaction);
            }
            catch (Exception ex)
            {
                throw new Exception("添加薪酬明细表时出错", ex);
            }
        }
        /// <summary>
        /// 批量计算表格数据
        /// </summary>
        public void Calculate(DataTable dt)
        {
            // Batch form of the deduction and overtime rules. It loads basic salary and working
            // age once for all distinct users in dt, then writes the results into each row's
            // deduction and overtime columns. dt must contain the leave, overtime and result
            // columns used below, and the changes stay in memory for the caller to save.
            DataTable dtUserIds =dt.DefaultView.ToTable(true, "USERID");
            StringBuilder strUserIds = new StringBuilder("");
            foreach (DataRow dr in dtUserIds.Rows)
            {
                // Builds a quoted, comma-separated list of the distinct user ids for the two IN
                // clauses; the final comma is trimmed where the list is used.
                strUserIds.AppendFormat("'{0}',",EscapeSql(dr["USERID"]));
            }
            #region 薪酬计算
            // Basic salary rows with FLAG 2 are excluded; when a user has several other rows, the
            // in-memory lookups below use the first one returned.
            string sqlStr = string.Format(
                @"SELECT USERID,POSITIONSALARY,SKILLSALARY,TARGETAWARD
                                              FROM EHR_FORMALWORKBASICSALARY
                                              WHERE USERID IN ({0})
                                              AND ISNULL(FLAG,0)<>2", strUserIds.ToString().TrimEnd(','));
            DataTable dtBasicSalary = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];

            // DATEDIFF with YEAR counts calendar year boundaries between WORKDATE and now, so the
            // result can be one more than the full years served. A null WORKDATE becomes 0 through
            // ISNULL and falls in the first sick leave tier.
            sqlStr = string.Format(
                @"SELECT UserId,ISNULL(DATEDIFF(YEAR,WORKDATE,GETDATE()),0) AS WORKINGAGE
                                              FROM OrganizationUserProfile
                                              WHERE UserId IN ({0})", strUserIds.ToString().TrimEnd(','));
            DataTable dtWorkingAge = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];

            foreach (DataRow dr in dt.Rows)
            {
                #region 全勤奖扣款
                int sickLeave = 0;              //病假
                int personalLeave = 0;          //事假
                int wedFunHomeLeave = 0;        //婚、丧、探亲假
                int absenteeism = 0;            //旷工
                int maternityLeave = 0;         //产假
                // Null leave counts are treated as zero days.
                if (dr["SICKLEAVE"] != System.DBNull.Value)
                {
                    sickLeave = Convert.ToInt32(dr["SICKLEAVE"]);
                }
                if (dr["PERSONALLEAVE"] != System.DBNull.Value)
                {
                    personalLeave = Convert.ToInt32(dr["PERSONALLEAVE"]);
                }
                if (dr["WEDFUNHOMELEAVE"] != System.DBNull.Value)
                {
                    wedFunHomeLeave = Convert.ToInt32(dr["WEDFUNHOMELEAVE"]);
                }
                if (dr["ABSENTEEISM"] != System.DBNull.Value)
                {
                    absenteeism = Convert.ToInt32(dr["ABSENTEEISM"]);
                }
                if (dr["MATERNITYLEAVE"] != System.DBNull.Value)
                {
                    maternityLeave = Convert.ToInt32(dr["MATERNITYLEAVE"]);
                }
                //吃饭补贴扣款 = (病事假婚丧探亲假天数 + 产假) x 10
                double mealAllowanceDeduct = (sickLeave + personalLeave + wedFunHomeLeave + absenteeism + maternityLeave) * 10;
                // The meal deduction is 10 per day across all five leave kinds and stops at 200,
                // which is reached at 20 days; 3 sick days and 2 personal days give 50.
                if (mealAllowanceDeduct > 200)
                {
                    mealAllowanceDeduct = 200;
                }
                dr["MEALALLOWANCEDEDUCT"] = mealAllowanceDeduct;

                //目标奖
                double targetAward = 0;
                double targetAwardDeduct = 0;
                // With no basic salary row, or a null TARGETAWARD, the target deduction stays 0.
                // Maternity leave is not counted. An award of 1000 with 5 leave days loses
                // 1000*0.05*5 = 250, and 20 or more days lose all 1000.
                if (dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString())).Length != 0
                    && dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["TARGETAWARD"] != System.DBNull.Value)
                {
                    targetAward = Convert.ToDouble(dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["TARGETAWARD"]);
                    targetAwardDeduct = targetAward * 0.05 * (sickLeave + personalLeave + wedFunHomeLeave + absenteeism);//目标奖扣款 = 病事假婚丧探亲假天数 x 目标奖 x 5%，最多扣全部目标奖
                    if (targetAwardDeduct > targetAward)
                    {
                        targetAwardDeduct = targetAward;
                    }
                }
                dr["TARGETAWARDDEDUCT"] = targetAwardDeduct;

                double attendenceAwardDeduct = (sickLeave + personalLeave + wedFunHomeLeave + absenteeism) * 6;  //全勤奖扣款 = 病事假婚丧探亲假天数 x 6  

                // Capped at 60, so 10 or more days cost the full amount; 5 days cost 30.
                if (attendenceAwardDeduct > 60)
                {
                    attendenceAwardDeduct = 60;
                }
                dr["ATTENDENCEAWARDDEDUCT"] = attendenceAwardDeduct;
                #endregion
                #region 缺勤扣款
                // positionSalary_month is the monthly amount divided by 21.75, used as a per-day
                // rate, and positionSalary_day divides that by 8 to get an hourly rate; 4350 gives
                // 200 per day and 25 per hour. Both stay 0 without a basic salary row.
                double positionSalary = 0;//岗位技术工资
                double positionSalary_month = 0;
                double positionSalary_day = 0;
                if (dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString())).Length != 0
                    && dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["POSITIONSALARY"] != System.DBNull.Value)
                {
                    positionSalary = Convert.ToDouble(dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["POSITIONSALARY"]);
                    positionSalary_month = positionSalary / 21.75;//岗位技术工资 / 21.75
                    positionSalary_day = positionSalary_month / 8;//岗位技术工资 / 21.75  / 8
                }

                // SKILLSALARY is split the same way into workingSalary rates; 435 gives 20 per day
                // and 2.5 per hour.
                double workingSalary = 0;//工龄工资
                double workingSalary_month = 0;
                double workingSalary_day = 0;
                if (dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString())).Length != 0
                    && dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["SKILLSALARY"] != System.DBNull.Value)
                {
                    workingSalary = Convert.ToDouble(dtBasicSalary.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["SKILLSALARY"]);
                    workingSalary_month = workingSalary / 21.75;//工龄工资 / 21.75
                    workingSalary_day = workingSalary_month / 8;//工龄工资 / 21.75 / 8
                }

                double personalLeave_sum = 0;
                double personalLeave_workingSalary_sum = 0;
                // Personal leave deducts one day rate per day from each salary part; 2 days at
                // rates 200 and 20 give 400 and 40.
                personalLeave_sum = positionSalary_month * personalLeave;//事假天数 = 事假 x 岗位技能合计 / 21.75
                personalLeave_workingSalary_sum = workingSalary_month * personalLeave;//事假工龄工资扣款 = 事假 x 工龄工资合计 / 21.75

                int workingAge = 0;//司龄(年)
                double sickLeave_sum = 0;//病假(扣工龄工资)
                // Each sick day deducts a share of the combined day rate that shrinks with working
                // age: 40 percent under 2 years, 30 under 4, 20 under 6, 10 under 8, and none from
                // 8 on. The whole sick amount goes into the position part. With rates 200 and 20,
                // age 3 and 3 sick days it adds 220*0.3*3 = 198. Users with no profile row get no
                // sick deduction.
                if (dtWorkingAge.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString())).Length != 0
                    && dtWorkingAge.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["WORKINGAGE"] != System.DBNull.Value)
                {
                    workingAge = Convert.ToInt32(dtWorkingAge.Select(string.Format("USERID ='{0}'", dr["USERID"].ToString()))[0]["WORKINGAGE"]);
                    if (workingAge < 2)
                    {
                        sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.4;
                    }
                    if (workingAge >= 2 && workingAge < 4)
                    {
                        sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.3;
                    }
                    if (workingAge >= 4 && workingAge < 6)
                    {
                        sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.2;
                    }
                    if (workingAge >= 6 && workingAge < 8)
                    {
                        sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.1;
                    }
                    if (workingAge >= 8)
                    {
                        sickLeave_sum = 0;
                    }
                    personalLeave_sum += sickLeave_sum * sickLeave;
                }
                //旷工扣款 AF=IF(AO6>2,O6,AO6*P6)
                //旷工(扣工龄工资) AG=IF(AO6>2,Q6,AO6*R6)
                if (absenteeism > 2)
                {
                    // More than 2 absent days replace both parts with the full salaries,
                    // discarding the personal and sick amounts computed above. Up to 2 days add
                    // one day rate per day to each part instead.
                    personalLeave_sum = positionSalary;
                    personalLeave_workingSalary_sum = workingSalary;
                }
                else
                {
                    personalLeave_sum += positionSalary_month * absenteeism;
                    personalLeave_workingSalary_sum += workingSalary_month * absenteeism;
                }

                // Each part is capped at its own salary, so these two together never exceed
                // positionSalary plus workingSalary.
                if (personalLeave_sum > positionSalary)
                {
                    personalLeave_sum = positionSalary;
                }
                if (personalLeave_workingSalary_sum > workingSalary)
                {
                    personalLeave_workingSalary_sum = workingSalary;
                }
                // POSANDSKIDEDUCT holds only the salary-based parts; ABSENCEDEDUCTSUM adds the
                // meal, target and attendance deductions. Continuing the example: 50 + 250 + 30 +
                // (400+198) + 40 = 968.
                dr["POSANDSKIDEDUCT"] = personalLeave_sum + personalLeave_workingSalary_sum;

                dr["ABSENCEDEDUCTSUM"] = mealAllowanceDeduct + targetAwardDeduct + attendenceAwardDeduct
                    + personalLeave_sum + personalLeave_workingSalary_sum;
                #endregion

                #region 加班补贴

                int legalHolidyOverTimeDays = 0;
                int weekendOverTimeDays = 0;
                int dailyOverTimeDays = 0;

                // Null overtime counts are treated as zero.
                if (dr["LEGALHOLIDYOVERTIEMDAYS"] != System.DBNull.Value)
                {
                    legalHolidyOverTimeDays = Convert.ToInt32(dr["LEGALHOLIDYOVERTIEMDAYS"]);
                }
                if (dr["WEEKENDOVERTIMEDAYS"] != System.DBNull.Value)
                {
                    weekendOverTimeDays = Convert.ToInt32(dr["WEEKENDOVERTIMEDAYS"]);
                }
                if (dr["DAILYOVERTIMEDAYS"] != System.DBNull.Value)
                {
                    dailyOverTimeDays = Convert.ToInt32(dr["DAILYOVERTIMEDAYS"]);
                }
                // Holiday days are paid at 3 times and weekend days at 2 times the combined day
                // rate, and daily overtime at 2*1.5 times the combined hourly rate. With rates 220
                // and 27.5, 1 holiday, 2 weekend days and 4 daily units give 220*7 + 27.5*12 =
                // 1870.
                double totalSalary = positionSalary_month + workingSalary_month;    //天数 加班计算由岗位技术工资和工龄工资合计/21.75得来
                double totalSalary_hour = positionSalary_day + workingSalary_day;

                // Math.Round with zero digits uses its default to-even rule, so a result of
                // exactly 1870.5 becomes 1870.
                dr["OVERTIEMSUM"] = Math.Round(
                    (totalSalary * (legalHolidyOverTimeDays * 3 + weekendOverTimeDays * 2))
                    + (totalSalary_hour * dailyOverTimeDays * 2 * 1.5), 0);  //加班补贴
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// 计算核算明细
        /// </summary>
        /// <returns>diff[0]餐饮补贴扣款,diff[1]目标奖扣款,diff[2]全勤奖扣款,diff[3]缺勤扣款,diff[4]扣款合计,diff[5]加班补贴</returns>
        public double[] Calculate(string userId, int sickLeave, int personalLeave, int wedFunHomeLeave, int absenteeism, int maternityLeave, int legalHolidayOverTimeDays, int weekendOverTimeDays, int dailyOverTimeDays)
        {
            #region 薪酬计算
            // Single-user form of the batch Calculate: the same rules, driven by day counts passed
            // in, with the results returned instead of written to rows. A missing basic salary row
            // makes every salary-based result 0, and a missing profile row skips the sick
            // deduction.
            string sqlStr = string.Format(
                @"SELECT USERID,POSITIONSALARY,SKILLSALARY,TARGETAWARD
                                              FROM EHR_FORMALWORKBASICSALARY
                                              WHERE USERID ='{0}'
                                              AND ISNULL(FLAG,0)<>2", EscapeSql(userId));
            DataTable dtBasicSalary = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];
            sqlStr = string.Format(
                @"SELECT UserId,ISNULL(DATEDIFF(YEAR,WORKDATE,GETDATE()),0) AS WORKINGAGE
                                              FROM OrganizationUserProfile
                                              WHERE UserId ='{0}'", EscapeSql(userId));

            DataTable dtWorkingAge = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sqlStr.ToString()).Tables[0];

            // Six slots in the order given in the summary; each one is assigned before the array
            // is returned.
            double[] diff = new double[6];

            #region 全勤奖扣款
            //吃饭补贴扣款 = (病事假婚丧探亲假天数 + 产假) x 10
            double mealAllowanceDeduct = 0;

            // Same rule as the batch form: 10 per day across all five leave kinds, at most 200.
            mealAllowanceDeduct = (sickLeave + personalLeave + wedFunHomeLeave + absenteeism + maternityLeave) * 10;
            if (mealAllowanceDeduct > 200)
            {
                mealAllowanceDeduct = 200;
            }
            diff[0] = mealAllowanceDeduct;

            //目标奖
            double targetAward = 0;
            double targetAwardDeduct = 0;
            // Only the first basic salary row returned is read, matching the batch form's
            // first-match lookup.
            if (dtBasicSalary.Rows.Count > 0 && dtBasicSalary.Rows[0]["TARGETAWARD"] != System.DBNull.Value)
            {
                targetAward = Convert.ToDouble(dtBasicSalary.Rows[0]["TARGETAWARD"]);
                targetAwardDeduct = targetAward * 0.05 * (sickLeave + personalLeave + wedFunHomeLeave + absenteeism);//目标奖扣款 = 病事假婚丧探亲假天数 x 目标奖 x 5%，最多扣全部目标奖
                if (targetAwardDeduct > targetAward)
                {
                    targetAwardDeduct = targetAward;
                }
            }
            diff[1] = targetAwardDeduct;

            double attendenceAwardDeduct = (sickLeave + personalLeave + wedFunHomeLeave + absenteeism) * 6;  //全勤奖扣款 = 病事假婚丧探亲假天数 x 6  

            if (attendenceAwardDeduct > 60)
            {
                attendenceAwardDeduct = 60;
            }
            diff[2] = attendenceAwardDeduct;
            #endregion

            #region 缺勤扣款
            double positionSalary = 0;//岗位技术工资
            double positionSalary_month = 0;
            double positionSalary_day = 0;
            if (dtBasicSalary.Rows.Count > 0 && dtBasicSalary.Rows[0]["POSITIONSALARY"] != System.DBNull.Value)
            {
                positionSalary = Convert.ToDouble(dtBasicSalary.Rows[0]["POSITIONSALARY"]);
                positionSalary_month = positionSalary / 21.75;//岗位技术工资 / 21.75
                positionSalary_day = positionSalary_month / 8;//岗位技术工资 / 21.75  / 8
            }

            double workingSalary = 0;//工龄工资
            double workingSalary_month = 0;
            double workingSalary_day = 0;
            if (dtBasicSalary.Rows.Count > 0 && dtBasicSalary.Rows[0]["SKILLSALARY"] != System.DBNull.Value)
            {
                workingSalary = Convert.ToDouble(dtBasicSalary.Rows[0]["SKILLSALARY"]);
                workingSalary_month = workingSalary / 21.75;//工龄工资 / 21.75
                workingSalary_day = workingSalary_month / 8;//工龄工资 / 21.75 / 8
            }

            double personalLeave_sum = 0;
            double personalLeave_positionSalary_sum = 0;
            double personalLeave_workingSalary_sum = 0;
            personalLeave_sum = positionSalary_month * personalLeave;//事假天数 = 事假 x 岗位技能合计 / 21.75
            personalLeave_workingSalary_sum = workingSalary_month * personalLeave;//事假工龄工资扣款 = 事假 x 工龄工资合计 / 21.75

            int workingAge = 0;//司龄(年)
            double sickLeave_sum = 0;//病假(扣工龄工资)
            // Same working age tiers as the batch form; WORKINGAGE is already 0 when WORKDATE is
            // null.
            if (dtWorkingAge.Rows.Count > 0 && dtWorkingAge.Rows[0]["WORKINGAGE"] != System.DBNull.Value)
            {
                workingAge = Convert.ToInt32(dtWorkingAge.Rows[0]["WORKINGAGE"]);
                if (workingAge < 2)
                {
                    sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.4;
                }
                if (workingAge >= 2 && workingAge < 4)
                {
                    sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.3;
                }
                if (workingAge >= 4 && workingAge < 6)
                {
                    sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.2;
                }
                if (workingAge >= 6 && workingAge < 8)
                {
                    sickLeave_sum = (positionSalary_month + workingSalary_month) * 0.1;
                }
                if (workingAge >= 8)
                {
                    sickLeave_sum = 0;
                }
                personalLeave_sum += sickLeave_sum * sickLeave;
            }
            //旷工扣款 AF=IF(AO6>2,O6,AO6*P6)
            //旷工(扣工龄工资) AG=IF(AO6>2,Q6,AO6*R6)
            if (absenteeism > 2)
            {
                // Beyond 2 absent days both parts become the full salaries, replacing the leave
                // amounts above.
                personalLeave_sum = positionSalary;
                personalLeave_workingSalary_sum = workingSalary;
            }
            else
            {
                personalLeave_sum += positionSalary_month * absenteeism;
                personalLeave_workingSalary_sum += workingSalary_month * absenteeism;
            }

            if (personalLeave_sum > positionSalary)
            {
                personalLeave_sum = positionSalary;
            }
            if (personalLeave_workingSalary_sum > workingSalary)
            {
                personalLeave_workingSalary_sum = workingSalary;
            }
            // personalLeave_positionSalary_sum only copies the capped position part, so diff[3] is
            // the sum of both capped parts.
            personalLeave_positionSalary_sum = personalLeave_sum;

            diff[3] = personalLeave_positionSalary_sum + personalLeave_workingSalary_sum;
            // The total excludes overtime and equals what the batch form stores as
            // ABSENCEDEDUCTSUM; the earlier example gives 50 + 250 + 30 + 638 = 968.
            diff[4] = diff[0] + diff[1] + diff[2] + diff[3];
            #endregion

            #region 加班补贴
            double totalSalary = positionSalary_month + workingSalary_month;    //天数 加班计算由岗位技术工资和工龄工资合计/21.75得来
            double totalSalary_hour = positionSalary_day + workingSalary_day;

            // Same overtime rule and rounding as the batch form, stored in the last slot.
            diff[5] = Math.Round(
                        (totalSalary * (legalHolidayOverTimeDays * 3 + weekendOverTimeDays * 2))
                        + (totalSalary_hour * dailyOverTimeDays * 2 * 1.5), 0);  //加班补贴

            return diff;
            #endregion
            #endregion
        }
        /// <summary>
        /// 计算表格中数据
        /// </summary>
        public void CalculateSalary(string userId,string userName)
        {
            // The period filter starts with AND YEAR, which GetSalaryDetailById needs in order to
            // cut out the allowance filter.
            string conditionStr = string.Format(@"AND YEAR='{0}' AND MONTH='{1}'",EscapeSql(Year),EscapeSql(Month));
            // An empty first argument selects every employee of the period; userId and userName
            // only become the creator and modifier of the new rows.
            DataTable dt = GetSalaryDetailById(string.Empty, conditionStr,userId,userName);
            // Writes the new rows with UpdateDataSet outside any transaction, and only when the
            // period had detail rows; rows already stored for the period are not removed here.
            if (dt != null) AppConfig.PortalDataBase.UpdateDataSet(dt.DataSet, "EHR_FORMALWORKSALARYDETAIL", dt.TableName);
        }

        /// <summary>
        /// 计算个税
        /// </summary>
        /// <param name="taxableWages">计税工资</param>
        /// <returns></returns>
        public double CalculateTax(double taxableWages)
        {
            #region 为了规整，每个if语句都带上了数值条件
            // Applies a progressive schedule to the amount above 3500, with deduction constants so
            // that each bracket's rate is applied to the whole excess. Amounts at or below 3500,
            // including negative ones, fall through to 0. 5000 leaves 1500 and gives 45; 8000
            // leaves 4500 and gives 450-105 = 345.
            double diff = taxableWages - 3500;
            if (0 < diff && diff <= 1500)
                return diff * 0.03;

            // A bracket edge belongs to the lower bracket, so an excess of exactly 1500 is taxed
            // at 3 percent. The constants make adjacent brackets meet: at 4500 both the 10 and the
            // 20 percent formulas give 345.
            if (1500 < diff && diff <= 4500)
                return diff * 0.1 - 105;

            if (4500 < diff && diff <= 9000)
                return diff * 0.2 - 555;

            if (9000 < diff && diff <= 35000)
                return diff * 0.25 - 1005;

            if (35000 < diff && diff <= 55000)
                return diff * 0.3 - 2755;

            if (55000 < diff && diff <= 80000)
                return diff * 0.35 - 5505;

            // Above 80000 the top rate applies; an excess of 100000 gives 45000-13505 = 31495.
            if (diff > 80000)
                return diff * 0.45 - 13505;

            return 0;
            #endregion
        }
    }
}
