/*
 * Checks the market side of the business layer: market projects and their drafts on task forms,
 * project type parameters, production task codes and sign states, task state changes, phase
 * projects tied to tasks and contracts, publish applications, company qualifications and money
 * splits. Each test inserts its own rows with keys carrying a distinct g5j prefix, calls the class
 * or helper under test, and checks returned tables or re-reads the database. Codes that embed the
 * current year are built from Y so the expected values follow the clock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EDPortal.BLL.MM;
using EDPortal.BLL.MM.MDM;
using EDPortal.BLL.MM.MSM;
using EDPortal.BLL.MM.Publish;
using EDPortal.BLL.MM.QM;
using Xunit;

namespace EDPortal.BLL.Tests
{
    [Collection("db")]
    public class MarketProjectTests
    {
        private readonly DbFixture db;
        /// <summary>
        /// Current year, captured once for the test class; codes built from it are expected to
        /// carry the same year.
        /// </summary>
        private static readonly int Y = DateTime.Now.Year;

        public MarketProjectTests(DbFixture db) { this.db = db; }

        [Fact]
        public void ObjectFactoryLoadsProjectsAndTaskFormsAndCommonParams()
        {
            db.Exec(@"INSERT INTO MDM_MARKETPROJECTENTITY(MARKETPROJECTID,MARKETPROJECTCODE,MARKETPROJECTNAME) VALUES('g5j1mp','2020-001','Dam');
                      INSERT INTO MDM_PROJECTINFOFORM(PROJECTINFOID,TASKNAME) VALUES('g5j1pi','T1');
                      INSERT INTO MDM_PROCOMMONPARAM(PROCOMMONPARAMID,PARAMTYPE,PARAMNAME,FLAG,SORT) VALUES
                        ('g5j1a','g5规模','b',1,2),('g5j1b','g5规模','a',1,1),('g5j1c','g5规模','x',2,0)");
            // A missing id gives an object whose MarketProjectID is null rather than a null
            // object.
            Assert.Equal("Dam", MDMHelper.CreateMarketProjectByID("g5j1mp").MarketProjectName);
            Assert.Null(MDMHelper.CreateMarketProjectByID("g5none").MarketProjectID);
            ProjectInfoForm form = MDMHelper.CreateProjectInfoByID("g5j1pi");
            Assert.Equal("g5j1pi", form.ProjectInfoFormID);
            Assert.Contains("'g5j1pi'", form.GetBusinessObjectData()["MDM_PROJECTINFOFORM"]);
            DataTable param = MDMHelper.GetProjectCommonParam("g5规模");
            // Rows come back ordered by SORT, so a (SORT 1) precedes b (SORT 2).
            Assert.Equal(new[] { "a", "b" }, new[] { param.Rows[0]["PARAMNAME"], param.Rows[1]["PARAMNAME"] });
            // The raw condition text is passed into the query; the expected result is a single
            // parameter row.
            Assert.Single(MDMHelper.GetProjectCommonParamByCon(" AND PARAMNAME LIKE '{a}%' OR PROCOMMONPARAMID='g5j1a'").Rows);
        }

        [Fact]
        public void ProjectTaskFormListsNumbersAndCopiesDraftProjects()
        {
            db.Exec(@"INSERT INTO EPMS_ParamProjectType(ParamProjectTypeID,ProjectType) VALUES('g5j2pt','g5j2水利');
                      INSERT INTO MM_CITYENTITY(ID,NAME) VALUES('g5j2c','湖北');
                      INSERT INTO MDM_PROJECTINFOFORM(PROJECTINFOID,TASKNAME,FLAG,PROJECTTYPEID,PROVINCE,PROXYNUMBER,CREATEDATE)
                        VALUES('g5j2pi','T1',1,'g5j2pt','g5j2c','RWG5" + Y % 100 + "-005',now())");
            // A new form id is set so the draft-copy step further down has a form to attach to.
            var form = new ProjectInfoForm { ProjectInfoFormID = "g5j2new" };
            DataRow row = form.GetAllTaskInfo(" AND PROJECTINFOID='g5j2pi'").Rows[0];
            Assert.Equal("g5j2水利", row["PROJECTTYPENAME"]);
            Assert.Equal("湖北", row["PROVINCENAME"]);
            // The existing number ends in 005, so 006 follows; for 2024 the prefix is RWG524- and
            // the result RWG524-006. A prefix with no rows starts at 001.
            Assert.Equal("RWG5" + Y % 100 + "-006", form.GetProXYNum("RWG5" + Y % 100 + "-"));
            Assert.Equal("RWG6" + Y % 100 + "-001", form.GetProXYNum("RWG6" + Y % 100 + "-"));

            // An id with no data gives a DataSet that still carries the table layout, used here as
            // the copy target.
            DataSet target = new MarketProjectEntity { MarketProjectID = "g5none" }.GetProjectAllInfoByProjectID();
            DataSet source = new MidMarketProject().GetEmptyProjectTableStruct();
            DataRow mid = source.Tables["marketProjectInfo"].NewRow();
            mid["MIDMARKETPROJECTID"] = "g5j2m";
            mid["MARKETPROJECTNAME"] = "Dam";
            source.Tables["marketProjectInfo"].Rows.Add(mid);
            // Copies the draft row into the target's marketProjectInfo table.
            form.InitProjectInfo(target, source, false, false, mid, true, null, null);
            DataRow added = target.Tables["marketProjectInfo"].Rows[0];
            Assert.Equal("Dam", added["MARKETPROJECTNAME"]);
            Assert.Equal("未立项", added["PROJECTSTATE"]);
            // The copied row gets the not-yet-approved state text, and its new MARKETPROJECTID is
            // also written back into the source draft row.
            Assert.Equal(added["MARKETPROJECTID"], mid["MARKETPROJECTID"]);
        }

        [Fact]
        public void DraftProjectsOfATaskFormLoadWithPhasesAndValues()
        {
            db.Exec(@"INSERT INTO MDM_PROJECTINFOFORM(PROJECTINFOID) VALUES('g5j3pi');
                      INSERT INTO MDM_MIDMARKETPROJECT(MIDMARKETPROJECTID,PROJECTINFOID,MARKETPROJECTID) VALUES('g5j3m','g5j3pi','g5j3mp');
                      INSERT INTO MDM_MIDMARKETPROJECTPHASE(MIDMARKETPROJECTPHASEID,MIDMARKETPROJECTID,PHASEID) VALUES('g5j3x','g5j3m','g5j3ph');
                      INSERT INTO EPMS_ParamProjectPhase(ParamPhaseID,PhaseName) VALUES('g5j3ph','g5可研');
                      INSERT INTO MDM_MIDPROATTRIBUTE(MIDPROATTRIBUTEID,MIDMARKETPROJECTID) VALUES('g5j3a','g5j3m');
                      INSERT INTO MDM_MIDPROESTIMATEVALUES(MIDPROESTIMATEVALUESID,MIDMARKETPROJECTID,PARAMSPLITITEMID) VALUES('g5j3e','g5j3m','g5j3s');
                      INSERT INTO MCM_PARAMSPLITITEM(PARAMSPLITITEMID,PHASEID) VALUES('g5j3s','g5j3ph')");
            // The empty layout has no rows in any of its tables.
            Assert.All(new MidMarketProject().GetEmptyProjectTableStruct().Tables.Cast<DataTable>(), t => Assert.Empty(t.Rows));
            var project = new MidMarketProject { MidMarketProjectID = "g5j3m", ProjectInfoID = "g5j3pi" };
            Assert.Equal("g5可研", project.GetProjectPhase().Rows[0]["PHASENAME"]);
            DataSet all = project.GetProjectAllInfoByFormID("g5j3pi");
            // Loading by form id fills five named tables with one row each from the seeded draft,
            // phase, attribute and estimate rows.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { "taskInfo", "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" }
                .Select(n => all.Tables[n].Rows.Count));
            // The estimate row picks up MARKETPROJECTID from its draft project and PHASEID from
            // its split item.
            Assert.Equal("g5j3mp", all.Tables["estimateValue"].Rows[0]["MARKETPROJECTID"]);
            Assert.Equal("g5j3ph", all.Tables["estimateValue"].Rows[0]["PHASEID"]);

            // Manager details and the code are set on the object and only reach the table through
            // Update.
            project.UpdateProjectManagerInfo("u1", "张三");
            project.MarketProjectCode = "2024-009";
            project.Update();
            Assert.Equal("张三|2024-009", db.Query("SELECT MANAGERNAME||'|'||MARKETPROJECTCODE FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID='g5j3m'").Rows[0][0]);
            // Removing by form id clears child rows such as attributes; the draft project row
            // itself is removed by DeleteProjectInfo after it.
            project.DeleteProjectInfoByFormID();
            Assert.Equal(0, db.Query("SELECT * FROM MDM_MIDPROATTRIBUTE WHERE MIDMARKETPROJECTID='g5j3m'").Rows.Count);
            project.DeleteProjectInfo();
            Assert.Equal(0, db.Query("SELECT * FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID='g5j3m'").Rows.Count);
        }

        [Fact]
        public void MarketProjectChecksCodesPhasesAndContracts()
        {
            db.Exec(@"INSERT INTO MDM_MARKETPROJECTENTITY(MARKETPROJECTID,MARKETPROJECTCODE,MARKETPROJECTNAME,FLAG) VALUES('g5j4mp','G5-2020-001','Dam',1);
                      INSERT INTO MDM_MARKETPROJECTPHASE(MARKETPROJECTPHASEID,MARKETPROJECTID,PHASEID,PHASESTATE) VALUES('g5j4p1','g5j4mp','g5j4ph','已下达'),('g5j4p2','g5j4mp','g5j4ph2','未下达');
                      INSERT INTO EPMS_ParamProjectPhase(ParamPhaseID,PhaseName,PhaseCode) VALUES('g5j4ph','g5可研','01'),('g5j4ph2','g5初设','02');
                      INSERT INTO MCM_CONTRACTENTITY(CONTRACTID,FLAG,ISRETURN) VALUES('g5j4c',1,1);
                      INSERT INTO MCM_CONTRACTRELMAKRT(CONTRACTRELMAKRTID,CONTRACTID,PROJECTID) VALUES('g5j4r','g5j4c','g5j4mp')");
            var project = new MarketProjectEntity { MarketProjectID = "g5j4mp" };
            // The project counts as a general one because its service type equals the configured
            // general service type.
            MMConfig.Instance.GeneralServiceType = "g5总包";
            project.ServiceType = "g5总包";
            project.IniProjectType();
            Assert.True(project.IsGeneralProject);
            Assert.True(project.CheckCodeIsRepeat("G5-2020-001"));
            Assert.False(project.CheckCodeIsRepeat("G5-x"));
            // Only the phase with the first PHASESTATE text is listed, as the project name in
            // brackets followed by the phase name.
            Assert.Equal("【Dam】g5可研，", project.CheckMarketCanChangeProjType("g5j4mp"));
            Assert.True(project.CheckProjHadSignContract("g5j4mp"));
            Assert.False(project.CheckProjHadSignContract("g5none"));
            project.MarketProjectCode = "G5-2020-002";
            project.Update();
            Assert.True(project.CheckCodeIsRepeat("G5-2020-002"));
            // An id in the list that does not exist does not stop the others from being handled.
            MarketProjectEntity.DeleteMarketProject(new List<string> { "g5j4mp", "g5none" });
            // The project row stays in the table with FLAG set to 2.
            Assert.Equal(2, db.Query("SELECT FLAG FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID='g5j4mp'").Rows[0][0]);
        }

        [Fact]
        public void ProjectTypeParameterLookups()
        {
            db.Exec(@"INSERT INTO EPMS_ParamProjectType(ParamProjectTypeID,ProjectType) VALUES('g5j5pt','g5水利水电');
                      INSERT INTO EPMS_ParamProjectPhase(ParamPhaseID,PhaseName,SORT) VALUES('g5j5ph','g5规划',1);
                      INSERT INTO MCM_PARAMSPLITITEM(PARAMSPLITITEMID,SPLITITEMNAME,PHASEID,ParamProjectTypeID,FLAG) VALUES('g5j5s','设计','g5j5ph','g5j5pt',1);
                      INSERT INTO MDM_PARAMPROATTRIBUTE(PARAMPROATTRIBUTEID,PROJECTTYPEID,FLAG,SORT) VALUES('g5j5a','g5j5pt',1,1),('g5j5b','g5j5pt',2,2)");
            // The name g5水利 finds type g5水利水电, so a type whose name starts with the given text
            // counts as a match.
            Assert.Equal("g5j5pt", new ProjectType().GetProjectTypeIDByName("g5水利"));
            // No match yields the string "0", not null.
            Assert.Equal("0", new ProjectType().GetProjectTypeIDByName("g5none"));
            DataRow split = new ParamValueSplitItem().GetSplitDetailByProjectTypeID("g5j5pt").Rows[0];
            Assert.Equal("g5规划|g5j5pt", split["PHASENAME"] + "|" + split["PROJECTTYPEID"]);
            DataSet attributes = new ParamProjectAttribute().GetProjectAttributeByTypeID("g5j5pt");
            // Only the FLAG 1 attribute is returned; the FLAG 2 row is left out.
            Assert.Single(attributes.Tables["projectAttribute"].Rows);
            Assert.NotNull(attributes.Tables["attributeSource"]);
        }

        [Fact]
        public void ProductionTaskCodesAndSignState()
        {
            db.Exec(@"INSERT INTO MDM_TASKINFOFORM(TASKINFOFORMID,MARKETPROJECTID,TASKCODE,PROJECTINFOID) VALUES
                        ('g5j6t3','g5j6other','" + Y + "003-01','g5j6pi9'),('g5j6t0','g5j6other','" + Y + @"997-01','g5j6pi');
                      INSERT INTO MDM_TASKISSUEDPHASE(TASKISSUEDPHASEID,TASKINFOFORMID,PHASEID) VALUES('g5j6i','g5j6t0','ph'),('g5j6j','g5j6t3','ph')");
            var task = new TaskInfoManageForm();
            // Existing codes run up to 997, so a new market project gets 998 with suffix -01; for
            // 2024 that is 2024998-01.
            Assert.Equal(Y + "998-01", task.CreateTaskCode(false, null, "g5j6none"));
            // Asking from existing task g5j6t0 keeps its number and raises the suffix from -01 to
            // -02.
            Assert.Equal(Y + "997-02", task.CreateTaskCode(true, "g5j6t0", null));
            // A market project that already has tasks still gets the next number, 998, with suffix
            // -01.
            Assert.Equal(Y + "998-01", task.CreateTaskCode(false, null, "g5j6other"));
            // Only g5j6t0 belongs to project info g5j6pi, so only its phase row comes back.
            Assert.Single(task.GetExistsTaskInfo("g5j6pi").Tables["phaseInfo"].Rows);

            var issued = new DataTable();
            issued.Columns.Add("TASKINFOFORMID"); issued.Columns.Add("PROJECTCODE");
            issued.Rows.Add("t1", "P1"); issued.Rows.Add("t1", "P2");
            var projects = new DataTable();
            projects.Columns.Add("TASKINFOFORMID"); projects.Columns.Add("PROJECTPHASECODE"); projects.Columns.Add("CONTRACTSTATE");
            projects.Rows.Add("t1", "P1", "1"); projects.Rows.Add("t1", "P2", "0");
            var taskTable = new DataTable();
            taskTable.Columns.Add("TASKINFOFORMID"); taskTable.Columns.Add("SIGNSTATE");
            DataRow taskRow = taskTable.Rows.Add("t1", null);
            // P1 has CONTRACTSTATE 1 and P2 has 0, so the task is expected to show the
            // partly-signed text.
            task.UpdateTaskSignState(taskRow, issued, projects);
            Assert.Equal("部分已签", taskRow["SIGNSTATE"]);
        }

        [Fact]
        public void TaskStateChangeSuspendsPhaseProjects()
        {
            db.Exec(@"INSERT INTO EPMS_ProjectEntity(OrganizationID,ProductionTaskID,ProjectState) VALUES('g5j7o','g5j7t',1);
                      INSERT INTO MDM_TASKINFOFORM(TASKINFOFORMID,TASKCODE) VALUES('g5j7t','2024001-01');
                      INSERT INTO MDM_TASKSTATECHANGEDETAIL(TASKSTATECHANGEDETAILID,TASKSTATECHANGEFORMID,ORGANIZATIONID) VALUES('g5j7d','g5j7f','g5j7o')");
            var change = new TaskStateChangeForm { TaskStateChangeFormID = "g5j7f" };
            Assert.Equal("2024001-01", change.GetStateChangeDetail().Rows[0]["TASKCODE"]);
            // Sets the project state of every phase project named in the change detail, matched by
            // ORGANIZATIONID.
            change.UpdatePhaseProjStateByChangeID(3);
            Assert.Equal(3, db.Query("SELECT ProjectState FROM EPMS_ProjectEntity WHERE OrganizationID='g5j7o'").Rows[0][0]);
            change.DeleteChangeDetailByID();
            Assert.Empty(change.GetStateChangeDetail().Rows);
        }

        [Fact]
        public void NotSignedFormListsItsPhaseProjects()
        {
            db.Exec(@"INSERT INTO EPMS_ProjectEntity(OrganizationID,ProjectCode,ContractState) VALUES('g5j8o','P-01',2);
                      INSERT INTO MDM_PROJNOTSIGNDETAIL(PROJNOTSIGNDETAILID,PROJNOTSIGNFORMID,ORGANIZATIONID) VALUES('g5j8d','g5j8f','g5j8o')");
            DataRow row = new ProjectNotSignForm { ProjNotSignFormID = "g5j8f" }.GetNotSignProjInfoByFormID().Rows[0];
            // The phase project's ContractState comes back as SIGNSTATE.
            Assert.Equal("P-01|2", row["ProjectCode"] + "|" + row["SIGNSTATE"]);
        }

        [Fact]
        public void PhaseProjectsByTaskAndContract()
        {
            db.Exec(@"INSERT INTO EPMS_ProjectEntity(OrganizationID,ProductionTaskID,ProjectCode) VALUES('g5j9o','g5j9t','P-01');
                      INSERT INTO MDM_TASKINFOFORM(TASKINFOFORMID,MARKETPROJECTID,TASKCODE) VALUES('g5j9t','g5j9mp','2024001-01');
                      INSERT INTO MCM_CONTRACTRELPROJECT(CONTRACTRELPROJECTID,CONTRACTID,ORGANIZATIONID) VALUES('g5j9r','g5j9c','g5j9o');
                      INSERT INTO ProjectEntity(ProjectPhaseId,TypeID) VALUES('g5j9p1','g5j9ph'),('g5j9p2','g5j9ph')");
            var phase = new ProjectPhaseEntity();
            Assert.Equal("2024001-01", phase.GetProjInfoByTaskAndMarketProjID("g5j9mp").Rows[0]["TASKCODE"]);
            phase.UpdateProjectEntitySignState("g5j9c");
            // Phase projects linked to contract g5j9c through MCM_CONTRACTRELPROJECT get
            // CONTRACTSTATE 1.
            Assert.Equal(1, db.Query("SELECT CONTRACTSTATE FROM EPMS_ProjectEntity WHERE OrganizationID='g5j9o'").Rows[0][0]);
            // Counts ProjectEntity rows whose TypeID is the phase id: two are seeded.
            Assert.Equal(2, phase.GetProjNumByPhaseID("g5j9ph"));
            Assert.Equal("P-01", phase.GetProjectPhaseEntityByID("g5j9o").Rows[0]["ProjectCode"]);

            // An empty result for an unknown contract is used only for its columns, so NewRow can
            // build a row to fill.
            DataTable projects = phase.GetProjectEntityByContract("g5none");
            DataRow market = new MarketProjectEntity { MarketProjectID = "g5none" }.GetProjectByMarketProjectID().NewRow();
            // Fills a new row from the phase, type and user; state 1, contract state 0 and flag 1
            // are set as defaults.
            DataRow filled = phase.InsertProjectEntity(projects.NewRow(), market, new ParamProjectPhase { ParamPhaseId = "ph", PhaseName = "可研" },
                "P-02", "Dam", "g5j9t", new ProjectType { ProjectTypeName = "水利" }, new Belbeto.Organization.Standard.User { UserId = "u1" });
            Assert.Equal("可研|水利|1|0|1|u1", string.Join("|", filled["PhaseName"], filled["ProjectType"], filled["ProjectState"], filled["ContractState"], filled["Flag"], filled["CreateUserId"]));
        }

        [Fact]
        public void PublishApplicationFilesAndActivityNames()
        {
            db.Exec(@"INSERT INTO MM_Publish_ApplyForm(ApplyFormId,ProjectId,Flag) VALUES('g5j10a','g5j10p',1),('g5j10b','g5j10p',2);
                      INSERT INTO MM_Publish_ApplyFormDetail(ApplyFormDetailId,ApplyFormId,FileCode,CreateDate) VALUES('g5j10d','g5j10a','F-01',now()),('g5j10e','g5j10b','F-02',now());
                      INSERT INTO WorkflowProcessInstance(ProcessInstanceId,BusinessId) VALUES('g5j10w','g5j10a');
                      INSERT INTO ProcessActivityInstance(ActivityInstanceId,ProcessInstanceId,ActivityId,PartName,FinishDateTime)
                        VALUES('g5j10i','g5j10w','act1','张三',now()),('g5j10j','g5j10w','act1','李四',NULL)");
            DataTable files = new PublishApplyForm().GetPublishApplyDetailById("g5j10p", null, null);
            // Only the detail of the FLAG 1 application is returned, not the FLAG 2 one.
            Assert.Equal("F-01", ((DataRow)Assert.Single(files.Rows))["FileCode"]);
            DataTable activities = PublishHelper.GetProcessActivityData("g5j10a");
            // Of the two people on act1, the one with a finish time is returned.
            Assert.Equal("张三", PublishHelper.GetPeopleName("act1", activities));
            // An activity with no rows gives an empty string, not null.
            Assert.Equal("", PublishHelper.GetPeopleName("act2", activities));
        }

        [Fact]
        public void CompanyQualificationsLeaveOutDeletedOnes()
        {
            db.Exec(@"INSERT INTO MQM_CompanyQualifiedEntity(CompanyQualifiedEntityId,QualifiedGrade,FLAG) VALUES('g5j11a','g5甲级',1),('g5j11b','g5甲级',2)");
            DataTable rows = QMHelper.CreateEmptyQualifiedInfo().GetCompanyQualifiedSelectData(" AND QualifiedGrade='g5甲级'");
            // The FLAG 2 qualification is left out.
            Assert.Equal("g5j11a", ((DataRow)Assert.Single(rows.Rows))["CompanyQualifiedEntityId"]);
        }

        [Fact]
        public void MoneySplitSumsSentMoneyAndConfirmsForms()
        {
            db.Exec(@"INSERT INTO MSM_ProjectSplitEntity(ProjectSplitEntityId,Flag) VALUES('g5j12s',0);
                      INSERT INTO MSM_ProjectMoneySplitFormDetail(ApplyFormDetailId,ProjectMoneySplitFormId,ProjectSplitEntityId,ProjectId,PhaseId,PlanMoney,Flag) VALUES
                        ('g5j12a','g5j12f','x','g5j12p','ph',100,1),('g5j12b','g5j12f','x','g5j12p','ph',50,1),('g5j12c','g5j12g','g5j12s','g5j12p','ph',70,0)");
            ProjectSplitInfo split = MSMHelper.CreateEmptyQualifiedInfo();
            // The two FLAG 1 rows sum to 100 + 50 = 150; the FLAG 0 row of 70 is not counted.
            Assert.Equal(150m, ((DataRow)Assert.Single(split.GetSendMoney("g5j12p", "ph").Rows))["PlanMoney"]);
            // Updating form g5j12g returns its single detail row.
            Assert.Single(split.UpdateMoneySplitFormDetailFlag("g5j12g").Rows);
            // After the update the 70 is counted too: 150 + 70 = 220, and the linked split entity
            // gets Flag 1.
            Assert.Equal(220m, split.GetSendMoney("g5j12p", "ph").Rows[0]["PlanMoney"]);
            Assert.Equal(1, db.Query("SELECT Flag FROM MSM_ProjectSplitEntity WHERE ProjectSplitEntityId='g5j12s'").Rows[0][0]);
        }
    }
}
