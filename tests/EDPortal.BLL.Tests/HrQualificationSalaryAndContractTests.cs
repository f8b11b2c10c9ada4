/*
 * Database-backed xUnit tests that run the HR business classes for practice qualifications,
 * technical titles, salary tables, payroll, passports and insurance, and labour contracts against
 * one shared fixture. The constructor runs before every test. It empties every table in Tables and
 * rebuilds a small organisation whose ids start with g2, so each test begins from the same seeded
 * state. Each test then inserts its own rows with raw SQL through the fixture, calls the class
 * under test, and checks the returned DataTable or DataSet or re-reads the table. The Collection
 * attribute places the class in the db collection, so it shares one DbFixture with other classes
 * there and xUnit does not run them in parallel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EDPortal.BLL.EHR.ExternalAffairs;
using EDPortal.BLL.EHR.LaborContractManagement;
using EDPortal.BLL.EHR.QualifManagement;
using EDPortal.BLL.EHR.SalaryManagement;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>HR qualifications, salary and payroll, external affairs, labour contracts.</summary>
    [Collection("db")]
    public class HrQualificationSalaryAndContractTests
    {
        /// <summary>
        /// These tables are wiped in full, not only their g2 rows, before each test. A table that a
        /// test writes to but that is missing from this list keeps rows from earlier tests, which
        /// can break the single-row assertions below.
        /// </summary>
        private static readonly string[] Tables =
        {
            "EHR_PRACTICEQUALIF", "EHR_ParamDetail", "EHR_TECHQUALIF", "EHR_POSITIONSALARY", "EHR_SKILLSALARY",
            "EHR_US_SalaryAdjustment", "EHR_US_SalaryAdjustmentDetail", "EHR_EXTERNALATTENDANCEFORM", "EHR_EXTERNALATTENDANCEDETAIL",
            "EHR_FORMALWORKALLOWANCE", "EHR_ALLOWANCELIST", "EHR_FORMALWORKBASICSALARY", "EHR_FORMALWORKPAYROLLFORM",
            "EHR_FORMALWORKPAYROLLDETAIL", "EHR_FORMALWORKSALARYDETAIL", "EHR_BUSINESSPASSPORT", "EHR_PASSPORTINFO", "EHR_EXITPROVEINFO",
            "EHR_PRIVATEPASSPORT", "EHR_ABROADINSURANCE", "EHR_LABORCONTRACT", "EHR_LABORCONTRACTEXPIRENT", "EHR_LABORCONTRACTEXPIRENTDT",
            "EHR_UC_ContractBorrowForm", "EHR_UC_EmployAgreement",
        };

        /// <summary>
        /// The shared fixture. Exec runs one or more SQL statements, Query returns a DataTable, and
        /// InTransaction passes the action an open transaction.
        /// </summary>
        private readonly DbFixture db;

        /// <summary>Empties the g2 tables and sets up a department g2D1 with its sub-unit g2D1a, holding a contract
        /// worker g2U1 and a formal employee g2U2.</summary>
        public HrQualificationSalaryAndContractTests(DbFixture db)
        {
            this.db = db;
            foreach (string table in Tables)
                db.Exec("DELETE FROM " + table);
            // Organisation rows are removed only by the g2 prefix, so rows seeded by other classes
            // that share the fixture stay in place. Department g2D1 is the parent of unit g2D1a,
            // and both users sit in the child unit, so department-level lookups must reach them
            // through ParentID. Only g2U1 has a bank card number.
            db.Exec(@"DELETE FROM OrganizationOfficial WHERE OrgUnitId LIKE 'g2%';
                DELETE FROM OrganizationUsers WHERE UserId LIKE 'g2%'; DELETE FROM OrganizationUserProfile WHERE UserId LIKE 'g2%';
                INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitCode, OrgUnitName, ParentID, OrgUnitLevel, Sort, Flag) VALUES
                  ('g2D1', 'g2-01', '设计一部', NULL, 2, 2, 1), ('g2D1a', 'g2-0101', '设计一室', 'g2D1', 3, 1, 1);
                INSERT INTO OrganizationUsers (UserId, UserCode, UserName, AbbrName, OrganizationId, Flag) VALUES
                  ('g2U1', 'g2001', '张三', 'zs', 'g2D1a', 1), ('g2U2', 'g2002', '李四', 'ls', 'g2D1a', 1);
                INSERT INTO OrganizationUserProfile (UserId, FormalExternal, WorkDate, BankCardNumber, IsInCorp) VALUES
                  ('g2U1', '外聘工', '2000-01-01', 6222001, 1), ('g2U2', '正式工', '2000-01-01', NULL, 1);");
        }

        /// <summary>
        /// Builds a SQL expression for midnight today plus n months. Months(14) gives an end date
        /// whose expected months-left value is exactly 14.
        /// </summary>
        private static string Months(int n) => "date_trunc('day', now()) + interval '" + n + " months'";

        [Fact]
        public void PracticeRegisterCountsHoldersPerDepartmentAndUnit()
        {
            // The EHR_ParamDetail insert has no column list, so the values follow the table's
            // column order. The name of g2P2 equals the qualification's ISSUEUNIT text, and that
            // row is the one the unit statistics report.
            db.Exec(@"INSERT INTO EHR_ParamDetail VALUES ('g2P1', '一级建造师', 1, 2), ('g2P2', '甲院', 1, 1);
                INSERT INTO EHR_PRACTICEQUALIF (PRACTICEQUALIFID, PERSONNELINFOID, TYPEFLAG, FLAG, DEPTID, QUAFLIFICATIONNAME,
                  QUAFLIFICATIONLEVEL, ISSUEUNIT, EFFECTIVEENDTIME) VALUES
                  ('g2PQ1', 'g2U1', 1, 1, 'g2D1', '一级建造师', '一级', '甲院', " + Months(14) + ")");
            Practice practice = QualifManagementHelper.GetPractice();

            // Three tables are expected: the first holds the holder count, the second the
            // department id, and the third its code. The qualification is recorded on g2D1, so the
            // single count of 1 lands there.
            DataSet dept = practice.GetPracticeDeptStat("");
            Assert.Equal(3, dept.Tables.Count);
            Assert.Equal(1, dept.Tables[0].Rows[0]["QUAFLIFICATIONNUM"]);
            Assert.Equal("g2D1", dept.Tables[1].Rows[0]["OrgUnitId"]);
            Assert.Equal("g2-01", dept.Tables[2].Rows[0]["OrgUnitCode"]);
            DataRow unit = practice.GetPracticeUnitStat("").Tables[1].Rows[0];
            Assert.Equal("g2P2", unit["ParamDetailID"]);
            Assert.Equal(1, unit["QUAFLIFICATIONNUM"]);
            // No person holds two practice qualifications, so the two-qualification statistics
            // return no rows.
            Assert.Empty(practice.GetTwoPracticeDeptStat("").Tables[0].Rows);

            // EffectiveMonth1 is the number of whole months until EFFECTIVEENDTIME; with the end
            // date from Months(14) it is 14.
            Assert.Equal(14, practice.GetPracticeByCondition("").Rows[0]["EffectiveMonth1"]);
            // The list object is built without an id, so its generated SQL for EHR_PRACTICEQUALIF
            // compares against an empty quoted value.
            Assert.Contains("''", QualifManagementHelper.GetPracticeList_Dept().GetBusinessObjectData()["EHR_PRACTICEQUALIF"]);
        }

        [Fact]
        public void SpecialistIsListedUntilDeleted()
        {
            // TYPEFLAG selects the kind of row in the shared table: 1 for practice qualifications,
            // 2 for specialists, 3 for project managers.
            db.Exec("INSERT INTO EHR_PRACTICEQUALIF (PRACTICEQUALIFID, PERSONNELINFOID, TYPEFLAG, FLAG) VALUES ('g2PQ2', 'g2U1', 2, 1)");
            SpecialtyPosition specialty = QualifManagementHelper.GetSpecialtyPosition();
            Assert.Single(specialty.GetSpecialtyByCondition("").Rows);

            // This is a soft delete. The row stays with FLAG set to 2, and the list query filters
            // it out.
            specialty.DeleteSpecialty(new List<string> { "g2PQ2" });
            Assert.Empty(specialty.GetSpecialtyByCondition("").Rows);
            Assert.Equal(2, db.Query("SELECT FLAG FROM EHR_PRACTICEQUALIF").Rows[0][0]);
        }

        [Fact]
        public void ProjectManagerShowsMonthsLeft()
        {
            // An end date six months ahead yields 6 in EFFECTIVEMONTH.
            db.Exec("INSERT INTO EHR_PRACTICEQUALIF (PRACTICEQUALIFID, PERSONNELINFOID, TYPEFLAG, FLAG, EFFECTIVEENDTIME) VALUES ('g2PQ3', 'g2U1', 3, 1, " + Months(6) + ")");
            Assert.Equal(6, QualifManagementHelper.GetProjectManage().GetProjectByCondition("").Rows[0]["EFFECTIVEMONTH"]);
        }

        [Fact]
        public void BatchTitleKeepsOneHighestPerPerson()
        {
            // g2U1 already holds an older title marked as highest.
            db.Exec("INSERT INTO EHR_TECHQUALIF (TECHQUALIFID, USERID, TECHQUALIFNAME, QUALIFYINGTIME, ISHIGHEST, FLAG) VALUES ('g2T0', 'g2U1', '工程师', '2010-01-01', 1, 1)");
            TechQualif tech = QualifManagementHelper.GetTechQualif();
            // The arrays are parallel, with one entry per person. With "1" and "0" as the last two
            // arguments, the new row reads yes (是) for highest and no (否) for appointed, as the
            // checks below show.
            tech.BatchAddQualif(new[] { "g2U1" }, new[] { "张三" }, new[] { "g2001" }, new[] { "g2D1" }, new[] { "g2-01" }, new[] { "设计一部" },
                "高级工程师", "工程", "高级", "2015-12-01", "省人社厅", "1", "0");

            // The condition is appended to the query's WHERE clause and uses the alias D.
            DataTable titles = tech.GetTechQualifByCondition(" AND D.USERID='g2U1'");
            Assert.Equal(2, titles.Rows.Count);
            // The newest title comes first. Adding a highest title clears the flag on the person's
            // earlier one, so g2T0 now reads no.
            Assert.Equal("高级工程师", titles.Rows[0]["TECHQUALIFNAME"]);
            Assert.Equal("是", titles.Rows[0]["ISHIGHEST2"]);
            Assert.Equal("否", titles.Rows[0]["ISAPPOINT2"]);
            Assert.Equal("否", titles.Rows[1]["ISHIGHEST2"]);

            // Deletes both rows, using the generated id read back from the list for the new one.
            tech.DeleteTechByIds(new List<string> { "g2T0", (string)titles.Rows[0]["TECHQUALIFID"] });
            Assert.Empty(tech.GetTechQualifByCondition("").Rows);
        }

        [Fact]
        public void PositionSalaryOfARank()
        {
            db.Exec("INSERT INTO EHR_POSITIONSALARY VALUES ('g2S1', 'A1', 3000, 1)");
            var salary = new PositionSalary { PositionSalaryRank = "A1" };
            salary.GetPositionSalaryByRank();
            Assert.Equal(3000, salary.PositionSalaryAmount);
            Assert.True(salary.IsHasPositionSalaryRank());

            // An unknown rank resets the amount to 0 instead of keeping the 3000 from the earlier
            // lookup, and the existence check turns false.
            salary.PositionSalaryRank = "ZZ";
            salary.GetPositionSalaryByRank();
            Assert.Equal(0, salary.PositionSalaryAmount);
            Assert.False(salary.IsHasPositionSalaryRank());
        }

        [Fact]
        public void SkillSalaryOfARankAndDeleteOfSeveral()
        {
            db.Exec("INSERT INTO EHR_SKILLSALARY VALUES ('g2K1', 'B2', 800, 1), ('g2K2', 'B3', 900, 1)");
            var salary = new SkillSalary { SkillSalaryRank = "B2" };
            salary.GetSkillSalaryByRank();
            Assert.Equal(800, salary.SkillSalaryAmount);
            Assert.True(salary.IsHasSkillSalaryRank());

            // Deletes several ids in one call. The table is empty afterwards, so this delete
            // removes rows rather than changing a flag.
            salary.DeleteSkillSalaryByIds(new List<string> { "g2K1", "g2K2" });
            Assert.Empty(db.Query("SELECT * FROM EHR_SKILLSALARY").Rows);
        }

        [Fact]
        public void SalaryAdjustmentListAndDetailDelete()
        {
            // Detail g2AD1 points at header g2A1 through its second value.
            db.Exec(@"INSERT INTO EHR_US_SalaryAdjustment VALUES ('g2A1', 2016, 3, 1);
                INSERT INTO EHR_US_SalaryAdjustmentDetail VALUES ('g2AD1', 'g2A1', 1, now())");
            Assert.Equal(2016, SalaryAdjustment.GetListData("").Rows[0]["AdjustedYear"]);

            // Both classes are used through static methods, with no instance.
            SalaryAdjustmentDetail.DeleteData(new List<string> { "g2AD1" });
            Assert.Empty(SalaryAdjustmentDetail.GetListData("").Rows);
        }

        [Fact]
        public void AttendanceSheetStartsWithTheDepartmentsContractWorkers()
        {
            // The last column holds workflow ids as "PID=…;FID=…". The filter query parses PId out
            // of it as g2P.
            db.Exec("INSERT INTO EHR_EXTERNALATTENDANCEFORM VALUES ('g2F1', 'PID=g2P;FID=g2F')");
            // FillDeptIds is a comma-separated list and may end with a comma. It names the parent
            // department, while the workers sit in its sub-unit.
            var sheet = new ExternalAttendance("g2F1") { FillDeptIds = "g2D1," };
            db.InTransaction(sheet.SaveInitAttendance);

            // Only g2U1, the contract worker, gets a detail row, and its DEPTID is the sub-unit
            // g2D1a rather than the department that was named.
            DataTable rows = sheet.GetAttendanceDetailById(null, "");
            Assert.Single(rows.Rows);
            Assert.Equal("g2001", rows.Rows[0]["USERCODE"]);
            Assert.Equal("g2D1a", rows.Rows[0]["DEPTID"]);
            // With g2U2 as the first argument, the result is still the single row of g2U1.
            Assert.Single(sheet.GetAttendanceDetailById("g2U2", "").Rows);
            Assert.Equal("g2P", sheet.GetExternalAttendanceByFilter("").Rows[0]["PId"]);

            sheet.DeleteAttendanceDetailById();
            Assert.Empty(sheet.GetAttendanceDetailById(null, "").Rows);
        }

        [Fact]
        public void AllowanceLinesAndTheirSum()
        {
            // g2L3 has an amount of 0.
            db.Exec(@"INSERT INTO EHR_FORMALWORKALLOWANCE (FORMALWORKALLOWANCEID, USERID, YEAR, MONTH, FLAG) VALUES ('g2W1', 'g2U2', '2016', '1', 1);
                INSERT INTO EHR_ALLOWANCELIST VALUES ('g2L1', 'g2W1', '取暖补贴', 100, '否'), ('g2L2', 'g2W1', '节日补贴', 50, '否'), ('g2L3', 'g2W1', 'x', 0, '否')");
            // The zero-amount line is dropped, leaving two rows. Each row carries SUMAMOUNT, the
            // total of the lines: 100 + 50 = 150.
            DataTable lines = FormalWorkAllowance.GetAllowanceListByFormalWorkAllowanceId("g2W1");
            Assert.Equal(2, lines.Rows.Count);
            Assert.Equal(150m, lines.Rows[0]["SUMAMOUNT"]);

            var allowance = new FormalWorkAllowance { UserId = "g2U2", Year = "2016", Month = "1" };
            // The check uses the instance's UserId together with the year and month passed in.
            Assert.True(allowance.IsHasFormalWorkAllowance("2016", "1"));
            Assert.False(allowance.IsHasFormalWorkAllowance("2016", "2"));
            // Deleting by the instance's year and month also removes the allowance lines, so
            // EHR_ALLOWANCELIST ends up empty.
            allowance.DeleteAllowanceByYearMonth();
            Assert.Empty(db.Query("SELECT * FROM EHR_ALLOWANCELIST").Rows);
        }

        [Fact]
        public void SeniorityPayRaiseAndBankCard()
        {
            db.Exec("INSERT INTO EHR_FORMALWORKBASICSALARY (FORMALWORKBASICSALARYID, USERID, WORKINGAGESALARY, FLAG) VALUES ('g2B1', 'g2U1', NULL, 1), ('g2B2', 'g2U2', 10, 1)");
            var salary = new FormalWorkBasicSalary { UserId = "g2U1" };
            // Both rows rise by 7, g2U2 included, even though the instance names only g2U1. NULL
            // is treated as 0, so it becomes 7, and 10 becomes 17.
            Assert.True(salary.BatchAddWorkingAgeSalary());
            DataTable rows = db.Query("SELECT WORKINGAGESALARY FROM EHR_FORMALWORKBASICSALARY ORDER BY FORMALWORKBASICSALARYID");
            Assert.Equal(7m, rows.Rows[0][0]);
            Assert.Equal(17m, rows.Rows[1][0]);
            Assert.True(salary.IsHasFormalWorkBasicSalary());

            // The card number is read from the user profile and returned as text. A NULL card and
            // an unknown user both give "0".
            Assert.Equal("6222001", salary.GetBankCardNumber());
            Assert.Equal("0", new FormalWorkBasicSalary { UserId = "g2U2" }.GetBankCardNumber());
            Assert.Equal("0", new FormalWorkBasicSalary { UserId = "nobody" }.GetBankCardNumber());
        }

        [Fact]
        public void PayrollDeductionsSlipsAndTax()
        {
            // Only the FLAG 1 row, g2B3, is used. Its position plus skill salary is 2175 + 435 =
            // 2610, and adding the 1000 target award gives 3610.
            db.Exec(@"INSERT INTO EHR_FORMALWORKBASICSALARY (FORMALWORKBASICSALARYID, USERID, POSITIONSALARY, SKILLSALARY, TARGETAWARD, FLAG)
                  VALUES ('g2B3', 'g2U2', 2175, 435, 1000, 1), ('g2B0', 'g2U2', 1000, 100, 0, 2);
                INSERT INTO EHR_FORMALWORKPAYROLLFORM VALUES ('g2PF1', '2016', '1', NULL)");
            // FillDeptIds names the parent department, yet the formal employee g2U2 in its
            // sub-unit is picked up by SaveInitPayroll.
            var payroll = new FormalWorkPayroll("g2PF1") { FillDeptIds = "g2D1", Year = "2016", Month = "1" };
            Assert.Equal(new double[] { 20, 100, 12, 120, 252, 690 }, payroll.Calculate("g2U2", 1, 1, 0, 0, 0, 1, 1, 2));
            // With only the fourth numeric argument set, slot 3 holds 2610, which equals the
            // position plus skill salary of g2B3.
            Assert.Equal(2610, payroll.Calculate("g2U2", 0, 0, 0, 3, 0, 0, 0, 0)[3]);

            payroll.SaveInitPayroll(null);
            DataTable detail = payroll.GetPayrollDetailById(null, "");
            Assert.Equal("g2U2", ((DataRow)Assert.Single(detail.Rows))["USERID"]);
            // Writes one pay slip for the detail row. yearmonth pads the month to two digits, so
            // 2016 and 1 give 201601. The amount due is 3610, and the tax of 3.3 is (3610 − 3500)
            // × 3%.
            payroll.CalculateSalary("g2U9", "admin");
            DataRow slip = (DataRow)Assert.Single(db.Query("SELECT * FROM EHR_FORMALWORKSALARYDETAIL").Rows);
            Assert.Equal("201601", slip["yearmonth"]);
            Assert.Equal(3610m, slip["shouldbesentamount"]);
            Assert.Equal(3.3m, slip["personaltax"]);

            // Calculate on the DataTable writes the derived columns back into its rows in place.
            detail.Rows[0]["PERSONALLEAVE"] = 2;
            payroll.Calculate(detail);
            Assert.Equal(20m, detail.Rows[0]["MEALALLOWANCEDEDUCT"]);
            Assert.Equal(0m, detail.Rows[0]["OVERTIEMSUM"]);

            // A form with no id, for a month that has no detail rows, is called here without any
            // assertion.
            new FormalWorkPayroll { Year = "2016", Month = "2" }.CalculateSalary("g2U9", "admin");
            // The expected values match a 3500 threshold with 3%, 10% and 20% bands. 5000 gives
            // 1500 × 3% = 45, and 10000 gives 45 + 3000 × 10% + 2000 × 20% = 745. 3000 is below
            // the threshold, so the tax is 0.
            Assert.Equal(45, payroll.CalculateTax(5000), 6);
            Assert.Equal(745, payroll.CalculateTax(10000), 6);
            Assert.Equal(0, payroll.CalculateTax(3000));
        }

        [Fact]
        public void DepartmentListInSortOrder()
        {
            // g2D3 has Flag 0 and is filtered out. g2D2, with Sort 1, comes before g2D1, which has
            // Sort 2.
            db.Exec("INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitCode, Sort, Flag) VALUES ('g2D2', 'g2-02', 1, 1), ('g2D3', 'g2-03', 0, 0)");
            DataTable units = new EDPortal.BLL.EHR.Organization.Organization().GetOrganizationList(" AND OrgUnitId IN ('g2D1','g2D2','g2D3')");
            Assert.Equal(2, units.Rows.Count);
            Assert.Equal("g2D2", units.Rows[0]["OrgUnitId"]);
        }

        [Fact]
        public void BusinessPassportsExpiryAndLoans()
        {
            db.Exec(@"INSERT INTO EHR_BUSINESSPASSPORT (BUSINESSPASSPORTID, USERID, USERNAME, USERCODE, FLAG) VALUES ('g2BP1', 'g2U1', '张三', 'g2001', 1);
                INSERT INTO EHR_PASSPORTINFO (PASSPORTINFOID, BUSINESSPASSPORTID, PASSPORTENDDATE) VALUES
                  ('g2I1', 'g2BP1', " + Months(12) + "), ('g2I2', 'g2BP1', " + Months(3) + @"), ('g2I3', 'g2BP1', NULL);
                INSERT INTO EHR_EXITPROVEINFO (EXITPROVEINFOID, BUSINESSPASSPORTID, KIND, ISLOAN, LOANDATE) VALUES ('g2E1', 'g2BP1', '一次有效', '是', now())");
            BusinessPassport passport = ExternalAffairsHelper.GetBusinessPassport();
            DataTable info = passport.GetPassportInfo(" AND BUSINESSPASSPORTID='g2BP1' ORDER BY PASSPORTINFOID");
            // An end date 12 months ahead reads no, 3 months ahead reads yes, and a NULL end date
            // gives an empty string.
            Assert.Equal(new object[] { "否", "是", "" }, new[] { info.Rows[0]["ISOVERDUED"], info.Rows[1]["ISOVERDUED"], info.Rows[2]["ISOVERDUED"] });
            // An exit permit lent today is reported as overdue.
            Assert.Equal("是", passport.GetExitProveInfo("").Rows[0]["ISOVERDUED"]);
            // One row per passport info line joined to its owner, so three rows. Column1 joins the
            // user name and code with no separator.
            DataTable passports = passport.GetBusinessPassportByCondition("");
            Assert.Equal(3, passports.Rows.Count);
            Assert.Equal("张三g2001", passports.Rows[0]["Column1"]);
            // The return list shows the one exit permit that is on loan.
            Assert.Single(ExternalAffairsHelper.GetReturnPassport().GetReturnByCondition("").Rows);
        }

        [Fact]
        public void PrivatePassportDueWithinSixMonths()
        {
            // An end date three months ahead falls inside the six-month window, so the passport is
            // flagged yes.
            db.Exec("INSERT INTO EHR_PRIVATEPASSPORT (PRIVATEPASSPORTID, USERID, PASSPORTENDDATE, FLAG) VALUES ('g2PP1', 'g2U1', " + Months(3) + ", 1)");
            PrivatePassport passport = ExternalAffairsHelper.GetPrivatePassport();
            Assert.Equal("是", passport.GetPrivateByCondition("").Rows[0]["ISOVERDUED"]);

            passport.DeletePrivateByIds(new List<string> { "g2PP1" });
            Assert.Empty(passport.GetPrivateByCondition("").Rows);
        }

        [Fact]
        public void AbroadInsuranceExpired()
        {
            // The different start dates fix the row order the assertions rely on, with the later
            // start first. The policy ending in ten days reads no, and the one that ended
            // yesterday reads yes.
            db.Exec(@"INSERT INTO EHR_ABROADINSURANCE (ABROADINSURANCEID, USERID, INSURANCESTARTDATE, INSURANCEENDDATE, FLAG) VALUES
                ('g2AI1', 'g2U1', '2020-01-02', current_date + 10, 1), ('g2AI2', 'g2U1', '2020-01-01', current_date - 1, 1)");
            DataTable rows = ExternalAffairsHelper.GetAbroadInsurance().GetAbroadByCondition("");
            Assert.Equal("否", rows.Rows[0]["ISDATED"]);
            Assert.Equal("是", rows.Rows[1]["ISDATED"]);
        }

        [Fact]
        public void LabourContractNumbersAndDueList()
        {
            // Two FLAG 2 contracts already hold user code E001.
            db.Exec(@"INSERT INTO EHR_LABORCONTRACT (LABORCONTRACTID, USERID, USERCODE, FLAG) VALUES ('g2LC8', 'g2U9', 'E001', 2), ('g2LC9', 'g2U9', 'E001', 2);
                INSERT INTO EHR_LABORCONTRACT (LABORCONTRACTID, USERID, USERCODE, CONTRACTTYPE, CONTRACTSTATE, STARTDATE, ENDDATE, FLAG) VALUES
                  ('g2LC1', 'g2U1', 'g2001', '固定期限', '执行中', '2020-01-01', current_date + 10, 1)");
            var contract = new LaborContract();
            // With those two rows present, the expected next number is E001-2.
            Assert.Equal("E001-2", contract.GenerateNO("E001"));

            DataTable due = contract.GetLaborContractListOfDueDays("");
            // TODUEDAYS comes back as text. The contract ends at current_date + 10, so the value
            // reads "10". The FLAG 2 rows appear neither here nor in the count below.
            Assert.Equal("10", ((DataRow)Assert.Single(due.Rows))["TODUEDAYS"]);
            Assert.Equal(1, contract.GetLaborContractList("").Rows[0]["LCCount"]);
            Assert.Single(contract.GetLaborContractListOfSelector("").Rows);

            // An empty DataSet shaped like the notice detail table, which the next call fills from
            // the XML.
            DataSet notice = Belbeto.Portal.CommonHelper.GetTableStruct("EHR_LABORCONTRACTEXPIRENTDT").DataSet;
            // Each o element becomes one notice line under notice g2N1.
            contract.AddLaborContractToExpireNotice("<x><o LABORCONTRACTID='g2LC1' id='g2U1' USERCODE='g2001' name='张三' DEPTID='g2D1a' DEPTCODE='g2-0101' DEPTNAME='设计一室' CONTRACTBELONGTO='' ENDDATE='2030-01-01'/></x>", "g2N1", notice);
            Assert.Equal("g2N1", ((DataRow)Assert.Single(contract.GetLaborExpireContractList("").Rows))["LABORCONTRACTEXPIRENTID"]);
        }

        [Fact]
        public void ExpireNoticeSkipsEmptyXmlAndContractsAlreadyListed()
        {
            var contract = new LaborContract();
            DataSet notice = Belbeto.Portal.CommonHelper.GetTableStruct("EHR_LABORCONTRACTEXPIRENTDT").DataSet;
            // Empty XML adds nothing.
            contract.AddLaborContractToExpireNotice("", "g2N1", notice);
            string xml = "<x><o LABORCONTRACTID='g2LC1' id='g2U1' USERCODE='g2001' name='张三' DEPTID='g2D1a' DEPTCODE='' DEPTNAME='' CONTRACTBELONGTO='' ENDDATE=''/></x>";
            contract.AddLaborContractToExpireNotice(xml, "g2N1", notice);
            // Adding the same contract a second time finds it already listed and adds no row.
            contract.AddLaborContractToExpireNotice(xml, "g2N1", notice);
            DataRow row = (DataRow)Assert.Single(contract.GetLaborExpireContractList("").Rows);
            // An empty ENDDATE attribute is stored as NULL.
            Assert.Equal(DBNull.Value, row["ENDDATE"]);
        }

        [Fact]
        public void EmptyIdListsRunNoStatement()
        {
            // Each call gets an empty id list or table. Each must return without issuing SQL,
            // because an empty IN () list is a syntax error in the database.
            QualifManagementHelper.GetSpecialtyPosition().DeleteSpecialty(new List<string>());
            SalaryAdjustmentDetail.DeleteData(new List<string>());
            EmployAgreement.DeleteData(new List<string>());
            new FormalWorkPayroll().DeleteSalaryDetailByTable(new DataTable());
        }

        [Fact]
        public void ContractBorrowedAndReturned()
        {
            // The last value holds the workflow ids, from which FID is parsed.
            db.Exec("INSERT INTO EHR_UC_ContractBorrowForm VALUES ('g2CB1', '借出', 1, now(), 'PID=g2P;FID=g2F')");
            Assert.Equal("g2F", ((DataRow)Assert.Single(ContractBorrow.GetListData("").Rows))["FID"]);

            // The new state is the enum member's name, stored as that text.
            ContractBorrow.UpdateStatus("g2CB1", ContractBorrow.BorrowStates.已归还.ToString());
            Assert.Equal("已归还", ContractBorrow.GetListData("").Rows[0]["BorrowState"]);
        }

        [Fact]
        public void EmploymentAgreementListAndDelete()
        {
            db.Exec("INSERT INTO EHR_UC_EmployAgreement VALUES ('g2EA1', 1, now())");
            Assert.Single(EmployAgreement.GetListData("").Rows);

            // This is a hard delete: the list is empty afterwards.
            EmployAgreement.DeleteData(new List<string> { "g2EA1" });
            Assert.Empty(EmployAgreement.GetListData("").Rows);
        }
    }
}
