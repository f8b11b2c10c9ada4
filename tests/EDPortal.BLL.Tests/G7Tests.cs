using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EDPortal.BLL.MM.CRM;
using EDPortal.BLL.MM.MBM;
using Xunit;

namespace EDPortal.BLL.Tests
{
    /// <summary>Bidding and purchasing (MBM): bid plans, documents, results, tender register, purchase applications,
    /// tender approval, purchase contracts and payments, the leading group.</summary>
    [Collection("db")]
    public class G7Tests
    {
        private readonly DbFixture db;
        public G7Tests(DbFixture db) { this.db = db; }

        private string Scalar(string sql) => db.Query(sql).Rows[0][0].ToString();

        /// <summary>The business data the workflow engine loads runs on the portal database.</summary>
        private static DataTable Bo(Dictionary<string, string> bo, string table) =>
            AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, bo[table]).Tables[0];

        [Fact]
        public void BidPlanCountsProjectsSecuritiesAndRegistersNotices()
        {
            db.Exec(@"DELETE FROM MDM_MIDMARKETPROJECT; DELETE FROM MBM_BIDPLANFIXORCHANGE; DELETE FROM MBM_BIDRESULTENTITY;
                DELETE FROM FRM_BIDSECURITYLOANFORM; DELETE FROM MBM_BIDNOTICES;
                INSERT INTO MDM_MIDMARKETPROJECT(MIDMARKETPROJECTID,MARKETPROJECTID,PROJECTINFOID) VALUES('G7MM1','G7M1','G7B1');
                INSERT INTO MBM_BIDPLANFIXORCHANGE(BIDPLANFIXORCHANGEID,PROJECTINFOID,FLAG) VALUES('G7B1','G7B1',1);
                INSERT INTO ESD_PARAMPROJECTPHASE(PHASEID,PHASENAME,PARENTPHASEID,PHASECODE) VALUES('G7PH','初设',NULL,'A'),('G7PC','子','G7PH','B1');
                INSERT INTO MDM_MIDMARKETPROJECTPHASE(MIDMARKETPROJECTID,PHASEID) VALUES('G7MM1','G7PH');
                INSERT INTO PortalFileStorage(FileId,FileSourceId,FileName) VALUES('G7F1','G7R1','a.pdf')");
            BidPlanFixChange plan = MBMHelper.GetBidPlanFixChange();
            plan.BidPlanFixOrChangeId = "G7B1";
            Assert.Equal("1", plan.GetBiddingProjNum());
            Assert.Equal("0.00", plan.GetBidSecurityNotBackMoney());
            db.Exec("INSERT INTO FRM_BIDSECURITYLOANFORM(BIDSECURITYLOANFORMID,MARKETPROJECTID,FLAG,NOTRETURNAMOUNT,LASTMODIFYDATE) VALUES('G7L1','G7M1',1,500,'2024-01-01')");
            Assert.Equal("1", plan.GetBidSecurityNotBackNum());
            Assert.Equal("500.00", plan.GetBidSecurityNotBackMoney());
            Assert.Equal("G7B1", plan.GetBidPlanInfo("").Rows[0]["BIDPLANFIXORCHANGEID"]);

            plan.ChangeBidProjState(new List<string> { "G7MM1" }, "投标");
            plan.DeleteBidProj(new List<string>());
            Assert.Equal("投标", Scalar("SELECT ISBID FROM MDM_MIDMARKETPROJECT WHERE MIDMARKETPROJECTID='G7MM1'"));
            plan.MidMarketProjectID = "G7MM1";
            DataRow bid = Bo(plan.GetBussinessObjectBidProjData(), "MDM_MIDMARKETPROJECT").Rows[0];
            Assert.Equal("初设", bid["PHASENAME"]);

            plan.CreatNewFile("G7R1");
            plan.CreatNewFile("G7R1");
            DataTable notices = plan.GetBidNotice("G7R1", "");
            Assert.Equal("a.pdf", ((DataRow)Assert.Single(notices.Rows))["BIDNOTICESNAME"]);
            plan.DeleteNotices(new List<string> { "G7F1" });
            Assert.Empty(plan.GetBidNotice("G7R1", "").Rows);
        }

        [Fact]
        public void MidBidProjectLoadsEverythingOfAPlanChange()
        {
            db.Exec(@"INSERT INTO MBM_MIDMARKETPROJECT(MIDMARKETPROJECTID,BIDPLANFIXORCHANGEID,MARKETPROJECTCODE) VALUES('G7MM2','G7B2','C1');
                INSERT INTO MBM_BIDPLANFIXORCHANGE(BIDPLANFIXORCHANGEID,FLAG) VALUES('G7B2',1);
                INSERT INTO MBM_MIDPROATTRIBUTE(MIDMARKETPROJECTID) VALUES('G7MM2');
                INSERT INTO MBM_BIDPRODUCTENTITY(BIDPRODUCTENTITYID,OLDBIDPLANFIXCHANGEID,FLAG) VALUES('G7BP2a','G7B2',1),('G7BP2b','G7B2',2)");
            DataSet ds = new MidBidProject().GetProjectAllInfoByFormID("G7B2", null);
            Assert.Equal(new[] { 1, 1, 1, 0, 0 }, new[] { "taskInfo", "marketProjectInfo", "proAttributeInfo", "estimateValue", "projectPhase" }
                .Select(n => ds.Tables[n].Rows.Count));
            Assert.Equal("C1", MBMHelper.CreateMidMarketProjectByID("G7MM2").MarketProjectCode);
            Assert.Null(MBMHelper.CreateMidMarketProjectByID("none").MidMarketProjectID);
            Assert.Single(new MidBidProject().HasProductByBidPlan("G7B2").Rows);
        }
    }
}
