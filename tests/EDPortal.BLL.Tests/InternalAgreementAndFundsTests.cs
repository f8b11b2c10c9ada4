/*
 * Checks through the business layer against the shared database fixture that internal agreements,
 * personnel borrowing, guarantees, fund applications, receipts, serial codes and department short
 * names are read, numbered and written as expected. Each test seeds rows with plain SQL through
 * DbFixture, calls the helper or class under test, then reads the tables back to check what was
 * written. The constructor wipes the tables these tests touch before every test. The One helper
 * both asserts a single row and hands it back, so a lookup can be checked and then used.
 */
using System;
using System.Data;
using System.Linq;
using EDPortal.BLL.MM.MIM;
using EDPortal.BLL.MM.MM;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>Internal agreements, personnel borrowing, guarantees, funds, receipts.</summary>
    [Collection("db")]
    public class InternalAgreementAndFundsTests
    {
        /// <summary>
        /// Shared fixture for the "db" collection; it gives Exec, Query, Scalar, PortalRows and
        /// InTransaction against the test database.
        /// </summary>
        private readonly DbFixture db;

        /// <summary>
        /// xUnit builds a new instance for each test, so this cleanup runs before every test and
        /// each test starts from a known state.
        /// </summary>
        public InternalAgreementAndFundsTests(DbFixture db)
        {
            this.db = db;
            // Tables owned by these tests are emptied completely, while shared organization and
            // project tables lose only rows whose key starts with G8, which are the rows these
            // tests insert.
            db.Exec(@"DELETE FROM MIM_INTERNALAGREEMENTMAGFORM; DELETE FROM MIM_INTERNALAGREEMENTENTITY; DELETE FROM MIM_INTAGREEPROMAGMAP;
                      DELETE FROM MIM_INTAGREEPROMAP; DELETE FROM MIM_INTAGREECOMPENSATIONFORM; DELETE FROM MIM_INTAGREECOMPROMAP;
                      DELETE FROM MIM_PERSONBORROWORBGFORM; DELETE FROM MIM_PERSONNELBORROWDETAIL; DELETE FROM MIM_BORROWPERSONNEL;
                      DELETE FROM FM_HANDLEMARGIN; DELETE FROM FM_MONEYAPPLY; DELETE FROM FM_RECEIPTISSUED; DELETE FROM MM_PARAMDEPTSHORTHAND;
                      DELETE FROM ProjectInfo WHERE ProjectInfoID LIKE 'G8%'; DELETE FROM ProjectEntity WHERE ProjectPhaseId LIKE 'G8%';
                      DELETE FROM ContractSignPhaseValue WHERE ContractSignPhaseValueID LIKE 'G8%';
                      DELETE FROM OrganizationOfficial WHERE OrgUnitId LIKE 'G8%'; DELETE FROM OrganizationUsers WHERE UserId LIKE 'G8%';
                      DELETE FROM OrganizationRoles WHERE RoleId LIKE 'G8%'; DELETE FROM OrganizationUsersInRoles WHERE UserId LIKE 'G8%';");
        }

        /// <summary>
        /// Fails the test unless there is exactly one row; returning that row lets a single-row
        /// check feed the next assertion.
        /// </summary>
        private static DataRow One(DataTable table)
        {
            Assert.Equal(1, table.Rows.Count);
            return table.Rows[0];
        }

        /// <summary>
        /// Follows a signing form from numbering through the agreement entity and its project rows
        /// to the per-phase value query.
        /// </summary>
        [Fact]
        public void SigningFormBecomesAgreementWithPhases()
        {
            InternalAgreement ia = MIMHelper.GetInternalAgreement();
            // With no forms the next number starts at 0001.
            Assert.Equal("0001", ia.GetMaxCode("2024"));
            db.Exec(@"INSERT INTO MIM_INTERNALAGREEMENTMAGFORM (INTERNALAGREEMENTMAGID, INTERNALAGREEMENTCODE, FLAG, PROJECTNAME)
                      VALUES ('G8F1', 'NBXY20240007', 1, 'p'), ('G8F2', 'NBXY20240009', 2, 'q');
                      INSERT INTO MIM_INTAGREEPROMAGMAP (INTAGREEPROMAGMAPID, INTERNALAGREEMENTMAGID, ORGANIZATIONID, DIVISIONPROCONTVAL, REQUIREFINISHDATE)
                      VALUES ('G8M1', 'G8F1', 'G8PH1', 30000, '2024-12-31'), ('G8M2', 'G8F1', 'G8PH2', NULL, '2024-12-31');
                      INSERT INTO ProjectInfo (ProjectInfoID) VALUES ('G8P1');
                      INSERT INTO ProjectEntity (ProjectPhaseId, ProjectId, IsDesignProject) VALUES ('G8PH1', 'G8P1', 0);
                      INSERT INTO ContractSignPhaseValue VALUES ('G8V1', 20000, 'V', 'G8PH1');");
            // The forms carry NBXY20240007 with FLAG 1 and NBXY20240009 with FLAG 2; the expected
            // 0008 is 7 + 1, so the FLAG 2 form's number is not counted.
            Assert.Equal("0008", ia.GetMaxCode("2024"));

            ia.InternalAgreementMagId = "G8X";
            // G8X matches no form, so nothing may be created.
            ia.CreateInternalAgreement(1, 1, 0, 0);
            Assert.Equal(0, db.Query("SELECT * FROM MIM_INTERNALAGREEMENTENTITY").Rows.Count);

            ia.InternalAgreementMagId = "G8F1";
            // Creating from G8F1 must give one entity copying the form's project name with state 1
            // and must write the new id back onto the form.
            ia.CreateInternalAgreement(1, 1, 0, 0);
            DataTable entity = db.Query("SELECT * FROM MIM_INTERNALAGREEMENTENTITY");
            One(entity);
            Assert.Equal("p", entity.Rows[0]["projectname"]);
            Assert.Equal(1, entity.Rows[0]["agreementstate"]);
            Assert.Equal(entity.Rows[0]["internalagreementid"], db.Scalar("SELECT INTERNALAGREEMENTID FROM MIM_INTERNALAGREEMENTMAGFORM WHERE INTERNALAGREEMENTMAGID = 'G8F1'"));

            // Copies both map rows of G8F1 into MIM_INTAGREEPROMAP under the new agreement id.
            ia.CreateAgreementPro("G8F1", "NBXY20240007");
            DataTable pro = db.Query("SELECT * FROM MIM_INTAGREEPROMAP ORDER BY ORGANIZATIONID");
            Assert.Equal(2, pro.Rows.Count);
            Assert.Equal(30000m, pro.Rows[0]["divisionprocontvalnew"]);
            // A NULL division value on the form stays NULL rather than turning into zero.
            Assert.Equal(DBNull.Value, pro.Rows[1]["divisionprocontvalnew"]);
            Assert.Equal(entity.Rows[0]["internalagreementid"], pro.Rows[1]["internalagreementid"]);

            // Only G8PH1 has a ProjectEntity row under G8P1, so only that phase comes back.
            DataTable phases = ia.GetProjectData("G8P1", "G8F1", "V", null);
            One(phases);
            // The expected figures are in ten-thousands: 20000 of signed value V gives 2, and the
            // form's 30000 division value gives 3.
            Assert.Equal(2.0, Convert.ToDouble(phases.Rows[0]["TotalValue1"]));
            Assert.Equal(0.0, Convert.ToDouble(phases.Rows[0]["TotalValue2"]));
            Assert.Equal(3.0, Convert.ToDouble(phases.Rows[0]["DIVISIONPROCONTVAL"]));
        }

        [Fact]
        public void ChangeFormNumbersAndOverwritesAgreement()
        {
            db.Exec(@"INSERT INTO MIM_INTERNALAGREEMENTENTITY (INTERNALAGREEMENTID, INTERNALAGREEMENTCODE) VALUES ('G8E1', 'NBXY20240001'), ('G8E2', 'NBXY20240002BG01');
                      INSERT INTO MIM_INTERNALAGREEMENTMAGFORM (INTERNALAGREEMENTMAGID, INTERNALAGREEMENTCODE, SIGNORCHANGE) VALUES ('G8F1', 'NBXY20240001', '0');
                      INSERT INTO MIM_INTERNALAGREEMENTMAGFORM (INTERNALAGREEMENTMAGID, CHANGEAGREEMENTCODE, SIGNORCHANGE, INTERNALAGREEMENTID, ENTRUSTEDWORK)
                      VALUES ('G8F2', 'NBXY20240001BG01', '1', 'G8E1', 'new');
                      INSERT INTO MIM_INTAGREEPROMAGMAP (INTAGREEPROMAGMAPID, INTERNALAGREEMENTMAGID, ORGANIZATIONID, PROCONTVAL, DIVISIONPROCONTVAL, DESIGNNAME)
                      VALUES ('G8M1', 'G8F1', 'G8PH1', 1234567, NULL, NULL), ('G8M2', 'G8F2', 'G8PH1', NULL, 5000, 'd'), ('G8M3', 'G8F2', 'G8PH2', NULL, 7000, 'd3');
                      UPDATE MIM_INTAGREEPROMAGMAP SET DESIGNNAME = 'd2' WHERE INTAGREEPROMAGMAPID = 'G8M2';
                      INSERT INTO MIM_INTAGREEPROMAP (INTAGREEPROMAPID, INTERNALAGREEMENTID, ORGANIZATIONID) VALUES ('G8A1', 'G8E1', 'G8PH1'), ('G8A2', 'G8E1', 'G8PH2');");
            InternalAgreementBG bg = MIMHelper.GetInternalAgreementBG();
            // A base code gains BG01 as its first change code, and a code already ending BG01
            // moves on to BG02.
            Assert.Equal("NBXY20240001BG01", bg.GetAgreementDataByCode("NBXY20240001").Rows[0]["CODE"]);
            Assert.Equal("NBXY20240002BG02", bg.GetAgreementDataByCode("NBXY20240002BG01").Rows[0]["CODE"]);
            // 1234567 divided by 10000 is 123.4567, expected back rounded to 123.46.
            Assert.Equal(123.46m, bg.GetProjectDataByCode("NBXY20240001", "X", null).Rows[0]["PROCONT"]);

            // Before InternalAgreementMagId is set the business object data matches no form row.
            Assert.Empty(db.PortalRows(bg.GetBusinessObjectData()["MIM_INTERNALAGREEMENTMAGFORM"]).Rows);
            bg.InternalAgreementMagId = "G8F2";
            One(db.PortalRows(bg.GetBusinessObjectData()["MIM_INTERNALAGREEMENTMAGFORM"]));
            // Overwrites entity G8E1 with the change form's code and entrusted work, and copies
            // each change map row onto the agreement row with the same ORGANIZATIONID.
            bg.UpdateAgreement();
            DataTable entity = db.Query("SELECT * FROM MIM_INTERNALAGREEMENTENTITY WHERE INTERNALAGREEMENTID = 'G8E1'");
            Assert.Equal("NBXY20240001BG01", entity.Rows[0]["internalagreementcode"]);
            Assert.Equal("new", entity.Rows[0]["entrustedwork"]);
            DataTable pro = db.Query("SELECT DIVISIONPROCONTVALNEW || DESIGNNAMENEW FROM MIM_INTAGREEPROMAP WHERE INTERNALAGREEMENTID = 'G8E1' ORDER BY ORGANIZATIONID");
            // G8PH1 takes 5000 and the name d2 set by the earlier UPDATE; G8PH2 takes 7000 and d3.
            // Both values show two decimals.
            Assert.Equal(new object[] { "5000.00d2", "7000.00d3" }, pro.Rows.Cast<DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void CompensationInTenThousands()
        {
            db.Exec(@"INSERT INTO MIM_INTERNALAGREEMENTENTITY (INTERNALAGREEMENTID, INTERNALAGREEMENTCODE) VALUES ('G8E1', 'NBXY20240001');
                      INSERT INTO MIM_INTAGREEPROMAP (INTAGREEPROMAPID, INTERNALAGREEMENTID) VALUES ('G8A1', 'G8E1');
                      INSERT INTO MIM_INTAGREECOMPENSATIONFORM (INTAGREECOMPENSATIONID, INTERNALAGREEMENTID) VALUES ('G8C1', 'G8E1');
                      INSERT INTO MIM_INTAGREECOMPROMAP VALUES ('G8CM1', 'G8C1', 50000);");
            IntAgreeCompensation comp = MIMHelper.GetIntAgreeCompensation();
            comp.IntAgreeCompensationId = "G8C1";
            DataSet ds = comp.GetAgreeProjByCode("NBXY20240001", null);
            // The stored compensation of 50000 comes back as 5, in ten-thousands.
            Assert.Equal(5m, One(ds.Tables[0])["COMPENSATIONVAL"]);
            One(ds.Tables[1]);
            // No compensation form code exists yet, so numbering starts at 0001.
            Assert.Equal("0001", comp.GetMaxCode("2024"));

            // The state is written onto the agreement found by its code.
            comp.UpdateCompensationState(2, "NBXY20240001");
            Assert.Equal(2, db.Scalar("SELECT COMPENSATIONSTATE FROM MIM_INTERNALAGREEMENTENTITY"));
        }

        [Fact]
        public void SettlementValuesAndClearing()
        {
            db.Exec(@"INSERT INTO MIM_INTERNALAGREEMENTENTITY (INTERNALAGREEMENTID, INTERNALAGREEMENTCODE) VALUES ('G8E1', 'NBXY20240001');
                      INSERT INTO MIM_INTAGREEPROMAP (INTAGREEPROMAPID, INTERNALAGREEMENTID, PROCONTVALNEW, JUDGEACCOUNTVAL, INTAGREEJUDGEID)
                      VALUES ('G8A1', 'G8E1', 1200000, 300000, 'G8J1');");
            IntAgreeJudge judge = MIMHelper.GetIntAgreeJudge();
            judge.IntAgreeJudgeId = "G8J1";
            DataRow row = One(judge.GetProjectDataByCode("NBXY20240001", null).Tables[0]);
            // Both values are divided by 10000: 1200000 gives 120 and 300000 gives 30.
            Assert.Equal(120m, row["PROCONTVALNEW"]);
            Assert.Equal(30m, row["JUDGEACCOUNTVAL"]);
            // An unset sanction value stays DBNull instead of becoming zero.
            Assert.Equal(DBNull.Value, row["SUGGESTSANCTIONVAL"]);

            // Clears the settlement value on project rows tied to judge G8J1.
            judge.UpdateAgreementProj();
            Assert.Equal(DBNull.Value, db.Scalar("SELECT JUDGEACCOUNTVAL FROM MIM_INTAGREEPROMAP"));
        }

        [Fact]
        public void StateFlagsAndApprovers()
        {
            db.Exec(@"INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitName, OrgUnitLevel, ParentID) VALUES ('G8O2', '设计一部', 2, NULL), ('G8O3', '一室', 3, 'G8O2');
                      INSERT INTO OrganizationRoles VALUES ('G8R1', '主任');
                      INSERT INTO OrganizationUsersInRoles VALUES ('G8U1', 'G8R1', 'G8O2');
                      INSERT INTO OrganizationUsers (UserId, LoginId) VALUES ('G8U1', 'g8zhang');
                      INSERT INTO ProjectInfo (ProjectInfoID) VALUES ('G8P1');
                      INSERT INTO ProjectEntity (ProjectPhaseId, ProjectId, DesignID) VALUES ('G8PH1', 'G8P1', 'g8zhang');
                      INSERT INTO MIM_PERSONBORROWORBGFORM (PERSONBORROWORBGFORMID, PERSONBORROWCODE, PERSONBORROWBGCODE, ISENABLED)
                      VALUES ('G8B1', 'RYJY20240001', NULL, 0), ('G8B2', 'RYJY20240001', 'RYJY20240001BG01', 0);
                      INSERT INTO MIM_INTERNALAGREEMENTENTITY (INTERNALAGREEMENTID, INTERNALAGREEMENTCODE, AGREEMENTSTATE) VALUES ('G8E1', 'NBXY20240001', 0);");
            // G8O3 sits at level 3 under G8O2, so the level-2 ancestor is returned.
            DataRow dept = One(MIMHelper.GetDeptSecond("G8O3"));
            Assert.Equal("G8O2", dept["ORGUNITID"]);
            Assert.Equal("设计一部", dept["OrgUnitName"]);
            // The role is held on G8O2 while the query names G8O3, so the lookup goes up to the
            // level-2 department.
            Assert.Equal("G8U1", One(MIMHelper.GetDeptCharger("主任", "G8O3"))["UserId"]);
            // The project's DesignID holds a login id, which is turned into UserId G8U1 through
            // OrganizationUsers.
            Assert.Equal("G8U1", One(MIMHelper.GetDesignName("G8P1"))["UserId"]);

            // Both forms share the base code; only G8B2, whose change code matches, must end up
            // enabled.
            MIMHelper.UpdateApplyState(1, "RYJY20240001BG01", null);
            Assert.Equal("G8B2", db.Scalar("SELECT PERSONBORROWORBGFORMID FROM MIM_PERSONBORROWORBGFORM WHERE ISENABLED = 1"));
            MIMHelper.UpdateAgreementState(1, "NBXY20240001");
            // After its state is set to 1 the agreement is listed for state 1.
            Assert.Equal("NBXY20240001", One(MIMHelper.GetAgreementCode(1))[0]);
        }

        [Fact]
        public void BorrowingApplicationListsAndLendsPeople()
        {
            db.Exec(@"INSERT INTO MIM_PERSONBORROWORBGFORM (PERSONBORROWORBGFORMID, INTERNALAGREEMENTID, PERSONBORROWCODE, FLAG)
                      VALUES ('G8B1', 'G8E1', 'RYJY20240003', 1), ('G8B2', NULL, 'RYJY20240003BG01', 1);");
            PersonnelBorrowApply apply = MIMHelper.GetPersonnelBorrowApply();
            apply.PersonBorrowBgFormId = "G8B1";
            apply.CreatePersonnel("<users><user id='G8U1' UserCode='0001' name='张三'/></users>");
            // The second list repeats G8U1; the expected two rows and single 张三 row show that a
            // repeated user is not added again.
            apply.CreatePersonnel("<users><user id='G8U1' UserCode='0001' name='张三'/><user id='G8U2' UserCode='0002' name='李四'/></users>");
            DataTable people = apply.GetPersonnel(null);
            Assert.Equal(2, people.Rows.Count);
            Assert.Single(people.Select("BORROWUSERNAME = '张三'"));
            // Existing codes end in 0003, including its BG01 change, so the next number is 3 + 1 =
            // 0004.
            Assert.Equal("0004", apply.GetMaxCode("2024"));

            // Removes G8U2 so only G8U1 is left to lend.
            apply.DeleteSinglePersonnel(people.Select("BORROWUSERID = 'G8U2'")[0]["PERSONNELBORROWDETAILID"].ToString());
            // Turns the form's remaining detail rows into lent personnel under the form's
            // agreement G8E1.
            apply.CreateBorrowPersonnel();
            DataRow lent = One(db.Query("SELECT * FROM MIM_BORROWPERSONNEL"));
            Assert.Equal("G8U1", lent["newborrowuserid"]);
            Assert.Equal("G8E1", lent["internalagreementid"]);
        }

        [Fact]
        public void BorrowingChangeExtendsExistingPeople()
        {
            db.Exec(@"INSERT INTO MIM_INTERNALAGREEMENTENTITY (INTERNALAGREEMENTID, USERSTATE) VALUES ('G8E1', 1);
                      INSERT INTO MIM_PERSONBORROWORBGFORM (PERSONBORROWORBGFORMID, INTERNALAGREEMENTID, ISENABLED, PERSONBORROWCODE, PERSONBORROWBGCODE)
                      VALUES ('G8B2', 'G8E1', 1, 'RYJY20240001', 'RYJY20240001BG01');
                      INSERT INTO MIM_PERSONNELBORROWDETAIL (PERSONNELBORROWDETAILID, PERSONBORROWORBGFORMID, BORROWUSERID, ENDDATE) VALUES ('G8D1', 'G8B2', 'G8U1', '2025-01-01');
                      INSERT INTO MIM_BORROWPERSONNEL (BORROWPERSONNELID, INTERNALAGREEMENTID, NEWBORROWUSERID, NEWENDDATE) VALUES ('G8P1', 'G8E1', 'G8U1', '2024-06-30');");
            PersonnelBorrowBG bg = MIMHelper.GetPersonnelBorrowBG();
            Assert.Equal("RYJY20240001BG01", bg.GetApplyDataByCode("RYJY20240001").Rows[0]["CODE"]);
            Assert.Equal("RYJY20240001BG02", bg.GetApplyDataByCode("RYJY20240001BG01").Rows[0]["CODE"]);
            // The enabled form's change code comes back in the PERSONBORROWCODE column.
            Assert.Equal("RYJY20240001BG01", One(bg.GetApplyCode(1, 1))["PERSONBORROWCODE"]);

            bg.PersonBorrowBgFormId = "G8B2";
            // G8U1 is already lent under G8E1; the single resulting row shows the existing record
            // is updated, not duplicated.
            bg.CreateAllPersonnel();
            DataRow lent = One(db.Query("SELECT * FROM MIM_BORROWPERSONNEL"));
            // The end date moves from 2024-06-30 to the change detail's 2025-01-01.
            Assert.Equal(new DateTime(2025, 1, 1), lent["newenddate"]);
        }

        [Fact]
        public void GuaranteeListsAndFormData()
        {
            db.Exec(@"INSERT INTO FM_HANDLEMARGIN (HANDLEMARGINID, FLAG, GUARANTEETYPEID, GUARANTEEFORMID, EXTENDEDATTRIBUTE, APPLYDATE)
                      VALUES ('G8H1', 1, 2, 1, 'PID=p1;FID=f1', '2024-01-01');");
            HandleMarginEd ed = MMHelper.GetHandleMargionEd();
            // Type id 2 and form id 1 come back as display text, and FId is cut from the
            // EXTENDEDATTRIBUTE text PID=p1;FID=f1.
            DataRow row = One(ed.GetHandleMarginEdList(" "));
            Assert.Equal("投标保函", row["GUARANTEETYPEID"]);
            Assert.Equal("银行格式", row["GUARANTEEFORMID"]);
            Assert.Equal("f1", row["FId"]);
            One(new HandleMargin().GetHandleMarginList(""));

            string bo = ed.InitBusinessObjectData("G8H1")["FM_HANDLEMARGIN"];
            One(db.PortalRows(bo));
            // An id holding a single quote is expected to match nothing and give an empty result,
            // not an error.
            bo = MMHelper.GetHandleMargin().InitBusinessObjectData("G8H'1")["FM_HANDLEMARGIN"];
            Assert.Empty(db.PortalRows(bo).Rows);
        }

        [Fact]
        public void FundApplicationReadAndSaved()
        {
            db.Exec("INSERT INTO FM_MONEYAPPLY (MONEYAPPLYID, LISTTYPE, DEPTCODE, FLAG, APPLYMONEY) VALUES ('G8M1', 'A', 'D01', 0, 100);");
            MoneyApply apply = new MoneyApply("G8M1");
            apply.GetMoneyApplyValue();
            Assert.Equal("A", apply.ListType);
            Assert.Equal("D01", apply.DeptCode);
            One(apply.GetMoneyApplyDetail("G8M1"));
            // The helper loads the stored apply amount of 100.
            Assert.Equal(100m, MMHelper.GetMoaneyApplyByID("G8M1").ApplyMoney);
            // An unknown id gives an object whose MoneyApplyID is null rather than a null object.
            Assert.Null(MMHelper.GetMoaneyApplyByID("G8none").MoneyApplyID);

            apply.ListType = "B";
            // The save runs inside the fixture's transaction wrapper and must write the changed
            // list type.
            db.InTransaction(apply.SaveMoneyApplyInfo);
            Assert.Equal("B", db.Scalar("SELECT LISTTYPE FROM FM_MONEYAPPLY"));
        }

        [Fact]
        public void ReceiptLetters()
        {
            db.Exec(@"INSERT INTO FM_RECEIPTISSUED (RECEIPTISSUEDID, FLAG, RECEIVABLESTYPEID) VALUES ('G8R1', 0, 1), ('G8R2', 1, 2);");
            ReceiptIssued receipt = MMHelper.GetReceiptIssued();
            One(receipt.GetReceitIssuedDetail("G8R1"));
            // Of the two receipts only one is listed, and its receivables type id 1 or 2 comes
            // back as display text.
            Assert.Equal("电汇", One(receipt.GetReceiptIssuedList(""))["RECEIVABLESTYPEID"]);
        }

        [Fact]
        public void SerialCodes()
        {
            // On an empty table the first code is the prefix followed by a number padded to three
            // digits.
            Assert.Equal("SF-2024-001", MMHelper.GetSerialCode("SF-2024", "RECEIPTCODE", "FM_RECEIPTISSUED", 3));
            db.Exec("INSERT INTO FM_RECEIPTISSUED (RECEIPTISSUEDID, RECEIPTCODE) VALUES ('G8R1', 'SF-2024-003'), ('G8R2', 'SF-2024-007'), ('G8R3', 'XX-2024-009');");
            // Among SF-2024-003 and SF-2024-007 the highest is 7, so the next is 008; XX-2024-009
            // does not share the prefix and is ignored.
            Assert.Equal("SF-2024-008", MMHelper.GetSerialCode("SF-2024-", "RECEIPTCODE", "FM_RECEIPTISSUED", 3));
            // The extra condition text is appended to the lookup; with it the expected result is
            // SF-003.
            Assert.Equal("SF-003", MMHelper.GetSerialNum("SF", "RECEIPTCODE", "FM_RECEIPTISSUED", 3, " AND RECEIPTCODE LIKE 'SF%'"));
        }

        [Fact]
        public void DepartmentShortNames()
        {
            db.Exec("INSERT INTO MM_PARAMDEPTSHORTHAND VALUES ('G8O1', '1', 'SJ1'), ('G8O1', '2', 'SJ2');");
            ParamDeptShortHand shortHand = new ParamDeptShortHand();
            // A department with two types returns only the row for the type asked for.
            Assert.Equal("SJ1", One(shortHand.GetShortHandByDeptID("G8O1", "1"))["SHORTHAND"]);
            // The table was emptied in the constructor, so an empty condition returns exactly the
            // two seeded rows.
            Assert.Equal(2, shortHand.GetShortHandByCon("").Rows.Count);
        }
    }
}
