/*
 * Integration tests for the HR leave, attendance, personnel and pay-form business classes, all run
 * against the one PostgreSQL database that the "db" collection fixture builds. Each test seeds
 * rows with raw SQL through the fixture, calls the business code, and checks what it returns,
 * often also reading the tables back. Seeded keys start with "g1", and each test uses its own user
 * ids, so tests sharing the database do not see each other's rows. The business-object SQL that
 * the forms hand to the workflow engine is checked by running it on the portal connection through
 * PortalRows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using EDPortal.BLL.EHR;
using EDPortal.BLL.EHR.Attendance;
using EDPortal.BLL.EHR.User;
using EDPortal.BLL.EHR.UserChange;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>
    /// Joining the "db" collection makes xUnit pass in the shared DbFixture and keeps these tests
    /// from running in parallel with each other.
    /// </summary>
    [Collection("db")]
    public class HrLeaveAndPersonnelTests
    {
        /// <summary>
        /// The fixture's database lasts for the whole collection, so rows a test inserts stay for
        /// later tests unless that test deletes them.
        /// </summary>
        private readonly DbFixture db;
        /// <summary>
        /// Read once when the type loads; leave and approval rows are dated in this year so that
        /// queries filtering on the present year find them.
        /// </summary>
        private static readonly int Year = DateTime.Now.Year;

        public HrLeaveAndPersonnelTests(DbFixture db) { this.db = db; }

        /// <summary>
        /// Seeds a user in one department with a profile row. The department insert ignores
        /// conflicts so repeated calls reuse it, but the user insert does not, so each user id can
        /// be passed only once per database. A null workDate or inCorpDate becomes SQL NULL;
        /// otherwise it is quoted, e.g. "2010-03-01" becomes '2010-03-01'.
        /// </summary>
        private void OrgUser(string userId, string workDate = null, string state = "在职", string inCorpDate = null)
        {
            db.Exec($@"INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitCode, OrgUnitName) VALUES ('g1o', 'G1', '人力资源部') ON CONFLICT DO NOTHING;
                INSERT INTO OrganizationUsers (UserId, UserCode, UserName, OrganizationId, Flag) VALUES ('{userId}', '{userId}', '张三', 'g1o', 1);
                INSERT INTO OrganizationUserProfile (UserId, WorkDate, State, IsInCorp, InCorpDate) VALUES ('{userId}', {(workDate == null ? "NULL" : "'" + workDate + "'")}, '{state}', 1, {(inCorpDate == null ? "NULL" : "'" + inCorpDate + "'")})");
        }

        [Fact]
        public void LeaveApplicationDetails()
        {
            // One application with two details of 1.5 and 2 days, so every sum below starts at
            // 3.5.
            db.Exec($@"INSERT INTO EHR_YearLeaveApply (YearLeaveApplyID, UserId, YearlLeaveType, YearlLeaveTypeName, Flag, CreateDate) VALUES ('g1A1', 'g1u1', 1, '年休假', 1, now());
                INSERT INTO EHR_YearLeaveApplyDetail (YearLeaveApplyDetailID, YearLeaveApplyID, StartDate, BeginTime, EndDate, EndTime, ApplyHolidayDays)
                VALUES ('g1D1', 'g1A1', '{Year}-03-02', '08:30', '{Year}-03-03', '17:30', 1.5), ('g1D2', 'g1A1', '{Year}-04-01', '08:30', '{Year}-04-02', '17:30', 2)");
            var absent = AttendanceFactory.GetAbsentApply();
            Assert.Equal(3.5m, absent.GetSumAbsentDays("g1u1", "1", Year));
            // Leaving out the year gives the same 3.5 as passing the current year, because the
            // seeded dates fall in it.
            Assert.Equal(3.5m, absent.GetSumAbsentDays("g1u1", "1"));
            // Type "2" has no details, so the sum is 0 rather than null.
            Assert.Equal(0m, absent.GetSumAbsentDays("g1u1", "2", Year));
            Assert.Equal(3.5m, decimal.Parse(absent.GetUseYearDays("g1u1")));
            Assert.Equal(2, absent.GetAbsentDetailHistory("g1u1", "1").Rows.Count);
            DataTable form = absent.GetAbsentDetailForm("g1A1");
            // StartDate2 joins the detail's StartDate with its BeginTime, giving 2 March at 08:30.
            Assert.Equal(new DateTime(Year, 3, 2, 8, 30, 0), form.Select("YearLeaveApplyDetailID = 'g1D1'")[0]["StartDate2"]);

            var detail = AttendanceFactory.GetAbsentApplyDetail("g1D1");
            Assert.Equal(1.5m, detail.ApplyHolidayDays);
            Assert.Equal(new DateTime(Year, 3, 2), detail.StartDate);
            // An unknown id yields an entity whose id is null, not a null reference.
            Assert.Null(AttendanceFactory.GetAbsentApplyDetail("nothing").YearLeaveApplyDetailID);

            new AbsentApplyDetailEntity { YearLeaveApplyID = "g1A1", StartDate = new DateTime(Year, 5, 6), BeginTime = "0", EndDate = new DateTime(Year, 5, 6), EndTime = "1", ApplyHolidayDays = 1 }.AddDetail();
            // The total is recomputed from the details, 1.5 + 2 + 1 = 4.5, and the next line
            // checks that it was written to the header row.
            Assert.Equal(4.5m, absent.UpdateTotalHolidays("g1A1"));
            Assert.Equal(4.5m, Convert.ToDecimal(db.Query("SELECT ApplyHolidayDays FROM EHR_YearLeaveApply WHERE YearLeaveApplyID = 'g1A1'").Rows[0][0]));
            detail.DeleteDetail();
            // Removing g1D1 (1.5 days) leaves 2 + 1 = 3.
            Assert.Equal(3m, absent.UpdateTotalHolidays("g1A1"));
            // An application with no details totals 0.
            Assert.Equal(0m, absent.UpdateTotalHolidays("g1none"));
        }

        [Fact]
        public void AnnualLeaveQuotaAndHourBalances()
        {
            // These inserts give no column list, so they rely on the schema's column order. The
            // balance row starts with switch hours 16 total, 4 used, 12 unused and festival hours
            // 24 total, 0 used, 24 unused.
            db.Exec(@"INSERT INTO EHR_AnnualLeaveSet VALUES ('g1S1', 2024, 'g1u2', 10);
                INSERT INTO EHR_SwitchFestivalLeaveDays VALUES ('g1X1', 'g1u2', 'zhangsan', 16, 4, 12, 24, 0, 24)");
            // The factory caches quotas, so the cache is cleared first to load this seeded row.
            AttendanceFactory.ClearAnnualLeaveDict();
            Assert.Equal(10, AttendanceFactory.GetAnnualLeave("g1u2", 2024).AnnualLeave);
            Assert.Equal(0, AttendanceFactory.GetAnnualLeave("g1u2", 2023).AnnualLeave);

            AttendanceFactory.ClearSwitchFestivalLeaveDict();
            SwitchFestivalLeaveEntity cached = AttendanceFactory.GetSwitchFestivalLeave("g1u2");
            // Both updates write to the database, but the cached entity keeps its old values, as
            // the checks that follow show.
            cached.UpdateSwitchLeaveHours(2, "g1u2");
            cached.UpdateFestivalLeaveHours(8, "g1u2");
            Assert.Same(cached, AttendanceFactory.GetSwitchFestivalLeave("g1u2"));
            Assert.Equal(4, cached.SwitchUseHours);
            // This read goes past the cache: switch used 4 + 2 = 6, unused 16 − 6 = 10; festival
            // used 0 + 8 = 8, unused 24 − 8 = 16.
            SwitchFestivalLeaveEntity now = AttendanceFactory.GetSwitchFestivalLeaveObject("g1u2");
            Assert.Equal(6, now.SwitchUseHours);
            Assert.Equal(10, now.SwitchUnUseHours);
            Assert.Equal(8, now.FestivalUseHours);
            Assert.Equal(16, now.FestivalUnUseHours);
            AttendanceFactory.ClearSwitchFestivalLeaveDict();
            // Once the cache is cleared, the next lookup reloads the updated 6.
            Assert.Equal(6, AttendanceFactory.GetSwitchFestivalLeave("g1u2").SwitchUseHours);
        }

        [Fact]
        public void AnnualLeaveApplications()
        {
            // Two approved rows this year (2 + 3 = 5 days) and one last year, which the query
            // leaves out. The packed EXTENDEDATTRIBUTE text is returned as separate PId and FId
            // columns.
            db.Exec($@"INSERT INTO EHR_ANNUALLEAVEAPPLYFORM (ANNUALLEAVEAPPLYFORMID, APPLYUSERID, LEAVEYEAR, VACATIONDAYS, FLAG, EXTENDEDATTRIBUTE) VALUES
                ('g1L1', 'g1u3', '{Year}', 2, 1, 'PID=p1;FID=f1'), ('g1L2', 'g1u3', '{Year}', 3, 1, NULL), ('g1L3', 'g1u3', '{Year - 1}', 4, 1, NULL)");
            DataTable dt = AnnualLeaveApply.GetAnnualLeaveApplyByUserId("g1u3");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(5, Convert.ToInt32(dt.Rows[0]["SUMVACATIONDAYS"]));
            Assert.Equal("p1", dt.Select("ANNUALLEAVEAPPLYFORMID = 'g1L1'")[0]["PId"]);
            Assert.Equal("f1", dt.Select("ANNUALLEAVEAPPLYFORMID = 'g1L1'")[0]["FId"]);
            Assert.False(AnnualLeaveApply.IsWorkFlowIng("g1u3"));
            db.Exec($"INSERT INTO EHR_ANNUALLEAVEAPPLYFORM (ANNUALLEAVEAPPLYFORMID, APPLYUSERID, LEAVEYEAR, VACATIONDAYS, FLAG) VALUES ('g1L4', 'g1u3', '{Year}', 1, 0)");
            // A flag 0 row for the user is enough to make IsWorkFlowIng true; when all the rows
            // have flag 1 it was false.
            Assert.True(AnnualLeaveApply.IsWorkFlowIng("g1u3"));
        }

        [Fact]
        public void AnnualLeaveApprovalBatch()
        {
            // A work date 15 years back, on 1 March, gives a working age of 15.
            OrgUser("g1u4", $"{Year - 15}-03-01");
            db.Exec($"INSERT INTO EHR_ANNUALLEAVEAPPLYFORM (ANNUALLEAVEAPPLYFORMID, APPLYUSERID, LEAVEYEAR, VACATIONDAYS, FLAG) VALUES ('g1L5', 'g1u4', '{Year}', 3, 1)");
            var batch = new AnnualLeaveApprovalEntity { ApprovalYear = Year.ToString(), Memo = "g1m", Flag = 1 };
            // The batch writes an approval row for the seeded user, with age 15 mapped to 10
            // standard days.
            Assert.True(batch.BatchApprovalAnnualLeaveDays("admin", "管理员"));
            DataTable row = db.Query("SELECT WORKINGAGE, ANNUALLEAVESTDAYS FROM EHR_ANNUALLEAVEAPPROVAL WHERE USERID = 'g1u4'");
            Assert.Equal(15, row.Rows[0]["WORKINGAGE"]);
            Assert.Equal(10, row.Rows[0]["ANNUALLEAVESTDAYS"]);

            var approval = new AnnualLeaveApprovalEntity("g1u4", Year.ToString());
            Assert.True(approval.IsHasApprovaled());
            approval.GetAnnualLeaveDaysAndWorkDate();
            Assert.Equal(10, approval.AnnualLeaveStDays);
            Assert.Equal(new DateTime(Year - 15, 3, 1), approval.WorkDate);

            // The second call adds to the first list: the department name, the 3 days taken from
            // g1L5, and the remaining 10 − 3 = 7.
            DataTable list = approval.GetAnnaulLeaveApprovalList2(approval.GetAnnaulLeaveApprovalList(" AND AP.USERID = 'g1u4'"));
            Assert.Equal("人力资源部", list.Rows[0]["OrgUnitName"]);
            Assert.Equal("3", list.Rows[0]["ACTLEAVEDAYS"].ToString());
            Assert.Equal("7", list.Rows[0]["SURPLUSLEAVEDAYS"].ToString());

            var query = new AnnualLeaveApprovalEntity { ApprovalYear = Year.ToString(), UserName = "g1u4", DeptId = "g1o" };
            // The work-date range runs from Year−16 to Year−14 and includes the user's Year−15
            // date, so exactly this row comes back.
            DataTable found = query.GetAnnaulLeaveApprovalList(query.GetQueryCondition($"{Year - 16}-01-01", $"{Year - 14}-01-01"));
            Assert.Equal("g1u4", ((DataRow)Assert.Single(found.Rows))["USERID"]);

            // Deleting the whole year's batch clears the approval; reloading then gives 0 standard
            // days.
            Assert.True(batch.DeleteAnnualLeaveApprovalByApprovalYear());
            Assert.False(new AnnualLeaveApprovalEntity("g1u4", Year.ToString()).IsHasApprovaled());
            approval.GetAnnualLeaveDaysAndWorkDate();
            Assert.Equal(0, approval.AnnualLeaveStDays);
        }

        [Fact]
        public void LeaveDaysBySeniorityAndApprovalYear()
        {
            // Expected days for a work date, an approval year and an age: 14 years gives 10. At
            // age 10 a start on 1 August gives 5 while a start on 1 March gives 10, so the month
            // of the work date counts too. A new starter gets 0, and 24 years gives 15.
            Assert.Equal("10", AnnualLeaveApprovalEntity.GetAnnualLeaveStDays("2010-03-01", "2024", 14));
            Assert.Equal("5", AnnualLeaveApprovalEntity.GetAnnualLeaveStDays("2014-08-01", "2024", 10));
            Assert.Equal("10", AnnualLeaveApprovalEntity.GetAnnualLeaveStDays("2014-03-01", "2024", 10));
            Assert.Equal("0", AnnualLeaveApprovalEntity.GetAnnualLeaveStDays("2023-08-01", "2024", 1));
            Assert.Equal("15", AnnualLeaveApprovalEntity.GetAnnualLeaveStDays("2000-01-01", "2024", 24));

            // approving a year other than the current one counts seniority up to that year
            OrgUser("g1u5", $"{Year - 5}-03-01");
            // Approval year Year+7 against a work date of Year−5 counts 12 years, which gives 10
            // days instead of what 5 years would give.
            var batch = new AnnualLeaveApprovalEntity { ApprovalYear = (Year + 7).ToString(), Memo = "g1future", Flag = 1 };
            Assert.True(batch.BatchApprovalAnnualLeaveDays("admin", "管理员"));
            var approval = new AnnualLeaveApprovalEntity("g1u5", (Year + 7).ToString());
            approval.GetAnnualLeaveDaysAndWorkDate();
            Assert.Equal(10, approval.AnnualLeaveStDays);
            // Deletes only this user's row by its id. The year-wide delete afterwards removes any
            // rows the batch wrote for other seeded users.
            batch.DeleteAnnualLeaveApprovalByIds(new List<string> { db.Query("SELECT ANNUALLEAVEAPPROVALID FROM EHR_ANNUALLEAVEAPPROVAL WHERE USERID = 'g1u5'").Rows[0][0].ToString() });
            Assert.False(approval.IsHasApprovaled());
            Assert.True(batch.DeleteAnnualLeaveApprovalByApprovalYear());
        }

        [Fact]
        public void UserPositionsAndMonthlyChanges()
        {
            // The third column marks g1p3 differently (2), and that position is left out of the
            // result.
            db.Exec(@"INSERT INTO EHR_Position VALUES ('g1p1', '工程师', 1), ('g1p2', '主任', 1), ('g1p3', '旧岗', 2);
                INSERT INTO EHR_PositionUser VALUES ('g1p1', 'g1u6'), ('g1p2', 'g1u6'), ('g1p3', 'g1u6')");
            string positions = EDPortal.BLL.EHR.User.User.GetPositionInfo("g1u6");
            // The two remaining names are joined with a full-width comma in either order, so both
            // orders are accepted.
            Assert.True(positions == "工程师，主任" || positions == "主任，工程师", positions);
            Assert.Equal("", EDPortal.BLL.EHR.User.User.GetPositionInfo("g1nobody"));

            OrgUser("g1u6", inCorpDate: DateTime.Today.ToString("yyyy-MM-dd"));
            OrgUser("g1u7", inCorpDate: DateTime.Today.ToString("yyyy-MM-dd"));
            // g1u7 joined today and also has a change record dated today, so it counts in both the
            // in and out tables.
            db.Exec($"INSERT INTO EHR_USERCHANGE VALUES ('g1c1', 'g1u7', 1, '{DateTime.Today:yyyy-MM-dd}', '辞职')");
            var user = new EDPortal.BLL.EHR.User.User();
            DataSet ds = user.GetUserChangeCount(" AND UserCode IN ('g1u6', 'g1u7')");
            Assert.Equal(2, ds.Tables["UserIn"].Rows[0]["INCOUNT"]);
            Assert.Equal("辞职", ds.Tables["UserOut"].Rows[0]["CHANGEREASON"]);
            Assert.Equal(1, user.GetUsersList(" AND UserId = 'g1u6'").Rows.Count);
            // Every business-object query built for g1u6 must return exactly one row when run on
            // the portal connection.
            foreach (string sql in new EDPortal.BLL.EHR.User.User("g1u6").GetBusinessObjectData().Values)
                Assert.Single(db.PortalRows(sql).Rows);

            // Only the row with 1 in both trailing columns is returned; each of the other two has
            // 0 or 2 in one of them.
            db.Exec("INSERT INTO EHR_AcademicDegree VALUES ('g1ad1', 'g1u6', '硕士', 1, 1), ('g1ad2', 'g1u6', '学士', 0, 1), ('g1ad3', 'g1u6', '博士', 1, 2)");
            Assert.Equal("硕士", ((DataRow)Assert.Single(EDPortal.BLL.EHR.User.User.GetEducation("g1u6").Rows))["CertificateName"]);
        }

        [Fact]
        public void FamilyMembers()
        {
            OrgUser("g1u8");
            db.Exec("INSERT INTO EHR_FAMILYMEMBER VALUES ('g1f1', 'g1u8', now())");
            DataTable dt = FamilyMember.GetFamilyMemberData(" AND A.USERID = 'g1u8'");
            Assert.Equal("人力资源部", dt.Rows[0]["OrgUnitName"]);
            // An empty id list deletes nothing.
            FamilyMember.DeleteData(new List<string>());
            Assert.Single(FamilyMember.GetFamilyMemberData(" AND A.USERID = 'g1u8'").Rows);
            FamilyMember.DeleteData(new List<string> { "g1f1" });
            Assert.Empty(FamilyMember.GetFamilyMemberData(" AND A.USERID = 'g1u8'").Rows);
        }

        [Fact]
        public void PersonnelFiles()
        {
            OrgUser("g1u9");
            // Only the flag 1 file is listed. The delete below then removes both rows from the
            // table outright.
            db.Exec("INSERT INTO EHR_UB_PersonnelFile VALUES ('g1pf1', 'g1u9', 1, now()), ('g1pf2', 'g1u9', 2, now())");
            DataTable dt = PersonnelFile.GetPersonnelFileData(" AND A.UserID = 'g1u9'");
            Assert.Equal("g1pf1", ((DataRow)Assert.Single(dt.Rows))["PersonnelFileID"]);
            PersonnelFile.DeleteData(new List<string> { "g1pf1", "g1pf2" });
            Assert.Empty(db.Query("SELECT * FROM EHR_UB_PersonnelFile WHERE UserID = 'g1u9'").Rows);
        }

        [Fact]
        public void RewardsAndPunishments()
        {
            db.Exec("INSERT INTO EHR_UB_RewardOrPunishEntity VALUES ('g1r1', NULL, '2024-05-01', 1, now())");
            DataTable dt = RewardOrPunishEntity.GetRewardOrPunishData(" AND RewardOrPunishID = 'g1r1'");
            Assert.Equal(new DateTime(2024, 5, 1), dt.Rows[0]["RPDate"]);
            // Unlike the personnel-file delete, this one keeps the row and sets its Flag to 2, as
            // the last assertion shows.
            RewardOrPunishEntity.DeleteData(new List<string> { "g1r1" });
            Assert.Empty(RewardOrPunishEntity.GetRewardOrPunishData(" AND RewardOrPunishID = 'g1r1'").Rows);
            Assert.Equal(2, db.Query("SELECT Flag FROM EHR_UB_RewardOrPunishEntity WHERE RewardOrPunishID = 'g1r1'").Rows[0][0]);
        }

        [Fact]
        public void RetirementAndTransferForms()
        {
            // Each table gets one flag 1 row and one flag 0 row, and only the flag 1 row is
            // listed.
            db.Exec(@"INSERT INTO EHR_EYPLOERETIREMENTFORM VALUES ('g1e1', 1), ('g1e2', 0);
                INSERT INTO EHR_PERSONALMOVEMENTFORM VALUES ('g1m1', 1), ('g1m2', 0)");
            Assert.Single(EmployeeRetirement.GetRetirementManagementList(" AND EMPLOYEERETIREMENTFORMID LIKE 'g1%'").Rows);
            Assert.Single(PersonalMovement.GetPersonalMovementList(" AND PERSONALMOVEMENTFORMID LIKE 'g1%'").Rows);
            // A quote in the id is doubled inside the generated SQL literal.
            Assert.EndsWith("='a''b'", new EmployeeRetirement("a'b").GetBusinessObjectData()["EHR_EYPLOERETIREMENTFORM"]);
            string sql = new PersonalMovement("g1m1").GetBusinessObjectData()["EHR_PERSONALMOVEMENTFORM"];
            Assert.Single(db.PortalRows(sql).Rows);
        }

        [Fact]
        public void SecondmentAbroad()
        {
            db.Exec("INSERT INTO EHR_UB_SendForeignApply VALUES ('g1s1', '0', 1, now(), 'PID=p9;FID=f9')");
            // The enum member is cast to its int and then to a string, and the stored SendState
            // reads "1".
            SendForeign.UpdateStatus("g1s1", ((int)SendForeign.SendStates.已回公司).ToString());
            DataTable dt = SendForeign.GetSendForeignData(" AND SendForeignApplyID = 'g1s1'");
            Assert.Equal("1", dt.Rows[0]["SendState"]);
            Assert.Equal("f9", dt.Rows[0]["FID"]);
            Assert.Equal("p9", dt.Rows[0]["PID"]);
        }

        [Fact]
        public void OvertimeApplications()
        {
            // The flag 2 row is missing from the list, yet its business-object SQL still finds it.
            db.Exec("INSERT INTO EHR_UA_OvertimeApplyForm VALUES ('g1t1', 1, now(), 'PID=p8;FID=f8'), ('g1t2', 2, now(), NULL)");
            DataTable dt = OvertimeApply.GetListData(" AND OvertimeApplyFormID LIKE 'g1%'");
            Assert.Equal("f8", ((DataRow)Assert.Single(dt.Rows))["FID"]);
            string sql = OvertimeApply.GetBusinessObjectData("g1t2")["EHR_UA_OvertimeApplyForm"];
            Assert.Single(db.PortalRows(sql).Rows);
        }

        [Fact]
        public void PayFormsWorkflowData()
        {
            // The bonus id holds an apostrophe, written doubled in SQL, so the generated query
            // must double it again to match.
            db.Exec(@"INSERT INTO EHR_BONUS VALUES ('g1b''1', 1); INSERT INTO EHR_CALLBACKPAYFORM VALUES ('g1c', 1);
                INSERT INTO EHR_PAYFOROUTEMPLOYER VALUES ('g1p', 1); INSERT INTO EHR_SINGLEENCOURAGEMENT VALUES ('g1s', 1)");
            var forms = new[] { Bonus.GetBusinessObjectData("g1b'1"), CallBackPay.GetBusinessObjectData("g1c"),
                PayForOutEmployer.GetBusinessObjectData("g1p"), SingleEncouragement.GetBusinessObjectData("g1s") };
            Assert.Equal("SELECT * FROM EHR_BONUS WHERE BONUSID='g1b''1'", forms[0]["EHR_BONUS"]);
            foreach (var form in forms)
                foreach (string sql in form.Values)
                    Assert.Single(db.PortalRows(sql).Rows);
            // A null id produces an empty quoted literal, not the word NULL.
            Assert.Equal("SELECT * FROM EHR_BONUS WHERE BONUSID=''", Bonus.GetBusinessObjectData(null)["EHR_BONUS"]);
        }

        /// <summary>
        /// A minimal entity for testing BaseEntity persistence against the sample_form table. Its
        /// only own columns are the key and Title; the test creates the table with the base audit,
        /// flag and status columns alongside them.
        /// </summary>
        [Table("sample_form")]
        public class SampleForm : BaseEntity
        {
            [Key]
            public string SampleFormId { get; set; }
            public string Title { get; set; }
        }

        [Fact]
        public void BaseEntityAndModule()
        {
            db.Exec(@"CREATE TABLE IF NOT EXISTS sample_form (SampleFormId varchar(50) PRIMARY KEY, Title varchar(50), CREATEUSERID varchar(50), CREATEUSERNAME varchar(50),
                CREATEDATE timestamp, LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(50), LASTMODIFYDATE timestamp, FLAG int, BUSINESSSTATUS varchar(50))");
            // Saving a newly created object fills in its key, which the next assertion checks.
            SampleForm form = BaseModule.CreateObj<SampleForm>();
            form.Title = "t";
            form.Flag = 1;
            form.Save();
            Assert.False(string.IsNullOrEmpty(form.SampleFormId));

            form.BusinessStatusDict = new Dictionary<string, object> { { "流程.环节", "审批中" } };
            // A step missing from BusinessStatusDict leaves the status unchanged; the matching
            // step then stores its mapped value.
            form.UpdateBusinessStatus("流程.其他");
            form.UpdateBusinessStatus("流程.环节");
            Assert.Equal("审批中", BaseModule.GetObj<SampleForm>(form.SampleFormId).BusinessStatus);
            // Delete(true) keeps the row and marks its Flag as Deleted; Delete(false) removes it,
            // so GetObj returns null.
            form.Delete(true);
            Assert.Equal((int)PortalDataFlag.Deleted, BaseModule.GetObj<SampleForm>(form.SampleFormId).Flag);
            form.Delete(false);
            Assert.Null(BaseModule.GetObj<SampleForm>(form.SampleFormId));
        }

        [Fact]
        public void ConfigSingletons()
        {
            // Deleting first clears any saved config, so the test starts with null. Reset drops
            // the cached instance, so the next Instance is a new object that reloads the saved
            // "01".
            EHRConfig.Instance.Delete();
            EHRConfig config = EHRConfig.Instance;
            Assert.Null(config.RootUnitCode);
            config.RootUnitCode = "01";
            config.Save();
            config.Reset();
            Assert.NotSame(config, EHRConfig.Instance);
            Assert.Equal("01", EHRConfig.Instance.RootUnitCode);
            EHRConfig.Instance.Delete();
            Assert.Null(EHRConfig.Instance.RootUnitCode);
        }
    }
}
