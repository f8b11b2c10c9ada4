/*
 * Tests for the training forms and the project-role lookups, run against the shared "db" fixture.
 * Each test seeds rows with db.Exec under ids of its own, calls the business classes and checks
 * the results directly or through db.Query. Writes that take a transaction go through
 * db.InTransaction. The last test swaps AppConfig's private static workflow database by reflection
 * and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EDPortal.BLL.EHR.TrainManagement;
using Belbeto.Organization.Standard;
using Belbeto.XPDL.Common;
using EDPortal.BLL.EPMS;
using EDPortal.BLL.EPMS.Test;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>HR training (TrainManagement) and EPMS roles.</summary>
    [Collection("db")]
    public class HrTrainingAndEpmsTests
    {
        /// <summary>
        /// xUnit hands every test in the "db" collection one shared fixture instance, so each test
        /// seeds distinct ids to keep its queries from seeing other tests' rows.
        /// </summary>
        private readonly DbFixture db;
        public HrTrainingAndEpmsTests(DbFixture db) { this.db = db; }

        [Fact]
        public void CourseFeeList_HidesDeletedAndReadsWorkflowIds()
        {
            // One form is live with a "PID=P9;FID=F9" workflow string and one has FLAG 2. The test
            // expects only the first back, with PId and FId split out of that string.
            db.Exec(@"INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitCode, OrgUnitName) VALUES ('G3D1', 'G301', '技术部');
                INSERT INTO EHR_COURSEFEEAPPLYFORM VALUES ('G3CF1', 'G3D1', '01', '2020-05-01', 'PID=P9;FID=F9', 0),
                                                          ('G3CF2', 'G3D1', '01', '2020-05-02', NULL, 2);");
            // The filter text is appended to the list query as it stands and refers to alias TS,
            // so it begins with AND.
            DataTable list = new CourseFeeApplyForm().GetCourseFeeApplyForm(" AND TS.DEPTID='G3D1'");
            Assert.Equal("G3CF1", Assert.Single(list.Rows.Cast<DataRow>())["COURSEFEEAPPLYFORMID"]);
            Assert.Equal("P9", list.Rows[0]["PId"]);
            Assert.Equal("F9", list.Rows[0]["FId"]);
            // Passing an id that contains a single quote checks that the quote is doubled in the
            // SELECT generated for EHR_COURSEFEEAPPLYFORM.
            Assert.Contains("COURSEFEEAPPLYFORMID='a''b'", new CourseFeeApplyForm("a'b").GetBusinessObjectData()["EHR_COURSEFEEAPPLYFORM"]);
        }

        [Fact]
        public void DegreeEducation_ListsItsOwnFormsAndHireDate()
        {
            // A survey form in the same department G3D2 shows that the degree list reads only its
            // own table.
            db.Exec(@"INSERT INTO OrganizationUsers (UserId, UserCode, Flag) VALUES ('G3U2', 'G3002', 1);
                INSERT INTO OrganizationUserProfile (UserId, InCorpDate) VALUES ('G3U2', '2015-03-02');
                INSERT INTO EHR_DEGREEEDUCATIONFORM VALUES ('G3DE1', 'G3D2', '01', '2020-05-01', NULL, 0);
                INSERT INTO EHR_DEPARTMENTTRAINSURVEYFORM VALUES ('G3DS2', 'G3D2', '01', '2020-05-01', NULL, 0);");
            var form = new DegreeEducation();
            // A date-only hire date comes back as text in the "yyyy-MM-dd HH:mm:ssZ" form, with a
            // midnight time.
            Assert.Equal("2015-03-02 00:00:00Z", form.GetInCorpDate("G3U2"));
            Assert.Equal("G3DE1", Assert.Single(form.GetDegreeEducationList(" AND TS.DEPTID='G3D2'").Rows.Cast<DataRow>())["DEGREEEDUCATIONFORMID"]);
        }

        [Fact]
        public void DepartmentSurveyList()
        {
            // Same pattern as the course-fee list: the FLAG 2 row is left out and PId comes from
            // "PID=P3;FID=F3".
            db.Exec(@"INSERT INTO EHR_DEPARTMENTTRAINSURVEYFORM VALUES ('G3DS1', 'G3D3', '01', '2020-05-01', 'PID=P3;FID=F3', 0),
                                                                        ('G3DS3', 'G3D3', '01', '2020-05-01', NULL, 2);");
            DataTable list = new DepartmentTrainSurvey().GetDepartmentTrainSurvey(" AND TS.DEPTID='G3D3'");
            Assert.Equal("P3", Assert.Single(list.Rows.Cast<DataRow>())["PId"]);
        }

        [Fact]
        public void PersonalSurvey_FillsAgeAndEducation()
        {
            // A January 1 birthday 35 years before the current year gives an age of 35 on any day
            // the test runs.
            int birthYear = DateTime.Today.Year - 35;
            db.Exec($@"INSERT INTO OrganizationUsers (UserId, UserCode, Flag) VALUES ('G3U4', 'G3004', 1), ('G3U5', 'G3005', 1);
                INSERT INTO OrganizationUserProfile (UserId, Birthday, Degree) VALUES ('G3U4', '{birthYear}-01-01', '本科'), ('G3U5', NULL, '硕士');");
            var survey = new PersonalTrainSurvey { UserCode = "G3004" };
            survey.GetUserInfoByUserCode();
            Assert.Equal(35, survey.Age);
            Assert.Equal("本科", survey.Education);
            // Age is preset to 9 and the birthday is NULL; the expected 0 shows the lookup
            // overwrites Age instead of keeping the old value.
            survey = new PersonalTrainSurvey { UserCode = "G3005", Age = 9 };
            survey.GetUserInfoByUserCode();
            Assert.Equal(0, survey.Age);
        }

        [Fact]
        public void DeptDeclaration_DetailsAndLookups()
        {
            // The form has FLAG 1 and both of its 2031 detail rows have FLAG 0. Each detail row is
            // expected to carry the same WFlag text and the form's FILLDEPTNAME.
            db.Exec(@"INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitCode, OrgUnitName) VALUES ('G3D5', 'G305', '技术部');
                INSERT INTO OrganizationUsers (UserId, UserCode, Flag) VALUES ('G3U6', 'G3006', 1);
                INSERT INTO EHR_DEPTTRAINREQDECLAREFORM (DEPTTRAINREQDECLAREFORMID, FILLDEPTID, FILLDEPTNAME, FILLDEPTCODE, FLAG) VALUES ('G3F5', 'G3D5', '技术部', '01', 1);
                INSERT INTO EHR_DEPTTRAINREQDECLAREDT (DEPTTRAINREQDECLAREDTID, DEPTTRAINREQDECLAREFORMID, YEAR, FLAG) VALUES ('G3T1', 'G3F5', '2031', 0), ('G3T2', 'G3F5', '2031', 0);");
            var declare = new DeptTrainReqDeclare("G3F5");
            DataTable lines = declare.GetDeptTrainReqDeclareDetail(" AND DT.YEAR='2031'");
            Assert.Equal(2, lines.Rows.Count);
            Assert.All(lines.Rows.Cast<DataRow>(), r => Assert.Equal("已完成", r["WFlag"]));
            Assert.Equal("技术部", lines.Rows[0]["FILLDEPTNAME"]);

            string userId = null, deptId = null;
            // The user id is found by user code and the department id by org unit code, and both
            // return through the ref arguments.
            declare.GetUserIdAndDeptId("G3006", "G305", ref userId, ref deptId);
            Assert.Equal(("G3U6", "G3D5"), (userId, deptId));

            // The detail queries use the form id given to the constructor; an empty filter lists
            // all of that form's details, one row after this delete.
            declare.DeleteDeptTrainReqDeclareDetailByDTId("G3T1");
            Assert.Single(declare.GetDeptTrainReqDeclareDetailByFormId("").Rows.Cast<DataRow>());
            // The rest of the form's details are removed, which a direct query on the detail table
            // confirms.
            declare.DeleteTrainDetailByFormId();
            Assert.Equal(0, db.Query("SELECT * FROM EHR_DEPTTRAINREQDECLAREDT WHERE DEPTTRAINREQDECLAREFORMID='G3F5'").Rows.Count);
        }

        [Fact]
        public void AddTrainee_SkipsUsersAlreadyListed()
        {
            // Each o element carries one trainee's attributes, and USERRANK is expected back in
            // the DUTY column.
            const string xml = "<r><o id='G3U7' UserCode='0001' name='张三' Sex='男' DEPTID='D1' DEPTNAME='技术部' USERRANK='工程师' EDUCATION='本科'/></r>";
            var project = new EducationTrainProject("G3P6");
            // The same XML is added twice and then an empty string, yet one trainee remains: a
            // user already listed is skipped and empty input adds nothing.
            project.AddTrainee(xml);
            project.AddTrainee(xml);
            project.AddTrainee("");
            // An empty id list must delete nothing.
            project.DeleteEducationTrainProjectByIds(new List<string>());
            DataRow trainee = Assert.Single(project.GetTraineeList().Rows.Cast<DataRow>());
            Assert.Equal("工程师", trainee["DUTY"]);
            // A new trainee's SCORE starts at decimal 0.
            Assert.Equal(0m, trainee["SCORE"]);
            project.DeleteTraineeByProjectId(new List<string> { "G3P6" });
            Assert.Equal(0, project.GetTraineeList().Rows.Count);
        }

        [Fact]
        public void Instructors_SavedPerProjectAndListed()
        {
            // Both instructors have type G3, but only G3I1 has FLAG 0.
            db.Exec("INSERT INTO EHR_TRAININSTRUCTORENTITY VALUES ('G3I1', '李', 'AI', 'G3', 0), ('G3I2', '王', 'AI', 'G3', 2);");
            var instructor = new TrainInstructor();
            // The second call passes empty lists; two rows remain afterwards, so empty input
            // neither adds trainers nor clears the project's earlier ones.
            db.InTransaction(t =>
            {
                // Ids and names are comma lists paired by position, here G3I1 with the first name
                // and G3I2 with the second.
                instructor.SaveJoinTrainer("G3P7", "G3I1,G3I2", "李,王", t);
                instructor.SaveJoinTrainer("G3P7", "", "", t);
            });
            Assert.Equal(2, db.Query("SELECT * FROM EHR_JOINTRAINER WHERE EDUCATIONTRAINPROJECTID='G3P7'").Rows.Count);
            new EducationTrainProject().DeleteTrainerByProjectId(new List<string> { "G3P7" });
            Assert.Equal(0, db.Query("SELECT * FROM EHR_JOINTRAINER WHERE EDUCATIONTRAINPROJECTID='G3P7'").Rows.Count);
            // Only the FLAG 0 instructor is listed.
            Assert.Single(instructor.GetTrainInstructorList(" AND INSTRUCTORTYPE='G3'").Rows.Cast<DataRow>());
        }

        [Fact]
        public void TrainContract_LinksProjectsOnceAndDeletes()
        {
            db.Exec("INSERT INTO EHR_TRAINCONTRACTENTITY VALUES ('G3C1', 0);");
            var contract = new TrainContract("G3C1");
            // The o element's id is stored as the project id and its name attribute as
            // TRAINPROJECTCODE.
            contract.AddTrainProject("<r><o id='G3P8' name='TP001' TRAINPROJECTNAME='安全培训'/></r>");
            // Adding the same project to the contract twice keeps a single link.
            contract.AddTrainProject("<r><o id='G3P8' name='TP001' TRAINPROJECTNAME='安全培训'/></r>");
            DataRow line = Assert.Single(contract.GetTrainProjectDetailList().Rows.Cast<DataRow>());
            Assert.Equal("TP001", line["TRAINPROJECTCODE"]);
            Assert.Single(contract.GetTrainContractList(" AND D.EDUCATIONTRAINPROJECTID='G3P8'").Rows.Cast<DataRow>());
            contract.AddTrainProject("");
            // An empty id list removes nothing. Deleting by G3C1 then drops the contract from the
            // list.
            contract.DeleteTrainContractByIds(new List<string>());
            contract.DeleteTrainContractByIds(new List<string> { "G3C1" });
            Assert.Equal(0, contract.GetTrainContractList(" AND E.TRAINCONTRACTID='G3C1'").Rows.Count);
        }

        [Fact]
        public void Feedback_SatisfactionAndInstructorCounts()
        {
            // The project has two instructor ids and two feedback forms, one with FLAG 1 and one
            // with FLAG 0. A single evaluation of G3I1 on the FLAG 1 form scores 5, 4, 3, 5, 5.
            db.Exec(@"INSERT INTO EHR_EDUCATIONTRAINPROJECT (EDUCATIONTRAINPROJECTID, YEAR, INSTRUCTORIDS, ISPUBLICIZING, FLAG) VALUES ('G3P9', '2033', 'G3I1,G3I2', 1, 0);
                INSERT INTO EHR_TRAINFEEDBACKFORM (TRAINFEEDBACKFORMID, EDUCATIONTRAINPROJECTID, YEAR, FLAG) VALUES ('G3FB1', 'G3P9', '2033', 1), ('G3FB2', 'G3P9', '2033', 0);
                INSERT INTO EHR_EVALUATIONTOTEACHER VALUES ('G3EV1', 'G3FB1', 'G3I1', '李', 5, 4, 3, 5, 5, 0);");
            var feedback = new TrainFeedBack();
            DataRow project = Assert.Single(feedback.GetTrainSatisfactionSurveyList(" AND YEAR='2033'").Rows.Cast<DataRow>());
            // NUMBEROFSENDING counts both forms and NUMBEROFTAKINGBACK only the FLAG 1 one, giving
            // 2 and 1 as decimals.
            Assert.Equal((2m, 1m), ((decimal)project["NUMBEROFSENDING"], (decimal)project["NUMBEROFTAKINGBACK"]));

            // One row per instructor id, with names paired by position.
            DataTable survey = feedback.GetInstructorSurveyList("G3P9", "G3I1,G3I2", "李,王");
            Assert.Equal(2, survey.Rows.Count);
            // Columns starting with S hold counts named by criterion and score. For the first
            // instructor, the non-zero ones are one count per criterion at the scores 5, 4, 3, 5,
            // 5, in column order.
            var counts = survey.Columns.Cast<DataColumn>().Where(c => c.ColumnName.StartsWith("S", StringComparison.OrdinalIgnoreCase))
                .Select(c => c.ColumnName.ToUpperInvariant() + "=" + survey.Rows[0][c]).Where(s => !s.EndsWith("=0"));
            Assert.Equal(new[] { "STEACHINGIDEA5=1", "SLANGUAGEEXPRESSION4=1", "SLIVECONTROL3=1", "SANSWERPROBLEM5=1", "STEACHINGATTITUDE5=1" }, counts);
            // The second instructor has no evaluations, so every count column is 0.
            Assert.All(survey.Columns.Cast<DataColumn>().Where(c => c.ColumnName.StartsWith("s", StringComparison.OrdinalIgnoreCase)), c => Assert.Equal(0, survey.Rows[1][c]));

            // The instructor count is the number of entries in INSTRUCTORIDS, here 2 for
            // "G3I1,G3I2".
            Assert.Equal(2, feedback.GetInstructorNumber("G3P9"));
            // ISPUBLICIZING comes back as the string "1".
            Assert.Equal("1", feedback.GetIsPublicizing("G3P9"));
        }

        [Fact]
        public void YearPlan_ImportReviewAndSubmit()
        {
            // One declaration form with FLAG 1 holds two detail lines for 2032.
            db.Exec(@"INSERT INTO EHR_DEPTTRAINREQDECLAREFORM (DEPTTRAINREQDECLAREFORMID, FILLDEPTID, FILLDEPTNAME, FILLDEPTCODE, FLAG) VALUES ('G3F10', 'G3D10', '技术部', '01', 1);
                INSERT INTO EHR_DEPTTRAINREQDECLAREDT (DEPTTRAINREQDECLAREDTID, DEPTTRAINREQDECLAREFORMID, YEAR, TRAINPROJECTNAME, FLAG) VALUES ('G3T10', 'G3F10', '2032', '安全', 0), ('G3T11', 'G3F10', '2032', '质量', 0);");
            var plan = new YearInstituteTrainPlan("G3Y1");
            // The year's declaration lines are copied into plan G3Y1's details.
            db.InTransaction(t => plan.InsertYearInstTrainPlanDt("2032", t));
            DataTable lines = plan.GetYearInstTrainPlanDetailByFormId("");
            Assert.Equal(2, lines.Rows.Count);
            // Each copied line gets the same TYPE text, and ReqDeptName comes from the form's
            // FILLDEPTNAME.
            Assert.All(lines.Rows.Cast<DataRow>(), r => Assert.Equal(("计划内", "技术部"), (r["TYPE"], r["ReqDeptName"])));

            // Each detail line becomes one plan entity row for 2032, which gives two ids.
            db.InTransaction(t => plan.InsertYearInstTrainPlanEntity(lines, t));
            List<string> ids = plan.GetYearInstTrainPlanEntityList(" AND YEAR='2032'").Rows.Cast<DataRow>().Select(r => (string)r["YEARINSTTRAINPLANENTITYID"]).ToList();
            Assert.Equal(2, ids.Count);
            // Only ids[0] is submitted, and then both ids are passed in a batch along with an
            // empty string, which must be tolerated.
            plan.SubmitExamineById(ids[0]);
            plan.BatchExaminePassByIds(ids.Concat(new[] { "" }).ToList());
            // After the batch pass, HasSubmit reads 0 for ids[0] and 1 for ids[1]; sending ids[0]
            // back turns it to 1.
            Assert.Equal(0, plan.HasSubmit(ids[0]));
            Assert.Equal(1, plan.HasSubmit(ids[1]));
            plan.ExamineBackById(ids[0]);
            Assert.Equal(1, plan.HasSubmit(ids[0]));
            DataTable flags = db.Query("SELECT ISSUBMIT, ISEXCUTE FROM EHR_YEARINSTTRAINPLANENTITY WHERE YEAR='2032' ORDER BY ISEXCUTE");
            // Ordered by ISEXCUTE, one row has ISSUBMIT 0 and ISEXCUTE 0, and the other has
            // ISSUBMIT NULL and ISEXCUTE 1.
            Assert.Equal(new object[] { 0, 0, DBNull.Value, 1 }, flags.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
        }

        [Fact]
        public void PlanCancellation_RecordedOnceAndApplied()
        {
            db.Exec(@"INSERT INTO EHR_YEARINSTTRAINPLANENTITY (YEARINSTTRAINPLANENTITYID, YEAR, TRAINPROJECTNAME, FLAG) VALUES ('G3E1', '2034', '安全', 0);");
            var adjust = new YearInstituteTrainPlan("G3A1");
            // The first call records the cancel and returns 1. The second returns 0 because the
            // entity already has a cancel under this adjust form.
            Assert.Equal(1, adjust.CancelRecordbyEntityId("G3E1", "G3A1"));
            Assert.Equal(0, adjust.CancelRecordbyEntityId("G3E1", "G3A1"));
            DataTable cancels = adjust.GetCancelRecordByAdjustFormId("");
            // The empty filter lists the cancels of the constructor's form G3A1, and the one
            // cancel carries this MARK text.
            Assert.Equal("取消", Assert.Single(cancels.Rows.Cast<DataRow>())["MARK"]);
            Assert.Equal(1, adjust.HasCanceledInEntity("G3E1"));

            DataTable entities = adjust.GetDetailListOfAdjustmentForm(" AND YEAR='2034'");
            // Applying the form with no adjust records and the one cancel removes the entity from
            // the 2035 listing and clears its cancel flag.
            db.InTransaction(t => adjust.UpdateYearInstTrainPlanEntity(entities, adjust.GetAdjustRecordByAdjustFormId(""), cancels, "G3A1", t));
            Assert.Equal(0, adjust.GetDetailListOfAdjustmentForm(" AND YEAR='2034'").Rows.Count);
            Assert.Equal(0, adjust.HasCanceledInEntity("G3E1"));
        }

        [Fact]
        public void AdjustRecord_ReplacesTheEarlierOneAndIsApplied()
        {
            db.Exec("INSERT INTO EHR_YEARINSTTRAINPLANENTITY (YEARINSTTRAINPLANENTITYID, YEAR, TRAINPROJECTNAME, FLAG) VALUES ('G3E2', '2035', '安全', 0);");
            var adjust = new YearInstituteTrainPlan("G3A2");
            // Both records target the same entity and form; only the second's project name
            // survives, so a later record replaces the earlier.
            db.InTransaction(t => adjust.InsertAdjustRecord(AdjustPage("旧"), "G3E2", "G3A2", t));
            db.InTransaction(t => adjust.InsertAdjustRecord(AdjustPage("新"), "G3E2", "G3A2", t));
            DataTable adjusts = adjust.GetAdjustRecordByAdjustFormId("");
            Assert.Equal("新", Assert.Single(adjusts.Rows.Cast<DataRow>())["TRAINPROJECTNAME"]);

            DataTable entities = adjust.GetDetailListOfAdjustmentForm(" AND YEAR='2035'");
            db.InTransaction(t => adjust.UpdateYearInstTrainPlanEntity(entities, adjusts, adjust.GetCancelRecordByAdjustFormId(""), "G3A2", t));
            DataRow entity = Assert.Single(adjust.GetDetailListOfAdjustmentForm(" AND YEAR='2035'").Rows.Cast<DataRow>());
            // Applying the adjust record writes the new name, the MARK text and NUMBEROFTRAINING
            // 20, taken from tbNumberOfTrain.
            Assert.Equal(("新", "调整", 20), (entity["TRAINPROJECTNAME"], entity["MARK"], entity["NUMBEROFTRAINING"]));
        }

        /// <summary>The adjustment page's fields, as InsertAdjustRecord finds them by id.</summary>
        private static Control AdjustPage(string projectName)
        {
            // Text boxes take their value from the dictionary, or else their own ID as the text.
            var page = new UserControl();
            var values = new Dictionary<string, string> { { "tbYear", "2035" }, { "tbTrainProName", projectName }, { "tbTrainClassHour", "8" },
                { "tbNumberOfTrain", "20" }, { "tbCostEstimating", "1000" } };
            foreach (string id in new[] { "tbYear", "tbTrainProName", "tbTrainObject", "tbPeriod", "tbTrainContent", "tbTrainClassHour", "tbNumberOfTrain",
                "tbSourceOfTeachers", "tbAssessment", "tbCostEstimating", "tbMemo", "tbAdjustContent", "tbAdjustReason" })
                page.Controls.Add(new TextBox { ID = id, Text = values.TryGetValue(id, out string v) ? v : id });
            page.Controls.Add(new HtmlInputText { ID = "txtPlanStDate", Value = "2035-03-01" });
            page.Controls.Add(new HtmlInputText { ID = "txtPlanEndDate", Value = "2035-03-02" });
            // Each drop-down holds one item whose text is its ID.
            foreach (string id in new[] { "ddlTrainClass", "ddlTrainingLevel", "ddlUnderDept" })
                page.Controls.Add(new DropDownList { ID = id, Items = { id } });
            // hiFlag holds "0"; the other hidden inputs hold their own IDs.
            foreach (string id in new[] { "hiUnderTakerId", "hiUnderTakerCode", "hiUnderDeptCode", "hiUnderDeptName", "hiType", "hiFlag" })
                page.Controls.Add(new HtmlInputHidden { ID = id, Value = id == "hiFlag" ? "0" : id });
            // The panel wraps a hidden input with no ID, so that value has to be read through the
            // panel.
            var underTaker = new Panel { ID = "selUnderTaker" };
            underTaker.Controls.Add(new HtmlInputHidden { Value = "张三" });
            page.Controls.Add(underTaker);
            return page;
        }

        [Fact]
        public void EpmsProject_ParticipantsAndRoleUsers()
        {
            // With a null argument, ResolveParticipant returns one fixed participant, and the test
            // checks its literal id, name and org.
            Participant p = Assert.IsType<Participant>(Assert.Single(new EPMSProject().ResolveParticipant(null)));
            Assert.Equal(("9CA643E9-9E1E-4E29-9A70-89CBA0EF8147", "王小明", "技术部"), (p.Id, p.Name, p.OwnerOrgName));

            const string manager = "93000000-0000-0000-0000-000000000001", engineer = "93000000-0000-0000-0000-000000000002";
            const string project = "93000000-0000-0000-0000-0000000000AA";
            // The engineer holds the role on phase G3PP1 and on the project under specialty S1;
            // the manager holds it on the project under S2. Only S1 is linked to the project. The
            // phase's design master is the manager's id in lower case.
            db.Exec($@"INSERT INTO OrganizationUsers (UserId, LoginId) VALUES ('{manager}', 'g3wang'), ('{engineer}', 'g3li');
                INSERT INTO PROJECTPHASEENTITY (ORGANIZATIONID, PRIORID) VALUES ('G3PP1', NULL);
                INSERT INTO PROJECTPHASEDESIGNMASTER (ORGANIZATIONID, DESIGNID) VALUES ('G3PP1', '{manager.ToLower()}');
                INSERT INTO OrganizationRoles (RoleId, RoleName, RoleScope) VALUES ('G3R1', '专业负责人', 2);
                INSERT INTO OrganizationUsersInRoles (UserId, RoleId, OrganizationId, ConfigState, SpecialtyId) VALUES
                    ('{engineer}', 'G3R1', 'G3PP1', 1, 'S1'), ('{engineer}', 'G3R1', '{project}', 1, 'S1'), ('{manager}', 'G3R1', '{project}', 1, 'S2');
                INSERT INTO SPECIALTYOFPROJECTENTITY VALUES ('G3SP1', 'S1', '{project}', 1);");
            Assert.NotNull(EPMSProject.GetProjectInfo("G3PP1"));
            Assert.Null(EPMSProject.GetProjectInfo(""));

            // The lower-case phase id and the lower-case design-master id still resolve to the
            // manager, so these id matches ignore case.
            Assert.Equal("g3wang", Assert.Single(EPMSProject.GetProjectUsersByRole("g3pp1", "项目经理", null)).LoginId);
            // The role must match the specialty as well: S1 succeeds, S2 fails, and an empty
            // organization id fails.
            Assert.True(EPMSProject.IsUserInProjectRole(new User { LoginId = "g3li" }, "G3PP1", "专业负责人", "S1"));
            Assert.False(EPMSProject.IsUserInProjectRole(new User { LoginId = "g3li" }, "G3PP1", "专业负责人", "S2"));
            Assert.False(EPMSProject.IsUserInProjectRole(new User { LoginId = "g3li" }, "", "专业负责人", null));

            // Both role holders count for the project, even with a lower-case id. With true, only
            // the engineer remains, whose specialty S1 is linked to the project. An unknown
            // project yields null, not an empty list.
            Assert.Equal(2, EPMSProject.GetProjectAllUsers(project.ToLower(), false).Count);
            Assert.Equal("g3li", Assert.Single(EPMSProject.GetProjectAllUsers(project, true)).LoginId);
            Assert.Null(EPMSProject.GetProjectAllUsers(Guid.NewGuid().ToString(), false));
        }

        [Fact]
        public void NotifyForm_WorkflowDataAndProjectsThroughTheLoadedDal()
        {
            db.Exec(@"INSERT INTO EPMS_ProjectEntity (OrganizationID, ProjectCode, ProjectName) VALUES ('G3O13', 'G3-13', '规划项目');
                INSERT INTO WorkflowProcessInstance (ProcessInstanceId, BusinessId) VALUES ('G3PI13', 'N1');");
            // The form comes from EPMSHelper, and its project and process lists go through the
            // loaded DAL's GetProj and Test.
            ProjectNotifyForm form = EPMSHelper.CreateProjectNotifyForm();
            form.ProjectNotifyFormId = "N1";
            Assert.Equal("SELECT * FROM EPMS_PROJECTNOTIFYFORM WHERE PROJECTNOTIFYFORMID='N1'", form.GetBussinessObjectData()["EPMS_PROJECTNOTIFYFORM"]);
            Assert.Contains(form.GetProject().Rows.Cast<DataRow>(), r => "G3-13".Equals(r["ProjectCode"]));
            Assert.Contains(form.GetProcess().Rows.Cast<DataRow>(), r => (string)r["ProcessInstanceId"] == "G3PI13");

            // process instances come from the workflow database, also where it is not the portal's
            db.Exec(@"CREATE SCHEMA G3Workflow; CREATE TABLE G3Workflow.WorkflowProcessInstance (ProcessInstanceId varchar(50), BusinessId varchar(50));
                INSERT INTO G3Workflow.WorkflowProcessInstance VALUES ('G3WF13', 'N1');");
            // The private static field is pointed at a connection whose search path puts schema
            // G3Workflow first, so the unqualified WorkflowProcessInstance resolves to the
            // schema's copy. The configured value is restored in finally.
            FieldInfo workflow = typeof(AppConfig).GetField("workflowDataBase", BindingFlags.NonPublic | BindingFlags.Static);
            object configured = workflow.GetValue(null);
            workflow.SetValue(null, new Database(db.ConnectionString + ";Search Path=g3workflow,dbo,public"));
            // Only the schema row is returned, which shows GetProcess reads the workflow
            // connection and not the portal one.
            try { Assert.Equal("G3WF13", Assert.Single(form.GetProcess().Rows.Cast<DataRow>())["ProcessInstanceId"]); }
            finally { workflow.SetValue(null, configured); }
        }
    }
}
