/*
 * Checks the shared helpers in CommonFunction, FormHelper, FormDetailLoading and BMHelper, plus
 * the BidPlanFixOrChange form, against the same database fixture as the other test classes. Some
 * tests create scratch tables (G4T, G4Approval, G4Doc); the rest seed existing tables with
 * G4-prefixed ids. Many assertions pin what a helper returns for missing input, such as null, "",
 * Guid.Empty, -1, 0 or an empty table. Several lookups pass lowercase GUIDs or ids against
 * uppercase stored values and still match.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using Belbeto.Organization.Standard;
using Belbeto.Portal;
using Belbeto.XPDL.Standard;
using EDPortal.BLL.Common;
using EDPortal.BLL.GENERAL;
using EDPortal.BLL.MM.MBM;
using Npgsql;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>Common table helpers, codes, organization look-ups, budget screens, workflow helpers, BM budget, to-do lists, bid plan change.</summary>
    [Collection("db")]
    public class CommonHelpersTests
    {
        /// <summary>
        /// Shared through the "db" collection, so every test writes into the same database as the
        /// other test classes.
        /// </summary>
        private readonly DbFixture db;
        public CommonHelpersTests(DbFixture db) { this.db = db; }

        [Fact]
        public void TableHelpers()
        {
            // An uppercase GUID used as the id of one row, for the Guid-based helpers below.
            string g = Guid.NewGuid().ToString().ToUpper();
            db.Exec("CREATE TABLE G4T (ID varchar(50) PRIMARY KEY, Name varchar(10), Amount numeric, Mark int); " +
                    "INSERT INTO G4T VALUES ('1','A',10,0), ('2','A',5,0), ('" + g + "','B',0,0)");
            // Another row ('2') holds Name A besides the excluded id 1, so it counts as a repeat.
            Assert.True(CommonFunction.IsRepeat("Name", "A", "G4T", "ID", "1"));
            // The only B row is the one excluded by id, so there is no repeat.
            Assert.False(CommonFunction.IsRepeat("Name", "B", "G4T", "ID", g));
            Assert.Equal(2, CommonFunction.GetCountByConditon("ID", "G4T", " AND Name='A'"));
            // Sums every row: 10 + 5 + 0 = 15.
            Assert.Equal(15.0, CommonFunction.GetSumByCondition("Amount", "G4T", ""));
            // With no match the sum is 0, not null.
            Assert.Equal(0.0, CommonFunction.GetSumByCondition("Amount", "G4T", " AND Name='Z'"));
            Assert.Equal("A", CommonFunction.GetFieldByCondition("Name", "G4T", " AND ID='2'"));
            // The returned table is named after the source table.
            Assert.Equal("G4T", CommonFunction.GetColumnsByCondition("ID,Name", "G4T", " AND ID='1'").TableName);
            DataTable structure = CommonFunction.GetTableStructureByTable("G4T");
            // Only the structure is read: no rows, but all four columns.
            Assert.Equal(0, structure.Rows.Count);
            Assert.Equal(4, structure.Columns.Count);
            // A filter with no match gives null instead of an empty table.
            Assert.Null(CommonFunction.GetBudgetProjectInfo("Name", "G4T", "ID='9'"));
            // An empty field name yields 0.
            Assert.Equal(0, CommonFunction.GetCountByConditon("", "G4T", ""));

            // The Guid prints in lowercase while the key is stored uppercase, and the row still
            // matches and gets Mark 1.
            CommonFunction.UpdateFieldMark("ID", "G4T", new Guid(g));
            Assert.Equal(1, db.Scalar("SELECT Mark FROM G4T WHERE ID='" + g + "'"));
            // The row is kept: Mark goes back to 0 instead of the row being removed.
            CommonFunction.DeleteData("ID", "G4T", new Guid(g));
            Assert.Equal(0, db.Scalar("SELECT Mark FROM G4T WHERE ID='" + g + "'"));
        }

        [Fact]
        public void Codes()
        {
            // The serial codes start with the current year.
            string year = DateTime.Now.Year.ToString();
            db.Exec("CREATE TABLE G4Approval (Code varchar(20) PRIMARY KEY); CREATE TABLE G4Doc (FileCode varchar(50) PRIMARY KEY)");
            // An empty table starts at year-0001.
            Assert.Equal(year + "-0001", CommonFunction.CreateSerialNumber("Code", "G4Approval"));
            db.Exec("INSERT INTO G4Approval VALUES ('" + year + "-0007'), ('" + (DateTime.Now.Year - 1) + "-0009')");
            // Only this year's codes count: last year's 0009 is ignored, so 0007 becomes 0008.
            Assert.Equal(year + "-0008", CommonFunction.CreateSerialNumber("Code", "G4Approval"));
            // An empty field name falls back to the first number.
            Assert.Equal(year + "-0001", CommonFunction.CreateSerialNumber("", "G4Approval"));

            Guid roll = Guid.NewGuid();
            // A roll with no plan rows starts at suffix 01.
            Assert.Equal("R1-TZ-01", CommonFunction.CreateMutualFileCodeGH("R1", roll.ToString()));
            // Stored under the uppercase roll id, yet found by the lowercase one passed below.
            db.Exec("INSERT INTO MutualFilePlan VALUES ('G4M1', '" + roll.ToString().ToUpper() + "', 'R1-TZ-03')");
            Assert.Equal("R1-TZ-04", CommonFunction.CreateMutualFileCodeGH("R1", roll.ToString()));

            // The arguments "1", "A" and "02" give prefix D7.1-A-02 plus a two-digit serial
            // starting at 01.
            Assert.Equal("D7.1-A-0201", CommonFunction.CreateFileCode("1", "A", "02", "FileCode", "G4Doc"));
            db.Exec("INSERT INTO G4Doc VALUES ('D7.1-A-0203'), ('D7.2-A-0209')");
            // Only codes with the same prefix count: D7.2-A-0209 is ignored, so 03 becomes 04.
            Assert.Equal("D7.1-A-0204", CommonFunction.CreateFileCode("1", "A", "02", "FileCode", "G4Doc"));

            // the day's serial, left-padded to the length
            Assert.Equal("P0001", CommonFunction.CreateSerialNumber("G4Biz", "P", 4));
            // A second call the same day moves on to the next serial.
            Assert.Equal("P0002", CommonFunction.CreateSerialNumber("G4Biz", "P", 4));
        }

        [Fact]
        public void OrganizationLookups()
        {
            // The user sits in a new department and holds role 院长 in the organization org.
            string org = "59C68AF8-02A1-4FE9-A74D-6B9AB2655A16", dept = Guid.NewGuid().ToString().ToUpper(), user = Guid.NewGuid().ToString().ToUpper();
            db.Exec("INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitCode, OrgUnitName, OrgUnitLevel, Sort, Flag) VALUES ('" + dept + "', 'G401', 'G4设计一部', 2, 1, 1);" +
                    "INSERT INTO OrganizationUnit VALUES ('" + dept + "', 'G4设计一部', 'SJ1');" +
                    "INSERT INTO OrganizationUsers (UserId, UserName, OrganizationId) VALUES ('" + user + "', '张三', '" + dept + "');" +
                    "INSERT INTO OrganizationRoles VALUES ('G4R1', '院长', NULL);" +
                    "INSERT INTO OrganizationUsersInRoles (UserId, OrganizationId, RoleId) VALUES ('" + user + "', '" + org + "', 'G4R1')");
            DataTable byCode = CommonFunction.GetDeptByCode("G401");
            Assert.Equal("G4设计一部", byCode.Rows[0]["OrgUnitName"]);
            // An unknown code gives null, not an empty table.
            Assert.Null(CommonFunction.GetDeptByCode("9999"));
            Assert.Equal(dept, CommonFunction.GetDeptIDByName("G4设计一部"));
            Assert.Equal("", CommonFunction.GetDeptIDByName("无此部门"));
            // An unknown user gives Guid.Empty.
            Assert.Equal(Guid.Empty, CommonFunction.GetSecondDeptByUserID("nobody"));

            DataTable heads = CommonFunction.GetYardHeaders().Tables[0];
            // The 院长 holder's id is in the first column.
            Assert.Equal(user, Assert.Single(heads.Rows.Cast<DataRow>()).ItemArray[0]);
            // Role names are separated by ';'. Only 院长 is held, so one user comes back.
            Users users = CommonFunction.GetOrganizationUsersByRoles(org, "院长;主管院领导");
            Assert.Equal("张三", Assert.Single(users).UserName);
            Assert.Single(CommonFunction.GetProjectAllUsers(org));
            // Null roles give null rather than an empty list.
            Assert.Null(CommonFunction.GetOrganizationUsersByRoles(org, null));
            Assert.Null(CommonFunction.GetProjectAllUsers(Guid.NewGuid().ToString()));

            var ddl = new DropDownList();
            CommonFunction.FillDeptDDLByID(ddl, 2);
            // Two items, with the seeded level-2 department at index 1.
            Assert.Equal(2, ddl.Items.Count);
            Assert.Equal(dept, ddl.Items[1].Value);
        }

        [Fact]
        public void BudgetScreenHelpers()
        {
            // Two WarnData bands: 0 to 0.6 red, and 0.6 to 1 green.
            db.Exec("INSERT INTO WarnData VALUES ('G4W1', 0, 0.6, '1', '/img/red.gif'), ('G4W2', 0.6, 1, '1', '/img/green.gif')");
            // 0.6 falls in the band that starts at 0.6.
            Assert.Equal("/img/green.gif", CommonFunction.GetImageByOutRate(0.6));
            // No image matches this income rate, so the result is "".
            Assert.Equal("", CommonFunction.GetImageByIncomeRate(0.3));
            // View numbers are in ten thousands: 12345 / 10000 = 1.2345.
            Assert.Equal("1.2345", CommonFunction.ChangeToViewNumber("12345"));
            // Saving multiplies back: 1.5 * 10000 = 15000.0.
            Assert.Equal("15000.0", CommonFunction.ChangeToSaveNumber("1.5"));
            Assert.Equal("", CommonFunction.ChangeToViewNumber(""));

            DataTable months = CommonFunction.GetAllMonthOfQuater(2);
            // Quarter 2 gives months 4, 5 and 6.
            Assert.Equal(new[] { "4", "5", "6" }, new[] { months.Rows[0]["MonthValue"], months.Rows[1]["MonthValue"], months.Rows[2]["MonthValue"] });
            DataTable years = CommonFunction.GetYearCycle(2);
            // Two years on each side of this year, five rows, starting at this year minus 2.
            Assert.Equal(5, years.Rows.Count);
            Assert.Equal((DateTime.Now.Year - 2).ToString(), years.Rows[0]["YearValue"]);
            // 30 is capped, giving eleven rows, five on each side.
            Assert.Equal(11, CommonFunction.GetYearCycle(30).Rows.Count);

            var grid = new GridView();
            foreach (string header in new[] { "名称", "一季度预计", "二季度预计", "三季度预计" })
                grid.Columns.Add(new BoundField { HeaderText = header });
            // Month 8 is in the third quarter. The first- and second-quarter estimate columns are
            // hidden, while the name and third-quarter columns stay shown.
            CommonFunction.SetGridColumnVisibleByDate(8, grid);
            Assert.Equal(new[] { true, false, false, true }, new[] { grid.Columns[0].Visible, grid.Columns[1].Visible, grid.Columns[2].Visible, grid.Columns[3].Visible });
            // A null grid throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => CommonFunction.GetGridColumnIndex("x", (GridView)null));
            // An unknown department gives null.
            Assert.Null(CommonFunction.GetDeptName("G4none"));
        }

        [Fact]
        public void SecondaryDatabasesAndUrls()
        {
            // The catalog name is the Database of the DICP connection string.
            Assert.Equal(new NpgsqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["DICP"].ConnectionString).Database, DatabaseExtend.DicpDBCatlog);
            Assert.NotNull(DatabaseExtend.BmKpmsWorkflowDataBase);
            // the URL map shipped beside the program loads; a key given twice keeps its first value
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules", "General", "Project", "URLXML.xml");
            // The shipped file is kept so the finally block can restore it even if InitURL throws.
            string shipped = File.ReadAllText(file);
            CommonFunction.InitURL();
            File.WriteAllText(file, "<urls><url key=\"g4a\" value=\"/x\"/><url key=\"g4a\" value=\"/y\"/></urls>");
            try { CommonFunction.InitURL(); }
            finally { File.WriteAllText(file, shipped); }
            // Read after the restore: URLList still holds what the second InitURL loaded.
            Assert.Equal("/x", CommonFunction.URLList["g4a"]);
        }

        [Fact]
        public void UserOpinions()
        {
            // The user id is given in uppercase.
            var user = new User { Id = "0F8FAD5B-D9CB-469F-A165-70867728950E", UserName = "张三" };
            Assert.True(FormHelper.AddOpinion("同意", user));
            Assert.True(FormHelper.AddOpinion("不同意", user));
            Guid userId = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
            // Read with the lowercase Guid. The text "不" keeps 不同意 and drops 同意.
            DataTable agree = FormHelper.GetOpinionList(userId, "不");
            Assert.Equal("不同意", Assert.Single(agree.Rows.Cast<DataRow>())["OPINIONCONTENT"]);
            Assert.True(FormHelper.DeleteOpinion(new Guid(agree.Rows[0]["OPINIONID"].ToString())));
            // A null filter lists the one opinion left.
            Assert.Single(FormHelper.GetOpinionList(userId, null).Rows.Cast<DataRow>());

            Guid prc = Guid.NewGuid(), act = Guid.NewGuid();
            db.Exec("INSERT INTO WorkflowProcessInstance (ProcessInstanceId, PriorityLevel) VALUES ('" + prc.ToString().ToUpper() + "', 0);" +
                    "INSERT INTO ActivityInstanceExtend VALUES ('" + act.ToString().ToUpper() + "', '" + prc.ToString().ToUpper() + "', NULL)");
            // The opinion goes to the activity's extend row and the priority to its process
            // instance.
            FormHelper.UpdateOpinionAndPriority(prc, act, "已阅", 2);
            Assert.Equal("已阅", db.Scalar("SELECT OpinionContent FROM ActivityInstanceExtend WHERE ActivityInstanceId='" + act.ToString().ToUpper() + "'"));
            Assert.Equal(2, db.Scalar("SELECT PriorityLevel FROM WorkflowProcessInstance WHERE ProcessInstanceId='" + prc.ToString().ToUpper() + "'"));
        }

        [Fact]
        public void FormDefinitions()
        {
            db.Exec("INSERT INTO WorkflowFormDefinition (ObjectId, FormId, FormName, PackageName, FormType, TypeIndex, ModuleId, Flag, Sort) " +
                    "VALUES ('G4A1', 101, '请假单', 'EHR.Leave', 'EHR', 1, 'G4M1', 1, 1)");
            Assert.Equal(101, FormHelper.GetFormIdByPackage("EHR.Leave"));
            Assert.Equal(101, CommonFunction.GetFormIdByPackage("EHR.Leave"));
            // An unknown package gives -1.
            Assert.Equal(-1, FormHelper.GetFormIdByPackage("none"));
            // Matches module G4M1 from lowercase input.
            Assert.Equal("请假单", Assert.Single(FormHelper.GetFormByModuleId("g4m1").Rows.Cast<DataRow>())["FORMNAME"]);
            Assert.Single(FormHelper.GetFormByFormId("101"));
            // Unpublishing sets Flag to 0. The lowercase id still matches G4A1.
            Assert.True(FormHelper.CancelPublishForm("g4a1"));
            Assert.Equal(0, db.Scalar("SELECT Flag FROM WorkflowFormDefinition WHERE ObjectId='G4A1'"));
            // An unknown id returns false.
            Assert.False(FormHelper.CancelPublishForm("g4none"));

            // publishing one form unpublishes the other forms of its code
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            Assert.True(FormHelper.CreateForm(first, "102", "出差单", "G4F", "EHR.Trip", "x1", "EHR", "G4M2", "/trip.aspx", 2, "1", "0", 0, 0, 0, 0, null));
            Assert.True(FormHelper.CreateForm(second, "103", "出差单2", "G4F", "EHR.Trip2", "x2", "EHR", "G4M2", "/trip2.aspx", 3, "1", "1", 0, 0, 0, 0, null));
            FormHelper.PublishForm(second.ToString());
            // The form published last wins: first (102) ends with Flag 1, second (103) with Flag
            // 0.
            FormHelper.PublishForm(first.ToString());
            DataTable flags = db.Query("SELECT FormId, Flag FROM WorkflowFormDefinition WHERE FormCode='G4F' ORDER BY FormId");
            Assert.Equal(new object[] { 1, 0 }, new[] { flags.Rows[0]["Flag"], flags.Rows[1]["Flag"] });
            Assert.True(FormHelper.DeleteForm(second.ToString()));
            // A null id returns false.
            Assert.False(FormHelper.DeleteForm(null));
        }

        [Fact]
        public void ProcessTracking()
        {
            // The process is Completed and has one 审批 activity held by G4U1.
            db.Exec("INSERT INTO WorkflowProcessInstance (ProcessInstanceId, FormId, BusinessId, ProcessStatus) VALUES ('G4P1', 101, 'G4B1', " + (int)ProcessTypeStatus.Completed + ");" +
                    "INSERT INTO ProcessActivityInstance (ActivityInstanceId, ProcessInstanceId, ActivityName, ActivityStatus, PartId) VALUES ('G4A1', 'G4P1', '审批', 1, 'G4U1')");
            var view = new DataTable();
            view.Columns.Add("Status");
            view.Rows.Add("1");
            // The view row's Status equals "1" and the activity belongs to G4U1, so the detail URL
            // uses actionType=3.
            Assert.Equal("/Sys/Workflow/FormDetail.aspx?actionType=3&formId=101&actinstid=G4A1&prcinstid=G4P1",
                FormHelper.GetFormUrl(view.DefaultView[0], "Status", "1", "审批", "G4B1", "G4U1"));
            // For any other user the URL is "".
            Assert.Equal("", FormHelper.GetFormUrl(view.DefaultView[0], "Status", "1", "审批", "G4B1", "other"));
            Assert.True(FormHelper.CheckWorkFlowFinish("G4P1"));
            Assert.False(FormHelper.CheckWorkFlowFinish("G4none"));
            // Sets every instance of the listed businesses to Running. The unknown G4B0 changes
            // nothing.
            FormHelper.UpdateWorkflowStatus(new List<string> { "G4B1", "G4B0" }, ProcessTypeStatus.Running);
            Assert.False(FormHelper.CheckWorkFlowFinish("G4P1"));

            Guid main = Guid.NewGuid(), linked = Guid.NewGuid();
            FormHelper.AddWorkflowMapping(main, new List<Guid> { linked }, new User { UserId = "g4u1", UserName = "张三" });
            // The linked id is stored uppercase.
            Assert.Equal(linked.ToString().ToUpper(), Assert.Single(FormHelper.GetWorkflowMapping(main).Rows.Cast<DataRow>())["LINKEDPROCESSID"]);
            Assert.True(FormHelper.DeleteWorkflowMapping(main, linked));
            // A second delete of the same pair returns false.
            Assert.False(FormHelper.DeleteWorkflowMapping(main, linked));
        }

        [Fact]
        public void FormDetailLocator()
        {
            // The same business G4B9 has a new-platform process 109 and an old-platform process 9.
            // The old work item belongs to G4X9, which shares login g4li with G4U9.
            db.Exec("INSERT INTO WorkflowProcessInstance (ProcessInstanceId, FormId, BusinessId) VALUES ('G4P9', 109, 'G4B9');" +
                    "INSERT INTO ProcessActivityInstance (ActivityInstanceId, ProcessInstanceId, ActivityStatus, PartId) VALUES ('G4A9', 'G4P9', 1, 'G4U9');" +
                    "INSERT INTO WF_Proc_Inst (Proc_Id, Data_Locator) VALUES (9, 'G4B9');" +
                    "INSERT INTO WF_Work_Items (Proc_Id, Task_Id, App_Code, Part_Id) VALUES (9, 4, 5, 'G4X9');" +
                    "INSERT INTO Org_Users VALUES ('G4X9', 'g4li');" +
                    "INSERT INTO OrganizationUsers (UserId, UserCode) VALUES ('G4U9', 'g4li')");
            // The participant G4U9 gets the activity id and PartId as well.
            Assert.Equal(new Dictionary<string, string> { { "FID", "109" }, { "PID", "G4P9" }, { "AID", "G4A9" }, { "PartId", "G4U9" } },
                FormDetailLoading.GetNewPlatFormActivityInstanceId("G4B9", "G4U9"));
            // Other users get only the form and process ids.
            Assert.Equal(new Dictionary<string, string> { { "FID", "109" }, { "PID", "G4P9" } }, FormDetailLoading.GetNewPlatFormActivityInstanceId("G4B9", "other"));
            // An unknown business gives an empty dictionary.
            Assert.Empty(FormDetailLoading.GetNewPlatFormActivityInstanceId("G4none", "G4U9"));
            // The old platform is found through Data_Locator G4B9. G4U9 maps to G4X9 by code g4li,
            // which holds the work item, so HaveWork is 1.
            Assert.Equal(new Dictionary<string, string> { { "caseID", "9" }, { "TaskID", "4" }, { "AppCode", "5" }, { "HaveWork", "1" } },
                FormDetailLoading.GetOldPlatFormInfo("G4B9", "G4U9"));
            Assert.Equal("0", FormDetailLoading.GetOldPlatFormInfo("G4B9", "other")["HaveWork"]);
        }

        [Fact]
        public void BudgetProjectLookup()
        {
            // G4E1 is department 01 with 100 for the year and 10 for month 3, of which 30 and 5
            // are executed. G4E2 is department 02 with no cost item.
            db.Exec("INSERT INTO ParamCostItems VALUES ('G4C1', '差旅费', NULL, 1), ('G4C2', '旧费用', NULL, 0);" +
                    "INSERT INTO BMISBudgetProjectExecuteEntity (BudgetProjectExecuteEntityId, CurrentRecordType, IsAddLower, FillInYear, BusinessDeptId, BusinessDeptCode, " +
                    "BusinessDeptName, BudgetProjectCode, BudgetProjectName, ParamCostItemsId, Y, YE, M3, ME3) VALUES " +
                    "('G4E1', 1, 0, 2024, 'G4D1', '01', '设计部', 'P01', '设计费', 'G4C1', 100, 30, 10, 5), " +
                    "('G4E2', 1, 0, 2024, 'G4D2', '02', '财务部', 'P02', '审计费', NULL, 50, 0, 0, 0)");
            Assert.Single(BMHelper.GetParamCostItemsByName("差旅费").Rows.Cast<DataRow>());
            // A cost item with flag 0 is not found.
            Assert.Empty(BMHelper.GetParamCostItemsByName("旧费用").Rows.Cast<DataRow>());

            // Department codes are given as a quoted SQL list.
            DataTable lines = BMHelper.GetBudProDSByAppCode("", "2024", "3", "'01'", null, null, null, null).Tables[0];
            DataRow line = Assert.Single(lines.Rows.Cast<DataRow>());
            // Traced for month 3: name = 设计部 + P01, NotExeY = 100 − 30 = 70, M = M3 = 10, NotExeM
            // = 10 − ME3 5 = 5.
            Assert.Equal(new object[] { "G4E1", "设计部P01", 100m, 70m, 10m, 5m, "2024", "3", "差旅费" },
                new[] { line["id"], line["name"], line["Y"], line["NotExeY"], line["M"], line["NotExeM"], line["Year"], line["Month"], line["ParamCostItemsName"] });
            // An empty code list returns both departments.
            Assert.Equal(2, BMHelper.GetBudProDSByAppCode("", "2024", "3", "''", null, null, null, null).Tables[0].Rows.Count);
            // The last argument keeps only names containing 审计.
            Assert.Single(BMHelper.GetBudProDSByAppCode("", "2024", "3", "''", null, null, null, "审计").Tables[0].Rows.Cast<DataRow>());
            // An unknown code gives "".
            Assert.Equal("", BMHelper.GetFirLevProIDByAppCode("G4none"));
        }

        [Fact]
        public void BudgetPosting()
        {
            // X6 <- X4 (the project's row) <- X5 (its department row, charged): each gets the amount once
            string project = Guid.NewGuid().ToString().ToUpper();
            // Sheet G4S1 charges 20 to G4X5 for March 2023. Its three rows form the chain in the
            // comment above.
            db.Exec("INSERT INTO BMISBudgetProjectExecuteEntity (BudgetProjectExecuteEntityId, ParentExeId, BudgetProjectId, FillInYear, PrepareDeptId, BusinessDeptId, YE, YF, ME3, MF3) VALUES " +
                    "('G4X6', NULL, 'G4P6', 2023, 'G4D', NULL, 0, 0, 0, 0), ('G4X4', 'G4X6', '" + project + "', 2023, 'G4D', NULL, 0, 0, 0, 0), " +
                    "('G4X5', 'G4X4', '" + project + "', 2023, 'G4D', 'G4B', 0, 0, 0, 0);" +
                    "INSERT INTO BM_BUDPROEXESHEET (BudProExeSheetId, RelBussinessId, IsConfirm, BudgetProjectId, BudProExeEntityId, ParentExeId, Year, Month, BusinessDeptId, PrepareDeptId, ThisYE) " +
                    "VALUES ('G4S1', 'G4F1', 0, '" + project + "', 'G4X5', 'G4X4', '2023', '3', 'G4B', 'G4D', 20)");
            const string amounts = "SELECT string_agg(BudgetProjectExecuteEntityId || ' ' || YE || ' ' || YF || ' ' || ME3 || ' ' || MF3, ', ' ORDER BY BudgetProjectExecuteEntityId) FROM BMISBudgetProjectExecuteEntity WHERE BudgetProjectExecuteEntityId LIKE 'G4X%'";
            var user = new User { UserId = "G4U11", UserName = "张三" };
            BMHelper.RunBudProVal("G4F1", user);
            // A second run finds the sheet already confirmed, so nothing is added twice.
            BMHelper.RunBudProVal("G4F1", user);
            DataRow sheet = db.Query("SELECT IsConfirm, HandleUserId FROM BM_BUDPROEXESHEET WHERE BudProExeSheetId='G4S1'").Rows[0];
            Assert.Equal(new object[] { 1, "G4U11" }, sheet.ItemArray);
            // Each row gets 20 on YE, YF, ME3 and MF3, not 40.
            Assert.Equal("G4X4 20.00 20.00 20.00 20.00, G4X5 20.00 20.00 20.00 20.00, G4X6 20.00 20.00 20.00 20.00", db.Scalar(amounts));

            BMHelper.RollBackBudProVal("G4F1", user);
            // The second rollback leaves the zeros as they are.
            BMHelper.RollBackBudProVal("G4F1", user);
            Assert.Equal(0, db.Scalar("SELECT IsConfirm FROM BM_BUDPROEXESHEET WHERE BudProExeSheetId='G4S1'"));
            Assert.Equal("G4X4 0.00 0.00 0.00 0.00, G4X5 0.00 0.00 0.00 0.00, G4X6 0.00 0.00 0.00 0.00", db.Scalar(amounts));
        }

        [Fact]
        public void ToDoLists()
        {
            // G4U12 has one old-platform work item, and G4V12 has another. The delegation row
            // between them ended a day ago.
            db.Exec("INSERT INTO App_Dict (App_Code, App_Name) VALUES (12, 'OA');" +
                    "INSERT INTO WF_Proc_Inst (Proc_Id, Impo_Level, Flow_Tag) VALUES (12, 1, 0), (13, 1, 0);" +
                    "INSERT INTO WF_Work_Items (Proc_Id, Task_Id, App_Code, Part_Id, Rece_Time, Task_Stat) VALUES (12, 1, 12, 'G4U12', now(), 1), (13, 1, 12, 'G4V12', now(), 1);" +
                    "INSERT INTO Org_Delegates VALUES ('G4U12', 'G4V12', 12, now() - interval '2 day', now() - interval '1 day');" +
                    "INSERT INTO Org_Users VALUES ('G4X12', 'zhangsan');" +
                    "INSERT INTO OrganizationUsers (UserId, LoginId) VALUES ('G4K12', 'zhangsan');" +
                    "INSERT INTO WorkflowProcessInstance (ProcessInstanceId, FormId, ProcessStatus, CreatorOrganizationId) VALUES ('G4P12', 112, 1, 'G4O12');" +
                    "INSERT INTO ProcessActivityInstance (ActivityInstanceId, ProcessInstanceId, ActivityStatus, PartId, ReceiveDateTime) VALUES ('G4A12', 'G4P12', 1, 'G4U12', now());" +
                    "INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitName) VALUES ('G4O12', '设计部');" +
                    "INSERT INTO WorkflowFormDefinition (ObjectId, FormId, FormName) VALUES ('G4F12', '112', '请假单');" +
                    "INSERT INTO ActivityInstanceForward VALUES ('G4W12', 'G4P12', '112', 'G4U12', NULL)");
            DataTable old = BMHelper.GetOldToDoList(-1, 10, "G4U12", "");
            Assert.Equal("OA", Assert.Single(old.Rows.Cast<DataRow>())["app_name"]);
            // With the delegation expired, only G4U12's own item counts.
            Assert.Equal(1, BMHelper.GetOldToDoItemsNum("G4U12", ""));
            db.Exec("UPDATE Org_Delegates SET End_Time = now() + interval '1 day'");
            // Once End_Time is in the future, the delegated item counts as well.
            Assert.Equal(2, BMHelper.GetOldToDoItemsNum("G4U12", ""));
            Assert.Equal("G4X12", BMHelper.GetDICPUserIdByLoginId("zhangsan"));
            // An unknown login gives "".
            Assert.Equal("", BMHelper.GetDICPUserIdByLoginId("nobody"));
            // A filter naming a missing column gives an empty table instead of an exception.
            Assert.Empty(BMHelper.GetOldToDoList(-1, 10, "G4U12", " AND a.NoSuchColumn=1").Rows.Cast<DataRow>());
            Assert.Equal("G4K12", BMHelper.GetKPMSUserIdByLoginId("zhangsan", AppConfig.PortalDataBase));

            Assert.Equal("G4A12", Assert.Single(BMHelper.GetYSToDoList(0, 10, "G4U12", "", "", AppConfig.WorkflowDataBase).Rows.Cast<DataRow>())["ACTIVITYINSTANCEID"]);
            // The overload with one extra empty argument returns the same activity.
            Assert.Single(BMHelper.GetYSToDoList(0, 10, "G4U12", "", "", AppConfig.WorkflowDataBase, "").Rows.Cast<DataRow>());
            Assert.Equal(1, BMHelper.GetYSToDoItemsNum("G4U12", "", AppConfig.WorkflowDataBase));
            // Each forward gets its form name from WorkflowFormDefinition.
            Assert.Equal("请假单", Assert.Single(BMHelper.GetForwardList("G4U12", "").Rows.Cast<DataRow>())["FormName"]);
        }

        [Fact]
        public void BidPlanFixOrChange()
        {
            // Two files belong to plan G4X1 under sources S1 and S2.
            db.Exec("INSERT INTO MBM_BIDPLANFIXORCHANGE (BidPlanFixOrChangeId) VALUES ('G4X1');" +
                    "INSERT INTO MBM_BIDFILEDETAIL VALUES ('G4F1', 'G4X1', 'S1'), ('G4F2', 'G4X1', 'S2')");
            var form = new BidPlanFixOrChange { BidPlanFixOrChangeId = "G4X1", BidNumber = "B-01", PackageNumber = "2" };
            Assert.Single(form.GetRelFileByFileSourceId("S1").Rows.Cast<DataRow>());
            // The business data is the SELECT text for the plan id.
            Assert.Equal("SELECT * FROM MBM_BIDPLANFIXORCHANGE WHERE BIDPLANFIXORCHANGEID='G4X1'", form.InitBusinessObjectData()["MBM_BIDPLANFIXORCHANGE"]);
            // Writes the object's BidNumber and PackageNumber onto row G4X1.
            form.Update(null);
            // An empty id gives a condition with ''.
            Assert.EndsWith("BIDPLANFIXORCHANGEID=''", new BidPlanFixOrChange().InitBusinessObjectData()["MBM_BIDPLANFIXORCHANGE"]);
            Assert.Equal("B-01", db.Scalar("SELECT BidNumber FROM MBM_BIDPLANFIXORCHANGE WHERE BidPlanFixOrChangeId='G4X1'"));
            Assert.Equal("2", db.Scalar("SELECT PackageNumber FROM MBM_BIDPLANFIXORCHANGE WHERE BidPlanFixOrChangeId='G4X1'"));
            form.DeleteFileByFileId("G4F2");
            // After G4F2 is deleted, only G4F1 remains for the plan.
            Assert.Single(form.GetRelFileByBid("").Rows.Cast<DataRow>());
            // Removes both the plan's files and the plan row.
            form.DeleteBidByFlowID();
            Assert.Equal(0, db.Scalar("SELECT COUNT(*)::int FROM MBM_BIDFILEDETAIL WHERE BidPlanFixOrChangeId='G4X1'"));
            Assert.Equal(0, db.Scalar("SELECT COUNT(*)::int FROM MBM_BIDPLANFIXORCHANGE WHERE BidPlanFixOrChangeId='G4X1'"));
        }
    }
}
