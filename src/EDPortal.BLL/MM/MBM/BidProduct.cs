/*
 * Maps a bid product record, keyed by BidProductEntityId, and gathers the queries around it. These
 * cover its attachments in MBM_BIDPRODUCTATTACHMENT and their stored files in PortalFileStorage,
 * its project detail rows in MBM_BIDPROJECTENTITY joined to MBM_TENDERENTITY, and the other
 * bidding units in MBM_OTHERBIDUNIT. Methods that take no argument filter on BidProductEntityId,
 * so it must be set first; methods that take an id argument ignore it. Products link to a plan
 * adjustment through OLDBIDPLANFIXCHANGEID, which several lookups use instead of the product id.
 * None of the methods takes a transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Portal;
using Belbeto.Framework;
using Belbeto.Organization.Standard;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 标书主表实体类
    /// </summary>
    [Table("MBM_BIDPRODUCTENTITY")]
    public class BidProduct : BaseEntity, IBizObj, IObj
    {
        /// <summary>
        /// 标书实体ID
        /// </summary>
        [Key]
        public string BidProductEntityId
        {
            set;
            get;
        }

        /// <summary>
        /// BO
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            // Returns the table name mapped to SELECT text. The query also pulls PROJECTTYPEID,
            // BIDCUSTOMERNAME and BIDORGDEPTNAME from the linked tender row.
            Dictionary<string, string> data = new Dictionary<string, string>();
            // The LEFT JOIN keeps the product row when no tender row matches; the three joined
            // columns are then null. The id is inlined with single quotes doubled, and a null id
            // becomes an empty string.
            data.Add("MBM_BIDPRODUCTENTITY", string.Format(@"SELECT B.*,BF.PROJECTTYPEID,BF.BIDCUSTOMERNAME,BF.BIDORGDEPTNAME FROM MBM_BIDPRODUCTENTITY B
                                                                LEFT JOIN MBM_TENDERENTITY BF ON B.TenderEntityID=BF.TENDERENTITYID
                                                                WHERE BIDPRODUCTENTITYID = '{0}'", (BidProductEntityId ?? string.Empty).Replace("'", "''")));
            return data;
        }

        /// <summary>
        /// 获取标书附件
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectFiles()
        {
            // Lists every attachment row of the product, oldest first by DATARAISEDATE, whether or
            // not a stored file exists. "BidProdoctEntityId" is only the parameter name and must
            // match the one bound next.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT OUTLINEATTACHMENTID,BIDPRODUCTENTITYID,OUTLINEATTACHMENTNAME,DATARAISEDATE                     
                    FROM MBM_BIDPRODUCTATTACHMENT
                    WHERE BIDPRODUCTENTITYID={0} ORDER BY DATARAISEDATE", "BidProdoctEntityId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd,"BidProdoctEntityId",DbType.String,BidProductEntityId);
            return  AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取标书附件
        /// </summary>
        /// <returns></returns>
        public DataTable GetFiles()
        {
            // Joins attachments to PortalFileStorage where FileSourceId equals
            // OUTLINEATTACHMENTID. Attachments without a stored file drop out, and an attachment
            // with several stored files appears once per file. The stored file name is returned as
            // NAME.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                    SELECT OUTLINEATTACHMENTID,BIDPRODUCTENTITYID,OUTLINEATTACHMENTNAME,DATARAISEDATE,f.FileName AS NAME,f.FileSourceId
                    FROM MBM_BIDPRODUCTATTACHMENT,PortalFileStorage f 
                    WHERE OUTLINEATTACHMENTID=f.FileSourceId AND BIDPRODUCTENTITYID={0} ORDER BY DATARAISEDATE", "BidProdoctEntityId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "BidProdoctEntityId", DbType.String, BidProductEntityId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }


        /// <summary>
        /// 删除标书附件SQL
        /// </summary>
        public void DeleteDataById(string fileId)
        {
            // The one bound attachment id feeds both statements. A single command removes the
            // attachment row and then the PortalFileStorage rows keyed by that id.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                DELETE FROM MBM_BIDPRODUCTATTACHMENT WHERE OUTLINEATTACHMENTID={0};
                DELETE FROM PortalFileStorage WHERE FileSourceId={0}",
                 "OUTLINEATTACHMENTID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd,"OUTLINEATTACHMENTID",DbType.String,fileId);
            AppConfig.PortalDataBase.ExecuteNonQuery(cmd);
        }


        /// <summary>
        /// 更加调整表获取标书表
        /// </summary>
        /// <returns></returns>
        public DataTable GetProductFormByPlanFormID(string bidPlanChangeID)
        {
            // Looks up product rows whose OLDBIDPLANFIXCHANGEID equals the given plan adjustment
            // id.
            return SqlHelper.QueryBySingleField("MBM_BIDPRODUCTENTITY", "OLDBIDPLANFIXCHANGEID", bidPlanChangeID);
        }

        /// <summary>
        /// 通过调整表ID获取标书明细ID
        /// </summary>
        /// <returns></returns>
        public DataTable GetProjectDetailByPlanFormID(string bidPlanChangeID)
        {
            // The inner joins keep only detail rows whose tender row exists and whose product
            // carries the given OLDBIDPLANFIXCHANGEID. Only the detail table's columns are
            // returned.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT P.* FROM MBM_BIDPROJECTENTITY P
                                 JOIN MBM_TENDERENTITY T ON P.TENDERENTITYID=T.TENDERENTITYID
                                 JOIN MBM_BIDPRODUCTENTITY F ON P.BIDPRODUCTENTITYID=F.BIDPRODUCTENTITYID
                                 WHERE F.OLDBIDPLANFIXCHANGEID={0}","bidPlanChangeID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd,"bidPlanChangeID",DbType.String,bidPlanChangeID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 通过标书ID获取标书明细
        /// </summary>
        /// <returns></returns>
        public DataTable GetBidPlanProject()
        {
            // Returns this product's detail rows with the market project name and code of their
            // tender. The inner join leaves out rows with no matching tender.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"
                  SELECT  R.*,T.MARKETPROJECTNAME,T.MARKETPROJECTCODE
                  FROM MBM_BIDPROJECTENTITY R
                  JOIN MBM_TENDERENTITY T ON R.TENDERENTITYID=T.TENDERENTITYID
                  WHERE BIDPRODUCTENTITYID={0}", "BidProdoctEntityId");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd,"BidProdoctEntityId",DbType.String,BidProductEntityId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        #region 获取标书信息

        /// <summary>
        /// 获取项目信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMarketProductInfo(string marketProjectID,string biPlanFixChangeID)
        {
            // {0} is bound to the plan adjustment id and {1} to the market project id, which is
            // the reverse of the argument order. TOP 1 caps the result at one row.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT TOP 1 F.FACTBIDOPENDATE,B.BASICCALCUAMOUNT,BIDPRICE,B.OTHERBIDDINGNAME,B.BIDPRICEDOWNFLOATPRO,
                                       B.OSTATICINVESTAMOUNT,OTHERBIDDINGUNITPRICE,OBIDPRICEDOWNFLOATPRO
                                 FROM MBM_BIDPROJECTENTITY B
                                 LEFT JOIN MBM_BIDPRODUCTENTITY F ON B.BIDPRODUCTENTITYID=F.BIDPRODUCTENTITYID
                                 WHERE F.OLDBIDPLANFIXCHANGEID={0} AND B.MARKETPROJECTID={1}", "oldBidPlanFixChangeID", "marketProjectID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd,"oldBidPlanFixChangeID", DbType.String,biPlanFixChangeID);
            AppConfig.PortalDataBase.AddInParameter(cmd, "marketProjectID", DbType.String, marketProjectID);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取标书上的其他投标单位信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetOtherBidInfoByProductID()
        {
            // Returns the other bidding units of this product. The LEFT JOIN keeps units that have
            // no tender row, with MARKETPROJECTNAME and MARKETPROJECTCODE null.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT B.*,M.MARKETPROJECTNAME,M.MARKETPROJECTCODE
                                 FROM MBM_OTHERBIDUNIT B
                                 LEFT JOIN MBM_TENDERENTITY M ON B.TENDERENTITYID=M.TENDERENTITYID
                                 WHERE B.BIDPRODUCTENTITYID={0}","bidProductEntityID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "bidProductEntityID", DbType.String, BidProductEntityId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取标书上的其他投标单位信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetOtherBidInfoByMarketProjID(string tenderEntity)
        {
            // Returns the same columns as GetOtherBidInfoByProductID but filters on the tender id.
            // Because the WHERE clause tests the joined table's column, units with no tender row
            // cannot appear.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT B.*,M.MARKETPROJECTNAME,M.MARKETPROJECTCODE
                                 FROM MBM_OTHERBIDUNIT B
                                 LEFT JOIN MBM_TENDERENTITY M ON B.TENDERENTITYID=M.TENDERENTITYID
                                 WHERE M.TENDERENTITYID={0}", "tenderEntity");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "tenderEntity", DbType.String, tenderEntity);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }
        #endregion

        /// <summary>
        ///删除其他投标单位信息
        /// </summary>
        public void DeleteOtherUnit(string otherBidUnitID)
        {
            // Removes one other-unit row chosen by its OTHERBIDUNITID.
            SqlHelper.DeleteBySingleField("MBM_OTHERBIDUNIT", "OTHERBIDUNITID", otherBidUnitID);
        }

        /// <summary>
        /// 删除项目上的其他投标单位信息
        /// </summary>
        /// <returns></returns>
        public void DeleteOtherUnitByFormID(string bidProductFormID)
        {
            // Removes other-unit rows matched on BIDPRODUCTENTITYID against the argument, not
            // against BidProductEntityId.
            SqlHelper.DeleteBySingleField("MBM_OTHERBIDUNIT", "BIDPRODUCTENTITYID", bidProductFormID);
        }

        /// <summary>
        /// 删除标书上的项目明细
        /// </summary>
        /// <returns></returns>
        public void DeleteBidProduct(string bidProductFormID)
        {
            // Targets MBM_BIDPROJECTENTITY. The product's detail rows matched on
            // BIDPRODUCTENTITYID are removed, and this call leaves the MBM_BIDPRODUCTENTITY row
            // alone.
            SqlHelper.DeleteBySingleField("MBM_BIDPROJECTENTITY", "BIDPRODUCTENTITYID", bidProductFormID);
        }
    }
}
