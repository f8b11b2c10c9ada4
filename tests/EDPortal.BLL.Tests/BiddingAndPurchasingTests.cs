/*
 * Checks the bidding and purchasing business classes against the shared database fixture. Each
 * test seeds rows with raw SQL through db.Exec and builds a business object, mostly through an
 * MBMHelper factory. It sets the object's key property, calls its queries and updates, and then
 * checks either the returned DataTable or the tables read back with Scalar or Query. All tests
 * belong to the "db" collection, so they share one database. The G7 prefix on every seeded id
 * keeps their rows apart, and tests whose assertions count every row first empty the tables
 * involved. Forms hand their workflow data as an entry per table name, which db.PortalRows
 * resolves into rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EDPortal.BLL.MM.MBM;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>Bidding and purchasing (MBM): bid plans, documents, results, tender register, purchase applications,
    /// tender approval, purchase contracts and payments, the leading group.</summary>
    [Collection("db")]
    public class BiddingAndPurchasingTests
    {
        /// <summary>
        /// Injected by xunit from the "db" collection, so every test in the class reads and writes
        /// the same database.
        /// </summary>
        private readonly DbFixture db;
        public BiddingAndPurchasingTests(DbFixture db) { this.db = db; }

        /// <summary>
        /// Turns the first value of a query into text, so results built with SQL || concatenation
        /// (several columns joined by spaces) can be compared as one string.
        /// </summary>
        private string Scalar(string sql) => db.Scalar(sql).ToString();

        [Fact]
        public void BidPlanCountsProjectsSecuritiesAndRegistersNotices()
        {
            // Emptying these tables first matters because the plan's counts and notice list cover
            // every row present. G7MM1 ties market project G7M1 to plan G7B1, phase G7PH gets a
            // child phase, and one stored file sits under source G7R1.
            db.Exec(@"DELETE FROM MDM_MIDMARKETPROJECT; DELETE FROM MBM_BIDPLANFIXORCHANGE; DELETE FROM MBM_BIDRESULTENTITY;
                DELETE FROM FRM_BIDSECURITYLOANFORM; DELETE FROM MBM_BIDNOTICES;
                INSERT INTO MDM_MIDMARKETPROJECT(MIDMARKETPROJECTID,MARKETPROJECTID,PROJECTINFOID) VALUES('G7MM1','G7M1','G7B1');
                INSERT INTO MBM_BIDPLANFIXORCHANGE(BIDPLANFIXORCHANGEID,PROJECTINFOID,FLAG) VALUES('G7B1','G7B1',1);
                INSERT INTO ESD_PARAMPROJECTPHASE(PHASEID,PHASENAME,PARENTPHASEID,PHASECODE) VALUES('G7PH','初设',NULL,'A'),('G7PC','子','G7PH','B1');
                INSERT INTO MDM_MIDMARKETPROJECTPHASE(MIDMARKETPROJECTID,PHASEID) VALUES('G7MM1','G7PH');
                INSERT INTO PortalFileStorage(FileId,FileSourceId,FileName) VALUES('G7F1','G7R1','a.pdf')");
            BidPlanFixChange plan = MBMHelper.GetBidPlanFixChange();
            plan.BidPlanFixOrChangeId = "G7B1";
            // With PROJECTINFOID G7B1 on both the mid-market project and the plan, the plan counts
            // exactly one bidding project.
            Assert.Equal("1", plan.GetBiddingProjNum());
            // With no loan rows yet, the unreturned amount is still formatted with two decimals
            // rather than left empty.
            Assert.Equal("0.00", plan.GetBidSecurityNotBackMoney());
            // The loan reaches the plan through MARKETPROJECTID G7M1 of G7MM1, so both the count
            // and the money change after this insert.
            db.Exec("INSERT INTO FRM_BIDSECURITYLOANFORM(BIDSECURITYLOANFORMID,MARKETPROJECTID,FLAG,NOTRETURNAMOUNT,LASTMODIFYDATE) VALUES('G7L1','G7M1',1,500,'2024-01-01')");
            Assert.Equal("1", plan.GetBidSecurityNotBackNum());
            // 500 is reported as "500.00", so the money is formatted to two places.
            Assert.Equal("500.00", plan.GetBidSecurityNotBackMoney());
            Assert.Equal("G7B1", plan.GetBidPlanInfo("").Rows[0]["BIDPLANFIXORCHANGEID"]);
            Assert.Single(plan.GetProjectInfoById("G7B1").Rows);

            // ChangeBidProjState writes the given text into ISBID for the listed ids.
            // DeleteBidProj with an empty list must leave G7MM1 in place, which the next assertion
            // also proves.
            plan.ChangeBidProjState(new List<string> { "G7MM1" }, "投标");
            plan.DeleteBidProj(new List<string>());
            Assert.Equal("投标", Scalar("SELECT ISBID FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID='G7MM1'"));
            plan.MidMarketProjectID = "G7MM1";
            // The business data is keyed by MidMarketProjectID. PHASENAME comes from G7PH, the
            // parent phase linked to G7MM1 through MDM_MIDMARKETPROJECTPHASE, not from its child.
            DataRow bid = db.PortalRows(plan.GetBussinessObjectBidProjData()["MDM_MIDMARKETPROJECT"]).Rows[0];
            Assert.Equal("初设", bid["PHASENAME"]);

            plan.CreatNewFile("G7R1");
            // A second call for the same source adds no second notice, as the single-row assertion
            // below shows.
            plan.CreatNewFile("G7R1");
            DataTable notices = plan.GetBidNotice("G7R1", "");
            // The notice takes its name from FileName of the stored file.
            Assert.Equal("a.pdf", ((DataRow)Assert.Single(notices.Rows))["BIDNOTICESNAME"]);
            // Notices are removed by file id, so deleting G7F1 leaves the list for G7R1 empty.
            plan.DeleteNotices(new List<string> { "G7F1" });
            Assert.Empty(plan.GetBidNotice("G7R1", "").Rows);

            db.Exec(@"INSERT INTO EPMS_ParamBusinessPlate(ParamBusinessPlateID,BusinessPlate,BELONGPLATENAME) VALUES('G7PB','G7电力板块','G7PL');
                UPDATE MDM_MIDMARKETPROJECT SET BELONGPLATEID='G7PL' WHERE MIDMARKETPROJECTID='G7MM1'");
            // The board row for plate G7PL is named 'G7电力', the BusinessPlate text without its
            // trailing 板块.
            DataRow board = plan.GetBidProjInfo().Select("NAME='G7电力'")[0];
            // The one project counts both as bid and as still without a result, giving "1 1".
            Assert.Equal("1 1", board["BID"] + " " + board["NOTRESULT"]);
            // Save on a fresh object inserts a new plan row carrying the given MidMarketProjectId.
            new BidPlanFixChange { ProjectInfoId = "G7B1s", MidMarketProjectId = "G7MM1", Flag = 1 }.Save();
            Assert.Equal("G7MM1", Scalar("SELECT MIDMARKETPROJECTID FROM MBM_BIDPLANFIXORCHANGE WHERE PROJECTINFOID='G7B1s'"));

            // G7MM9 belongs to another PROJECTINFOID. GetProjectBybizId still returns one row, so
            // it is limited to the plan's own project.
            db.Exec(@"INSERT INTO MDM_MIDMARKETPROJECT(MIDMARKETPROJECTID,PROJECTINFOID) VALUES('G7MM9','G7B9');
                INSERT INTO MDM_PROJECTINFOFORM(PROJECTINFOID,MANAGERNAME) VALUES('G7B1','王五');
                INSERT INTO MBM_PACKAGEDETAIL(PACKAGEDETAILID,BIDPLANFIXORCHANGEID,PROJECTINFOID) VALUES('G7D1','G7B1','G7B1')");
            Assert.Single(plan.GetProjectBybizId().Rows);
            Assert.Single(plan.GetMarketProjectById("G7MM1").Rows);
            // MANAGERNAME reaches the package detail through its PROJECTINFOID G7B1 in
            // MDM_PROJECTINFOFORM.
            Assert.Equal("王五", plan.GetPackageDetailByFormID().Rows[0]["MANAGERNAME"]);
        }

        [Fact]
        public void MidBidProjectLoadsEverythingOfAPlanChange()
        {
            db.Exec(@"INSERT INTO MBM_MIDMARKETPROJECT(MIDMARKETPROJECTID,BIDPLANFIXORCHANGEID,MARKETPROJECTCODE) VALUES('G7MM2','G7B2','C1');
                INSERT INTO MBM_BIDPLANFIXORCHANGE(BIDPLANFIXORCHANGEID,FLAG) VALUES('G7B2',1);
                INSERT INTO MBM_MIDPROATTRIBUTE(MIDMARKETPROJECTID) VALUES('G7MM2');
                INSERT INTO MBM_BIDPRODUCTENTITY(BIDPRODUCTENTITYID,OLDBIDPLANFIXCHANGEID,FLAG) VALUES('G7BP2a','G7B2',1),('G7BP2b','G7B2',2)");
            DataSet ds = new MidBidProject().GetProjectAllInfoByFormID("G7B2", null);
            // Every named table exists even when nothing was seeded for it: estimateValue and
            // projectPhase come back empty rather than missing.
            Assert.Equal(new[] { 1, 1, 1, 0, 0 }, new[] { "taskInfo", "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" }
                .Select(n => ds.Tables[n].Rows.Count));
            Assert.Equal("C1", MBMHelper.CreateMidMarketProjectByID("G7MM2").MarketProjectCode);
            // An unknown id still yields an object, only with a null MidMarketProjectID.
            Assert.Null(MBMHelper.CreateMidMarketProjectByID("none").MidMarketProjectID);
            // Of the two products on G7B2 only one is returned: G7BP2a with FLAG 1, not G7BP2b
            // with FLAG 2.
            Assert.Single(new MidBidProject().HasProductByBidPlan("G7B2").Rows);
        }

        [Fact]
        public void BidProductListsProjectsQuotationsAndDeletesThem()
        {
            db.Exec(@"INSERT INTO MBM_BIDPRODUCTENTITY(BIDPRODUCTENTITYID,OLDBIDPLANFIXCHANGEID,TENDERENTITYID,FLAG) VALUES('G7BP3','G7B3','G7T3',1);
                INSERT INTO MBM_TENDERENTITY(TENDERENTITYID,MARKETPROJECTNAME,BIDCUSTOMERNAME) VALUES('G7T3','N1','业主');
                INSERT INTO MBM_BIDPROJECTENTITY(BIDPRODUCTENTITYID,TENDERENTITYID,MARKETPROJECTID,BIDPRICE) VALUES('G7BP3','G7T3','G7M3',100)");
            BidProduct product = MBMHelper.CreateBidProduct();
            product.BidProductEntityId = "G7BP3";
            // The project name comes from the tender G7T3 that the product points to.
            Assert.Equal("N1", ((DataRow)Assert.Single(product.GetBidPlanProject().Rows))["MARKETPROJECTNAME"]);
            // The price is looked up by market project and old plan id and comes back as a
            // decimal.
            Assert.Equal(100m, product.GetMarketProductInfo("G7M3", "G7B3").Rows[0]["BIDPRICE"]);
            Assert.Equal("业主", db.PortalRows(product.GetBusinessObjectData()["MBM_BIDPRODUCTENTITY"]).Rows[0]["BIDCUSTOMERNAME"]);
            // Once the product is deleted, its project list is empty.
            product.DeleteBidProduct("G7BP3");
            Assert.Empty(product.GetBidPlanProject().Rows);
        }

        [Fact]
        public void BidResultGivesTheResultAndPushesWinsToTheMarketProject()
        {
            // The result has both a CREATEDATE and a LASTMODIFYDATE. Of its two won projects
            // ('0'), only G7M4 exists in MDM_MARKETPROJECTENTITY.
            db.Exec(@"INSERT INTO MBM_BIDRESULTENTITY(BIDRESULTENTITYID,OLDBIDPLANFIXCHANGEID,FLAG,CREATEDATE,LASTMODIFYDATE) VALUES('G7R4','G7B4',1,now(),'2024-01-02');
                INSERT INTO MBM_BIDRESULTPROJECT(BIDRESULTENTITYID,MARKETPROJECTID,TENDERRESULT,GAINSUM,CONTRACTSUM,MARKETPROJECTCODE,MARKETPROJECTNAME)
                    VALUES('G7R4','G7M4','0',10,20,'C4','N4'),('G7R4','G7M4x','0',1,1,'C','N');
                INSERT INTO MDM_MARKETPROJECTENTITY(MARKETPROJECTID) VALUES('G7M4')");
            BidResult result = MBMHelper.CreateBidResult();
            result.BidResultEntityId = "G7R4";
            DataRow found = result.GetBidResultInfo("G7M4", "G7B4").Rows[0];
            // GAINSUM 10 is formatted as "10.00", while TENDERRESULT stays the raw text.
            Assert.Equal("0 10.00", found["TENDERRESULT"] + " " + found["GAINSUM"]);
            // Copies result, code and name from each result project onto its market project.
            result.UpdateTenderResult();
            DataRow market = db.Query("SELECT * FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID='G7M4'").Rows[0];
            Assert.Equal("0 C4 N4", market["TENDERRESULT"] + " " + market["MARKETPROJECTCODE"] + " " + market["MARKETPROJECTNAME"]);
            // WINDATE is taken from LASTMODIFYDATE (2024-01-02), not from CREATEDATE, which is
            // now().
            Assert.Equal(new DateTime(2024, 1, 2), market["WINDATE"]);
            // Results whose market project does not exist create no row.
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM MDM_MARKETPROJECTENTITY WHERE MARKETPROJECTID='G7M4x'"));
        }

        [Fact]
        public void TenderRegisterCountsByDepartmentAndSyncsBidSecurity()
        {
            // The table is emptied so the department statistic sees only these two tenders: one
            // won ('1') and signed for 100, one lost ('0') with no contract.
            db.Exec(@"DELETE FROM MBM_TENDERENTITY;
                INSERT INTO MBM_TENDERENTITY(TENDERENTITYID,BIDORGDEPTID,FLAG,TENDERRESULT,ISSIGNCONTRACT,CONTRACTVALUE,MARKETPROJECTID,STARTBIDDATE)
                    VALUES('G7T5a','G7D5',1,'1','1',100,'G7M5','2024-01-01'),('G7T5b','G7D5',1,'0',NULL,NULL,'G7M5','2024-02-01');
                INSERT INTO OrganizationOfficial(OrgUnitId,OrgUnitName) VALUES('G7D5','一部');
                INSERT INTO MDM_MARKETPROJECTENTITY(MARKETPROJECTID,MARKETPROJECTCODE) VALUES('G7M5','C5');
                INSERT INTO EPMS_ProjectEntity(OrganizationID,MarketProjectID) VALUES('G7O5','G7M5');
                INSERT INTO FRM_BIDSECURITYLOANFORM(BIDSECURITYLOANFORMID,PROJECTPHASEID,LOANTYPE,LOANAMOUNT,FLAG,NOTRETURNAMOUNT,MARKETPROJECTID)
                    VALUES('G7L5','G7O5','1',300,1,0,'G7M5');
                INSERT INTO FRM_BIDSECURITYREPAYDETAIL(BIDSECURITYLOANFORMID,RELBUSINESSID) VALUES('G7L5','G7RP5')");
            TenderEntity tender = MBMHelper.CreateTenderEntity();
            DataRow stat = (DataRow)Assert.Single(tender.GetTenderStatisticInfo("").Rows);
            // Traced: ALLCOUNT 2, HADWIN 1, NOTWIN 1, HASSIGNCONTRACT 1, SUMCONTRACTVALUE 100.00.
            // NOTHASRESULT is 0 because both tenders carry a result.
            Assert.Equal("2 1 1 1 100.00 0 一部", string.Join(" ", new[] { "ALLCOUNT", "HADWIN", "NOTWIN", "HASSIGNCONTRACT", "SUMCONTRACTVALUE", "NOTHASRESULT", "OrgUnitName" }.Select(c => stat[c])));
            // The filter is appended as raw SQL against alias T. Rows[0] is G7T5b, the tender with
            // the later STARTBIDDATE.
            Assert.Equal("G7T5b", tender.GetTenderEntity(" AND T.BIDORGDEPTID='G7D5'").Rows[0]["TENDERENTITYID"]);

            // The loan is reached through EPMS_ProjectEntity: organization G7O5 is the loan's
            // PROJECTPHASEID for market project G7M5, and its LOANAMOUNT 300 becomes
            // BIDSECURITYAMOUNT.
            tender.UpdateTenderBidSecurityInfo("G7M5", "C5", "1");
            // The repayment detail G7RP5 points back to loan G7L5, which marks the tender's bid
            // security as returned (1).
            tender.UpdateTenderAmountIsReturn("G7RP5");
            // A static call that sets FLAG on the listed tenders regardless of the instance.
            TenderEntity.UpdateTenderFlag(new List<string> { "G7T5a" }, 2);
            Assert.Equal("300.00 1 2", Scalar("SELECT BIDSECURITYAMOUNT || ' ' || BIDSECURITYISRETURN || ' ' || FLAG FROM MBM_TENDERENTITY WHERE TENDERENTITYID='G7T5a'"));
        }

        [Fact]
        public void PurchaseApplyNumbersFindsSuppliersAndDeletesTheFlow()
        {
            // With the table empty the first code is "0001".
            db.Exec("DELETE FROM MBM_PURCHASEAPPLYORBGFORM");
            PurchaseApply apply = MBMHelper.CreatePurchaseApply();
            apply.ApplyId = "G7A6";
            Assert.Equal("0001", apply.GetMaxCode("2024", "1"));
            // Two codes exist: 0007 with FLAG 1 and 0009 with FLAG 2.
            db.Exec(@"INSERT INTO MBM_PURCHASEAPPLYORBGFORM(APPLYID,APPLYCODE,FLAG,APPLYBIGTYPE,APPLYORBG) VALUES('G7A6','CG20240007',1,'1',0),('G7A6x','CG20240009',2,'1',0);
                INSERT INTO MBM_RECOMMENDUNIT(UINTID,APPLYID,SUPPLYID,SUPPLYTYPE) VALUES('G7U6','G7A6','G7S6',1);
                INSERT INTO CRM_SUPPLYENTITY(SUPPLYID,CONTACTER,TELEPHONE) VALUES('G7S6','张三','123');
                INSERT INTO WorkflowProcessInstance(ProcessInstanceId,BusinessId,ProcessStatus) VALUES('G7W6','G7A6',1)");
            // The next code is 0008, not 0010, so the FLAG 2 row is left out of the maximum.
            Assert.Equal("0008", apply.GetMaxCode("2024", "1"));
            // Suppliers are read for the current ApplyId and the given SUPPLYTYPE, with contact
            // details from CRM_SUPPLYENTITY.
            Assert.Equal("张三", apply.GetSupplier(1).Rows[0]["CONTACTER"]);
            db.Exec(@"INSERT INTO ESD_PROJECTPHASEENTITY(ORGANIZATIONID,MARKETPROJECTID,PROJECTCODE) VALUES('G7P6','G7M6','G7C6');
                INSERT INTO MCM_SPLITPHASEVALUE(SPLITPHASEVALUEID,ORGANIZATIONID,ITEMTYPE,ITEMVALUE) VALUES('G7V6','G7M6','合同额',30)");
            // Phase G7P6 maps to market project G7M6, whose '合同额' split value 30 is returned as
            // Value.
            Assert.Equal(30m, apply.GetProj("G7P6").Rows[0]["Value"]);
            // Marks the form FLAG 2 and its workflow instance ProcessStatus 3, checked as "2 3".
            apply.DeleteWorkFlow(new List<string> { "G7A6" });
            Assert.Equal("2 3", Scalar("SELECT F.FLAG || ' ' || W.ProcessStatus FROM MBM_PURCHASEAPPLYORBGFORM F, WorkflowProcessInstance W WHERE F.APPLYID='G7A6' AND W.BusinessId='G7A6'"));
            Assert.Single(db.PortalRows(new PurchaseApplyManage { ApplyId = "G7A6" }.GetBusinessObjData()["MBM_PURCHASEAPPLYORBGFORM"]).Rows);
        }

        [Fact]
        public void PurchaseApplyChangeCodesChangesAndCopiesUnits()
        {
            // G7A7a is the original application. G7A7b is its first change, with code BG01 and
            // PID/FID packed into EXTENDEDATTRIBUTE.
            db.Exec(@"INSERT INTO MBM_PURCHASEAPPLYORBGFORM(APPLYID,APPLYCODE,APPLYBCODE,FLAG,ISEFFECTIVE,EXTENDEDATTRIBUTE) VALUES('G7A7a','CG20247777',NULL,1,1,NULL),
                    ('G7A7b','CG20247777BG01','CG20247777BG01',1,0,'PID=G7PI;FID=G7FI');
                INSERT INTO MBM_RECOMMENDUNIT(UINTID,APPLYID,SUPPLYID,SUPPLYTYPE) VALUES('G7U7','G7A7a','G7S7',1)");
            PurchaseApplyChange change = MBMHelper.CreatePurchaseApplyChange();
            change.ApplyId = "G7A7b";
            // Passed the base code, it returns the change code already stored, BG01.
            Assert.Equal("CG20247777BG01", change.GetApplyCodeBg("CG20247777"));
            // Passed BG01, it returns the next suffix, BG02.
            Assert.Equal("CG20247777BG02", change.GetApplyCodeBg("CG20247777BG01"));
            // A code with no stored application gives an empty string.
            Assert.Equal("", change.GetApplyCodeBg("CG20248888BG01"));
            Assert.Equal("G7A7a", change.GetParentIdByCode("CG20247777"));
            DataRow info = change.GetApplyInfo(" AND APPLYID='G7A7b'", 0).Rows[0];
            // The packed EXTENDEDATTRIBUTE 'PID=G7PI;FID=G7FI' comes back split into PID and FID
            // columns.
            Assert.Equal("CG20247777BG01 G7FI G7PI", info["APPLYCODE"] + " " + info["FID"] + " " + info["PID"]);
            // Copies the recommended units of G7A7a onto the current ApplyId G7A7b, so G7A7b now
            // lists exactly the one supplier G7S7.
            change.InitUnitInfo("G7A7a");
            Assert.Equal("G7S7", ((DataRow)Assert.Single(change.GetSupplier(1).Rows))["SUPPLYID"]);
        }

        [Fact]
        public void TenderApprovalNumbersAndFindsTheLeadingGroup()
        {
            // One approval code for 2024 already exists under the same asset name, ending in 003.
            db.Exec(@"INSERT INTO MBM_TENDERAPPROVALFORM(INVISIBLEASSETID,PURCHASECODE,FLAG,INVISIBLEASSETNAME) VALUES('G7I8a','ZBPF-A2024003',1,'G7公开招标');
                INSERT INTO MBM_LEADINGGROUPMEMBERS(GROUPID,MEMBERID,ISLEADER,FLAG) VALUES('G7G8','G7U8','1',1);
                INSERT INTO MBM_PURCHASEAPPLYORBGFORM(APPLYID,PURCHASECONTENT) VALUES('G7A8','桌椅')");
            TenderAppoval approval = MBMHelper.CreateTenderAppoval();
            approval.InvisibleAssetId = "G7I8";
            // The next 2024 number is 004, three digits.
            Assert.Equal("004", approval.GetMaxCode("2024", "G7公开招标"));
            // A year with no codes starts again at 001.
            Assert.Equal("001", approval.GetMaxCode("2025", "G7公开招标"));
            // Members come back with MEMBERID exposed as USERID.
            Assert.Contains(approval.GetMember(1).Rows.Cast<DataRow>(), r => r["USERID"].ToString() == "G7U8");
            Assert.Equal("桌椅", approval.GetPurchaseContent("G7A8"));
            // Writes the reviewer data onto the row named by InvisibleAssetId, G7I8a.
            new TenderAppoval { InvisibleAssetId = "G7I8a" }.UpdateData("<u/>", "U1", "001", "张三");
            Assert.Equal("张三", Scalar("SELECT REVIEWPERSONNAME FROM MBM_TENDERAPPROVALFORM WHERE INVISIBLEASSETID='G7I8a'"));
        }

        [Fact]
        public void PurchaseContractApprovalCreatesTheContractOnce()
        {
            // The check form holds one project detail, and that detail holds one expenditure row.
            db.Exec(@"INSERT INTO MBM_PURCHASECONTRACTSPFORM(CHECKID,CONTRACTNAME,CONTRACTMONEY,CONTRACTRELATIVESID,CONTRACTRELATIVESNAME) VALUES('G7K9','合同A',1000,'G7C9','乙公司');
                INSERT INTO MBM_PROJECTDETAIL(PROJECTDETAILID,CHECKID,PROJID) VALUES('G7D9','G7K9','G7P9');
                INSERT INTO MBM_PROJECTEXPEND(PROJEXPENDID,PROJECTDETAILID,PHASEPROJNAME,PHASEPROJMONEY) VALUES('G7E9','G7D9','初设',10)");
            PurchaseContractCheck check = MBMHelper.CreatePurchaseContractCheck();
            check.CheckId = "G7K9";
            // An empty id makes a new contract. Its id is written back to the check form's
            // CONTRACTID, which the next line reads.
            check.CreatContract("", "1");
            string id = Scalar("SELECT CONTRACTID FROM MBM_PURCHASECONTRACTSPFORM WHERE CHECKID='G7K9'");
            // Name and value are copied with BASETYPE from the second argument, and FLAG and
            // ISRETURN start at 0.
            Assert.Equal("合同A 1000.00 1 0 0", Scalar("SELECT CONTRACTNAME || ' ' || CONTRACTVALUE || ' ' || BASETYPE || ' ' || FLAG || ' ' || ISRETURN FROM MCM_CONTRACTENTITY WHERE CONTRACTID='" + id + "'"));
            Assert.Equal("G7P9", Scalar("SELECT PROJID FROM MBM_CONTRACTPROJDETAIL WHERE CONTRACTID='" + id + "'"));
            // The expenditure row keeps its id G7E9 and phase name in MBM_PROJEXPEND.
            Assert.Equal("初设", Scalar("SELECT PHASEPROJNAME FROM MBM_PROJEXPEND WHERE PROJEXPENDID='G7E9'"));
            // Called again with the new id. MCM_MAINBODY then holds exactly one row, with the
            // counterparty G7C9 as 乙方.
            check.CreatContract(id, "1");
            Assert.Equal("G7C9 乙方 1", Scalar("SELECT MAX(CUSTOMERID) || ' ' || MAX(MAINBODYTYPE) || ' ' || COUNT(*) FROM MCM_MAINBODY WHERE CONTRACTID='" + id + "'"));
            // Before ISOLD is set, no old purchase id is found.
            Assert.Equal("", check.GetOldPurchaseID(id));
            db.Exec("UPDATE MBM_PURCHASECONTRACTSPFORM SET ISOLD=1 WHERE CHECKID='G7K9'; INSERT INTO MBM_CONTRACTENTITY(CONTRACTID,CONTRACTMONEY,PAYMONEY,PARENTID) VALUES('G7MC9',200,50,'" + id + "')");
            Assert.Equal("G7K9", check.GetOldPurchaseID(id));
            DataRow sub = check.GetPurchaseContractInfo(" AND A.CONTRACTID='G7MC9'").Rows[0];
            // The sub-contract has paid 50 of 200, so the paid share is 0.25. MAINCONTRACTVALUE
            // 1000.00 comes from the parent contract it points to.
            Assert.Equal("0.25 1000.00", sub["HADCHARGEPORTION"] + " " + sub["MAINCONTRACTVALUE"]);
        }

        [Fact]
        public void ContractPaymentTotalsCountsAndFollowsTheFlow()
        {
            // Two payments on G7C10 are in approval, for 100 and 200. Only G7P10a has a workflow
            // instance, and the pay form G7P10c is linked to project G7PJ10.
            db.Exec(@"DELETE FROM MBM_CONTRACTPAYMENTFORM;
                INSERT INTO MCM_CONTRACTENTITY(CONTRACTID,CONTRACTNAME,CONTRACTVALUE) VALUES('G7C10','合同B',1000);
                INSERT INTO MBM_CONTRACTPAYMENTFORM(PAYID,CONTRACTID,FLAG,THISPAYMENT,BUSINESSSTATUS,FILENUM)
                    VALUES('G7P10a','G7C10',1,100,'正在审批','0007'),('G7P10b','G7C10',1,200,'正在审批','0003');
                INSERT INTO WorkflowProcessInstance(ProcessInstanceId,BusinessId,ProcessStatus) VALUES('G7W10','G7P10a',1);
                INSERT INTO MBM_PROJECTPAYMENT(PAYPROJID,PAYID,PROJID) VALUES('G7PP10','G7P10c','G7PJ10');
                INSERT INTO OrganizationRoles(RoleId,RoleName) VALUES('G7RL10','项目设计负责人');
                INSERT INTO OrganizationUsersInRoles(UserId,RoleId,OrganizationId) VALUES('G7US10','G7RL10','G7PJ10');
                INSERT INTO OrganizationUsers(UserId,UserName) VALUES('G7US10','王五')");
            ContractPayForm pay = MBMHelper.CreateContractPay();
            pay.PayId = "G7P10c";
            DataRow info = pay.GetContractInfo("G7C10").Rows[0];
            // TOTALPAYMENT is 100 + 200 = 300.00 over TOTALPAYNUM 2 payments.
            Assert.Equal("300.00 2", info["TOTALPAYMENT"] + " " + info["TOTALPAYNUM"]);
            // The highest FILENUM is 0007, so the next one is 0008.
            Assert.Equal("0008", pay.GetMaxCode());
            DataRow stat = pay.GetContractPayStatistic(EDPortal.DAL.MM.MBM.MMEnum.PayCheckStatus.正在审批);
            // SUMMONEY is in ten thousands: 300 / 10000 = 0.03.
            Assert.Equal("2 0.03", stat["NUM"] + " " + stat["SUMMONEY"]);
            // Users holding the 项目设计负责人 role in the paid project's organization.
            Assert.Equal("王五", ((DataRow)Assert.Single(pay.GetProjDesignerInfo().Rows))["UserName"]);

            // A known step name sets BUSINESSSTATUS, so 付款 becomes 待付费.
            ContractPayForm.UpdateBusinessStatus("付款", "G7P10a");
            // An unknown step name leaves the status unchanged.
            ContractPayForm.UpdateBusinessStatus("不是环节", "G7P10b");
            // Sets FLAG 2 on the form and ProcessStatus 4 on its workflow instance.
            pay.DeleteContractPay(new List<string> { "G7P10a" });
            Assert.Equal("待付费 2 4", Scalar("SELECT F.BUSINESSSTATUS || ' ' || F.FLAG || ' ' || W.ProcessStatus FROM MBM_CONTRACTPAYMENTFORM F JOIN WorkflowProcessInstance W ON W.BusinessId=F.PAYID WHERE PAYID='G7P10a'"));
            Assert.Equal("正在审批", Scalar("SELECT BUSINESSSTATUS FROM MBM_CONTRACTPAYMENTFORM WHERE PAYID='G7P10b'"));
        }

        [Fact]
        public void PurchaseContractPaymentsInTenThousands()
        {
            // The Flag 2 row must be left out of the list.
            db.Exec(@"DELETE FROM MBM_PurchaseContractPayForm;
                INSERT INTO MBM_PurchaseContractPayForm(PurchaseContractPayFormId,PayCode,PurchaseContractName,PayMoney,Flag) VALUES('G7F11','P001','X',25000,1),('G7F11b','P002','Y',1,2)");
            PurchaseContractPay pay = MBMHelper.CreatePurchasePayRecord();
            // PayMoney is reported in ten thousands: 25000 becomes 2.5.
            Assert.Equal(2.5, ((DataRow)Assert.Single(pay.GetContractPayData().Rows))["PayMoney"]);
            pay.FormId = "G7F11";
            Assert.Single(db.PortalRows(pay.GetPayBusinessObjData()["MBM_PurchaseContractPayForm"]).Rows);
        }

        [Fact]
        public void LeadingGroupLabelsLeadersAndDeletesMembers()
        {
            // G7U12 is a leader ('1') and G7U12b an ordinary member ('0').
            db.Exec("INSERT INTO MBM_LEADINGGROUPMEMBERS(GROUPID,MEMBERID,MEMBERCODE,MEMBERNAME,ISLEADER,FLAG) VALUES('G7G12','G7U12','G7001','张三','1',1),('G7G12b','G7U12b','G7002','李四','0',1)");
            LeadingGroupMember group = MBMHelper.CreateLeadingGroupMember();
            Assert.True(group.IsHave("G7U12"));
            // The last two arguments are the labels that replace ISLEADER '1' and '0'.
            DataTable members = group.GetMember(" AND MEMBERCODE LIKE 'G7%'", 1, "组长", "成员");
            Assert.Equal("组长 成员", string.Join(" ", members.Rows.Cast<DataRow>().Select(r => r["ISLEADER"])));
            // Deleting by GROUPID G7G12 removes member G7U12.
            group.DeleteMember("G7G12");
            Assert.False(group.IsHave("G7U12"));
        }

        [Fact]
        public void FormsGiveTheirBusinessDataToTheWorkflow()
        {
            // One key row per form, so every form below should find exactly one row.
            db.Exec(@"INSERT INTO MBM_CONTRACTENTITY(CONTRACTID) VALUES('G7C13'); INSERT INTO MCM_CONTRACTENTITY(CONTRACTID) VALUES('G7C13');
                INSERT INTO MBM_InvoiceRegisterForm(InvoiceRegisterFormId) VALUES('G7V13'); INSERT INTO MBM_TenderCashApplyForm(TenderCashApplyFormId) VALUES('G7T13')");
            PurchaseContract contract = MBMHelper.CreatePurchaseContract();
            contract.ContractId = "G7C13";
            NotReturnContract notReturned = MBMHelper.CreateNotReturnContract();
            notReturned.ContractId = "G7C13";
            InvoiceRegisterInfo invoice = MBMHelper.CreateInvoiceRegisterForm();
            invoice.InvoiceRegisterFormId = "G7V13";
            TenderCashApply cash = MBMHelper.CreateTenderCashApply();
            cash.TenderCashApplyFormId = "G7T13";
            Assert.Single(db.PortalRows(contract.GetBusinessObjData()["MBM_CONTRACTENTITY"]).Rows);
            Assert.Single(db.PortalRows(notReturned.GetBusinessObjData()["MCM_CONTRACTENTITY"]).Rows);
            Assert.Single(db.PortalRows(invoice.GetBusinessObjData()["MBM_InvoiceRegisterForm"]).Rows);
            Assert.Single(db.PortalRows(cash.GetBussinessObjectData()["MBM_TenderCashApplyForm"]).Rows);
            // Without a ContractId, no row matches.
            Assert.Empty(db.PortalRows(new NotReturnContract().GetBusinessObjData()["MCM_CONTRACTENTITY"]).Rows);
        }
    }
}
