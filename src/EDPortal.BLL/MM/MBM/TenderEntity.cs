/*
 * Data access for tender registration rows in MBM_TENDERENTITY. It covers a filtered list and
 * per-department statistics built from caller-supplied SQL fragments, lookups through bid plans,
 * product entities or result entities, and updates. The updates copy bid security loan totals or
 * the returned state from the FRM_BIDSECURITY tables onto tender rows or middle market-project
 * rows. Parameterised statements hand their parameter names to FormatSql in placeholder order.
 * They bind values either with AddInParameter on a command or through an anonymous object whose
 * property names match those names, passed to PortalDataBase.Execute. Only FLAG=1 rows appear in
 * the list and statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using static AppConfig;
using Belbeto.SqlDialect;
using Belbeto.Framework;

namespace EDPortal.BLL.MM.MBM
{
    [TableAttribute("MBM_TENDERENTITY")]
    public class TenderEntity:BaseEntity,IBizObj
    {
        [KeyAttribute]
        public string TenderEntityID { get; set; }

        public string ProjectTypeID { get; set; }
        /// <summary>
        /// 获取投标登记列表
        /// </summary>
        public DataTable GetTenderEntity(string condition)
        {

            // Tenders are joined to their project type and business plate names; the left joins
            // keep tenders that have neither, with those names null.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(@"SELECT T.*,PTYPE.ProjectType PROJECTTYPENAME,P.BusinessPlate BELONGPLATENAME FROM MBM_TENDERENTITY T
                                                          LEFT JOIN  EPMS_ParamProjectType PTYPE ON T.PROJECTTYPEID=PTYPE.ParamProjectTypeID
                                                          LEFT JOIN EPMS_ParamBusinessPlate P ON T.BELONGPLATEID=P.ParamBusinessPlateID
                                                          WHERE T.FLAG=1");
            // The condition is appended verbatim right after FLAG=1 with no separator, so it has
            // to start with a space and its own AND; null or empty keeps only the FLAG filter.
            if (!string.IsNullOrEmpty(condition))
                sb.Append(condition);
            // Newest start-of-bid date first.
            sb.Append(" ORDER BY STARTBIDDATE DESC");

            return PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sb.ToString()).Tables[0];
        }

        public DataTable GetTenderStatisticInfo(string condition)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The same condition is put into all five CTEs, so it must start with AND and may only
            // use columns of MBM_TENDERENTITY under alias T. TRESULT is joined twice: result '1'
            // gives HADWIN, result '0' gives NOTWIN. NOTHASRESULT is the total minus both, with
            // missing counts as 0. Example: a department with 10 tenders, 4 won and 3 lost gives
            // 3, and tenders with any other result value land there too. Other counts stay NULL
            // for departments without matching rows.
            sb.AppendFormat(@"WITH TRESULT AS(
                                    SELECT BIDORGDEPTID,TENDERRESULT,COUNT(1) AS NUM FROM MBM_TENDERENTITY T
                                    WHERE FLAG=1 AND BIDORGDEPTID IS NOT NULL {0}
                                    GROUP BY BIDORGDEPTID,TENDERRESULT)

                                    ,TCONTRACTSIGN AS(
                                    SELECT BIDORGDEPTID,COUNT(1) AS NUM,SUM(ISNULL(CONTRACTVALUE,0)) SUMCONTRACTVALUE FROM MBM_TENDERENTITY T
                                    WHERE ISSIGNCONTRACT='1' AND FLAG=1 AND BIDORGDEPTID IS NOT NULL  {0}
                                    GROUP BY BIDORGDEPTID,ISSIGNCONTRACT)

                                    ,TMARKETSECURITYAMOUNT AS(
                                    SELECT BIDORGDEPTID,COUNT(1) AS NUM FROM MBM_TENDERENTITY T
                                    WHERE BIDSECURITYISRETURN='1' AND FLAG=1 AND BIDORGDEPTID IS NOT NULL {0}
                                    GROUP BY BIDORGDEPTID)

                                    ,TBIDINFO AS(
                                    SELECT BIDORGDEPTID,SUM(ISNULL(BIDSECURITYAMOUNT,1)) AS SUMBIDSECURITY FROM MBM_TENDERENTITY T
                                    WHERE FLAG=1 AND BIDORGDEPTID IS NOT NULL {0}
                                    GROUP BY BIDORGDEPTID)

                                    ,TENDERENTITY AS (
                                    SELECT BIDORGDEPTID,COUNT(1) AS ALLCOUNT,FLAG FROM MBM_TENDERENTITY T
                                    WHERE FLAG=1 AND BIDORGDEPTID IS NOT NULL {0}
                                    GROUP BY BIDORGDEPTID,FLAG
                                    )
                                    SELECT ALLCOUNT,TCONTRACTSIGN.NUM AS HASSIGNCONTRACT,SUMCONTRACTVALUE,O.OrgUnitName,TRESULT.NUM AS HADWIN,NOTBID.NUM AS NOTWIN,
                                           TMARKETSECURITYAMOUNT.NUM AS SECURITYRETURNNUM,ISNULL(ALLCOUNT,0)-ISNULL(TRESULT.NUM,0)-ISNULL(NOTBID.NUM,0) AS NOTHASRESULT
                                    FROM TENDERENTITY M
                                    LEFT JOIN OrganizationOfficial O ON M.BIDORGDEPTID=O.OrgUnitId
                                    LEFT JOIN TRESULT ON M.BIDORGDEPTID=TRESULT.BIDORGDEPTID AND TRESULT.TENDERRESULT='1'
                                    LEFT JOIN TRESULT NOTBID ON M.BIDORGDEPTID=NOTBID.BIDORGDEPTID AND NOTBID.TENDERRESULT='0'
                                    LEFT JOIN TCONTRACTSIGN ON M.BIDORGDEPTID=TCONTRACTSIGN.BIDORGDEPTID
                                    LEFT JOIN TBIDINFO ON M.BIDORGDEPTID=TBIDINFO.BIDORGDEPTID
                                    LEFT JOIN TMARKETSECURITYAMOUNT ON M.BIDORGDEPTID=TMARKETSECURITYAMOUNT.BIDORGDEPTID
                                    WHERE M.BIDORGDEPTID IS NOT NULL
                                   ", condition);
            return PortalDataBase.ExecuteScopeDataSet(CommandType.Text, sb.ToString()).Tables[0];
        }

        public DataTable GetTenderEntityInfoByPlanID(string bidPlanFixChangeID)
        {
            // T pairs each market project in MDM_MIDMARKETPROJECT under this plan or change id
            // with the plan's PROJECTINFOID. Tenders must match both values, and are returned
            // whatever their FLAG, with T's columns added.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"WITH T AS(
                                 SELECT M.MARKETPROJECTID,F.PROJECTINFOID FROM MDM_MIDMARKETPROJECT M
                                 JOIN MBM_BIDPLANFIXORCHANGE F ON M.PROJECTINFOID=F.BIDPLANFIXORCHANGEID  WHERE BIDPLANFIXORCHANGEID={0})
                                 SELECT * FROM MBM_TENDERENTITY B
                                 JOIN T ON B.MARKETPROJECTID=T.MARKETPROJECTID AND B.PROJECTINFOID=T.PROJECTINFOID", "projectInfoID");
            System.Data.Common.DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(cmd, "projectInfoID", DbType.String, bidPlanFixChangeID);
            return PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        public DataTable GetTenderEntityInfoByProductEntityID(string bidProcuctEntityID)
        {
            // EXISTS returns each tender once even when several MBM_BIDPROJECTENTITY rows for the
            // product entity point to it.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                               SELECT * FROM MBM_TENDERENTITY  T
                               WHERE EXISTS(
                                     SELECT * FROM MBM_BIDPROJECTENTITY B WHERE B.BIDPRODUCTENTITYID={0} AND T.TENDERENTITYID=B.TENDERENTITYID) ", "productEntityID");
            System.Data.Common.DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(cmd, "productEntityID", DbType.String, bidProcuctEntityID);
            return PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        public DataTable GetTenderEntityInfoByResultEntityID(string bidResultEntityID)
        {
            // Same pattern as the product lookup, through MBM_BIDRESULTPROJECT and its result
            // entity id.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                               SELECT * FROM MBM_TENDERENTITY  T
                               WHERE EXISTS(
                                     SELECT * FROM MBM_BIDRESULTPROJECT B WHERE B.BIDRESULTENTITYID={0} AND T.TENDERENTITYID=B.TENDERENTITYID) ", "bidResultEntityID");
            System.Data.Common.DbCommand cmd = PortalDataBase.GetSqlStringCommand(sql);
            PortalDataBase.AddInParameter(cmd, "bidResultEntityID", DbType.String, bidResultEntityID);
            return PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 根据登记流转的小业务所在的项目编号修改预计保证金字段
        /// </summary>
        /// <param name="marketProjectID"></param>
        /// <param name="marketProjectCode"></param>
        /// <param name="loanType"></param>
        public void UpdateTenderBidSecurityInfo(string marketProjectID, string marketProjectCode, string loanType)
        {
            // Sums the loan amounts of the given loan type whose project phase belongs to the
            // market project with this code. The sum is then written into BIDSECURITYAMOUNT of
            // every tender of marketProjectID. If no loan matches, SUM yields NULL and the amount
            // becomes NULL. The WHERE on M makes its left join act as an inner join.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                    DECLARE @sumAmount NUMERIC(14,2) 
                                    SELECT @sumAmount=SUM(ISNULL(F.LOANAMOUNT,0)) 
                                    FROM FRM_BIDSECURITYLOANFORM F 
                                    JOIN EPMS_ProjectEntity P ON F.PROJECTPHASEID=P.OrganizationID
                                    LEFT JOIN MDM_MARKETPROJECTENTITY M ON P.MarketProjectID=M.MARKETPROJECTID
                                    WHERE LOANTYPE={2} AND M.MARKETPROJECTCODE={1}

                                    UPDATE T SET BIDSECURITYAMOUNT=@sumAmount
                                    FROM MBM_TENDERENTITY T
                                    WHERE T.MARKETPROJECTID={0}", "marketProjectID", "marketProjectCode", "loanType");
            PortalDataBase.Execute(sql, new { marketProjectID = marketProjectID, marketProjectCode = marketProjectCode, loanType = loanType });
        }

        public void UpdateTenderAmountIsReturn(string bidSecurityRepayFormID)
        {
            // T collects the market projects of loan forms that this repayment form touched and
            // that have nothing left to return. Their tenders get BIDSECURITYISRETURN=1 only if no
            // active loan for the project still has an amount outstanding. Example: a project with
            // one loan repaid here to 0 and another still owing 500 stays unmarked.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"WITH T AS(
                                SELECT DISTINCT  MARKETPROJECTID FROM FRM_BIDSECURITYREPAYDETAIL D
                                JOIN FRM_BIDSECURITYLOANFORM F ON D.BIDSECURITYLOANFORMID=F.BIDSECURITYLOANFORMID
                                WHERE D.RELBUSINESSID={0} AND F.NOTRETURNAMOUNT<=0 AND F.MARKETPROJECTID IS NOT NULL
                                )

                                UPDATE D SET BIDSECURITYISRETURN=1
                                FROM MBM_TENDERENTITY D
                                JOIN T ON D.MARKETPROJECTID=T.MARKETPROJECTID
                                WHERE NOT EXISTS(
                                    SELECT * FROM FRM_BIDSECURITYLOANFORM F WHERE MARKETPROJECTID=T.MARKETPROJECTID AND F.FLAG=1 AND F.NOTRETURNAMOUNT>0)
                                ", "bidSecurityRepayFormID");
            PortalDataBase.Execute(sql, new { bidSecurityRepayFormID = bidSecurityRepayFormID });
        }
        /// <summary>
        /// 修改投标登记的标识
        /// </summary>
        /// <param name="tendeEntityIDs">投标登记的ID</param>
        /// <param name="flag">投标登记的标识</param>
        public static void UpdateTenderFlag(List<string> tendeEntityIDs,int flag)
        {

            // Sets the given flag on every tender whose id is in the list; only rows left at
            // FLAG=1 appear in the list and statistics queries.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MBM_TENDERENTITY SET FLAG={0} WHERE TENDERENTITYID IN {1}"
                , "flag","tendeEntityIDs");
            
            PortalDataBase.Execute(sql,new {flag=flag,tendeEntityIDs=tendeEntityIDs});
        }

        /// <summary>
        ///  根据招标计划变更将保证金金额更新到市场项目中间表
        ///  2013年8月6日
        /// </summary>
        /// <param name="oldProjectInfoId"></param>
        /// <param name="bidPlanOrChangeID"></param>
        public void UpdateBidSecurityAmount(string oldProjectInfoId, string bidPlanOrChangeID)
        {
            // Sums active loan amounts per market project code, limited to codes listed under
            // oldProjectInfoId in the middle table. Each sum is written onto the middle rows under
            // bidPlanOrChangeID with that code. Codes without active loans are absent from T, so
            // the inner join leaves their rows unchanged. Example: under the old id, code A has
            // loans 100 and 200 and code B has none; the new A row gets 300 and B keeps its
            // amount.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                WITH T AS(
                                SELECT SUM(ISNULL(F.LOANAMOUNT,0)) SUMAMOUNT,M.MARKETPROJECTCODE 
                                FROM FRM_BIDSECURITYLOANFORM F
                                LEFT JOIN EPMS_ProjectEntity P ON F.PROJECTPHASEID=P.OrganizationID
                                LEFT JOIN MDM_MARKETPROJECTENTITY M ON P.MarketProjectId=M.MARKETPROJECTID
                                WHERE F.FLAG=1 AND EXISTS(
                                            SELECT MARKETPROJECTCODE 
                                            FROM MDM_MIDMARKETPROJECT MID 
                                            WHERE PROJECTINFOID={0} AND MID.MARKETPROJECTCODE=M.MARKETPROJECTCODE)
                                GROUP BY M.MARKETPROJECTCODE )
                                UPDATE E SET BIDSECURITYAMOUNT=T.SUMAMOUNT
                                FROM  MDM_MIDMARKETPROJECT E 
                                JOIN T ON E.MARKETPROJECTCODE=T.MARKETPROJECTCODE
                                WHERE E.PROJECTINFOID={1} 
                                ", "oldProjectInfoId", "bidPlanOrChangeID");
            PortalDataBase.Execute(sql, new { oldProjectInfoId = oldProjectInfoId, bidPlanOrChangeID = bidPlanOrChangeID });
        }

        /// <summary>
        ///  根据招标计划变更将保证金金额更新到招投标登记表
        ///  2013年8月6日
        /// </summary>
        /// <param name="bidPlanOrChangeID"></param>
        /// <param name="projectInfoID"></param>
        public void UpdateTenderBidSecurityAmount(string bidPlanOrChangeID, string projectInfoID)
        {
            // Same aggregation as UpdateBidSecurityAmount, but the codes come from middle rows
            // under bidPlanOrChangeID. The target is tender rows whose PROJECTINFOID is
            // projectInfoID, so tenders whose code has no active loan keep their amount.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                                WITH T AS(
                                SELECT SUM(ISNULL(F.LOANAMOUNT,0)) SUMAMOUNT,M.MARKETPROJECTCODE 
                                FROM FRM_BIDSECURITYLOANFORM F
                                LEFT JOIN EPMS_ProjectEntity P ON F.PROJECTPHASEID=P.OrganizationID
                                LEFT JOIN MDM_MARKETPROJECTENTITY M ON P.MarketProjectID=M.MARKETPROJECTID
                                WHERE F.FLAG=1 AND EXISTS(
                                            SELECT MARKETPROJECTCODE 
                                            FROM MDM_MIDMARKETPROJECT MID 
                                            WHERE PROJECTINFOID={0} AND MID.MARKETPROJECTCODE=M.MARKETPROJECTCODE)
                                GROUP BY M.MARKETPROJECTCODE )

                                UPDATE E SET BIDSECURITYAMOUNT=T.SUMAMOUNT
                                FROM  MBM_TENDERENTITY E 
                                JOIN T ON E.MARKETPROJECTCODE=T.MARKETPROJECTCODE
                                WHERE E.PROJECTINFOID={1} 
                                ", "bidPlanOrChangeID", "projectInfoID");
            PortalDataBase.Execute(sql, new { bidPlanOrChangeID = bidPlanOrChangeID, projectInfoID = projectInfoID });
        }

        public Dictionary<string, string> GetBussinessObjectData()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Adds the inviting customer's bank name and account through a left join. The id is
            // written in as a quoted literal with single quotes doubled, and a null id is treated
            // as empty.
            dictionary.Add("MBM_TENDERENTITY", string.Format(@"SELECT B.*,C.BANKNAME,C.BANKACCOUNT  FROM MBM_TENDERENTITY B
                                                                  LEFT JOIN CRM_CUSTOMERENTITY C ON B.INVITEUNITID=C.CUSTOMERID WHERE TENDERENTITYID='{0}'", (this.TenderEntityID ?? string.Empty).Replace("'", "''")));
            return dictionary;
        }
    }
}
