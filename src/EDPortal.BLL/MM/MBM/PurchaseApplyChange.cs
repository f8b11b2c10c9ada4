/*
 * Handles change records of purchase applications. The queries here treat a change as a row in the
 * same form table whose code carries a BG suffix, whose change code is in APPLYBCODE and whose
 * PARENTID points at the original application. Code-based lookups check whether the code contains
 * "BG" to choose between APPLYBCODE and APPLYCODE, and they filter on the form's ISEFFECTIVE.
 * GetApplyCodeBg works out the next change code. GetParentIdByCode and GetOldApplyData go from a
 * code to the original and its other versions. InitUnitInfo copies recommended units onto the
 * record held in ApplyId, and UpdateAgreUseState switches a record's ISEFFECTIVE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Portal.UI;
using Belbeto.XPDL.Standard;
using System.Web;
using System.Xml.Serialization;
using EDPortal.DAL;
using Dapper;
namespace EDPortal.BLL.MM.MBM
{
    /// <summary>
    /// 变更条目传递信息
    /// </summary>
    public class PurchaseApplyChange
    {
        /// <summary>
        /// 采购申请ID
        /// </summary>
        public string ApplyId { get; set; }
        
        /// <summary>
        /// 获取业务对象数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> ht = new Dictionary<string, string>();
            // ApplyId is written into the SELECT as a quoted literal, with null turned into an
            // empty string and single quotes doubled.
            ht.Add("MBM_PURCHASEAPPLYORBGFORM", string.Format(@"SELECT * FROM MBM_PURCHASEAPPLYORBGFORM 
                                         WHERE APPLYID='{0}'", (ApplyId ?? string.Empty).Replace("'", "''")));
            return ht;
        }

        /// <summary>
        /// 查询采购申请表
        /// </summary>
        public DataTable GetApplyInfo(string condition,int state)
        {
            // ID, NAME and TYPE are aliases added before the full column list. FID and PID come
            // from database functions applied to EXTENDEDATTRIBUTE. Only rows with FLAG=1 are
            // returned, and the condition is appended raw, so it must be empty or start with AND.
            string sql = string.Format(@"SELECT APPLYID AS ID,APPLYCODE AS NAME,APPLYBIGTYPE AS TYPE,*,
                                            DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FID,DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PID
                                            FROM MBM_PURCHASEAPPLYORBGFORM WHERE FLAG=1 AND ISEFFECTIVE={{0}} {0}", condition);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "ISEFFECTIVE");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ISEFFECTIVE", DbType.Int32, state);
            DataTable dt= AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // For change records, APPLYCODE in the returned table is replaced with the
                    // change code. NAME was taken from APPLYCODE in SQL before this step, so NAME
                    // still holds the original code.
                    if (!string.IsNullOrEmpty(dt.Rows[i]["APPLYBCODE"].ToString()))
                    {
                        dt.Rows[i]["APPLYCODE"] = dt.Rows[i]["APPLYBCODE"];
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取项目材料
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterials()
        {
            // Returns the material rows stored under the application held in ApplyId.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT * FROM MBM_PROJECTMATERIALS WHERE APPLYID={0}", "APPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, ApplyId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取采购申请单几种不同状态编号
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetApplyCodeBg(string code)
        {
            string applyCode = string.Empty;
            DataTable dt = null;
            // A code containing "BG" is already a change code, so the next suffix is worked out
            // from it.
            if (code.Contains("BG"))
            {
                // LEFT 12 keeps the base code plus "BG" only when the base has ten characters. The
                // last two characters plus 1001 give the next two-digit suffix. For example, a
                // ten-character base B with code B+"BG03" gives B+"BG" and 1004, so the result is
                // B+"BG04". A suffix of 99 gives 1100 and so "00".
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT RIGHT(1001+ISNULL(RIGHT(APPLYCODE,2),0),2) AS CODE,ISNULL(LEFT(APPLYCODE,12),0) AS APPLYCODE
                                                                                FROM MBM_PURCHASEAPPLYORBGFORM WHERE APPLYCODE={0}", "APPLYCODE");
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYCODE", DbType.String, code);
                dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
                // If no row has exactly this code, applyCode stays an empty string.
                if (dt.Rows.Count > 0)
                {
                    applyCode = dt.Rows[0]["APPLYCODE"].ToString() + dt.Rows[0]["CODE"].ToString();
                }
            }
            else
            {
                // The first change of an original code gets the suffix BG01.
                applyCode = code + "BG01";
            }
            return applyCode;
        }

        /// <summary>
        /// 获取项目材料信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterialByCode(string code,int isEffective)
        {
            string sql = string.Empty;
            // Change codes are matched against APPLYBCODE and original codes against APPLYCODE. In
            // both cases only forms with the requested ISEFFECTIVE are included.
            if (code.Contains("BG"))
            {
                // The WHERE clause filters on form columns, so materials without a matching form
                // row are excluded despite the left join.
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.* FROM MBM_PROJECTMATERIALS A 
                                                                                LEFT JOIN MBM_PURCHASEAPPLYORBGFORM B ON A.APPLYID=B.APPLYID
                                                                                WHERE APPLYBCODE={0} AND ISEFFECTIVE={1}", "APPLYCODE", "ISEFFECTIVE");
            }
            else
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.* FROM MBM_PROJECTMATERIALS A 
                                                                                LEFT JOIN MBM_PURCHASEAPPLYORBGFORM B ON A.APPLYID=B.APPLYID
                                                                                WHERE APPLYCODE={0} AND ISEFFECTIVE={1}", "APPLYCODE", "ISEFFECTIVE");
            }
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYCODE", DbType.String, code);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ISEFFECTIVE", DbType.Int16, isEffective);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 通过code查找父ID
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetParentIdByCode(string code)
        {
            string parentId = string.Empty;
            // Only original codes are looked up. A code containing "BG" returns an empty string.
            if (!code.Contains("BG"))
            {
                string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT APPLYID FROM MBM_PURCHASEAPPLYORBGFORM WHERE APPLYCODE={0}", "APPLYCODE");
                DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYCODE", DbType.String, code);
                // Convert.ToString turns a missing row (null) into an empty string, so no match
                // returns "".
                parentId = Convert.ToString(AppConfig.PortalDataBase.ExecuteScalar(cmd));
            }
            return parentId;
        }

        /// <summary>
        /// 获取之前的申请数据
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public DataTable GetOldApplyData(string parentId)
        {
            // Returns the original application and all of its change records except the current
            // one. For example, with original P and changes C1 and C2, calling from C2 with P
            // returns P and C1.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *,DBO.F_PORTAL_GETPID(ExtendedAttribute) AS Pid,
                                                                                DBO.F_PORTAL_GETFID(ExtendedAttribute) Fid FROM MBM_PURCHASEAPPLYORBGFORM 
                                                                            WHERE (PARENTID={0} OR APPLYID={0}) AND APPLYID<>{1}", "PARENTID", "APPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "PARENTID", DbType.String, parentId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, ApplyId);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取供应商信息
        /// </summary>
        /// <param name="type">0-生产厂家，1-供应商</param>
        /// <returns></returns>
        public DataTable GetSupplier(int type)
        {
            // Rows of the given type for ApplyId. The left join keeps units that have no supplier
            // entity, with null contact fields.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT COM.*,S.CONTACTER,S.TELEPHONE FROM MBM_RECOMMENDUNIT COM
                                                                            LEFT JOIN CRM_SUPPLYENTITY S ON COM.SUPPLYID=S.SUPPLYID WHERE SUPPLYTYPE={0} AND APPLYID={1}", "SUPPLYTYPE", "APPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "SUPPLYTYPE", DbType.Int32, type);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, ApplyId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取建议供应商信息
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        public DataTable GetRecommendUnit(string con)
        {
            // The doubled braces become {0} after string.Format, and FormatSql then binds APPLYID.
            // con is appended as raw SQL.
            string sql = string.Format(@"SELECT * FROM MBM_RECOMMENDUNIT WHERE APPLYID={{0}} {0}", con);
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "APPLYID");
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYID", DbType.String, ApplyId);
            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取建议供应商信息
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTable GetRecommendUnitByCode(string code, int isEffective)
        {
            string sql = string.Empty;
            // Returns only units with a null SUPPLYTYPE, which are neither manufacturers nor
            // suppliers. The match is on APPLYBCODE for change codes and on APPLYCODE otherwise.
            if (code.Contains("BG"))
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.* FROM MBM_RECOMMENDUNIT A 
                                                                                LEFT JOIN MBM_PURCHASEAPPLYORBGFORM B ON A.APPLYID=B.APPLYID
                                                                                WHERE APPLYBCODE={0} AND SUPPLYTYPE IS NULL  AND ISEFFECTIVE={1}", "APPLYCODE", "ISEFFECTIVE");
            }
            else
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.* FROM MBM_RECOMMENDUNIT A 
                                                                                LEFT JOIN MBM_PURCHASEAPPLYORBGFORM B ON A.APPLYID=B.APPLYID
                                                                                WHERE APPLYCODE={0} AND SUPPLYTYPE IS NULL  AND ISEFFECTIVE={1}", "APPLYCODE", "ISEFFECTIVE");
            }
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYCODE", DbType.String, code);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ISEFFECTIVE", DbType.Int32, isEffective);
            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 获取供应商信息
        /// </summary>
        /// <param name="type">0-生产厂家，1-供应商</param>
        /// <returns></returns>
        public DataTable GetSupplierByCode(string code, int type,int isEffective)
        {
            string sql = string.Empty;
            // Same BG branching as above, but limited to one supply type. Contact and telephone
            // come from the supplier entity when one matches.
            if (code.Contains("BG"))
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.*,S.CONTACTER,S.TELEPHONE FROM MBM_RECOMMENDUNIT A 
                                                                                LEFT JOIN MBM_PURCHASEAPPLYORBGFORM B ON A.APPLYID=B.APPLYID
                                                                                LEFT JOIN CRM_SUPPLYENTITY S ON A.SUPPLYID=S.SUPPLYID
                                                                                WHERE APPLYBCODE={0} AND SUPPLYTYPE={1}  AND ISEFFECTIVE={2}", "APPLYCODE", "SUPPLYTYPE", "ISEFFECTIVE");
            }
            else
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT A.*,S.CONTACTER,S.TELEPHONE FROM MBM_RECOMMENDUNIT A 
                                                                                LEFT JOIN MBM_PURCHASEAPPLYORBGFORM B ON A.APPLYID=B.APPLYID
                                                                                LEFT JOIN CRM_SUPPLYENTITY S ON A.SUPPLYID=S.SUPPLYID
                                                                                WHERE APPLYCODE={0} AND SUPPLYTYPE={1}  AND ISEFFECTIVE={2}", "APPLYCODE", "SUPPLYTYPE", "ISEFFECTIVE");
            }
            
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "APPLYCODE", DbType.String, code);
            AppConfig.PortalDataBase.AddInParameter(cmd, "SUPPLYTYPE", DbType.Int32, type);
            AppConfig.PortalDataBase.AddInParameter(cmd, "ISEFFECTIVE", DbType.Int32, isEffective);

            return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// 删除物质明细
        /// </summary>
        public void DeleteMaterials()
        {
            // Materials and the files whose FileSourceId is the application ID are deleted in one
            // batch that shares a single parameter.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"DELETE FROM MBM_PROJECTMATERIALS WHERE APPLYID={0};
                                                                         DELETE FROM PortalFileStorage WHERE FileSourceId={0}", "APPLYID");
            using (DbConnection conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                conn.Execute(sql, new { APPLYID = ApplyId });
            }
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        public void DeleteSingleFile(string id)
        {
            // Removes every stored-file row whose FileSourceId equals id.
            SqlHelper.DeleteBySingleField("PortalFileStorage", "FileSourceId", id);
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        public void DeleteSingleMaterials(string id)
        {
            // Removes one material row by its MATERIALSID.
            SqlHelper.DeleteBySingleField("MBM_PROJECTMATERIALS", "MATERIALSID", id);
        }
        
        /// <summary>
        /// 更新采购申请是否生效
        /// </summary>
        public void UpdateAgreUseState(int state, string applyID)
        {
            string sql = string.Empty;
            // Works on the applyID argument rather than the ApplyId property, so it can switch any
            // record's ISEFFECTIVE flag.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE MBM_PURCHASEAPPLYORBGFORM SET ISEFFECTIVE={0} WHERE APPLYID={1}", "ISEFFECTIVE", "APPLYID");
            DataBaseExtend.Execute(AppConfig.PortalDataBase, sql, new { ISEFFECTIVE = state, APPLYID = applyID });
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        public void DeleteUnitSingle(string id)
        {
            // Removes one recommended-unit row by its UINTID key.
            SqlHelper.DeleteBySingleField("MBM_RECOMMENDUNIT", "UINTID", id);
        }

        /// <summary>
        /// 初始化单位信息（变更条目、补充时拷贝原条目供应商和生产厂家信息）
        /// </summary>
        public void InitUnitInfo(string applyID)
        {
            // {0} is the source application and {1} is the new one, matching the name order passed
            // to FormatSql. Each copied row gets a fresh NEWID key. Only the listed columns are
            // copied, and calling the method twice inserts the units twice.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"INSERT INTO MBM_RECOMMENDUNIT(UINTID,APPLYID,SUPPLYID,SUPPLYNAME,SUPPLYCODE,ADDRESS,SUPPLYTYPE)
                                 SELECT NEWID(),{1},SUPPLYID,SUPPLYNAME,SUPPLYCODE,ADDRESS,SUPPLYTYPE FROM MBM_RECOMMENDUNIT
                                 WHERE APPLYID={0}", "applyID", "newApplyID");
            DataBaseExtend.Execute(AppConfig.PortalDataBase, sql, new { applyID = applyID, newApplyID = ApplyId });
        }
    }
}
