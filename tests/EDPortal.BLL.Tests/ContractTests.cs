/*
 * Integration tests for the contract, intermediate-copy, review, parameter and configuration
 * helpers, each run against a real database reached through the shared DbFixture. Each test seeds
 * rows with db.Exec and then calls the business objects. It checks the result in one of two ways:
 * through the objects' own readers, or by reading the tables back with db.Query and db.Scalar.
 * Seeded keys carry a "g6" prefix, and filters such as LIKE 'g6%' and Select on those keys pick
 * out this test's rows. Tests that change the MMConfig.Instance singleton reset or delete it
 * before they end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EDPortal.BLL.MM;
using EDPortal.BLL.MM.MCM;
using EDPortal.BLL.Sys;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>MM contracts and MM parameters.</summary>
    [Collection("db")]
    public class ContractTests
    {
        /// <summary>
        /// Fixture handed in by xUnit for the "db" collection, which gives Exec for writes, Query
        /// and Scalar for reads, and PortalRows to run a generated SQL string.
        /// </summary>
        private readonly DbFixture db;
        public ContractTests(DbFixture db) { this.db = db; }

        /// <summary>
        /// Asserts that the table has exactly one row, then returns that row, so one call both
        /// checks a lookup's row count and gives access to its values; Assert.Single fails on zero
        /// rows as well as on several.
        /// </summary>
        private static DataRow One(DataTable table)
        {
            Assert.Single(table.Rows);
            return table.Rows[0];
        }

        /// <summary>
        /// Two contracts share one type; g6C1 has two invoices (300 with status '正常', 50 with
        /// status '作废'), and g6C2 has a return flag, an undertaking department and a sign date of
        /// now().
        /// </summary>
        [Fact]
        public void ContractRecordIsListedNumberedAndSaved()
        {
            db.Exec(@"INSERT INTO MCM_PARAMCONTRACTTYPE (PARAMCONTRACTTYPEID, TYPENAME, FLAG) VALUES ('g6T1', '施工承包', 0);
                      INSERT INTO MCM_CONTRACTENTITY (CONTRACTID, CONTRACTNAME, CONTRACTCODE, PARAMCONTRACTTYPEID, CONTRACTVALUE, FLAG, BASETYPE, SIGNDATE)
                      VALUES ('g6C1', '合同A', 'XY007', 'g6T1', 100000, 1, '合同', now()), ('g6C2', '合同B', 'XY012', 'g6T1', 5, 1, '合同', now());
                      UPDATE MCM_CONTRACTENTITY SET ISRETURN = 1, UNDERTAKEDEPTID = 'g6U' WHERE CONTRACTID = 'g6C2';
                      UPDATE MCM_CONTRACTENTITY SET CENTRALISEDDEPTID = 'g6D', NOTBUILD = 1 WHERE CONTRACTID = 'g6C1';
                      INSERT INTO FM_INVOICECHARGE VALUES ('g6I1', 'g6C1', 300, '正常', 1), ('g6I2', 'g6C1', 50, '作废', 1)");
            // CreateContractByID loads the row and resolves ContractTypeName from
            // MCM_PARAMCONTRACTTYPE through PARAMCONTRACTTYPEID.
            ContractEntity contract = MCMHelper.CreateContractByID("g6C1");
            Assert.Equal("合同A", contract.ContractName);
            Assert.Equal("施工承包", contract.ContractTypeName);
            Assert.Equal(100000m, contract.ContractValue);
            Assert.Equal("g6D", contract.CentalisedDeptID);
            Assert.Equal(1, contract.IsNotBuild);
            // InitContractType has to run before IsGeneralContract is read; the assertion expects
            // it to be true for the seeded type.
            contract.InitContractType();
            Assert.True(contract.IsGeneralContract);
            // An unknown id still returns an entity, whose ContractID is null, so callers test
            // that property rather than the reference.
            Assert.Null(MCMHelper.CreateContractByID("none").ContractID);
            // The condition string is appended to the listing SQL as it stands, so it must begin
            // with " AND" and use the C alias for the contract table.
            DataRow listed = contract.GetContractByCon(" AND C.CONTRACTID='g6C1'").Rows[0];
            Assert.Equal("施工承包", listed["TYPENAME"]);
            // HADINVOICE comes out as 300, not 350: the 50 invoice with the other status is left
            // out of the total.
            Assert.Equal(300m, listed["HADINVOICE"]);
            // Codes XY007 and XY012 match "XY%", and the highest number after the prefix comes
            // back as "12"; when no code matches, as for "QQ%", the result is "00".
            Assert.Equal("12", contract.GetMaxContractCode("XY", "XY%"));
            Assert.Equal("00", contract.GetMaxContractCode("QQ", "QQ%"));
            // The per-department listing has a MONTH column, and for g6C2, signed at now(), it
            // equals the current month.
            Assert.Equal(DateTime.Now.Month, contract.GetContractByUndertakeDept().Select("UNDERTAKEDEPTID='g6U'")[0]["MONTH"]);

            contract.ContractName = "合同A2";
            contract.ContractValue = 200000;
            contract.Flag = 1;
            contract.SignDate = "2024-05-06";
            // Update writes the edited name, value and the SignDate string (parsed into a date
            // column) back to MCM_CONTRACTENTITY.
            contract.Update();
            DataRow saved = db.Query("SELECT * FROM MCM_CONTRACTENTITY WHERE CONTRACTID='g6C1'").Rows[0];
            Assert.Equal("合同A2", saved["contractname"]);
            Assert.Equal(200000m, saved["contractvalue"]);
            Assert.Equal(new DateTime(2024, 5, 6), saved["signdate"]);
            // FILESOURCEID is empty when the row is seeded, and after Update it holds a
            // 36-character value, the length of a hyphenated GUID string.
            Assert.Equal(36, saved["filesourceid"].ToString().Length);
        }

        /// <summary>
        /// The currency, change-form, file and split rows all hang off contract g6C21; the split
        /// row's two carry-forward ids point at schedule rows g6S1 and g6S2.
        /// </summary>
        [Fact]
        public void ContractRelatedDataFillTheTabs()
        {
            db.Exec(@"INSERT INTO MCM_CURRENCYDETAIL VALUES ('g6CD1', 'g6C21', 'USD');
                      INSERT INTO MCM_CONTRACTCHANGEFORM (CONTRACTCHANGEFORMID, CONTRACTID, ISOLD, FLAG) VALUES ('g6CC21', 'g6C21', 0, 1), ('g6CC22', 'g6C21', 0, 2);
                      INSERT INTO MCM_CONTRACTFILEDETAIL VALUES ('g6FD1', 'g6FS1', 'g6C21');
                      INSERT INTO EPMS_PARAMSCHEDULEBASE VALUES ('g6S1', '初设', 1), ('g6S2', '施工图', 2);
                      INSERT INTO EPMS_PROJECTENTITY (ORGANIZATIONID, MARKETPROJECTID, PHASENAME) VALUES ('g6O21', 'g6MP21', '可研');
                      INSERT INTO MCM_SPLITPHASEVALUE (SPLITPHASEVALUEID, CONTRACTID, PROJECTID, PHASENAME, ITEMTYPE, ITEMVALUE, FIRSTCARRYFORWARDID, SECCARRYFORWARDID)
                      VALUES ('g6SP21', 'g6C21', 'g6MP21', '可研', '合同额', 10, 'g6S1', 'g6S2')");
            var contract = new ContractEntity { ContractID = "g6C21" };
            DataTable currency = contract.GetContractCurrency();
            Assert.Equal("g6CD1", One(currency)["PRIMARYID"]);
            DataTable forms = contract.GetAllRelateForms();
            // Two change forms are seeded (FLAG 1 and FLAG 2), and the related-forms listing is
            // expected to return one row, labelled with the flow name shown.
            Assert.Equal("合同变更/结算管理", One(forms)["FLOWNAME"]);
            // The split detail resolves FIRSTCARRYFORWARDID and SECCARRYFORWARDID to schedule
            // names from EPMS_PARAMSCHEDULEBASE.
            DataRow split = One(contract.GetAllContractSplitDetail());
            Assert.Equal("初设", split["FIRSTCARRYFORWARDNAME"]);
            Assert.Equal("施工图", split["SECCARRYFORWARDNAME"]);

            // the page's split grid: the stored row changed, one row added, one stored row left out
            db.Exec(@"INSERT INTO MCM_SPLITPHASEVALUE (SPLITPHASEVALUEID, CONTRACTID, PROJECTID, PHASENAME, ITEMTYPE, ITEMVALUE) VALUES ('g6SP22', 'g6C21', 'g6MP21', '可研', '合同额', 20)");
            DataTable page = contract.GetAllContractSplitDetail();
            // RESPLITPHASEVALUEID is the column InitContractSplitDetail reads to tie a grid row to
            // a stored split row; rows without it count as new.
            page.Columns.Add("RESPLITPHASEVALUEID");
            DataRow kept = page.Select("SPLITPHASEVALUEID='g6SP21'")[0];
            kept["RESPLITPHASEVALUEID"] = "g6SP21";
            kept["ITEMVALUE"] = 30;
            DataRow added = page.NewRow();
            // Copying ItemArray also copies SPLITPHASEVALUEID g6SP21, so the line after it clears
            // RESPLITPHASEVALUEID to mark the copy as a new row.
            added.ItemArray = kept.ItemArray;
            added["RESPLITPHASEVALUEID"] = DBNull.Value;
            added["ITEMVALUE"] = 5;
            page.Rows.Add(added);
            // Dropping g6SP22 from the grid stands for a row removed on the page; saving has to
            // delete it from the table.
            page.Rows.Remove(page.Select("SPLITPHASEVALUEID='g6SP22'")[0]);
            // The trace runs like this: g6SP21 (linked) is updated to 30; the unlinked row is
            // inserted under a fresh 36-character id with 5; g6SP22 is absent from the grid and is
            // deleted. That leaves two stored rows.
            contract.InitContractSplitDetail(page, true);
            // Ordering by ITEMVALUE puts the new row (5) first and the kept g6SP21 row (30)
            // second, which the index-based assertions below depend on.
            DataTable stored = db.Query("SELECT SPLITPHASEVALUEID, ITEMVALUE FROM MCM_SPLITPHASEVALUE WHERE CONTRACTID='g6C21' ORDER BY ITEMVALUE");
            Assert.Equal(2, stored.Rows.Count);
            Assert.Equal(36, stored.Rows[0]["splitphasevalueid"].ToString().Length);
            Assert.Equal(5m, stored.Rows[0]["itemvalue"]);
            Assert.Equal("g6SP21", stored.Rows[1]["splitphasevalueid"]);
            Assert.Equal(30m, stored.Rows[1]["itemvalue"]);
            // GetRelFileByContractID filters by its argument, not the entity's own ContractID, so
            // an entity with id "other" still finds g6C21's one file row.
            One(new ContractEntity { ContractID = "other" }.GetRelFileByContractID("g6C21"));
        }

        /// <summary>
        /// Contract g6C3 is worth 1000, has already been paid 1000, and has a 1000 charge detail
        /// under form g6F1. Of its four payment forms, two have a last column of 1 (10 and 20) and
        /// two have 0 (30 and 40).
        /// </summary>
        [Fact]
        public void ContractMoneyKeepsChargedAndPaidTotals()
        {
            db.Exec(@"INSERT INTO MCM_CONTRACTENTITY (CONTRACTID, CONTRACTVALUE, HADPAY, FLAG) VALUES ('g6C3', 1000, 1000, 1);
                      INSERT INTO FM_CHARGECONTRACTDETAIL (CHARGECONTRACTDETAILID, CONTRACTCHARGEFORMID, CONTRACTID, CURRENTCHARGEAMOUNT) VALUES ('g6D1', 'g6F1', 'g6C3', 1000);
                      INSERT INTO MBM_CONTRACTPAYMENTFORM VALUES ('g6PAY1', 'g6C3', 10, 1), ('g6PAY2', 'g6C3', 20, 1), ('g6PAY3', 'g6C3', 30, 0), ('g6PAY4', 'g6C3', 40, 0)");
            var contract = new ContractEntity { ContractID = "g6C3" };
            // Charging through form g6F1 sets HADCHARGE to 1000; since this equals the contract
            // value of 1000, CHARGESTATE becomes '已清'.
            contract.UpdateContractChargeInfo("g6F1");
            DataRow row = db.Query("SELECT HADCHARGE, CHARGESTATE FROM MCM_CONTRACTENTITY WHERE CONTRACTID='g6C3'").Rows[0];
            Assert.Equal(1000m, row["hadcharge"]);
            Assert.Equal("已清", row["chargestate"]);

            // Raising the value to 2000 leaves 1000 charged of 2000, and the recomputed state
            // changes to '收费中'.
            db.Exec("UPDATE MCM_CONTRACTENTITY SET CONTRACTVALUE = 2000 WHERE CONTRACTID='g6C3'");
            contract.UpdateContractHadCharge("g6C3");
            Assert.Equal("收费中", db.Scalar("SELECT CHARGESTATE FROM MCM_CONTRACTENTITY WHERE CONTRACTID='g6C3'"));

            // UpdateContractHadPay adds to the stored total: 1000 already paid + 500 = 1500. The
            // same call leaves PayNum at 2, the count of the two forms with last column 1.
            contract.UpdateContractHadPay(500);
            Assert.Equal(1500m, db.Scalar("SELECT HADPAY FROM MCM_CONTRACTENTITY WHERE CONTRACTID='g6C3'"));
            Assert.Equal(2, contract.PayNum);
            // Of the two forms with 0, g6PAY3 is the one passed in and is left out, so
            // ExecingPayNum is 1 and ExecingPaySum is the remaining 40.
            contract.InitExecingPayInfo("g6PAY3");
            Assert.Equal(1, contract.ExecingPayNum);
            Assert.Equal(40m, Convert.ToDecimal(contract.ExecingPaySum));

            db.Exec("INSERT INTO FM_GUARANTEEMONEY VALUES ('g6G1', 10, 5, 3), ('g6G2', 20, 1, 3)");
            // With rows (10, 5, 3) and (20, 1, 3), the guarantee summary counts one row and sums
            // 10, so only the first row qualifies.
            DataRow guarantee = MCMHelper.GetGuaranteeMoneyInfo();
            Assert.Equal(1, guarantee["NUM"]);
            Assert.Equal(10m, guarantee["SUMVALUE"]);
        }

        /// <summary>
        /// All of the intermediate rows share FOREIGNKEYID g6K1. Splits g6MS1 (100) and g6MS2 (200)
        /// have no parent, and g6MS3 (50) is a child of g6MS1.
        /// </summary>
        [Fact]
        public void IntermediateCopyOfAContract()
        {
            db.Exec(@"INSERT INTO MCM_MIDMAINBODY (MIDMAINBODYID, FOREIGNKEYID) VALUES ('g6B1', 'g6K1');
                      INSERT INTO MCM_MIDCURRENCYDETAIL VALUES ('g6MC1', 'g6K1', 'USD');
                      INSERT INTO MCM_MIDCONTRACTRELMAKRT (CONTRACTRELMAKRTID, FOREIGNKEYID, PROJECTID, CONTRACTSIGNTEMPID) VALUES ('g6RM4', 'g6K1', 'g6MP4', 'g6ST4');
                      INSERT INTO MCM_MIDSPLITPHASEVALUE (SPLITPHASEVALUEID, FOREIGNKEYID, CONTRACTSIGNTEMPID, ITEMTYPE, ITEMVALUE, PARENTID, PARAMSPLITITEMID)
                      VALUES ('g6MS1', 'g6K1', 'g6ST4', '合同额', 100, NULL, '15'), ('g6MS2', 'g6K1', 'g6ST4', '合同额', 200, NULL, '16'), ('g6MS3', 'g6K1', 'g6ST4', '合同额', 50, 'g6MS1', '17')");
            // The empty intermediate object has no key, and every reader on it filters by
            // ForeignKeyID, so the key is set before any query.
            ContractMidChild mid = MCMHelper.CreateEmptyContractMidInfo();
            mid.ForeignKeyID = "g6K1";
            Assert.Equal("g6B1", One(mid.GetContractMainBody())["PRIMARYID"]);
            // GetSplitSum adds only the parentless rows, 100 + 200 = 300, and leaves out the 50
            // child. The result is formatted through ChangeToViewNumber, so it is compared with
            // the formatted "300".
            Assert.Equal(Belbeto.Portal.CommonHelper.ChangeToViewNumber("300"), mid.GetSplitSum("合同额"));
            Assert.Equal(300m, One(mid.GetContractRelMarket())["ITEMVALUE"]);

            // All three g6K1 split rows are rewritten under g6K2 with ITEMTYPE '结算额', which gives
            // the count of 3 checked next.
            mid.InitAccountDetailByPreEntity(mid.GetAllContractSplitDetail(), "g6K2", "合同结算");
            Assert.Equal(3, db.Scalar("SELECT COUNT(*)::int FROM MCM_MIDSPLITPHASEVALUE WHERE FOREIGNKEYID='g6K2' AND ITEMTYPE='结算额'"));
            // The filtered source is expected to be empty, and an empty source writes nothing, so
            // g6K3 ends up with no rows.
            mid.InitAccountDetailByPreEntity(mid.GetContractSplitDetailByCon(" AND ITEMTYPE='结算额' "), "g6K3", "合同结算");
            Assert.Equal(0, db.Scalar("SELECT COUNT(*)::int FROM MCM_MIDSPLITPHASEVALUE WHERE FOREIGNKEYID='g6K3'"));

            // DeleteData removes the main-body and currency rows for the object's ForeignKeyID,
            // g6K1.
            mid.DeleteData();
            Assert.Empty(mid.GetContractMainBody().Rows);
            Assert.Empty(mid.GetContractCurrency().Rows);

            db.Exec(@"INSERT INTO MCM_CONTRACTRELMAKRT VALUES ('g6RM5', 'g6C4', 'g6MP5', 'g6ST5');
                      INSERT INTO MCM_CONTRACTRELPROJECT VALUES ('g6RP5', 'g6C4', 'g6MP5', 'g6O5', 'P5', '项目5', 'g6ST5', 7);
                      INSERT INTO EPMS_PROJECTENTITY (ORGANIZATIONID, MARKETPROJECTID, PHASENAME) VALUES ('g6O5', 'g6MP5', '可研');
                      INSERT INTO MCM_SPLITPHASEVALUE (SPLITPHASEVALUEID, CONTRACTID, CONTRACTSIGNTEMPID, PROJECTID, PHASENAME, ITEMTYPE, ITEMVALUE)
                      VALUES ('g6SP5', 'g6C4', 'g6ST5', 'g6MP5', '可研', '合同额', 100)");
            var contract = new ContractEntity { ContractID = "g6C4" };
            var copy = new ContractMidChild { ForeignKeyID = "g6K5" };
            // InitMidProjectInfo copies the contract's market, project and split rows under g6K5.
            // Each copy keeps a link back to its source row (RELCONTRACTMARKETID,
            // RELCONTRACTPROJECTID, RESPLITPHASEVALUEID), and copies are grouped by
            // CONTRACTSIGNTEMPID.
            copy.InitMidProjectInfo(contract.GetAllContractRelMarket(), contract.GetAllContractRelProject(), contract.GetAllContractSplitDetail(), "合同变更");
            DataRow market = One(copy.GetContractRelMarket());
            Assert.Equal("g6RM5", market["RELCONTRACTMARKETID"]);
            Assert.Equal("g6RP5", One(copy.GetRelProjectByMarketID(market["CONTRACTSIGNTEMPID"].ToString()))["RELCONTRACTPROJECTID"]);
            DataRow split = One(copy.GetContractSplitDetail(market["CONTRACTSIGNTEMPID"].ToString()));
            // RESPLITPHASEVALUEID on the copied split holds the source id g6SP5, the same link
            // field that InitContractSplitDetail uses in the earlier test.
            Assert.Equal("g6SP5", split["RESPLITPHASEVALUEID"]);
            Assert.Equal(100m, split["ITEMVALUE"]);

            db.Exec(@"INSERT INTO MDM_MARKETPROJECTENTITY (MARKETPROJECTID, SERVICETYPE) VALUES ('g6MP6', '设计');
                      INSERT INTO MDM_PROESTIMATEVALUES (PROESTIMATEVALUESID, MARKETPROJECTID, PARAMSPLITITEMID, ItemValue) VALUES ('g6E6', 'g6MP6', 'g6I6', 88)");
            // GeneralServiceType is set on the shared singleton, and the market project's
            // SERVICETYPE is a different value.
            MMConfig.Instance.GeneralServiceType = "总包";
            var estimate = new DataTable();
            estimate.Columns.Add("ITEMTYPE");
            estimate.Columns.Add("PARAMSPLITITEMID");
            estimate.Columns.Add("ITEMVALUE", typeof(decimal));
            estimate.Rows.Add("合同额", "g6I6", 0m);
            // The estimate row with ITEMVALUE 0 and PARAMSPLITITEMID g6I6 is filled in place with
            // 88, the stored estimate for g6MP6 and that item.
            copy.AutoGetEstimateValue("g6MP6", estimate);
            Assert.Equal(88m, estimate.Rows[0]["ITEMVALUE"]);
            // Reset clears the singleton so the changed setting cannot reach later tests; the
            // assertion after it confirms the value is back to null.
            MMConfig.Instance.Reset();
            Assert.Null(MMConfig.Instance.GeneralServiceType);
        }

        /// <summary>
        /// User g6U1 sits in department g6D2 under g6D1 and holds role g6R1 in g6D1. Contract g6C7
        /// has one check form, g6CK1, whose workflow instance g6PI1 has status 1.
        /// </summary>
        [Fact]
        public void ContractReviewPicksReviewersAndVoids()
        {
            db.Exec(@"INSERT INTO OrganizationOfficial (OrgUnitId, OrgUnitCode, ParentID) VALUES ('g6D1', 'g6HQ', NULL), ('g6D2', 'g6X', 'g6D1');
                      INSERT INTO OrganizationUsers (UserId, UserName, OrganizationId) VALUES ('g6U1', '张三', 'g6D2');
                      INSERT INTO OrganizationRoles (RoleId, RoleName) VALUES ('g6R1', '部门负责人g6');
                      INSERT INTO OrganizationUsersInRoles (UserId, RoleId, OrganizationId) VALUES ('g6U1', 'g6R1', 'g6D1');
                      INSERT INTO MCM_CONTRACTENTITY (CONTRACTID, FLAG, PARAMCONTRACTTYPEID, CONTRACTTYPENAME) VALUES ('g6C7', 1, 'g6T7', '施工承包');
                      INSERT INTO MCM_CONTRACTCHECKFORM (CONTRACTCHECKFORMID, CONTRACTID, FLAG) VALUES ('g6CK1', 'g6C7', 1);
                      INSERT INTO WorkflowProcessInstance (ProcessInstanceId, BusinessId, ProcessStatus) VALUES ('g6PI1', 'g6CK1', 1)");
            var check = new ContractCheckForm { ContractID = "g6C7" };
            // GetCheckUsers returns g6U1 for department g6D1, which is the organisation attached
            // to the user's role.
            Assert.Equal("g6U1", One(check.GetCheckUsers("g6D1"))["UserId"]);
            // The department-code list and the second role argument are passed already wrapped in
            // single quotes, ready to drop into SQL IN lists. The result holds two named tables,
            // DeptUsers and RoleUsers, and each is expected to have one row.
            DataSet signers = check.GetSignUsers("'g6HQ'", "部门负责人g6", "'部门负责人g6'");
            Assert.Single(signers.Tables["DeptUsers"].Rows);
            Assert.Single(signers.Tables["RoleUsers"].Rows);

            // UpdateContractType copies PARAMCONTRACTTYPEID from the contract row onto its check
            // form.
            check.UpdateContractType();
            Assert.Equal("g6T7", db.Scalar("SELECT PARAMCONTRACTTYPEID FROM MCM_CONTRACTCHECKFORM WHERE CONTRACTCHECKFORMID='g6CK1'"));
            // Voiding one check form touches three tables: the form's CHECKSTATE becomes '废弃', the
            // contract's FLAG becomes 2, and the workflow instance's ProcessStatus becomes 5.
            check.DeleteContractCheck(new List<string> { "g6CK1" });
            Assert.Equal("废弃", db.Scalar("SELECT CHECKSTATE FROM MCM_CONTRACTCHECKFORM WHERE CONTRACTCHECKFORMID='g6CK1'"));
            Assert.Equal(2, db.Scalar("SELECT FLAG FROM MCM_CONTRACTENTITY WHERE CONTRACTID='g6C7'"));
            Assert.Equal(5, db.Scalar("SELECT ProcessStatus FROM WorkflowProcessInstance WHERE ProcessInstanceId='g6PI1'"));
        }

        /// <summary>
        /// The specialty row names organisation g6O14, whose project phase is '可研'.
        /// </summary>
        [Fact]
        public void ProjectSpecialtiesAreListed()
        {
            db.Exec(@"INSERT INTO EPMS_PROJECTSPECIALTY VALUES ('g6S14', 'g6O14', '水工');
                      INSERT INTO EPMS_PROJECTENTITY (ORGANIZATIONID, PHASENAME) VALUES ('g6O14', '可研');
                      INSERT INTO SPECIALTY VALUES ('g6SP', '建筑')");
            DataRow specialty = One(ESDHelper.GetSpecialtyByOrganizationID("g6O14"));
            // The display name is built as specialty name + "[" + phase name + "]", and
            // ProjectPhaseID carries the organisation id.
            Assert.Equal("水工[可研]", specialty["Name"]);
            Assert.Equal("g6O14", specialty["ProjectPhaseID"]);
            // DelegateDetailID is 36 characters long, a generated GUID string, since no such
            // column is seeded.
            Assert.Equal(36, specialty["DelegateDetailID"].ToString().Length);
            Assert.Single(ESDHelper.GetSpecialty().Select("TypeID='g6SP'"));
        }

        /// <summary>
        /// Two split forms are seeded for contract g6C5.
        /// </summary>
        [Fact]
        public void SplitFormCountsTheContractsSplits()
        {
            db.Exec("INSERT INTO MCM_CONTRACTSPLITFORM (CONTRACTSPLITFORMID, CONTRACTID) VALUES ('g6SF1', 'g6C5'), ('g6SF2', 'g6C5')");
            Assert.Equal(2, new ContractSplitForm { ContractID = "g6C5" }.GetSplitFlowNumByContractID());
            Assert.Equal("g6C5", MCMHelper.CreateContractSplitById("g6SF1").ContractID);
            // As with contracts, an unknown split-form id returns an object whose ContractID is
            // null, not a null reference.
            Assert.Null(MCMHelper.CreateContractSplitById("none").ContractID);
        }

        /// <summary>
        /// GetBusinessObjectData returns a map from table name to a SELECT string for the workflow
        /// engine, and db.PortalRows runs that string.
        /// </summary>
        [Fact]
        public void WorkflowFormsHandTheEngineRunnableSql()
        {
            db.Exec(@"INSERT INTO MCM_CONTRACTENTITY (CONTRACTID, CONTRACTCODE, CONTRACTVALUE) VALUES ('g6C6', 'HT-6', 1);
                      INSERT INTO MCM_CONTRACTCHANGEFORM (CONTRACTCHANGEFORMID, CONTRACTID) VALUES ('g6CC1', 'g6C6')");
            // The change-form SQL ends with the key filter, and running it returns the contract's
            // CONTRACTCODE, so it joins the contract row.
            string change = new ContractChange { ContractChangeFormID = "g6CC1" }.GetBusinessObjectData()["MCM_CONTRACTCHANGEFORM"];
            Assert.EndsWith("WHERE CONTRACTCHANGEFORMID='g6CC1'", change);
            Assert.Equal("HT-6", One(db.PortalRows(change))["CONTRACTCODE"]);
            db.Exec("INSERT INTO MCM_GRIDCONACCONTFORM (GRIDCONTRACTACCONTID, CONTRACTID) VALUES ('g6GA1', 'g6C6')");
            GridContractAccount account = MCMHelper.CreateContractAccountById("g6GA1");
            Assert.Equal("g6GA1", account.GridContractAccountID);
            Assert.Equal("g6C6", account.ContractID);
            // The quote in the id is doubled ("g6'X" becomes 'g6''X') before it goes into the SQL
            // literal.
            Assert.Contains("'g6''X'", new ContractInvoice { InvoiceApplyFormId = "g6'X" }.GetBusinessObjectData()["MCM_InvoiceApplyForm"]);

            // every business-object SQL of the group runs on the schema
            var sqls = new List<Dictionary<string, string>>
            {
                new ContractEntity().GetBusinessObjectData(), new ContractSplitForm().GetBusinessObjectData(),
                new ContractStateManageForm().GetBusinessObjectData(), new ContractSuspend().GetBusinessObjectData(),
                new GridContractAccount().GetBusinessObjectData(), new ContractEndForm().GetBusinessObjectData(),
                new ContractInvoice().GetBusinessObjectData(), new ParamContractType().GetBusinessObjectData(),
                new ParamCurrency().GetBusinessObjectData(), new ParamContractReview().GetBusinessObjectData(),
                new ParamSplitBase().GetBusinessObjectData(), new ParamCarryforward().GetBusinessObjectData(),
                new ParamGeneralContractSplit().GetBusinessObjectData(), new MMParam().InitBusinessObjectData(null),
                new MMParam().InitBusinessObjectExpendData(null), MMParam.InitBusinessExpendData(null), MMParam.InitBusinessData(null),
                new TaskConChangeForm().GetBusinessObjectData(), new ProjectDevelopCheckForm().GetBusinessObjectData(),
                new PortalActivityAttachACL().GetBusinessObjectData(), MarketInfo.InitBusinessObjectData(null),
            };
            // None of these objects has a key set, and every SQL string in every map still has to
            // execute against the schema and return no rows.
            foreach (var bo in sqls)
                foreach (var sql in bo.Values)
                    Assert.Empty(db.PortalRows(sql).Rows);
        }

        /// <summary>
        /// The seed holds one currency, two contract types with FLAG 0 and 2 under one base type,
        /// and two review parameters that differ in their third column (1 and 0).
        /// </summary>
        [Fact]
        public void ContractParametersAreLookedUp()
        {
            db.Exec(@"INSERT INTO MCM_PARAMCURRENCY VALUES ('g6RMB', '人民币g6', 1);
                      INSERT INTO MCM_PARAMCONTRACTTYPE (PARAMCONTRACTTYPEID, TYPENAME, BASETYPE, FLAG) VALUES ('g6T81', 'A', 'g6合同', 0), ('g6T82', 'B', 'g6合同', 2);
                      INSERT INTO MCM_PARAMCONTRACTREVIEW VALUES ('g6R1', '技术', 1, 0, 1), ('g6R2', '经济', 0, 0, 1)");
            Assert.Equal("g6RMB", ParamCurrency.GetCurrencyIDByName("人民币g6")["CURRENCYID"]);
            // GetCurrencyIDByName returns a single DataRow, or null when no currency has that
            // name.
            Assert.Null(ParamCurrency.GetCurrencyIDByName("none"));
            // Only g6T81 (FLAG 0) comes back for the base type; g6T82 (FLAG 2) is left out.
            Assert.Equal("g6T81", One(new ParamContractType().GetContractTypeByBaseType("g6合同"))["PARAMCONTRACTTYPEID"]);
            // Passing true returns only g6R1, the row whose third column is 1.
            Assert.Equal("g6R1", One(new ParamContractReview().GetParamReviewByDifType(true))["PARAMCONTRACTREVIEWID"]);
        }

        /// <summary>
        /// Split template g6B10 has two children: g6B11, and g6B12 with ISCOMPLETEITEM 1. Two
        /// carry-forward rows point at g6B10, with FLAG 0 and 2.
        /// </summary>
        [Fact]
        public void SplitTemplatesAreLookedUp()
        {
            db.Exec(@"INSERT INTO MCM_PARAMSPLITBASE (PARAMSPLITBASEID, PARAMSPLITBASENAME, PARENTID, LEVELID, ISCOMPLETEITEM, FLAG)
                      VALUES ('g6B10', '可研g6', NULL, 1, NULL, 0), ('g6B11', '设计', 'g6B10', 2, NULL, 0), ('g6B12', '完成', 'g6B10', 2, 1, 0);
                      INSERT INTO EPMS_PARAMSCHEDULEBASE VALUES ('g6S91', '初设g6', 1);
                      INSERT INTO MCM_PARAMCARRYFORWARD VALUES ('g6CF1', 'x', 'g6B10', 'g6S91', 0, 1), ('g6CF2', 'y', 'g6B10', 'g6S91', 2, 2)");
            // Looking up by parent name gives one row, whose PHASENAME is the parent's name.
            DataRow detail = One(new ParamSplitBase().GetSplitDetailByParentName("可研g6", false));
            Assert.Equal("可研g6", detail["PHASENAME"]);
            // With true, only g6B12, the child whose ISCOMPLETEITEM is 1, is returned for parent
            // g6B10.
            Assert.Equal("g6B12", One(new ParamSplitBase().GetSplitDetailByParentID("g6B10", true))["PARAMSPLITBASEID"]);
            Assert.Equal("初设g6", One(new ParamCarryforward().GetCarryForward("g6B10"))["ScheduleBaseName"]);
            db.Exec("INSERT INTO MCM_PARAMSPLITITEM (PARAMSPLITITEMID, FLAG) VALUES ('g6I1', 0), ('g6I2', 0), ('g6I3', 0)");
            // Only the listed ids, g6I1 and g6I2, get FLAG 2; g6I3 keeps 0, so the count is 2 of
            // 3.
            MCMHelper.UpdateParamSplitItemFlag(new List<string> { "g6I1", "g6I2" }, 2);
            Assert.Equal(2, db.Scalar("SELECT COUNT(*)::int FROM MCM_PARAMSPLITITEM WHERE PARAMSPLITITEMID LIKE 'g6I%' AND FLAG = 2"));
        }

        /// <summary>
        /// Two parameter names share one name and differ by id. Of g6P1's two details, g6PD1 has 1
        /// in its fourth column and g6PD2 has 0.
        /// </summary>
        [Fact]
        public void GenericParametersAndCities()
        {
            db.Exec(@"INSERT INTO MM_PARAMNAME VALUES ('g6P1', '项目类型g6', 1, 1), ('g6P2', '项目类型g6', 1, 2);
                      INSERT INTO MM_PARAMDETAIL VALUES ('g6PD1', 'g6P1', 'a', 1, 1), ('g6PD2', 'g6P1', 'b', 0, 2);
                      INSERT INTO MM_CITYENTITY VALUES ('g6110100', '北京市', '1', '2', 'g6110000')");
            // GetCheckNum is given id g6P1 and the shared name, and returns 1.
            Assert.Equal(1, MMParam.GetCheckNum("g6P1", "项目类型g6"));
            // GetParam by name returns only g6PD1, not g6PD2.
            Assert.Equal("g6PD1", One(MMParam.GetParam("项目类型g6"))["PARAMDETAILID"]);
            // The table, key column and id are all passed in; the row's FLAG becomes 0.
            MMParam.SetParamViewById("MM_PARAMNAME", "PARAMNAMEID", "g6P2");
            Assert.Equal(0, db.Scalar("SELECT FLAG FROM MM_PARAMNAME WHERE PARAMNAMEID='g6P2'"));
            One(MMParam.GetInfoByTableName("MM_PARAMNAME", " AND PARAMNAMEID LIKE 'g6%'"));
            Assert.Equal("北京市", One(new CityEntity().GetCityByParentID("g6110000"))["NAME"]);

            var root = new System.Web.UI.WebControls.TreeNode();
            // CreateTreeByNode adds one child node per parameter name, with the id as Value and
            // the name as Text.
            MMParam.CreateTreeByNode(root);
            Assert.Contains(root.ChildNodes.Cast<System.Web.UI.WebControls.TreeNode>(), n => n.Value == "g6P1" && n.Text == "项目类型g6");
            var boxes = new System.Web.UI.WebControls.CheckBoxList();
            boxes.Items.Add(new System.Web.UI.WebControls.ListItem("甲", "a"));
            boxes.Items.Add(new System.Web.UI.WebControls.ListItem("乙", "b"));
            var ids = new System.Web.UI.HtmlControls.HtmlInputHidden { Value = "b;z" };
            // The hidden field holds ';'-separated values. "b" selects the second box, "a" is not
            // listed so the first stays clear, and "z" matches no item and is skipped.
            MMParam.LoadCheckBoxList(ids, boxes);
            Assert.False(boxes.Items[0].Selected);
            Assert.True(boxes.Items[1].Selected);
            var names = new System.Web.UI.HtmlControls.HtmlInputHidden();
            // Saving writes each selected value and text followed by ';', so one selected box
            // gives "b;" and "乙;".
            MMParam.SaveCheckBoxList(ids, names, boxes);
            Assert.Equal("b;", ids.Value);
            Assert.Equal("乙;", names.Value);
        }

        /// <summary>
        /// Detail g6TD1 changes the customer of task g6TK1. Detail g6TD2 changes the manager and
        /// customer of contract g6C11, which is linked to market project g6MP11 and main body
        /// g6MB11.
        /// </summary>
        [Fact]
        public void OwnerAndCustomerChangesReachTasksAndContracts()
        {
            db.Exec(@"INSERT INTO MM_TASKCONCHANGEDETAIL (TASKCONCHANGEDETAILID, TASKCONCHANGEFORMID, RELPRIMARYID, CHANGEDCUSTOMERID, CHANGEDCUSTOMERNAME, CHANGEDMANAGERID, CHANGEDMANAGERNAME, ORGCUSTOMERID, CHANGEDCONTACTNAME)
                      VALUES ('g6TD1', 'g6TC1', 'g6TK1', 'g6CU2', '乙', 'g6M2', '李四', NULL, NULL), ('g6TD2', 'g6TC2', 'g6C11', 'g6CU2', '乙', 'g6M2', '李四', 'g6CU1', '王五');
                      INSERT INTO MDM_TASKINFOFORM (TASKINFOFORMID, TASKNAME, CUSTOMERID, MARKETPROJECTID) VALUES ('g6TK1', '任务', 'g6CU1', 'g6MP11');
                      INSERT INTO MDM_MARKETPROJECTENTITY (MARKETPROJECTID, MANAGERID) VALUES ('g6MP11', 'g6M1');
                      INSERT INTO MCM_CONTRACTENTITY (CONTRACTID, UNDERTAKEUSERID) VALUES ('g6C11', 'g6M1');
                      INSERT INTO MCM_CONTRACTRELMAKRT VALUES ('g6RM11', 'g6C11', 'g6MP11', NULL);
                      INSERT INTO MCM_MAINBODY (MAINBODYID, CONTRACTID, CUSTOMERID) VALUES ('g6MB11', 'g6C11', 'g6CU1');
                      INSERT INTO CRM_CUSTOMERENTITY (CUSTOMERID, CUSTOMERCODE) VALUES ('g6CU2', 'K2')");
            var task = new TaskConChangeForm { TaskConChangeFormID = "g6TC1" };
            Assert.Equal("任务", One(task.GetTaskChangeDetailByID())["TASKNAME"]);
            // The task's CUSTOMERID moves from g6CU1 to g6CU2, and the detail row gets an
            // UPDATETIME stamp, which was empty when seeded.
            task.UpdateTaskCustomerInfo();
            Assert.Equal("g6CU2", db.Scalar("SELECT CUSTOMERID FROM MDM_TASKINFOFORM WHERE TASKINFOFORMID='g6TK1'"));
            Assert.NotEqual(DBNull.Value, db.Scalar("SELECT UPDATETIME FROM MM_TASKCONCHANGEDETAIL WHERE TASKCONCHANGEDETAILID='g6TD1'"));

            var contract = new TaskConChangeForm { TaskConChangeFormID = "g6TC2" };
            // The manager update writes g6M2 to both the contract's UNDERTAKEUSERID and the linked
            // market project's MANAGERID.
            contract.UpdateContractManagerInfo();
            contract.UpdateContractCustomerInfo();
            Assert.Equal("g6M2", db.Scalar("SELECT UNDERTAKEUSERID FROM MCM_CONTRACTENTITY WHERE CONTRACTID='g6C11'"));
            Assert.Equal("g6M2", db.Scalar("SELECT MANAGERID FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID='g6MP11'"));
            DataRow body = db.Query("SELECT * FROM MCM_MAINBODY WHERE MAINBODYID='g6MB11'").Rows[0];
            // The main body takes its code from the CRM row of the changed customer (K2) and its
            // contact name from the detail's CHANGEDCONTACTNAME.
            Assert.Equal("K2", body["mainbodycode"]);
            Assert.Equal("王五", body["contactname"]);
        }

        /// <summary>
        /// A bidder detail links form g6PD12 to customer g6CU12, whose customer type is read
        /// through a join.
        /// </summary>
        [Fact]
        public void DevelopmentReviewListsBidders()
        {
            db.Exec(@"INSERT INTO MDM_TENDERCORPDETAIL VALUES ('g6TD12', 'g6PD12', 'g6CU12');
                      INSERT INTO CRM_CUSTOMERENTITY (CUSTOMERID, CUSTOMERTYPE) VALUES ('g6CU12', '国企')");
            var form = new ProjectDevelopCheckForm { ProjectDevelopFormID = "g6PD12" };
            Assert.Equal("国企", One(form.GetTenderCorpInfoByFormID())["CUSTOMERTYPE"]);
            // Deleting by detail id removes the only bidder, so the next listing is empty.
            form.DeleteTenderCorpByDetailID("g6TD12");
            Assert.Empty(form.GetTenderCorpInfoByFormID().Rows);
            db.Exec("INSERT INTO MDM_PROJECTDEVELOPJOINCOMPANY VALUES ('g6JC1', 'g6PD12', now())");
            Assert.Single(MMNewHelper.GetJoinCompanyBySourceId("g6PD12").Rows);
        }

        /// <summary>
        /// The first two expected strings show the pattern: "1234.5" ends with '整', a negative
        /// amount starts with '负', and "-20.05" writes an empty jiao place as '零' before the fen.
        /// </summary>
        [Fact]
        public void MoneyInWordsAndSerialCodes()
        {
            Assert.Equal("壹仟贰佰叁拾肆圆伍角整", MMNewHelper.MoneyToUpper("1234.5"));
            Assert.Equal("负贰拾圆零伍分", MMNewHelper.MoneyToUpper("-20.05"));
            Assert.Equal("零圆整", MMNewHelper.MoneyToUpper("0"));
            db.Exec("INSERT INTO MCM_CONTRACTENTITY (CONTRACTID, CONTRACTCODE) VALUES ('g6C13', 'XN-007'), ('g6C14', 'XN-0AB')");
            // Of XN-007 and XN-0AB, only the numeric suffix counts; the next number is 8, padded
            // to width 3, giving XN-008.
            Assert.Equal("XN-008", MMNewHelper.GetSerialCode("XN", "ContractCode", "MCM_CONTRACTENTITY", 3));
            // With no "QZ" code present, numbering starts at 1, giving QZ-001.
            Assert.Equal("QZ-001", MMNewHelper.GetSerialCode("QZ", "ContractCode", "MCM_CONTRACTENTITY", 3));

            db.Exec(@"INSERT INTO PortalParamItem VALUES ('g6币种', 'USD', '美元', 2), ('g6币种', 'RMB', '人民币', 1);
                      INSERT INTO PortalFileStorage (FileId, FileSourceId, FileSourceFlag) VALUES ('g6FL1', 'g6SRC', '合同'), ('g6FL2', 'g6SRC', '其他')");
            var list = new System.Web.UI.WebControls.DropDownList();
            MMNewHelper.InitPortalParam(list, "g6币种");
            // The list starts with an item whose value is empty, followed by the parameters
            // ordered by their last column: RMB (1), then USD (2).
            Assert.Equal(new[] { "", "RMB", "USD" }, list.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Value));
            Assert.Equal("g6FL1", One(MMNewHelper.GetFileInfoBySourceId("g6SRC", "合同"))["FileId"]);
            // A flag narrows the files to that FileSourceFlag, while an empty flag returns both
            // files of the source.
            Assert.Equal(2, MMNewHelper.GetFileInfoBySourceId("g6SRC", "").Rows.Count);
        }

        /// <summary>
        /// One ACL row is seeded for form g6F15, together with a matching workflow form definition.
        /// </summary>
        [Fact]
        public void AttachmentRightsAreReadPerForm()
        {
            db.Exec(@"INSERT INTO PortalActivityAttachACL (PORTALACTIVITYATTACHACLID, FORMID, ACTIVITYID) VALUES ('g6A1', 'g6F15', 'ACT1');
                      INSERT INTO WorkflowFormDefinition (FormID, FormName) VALUES ('g6F15', '表单')");
            // The lookup returns typed PortalActivityAttachACL objects, not a DataTable.
            PortalActivityAttachACL acl = Assert.Single(PortalActivityAttachACL.GetAttachActivityAclByFormID("g6F15"));
            Assert.Equal("ACT1", acl.ActivityId);
        }

        [Fact]
        public void MarketInfoAndCustomerTypes()
        {
            // The SQL is compared as an exact string, including the double spaces, the
            // MARKERINFOID column name and the doubled quote.
            Assert.Equal("SELECT *  FROM MDM_MARKETINFO  WHERE MARKERINFOID = 'M''1'", MarketInfo.InitBusinessObjectData("M'1")["MDM_MARKETINFO"]);
            db.Exec("INSERT INTO CRM_PARAMCUSTOMERTYPE VALUES ('g6CT1', '民企', 1, 2), ('g6CT2', '国企', 1, 1), ('g6CT3', '外企', 0, 0)");
            DataTable types = new ParamCustomerType().GetAllCustomerType();
            // Of the three types, the one with 0 in the third column is dropped. The other two are
            // ordered by the last column, so g6CT2 (1) comes before g6CT1 (2).
            Assert.Equal(2, types.Rows.Count);
            Assert.Equal("g6CT2", types.Rows[0]["PARAMCUSTOMERTYPEID"]);
        }

        /// <summary>
        /// Values set on MMConfig.Instance are saved, then read back through the same singleton.
        /// </summary>
        [Fact]
        public void MarketingConfigurationIsStoredAndBuiltBack()
        {
            MMConfig.Instance.BidName = "投标g6";
            MMConfig.Instance.ContractAccesDept = new List<string> { "D1" };
            MMConfig.Instance.Save();
            Assert.Equal("投标g6", MMConfig.Instance.BidName);
            Assert.Equal("D1", Assert.Single(MMConfig.Instance.ContractAccesDept));
            // Delete removes the stored configuration and clears the instance, which also keeps
            // this configuration out of later tests.
            MMConfig.Instance.Delete();
            Assert.Null(MMConfig.Instance.BidName);
        }

        [Fact]
        public void DalOfAModuleNotBuiltIsRefusedByName()
        {
            // Asking for a DAL type for a class that has none throws, and the message names the
            // EDPortal.DALSql assembly.
            Exception missing = Assert.ThrowsAny<Exception>(() => DALFactory.GetDALType<ContractTests>());
            Assert.Contains("EDPortal.DALSql", missing.Message);
        }
    }
}
