/*
 * Gives static, lazily created access to several databases named in the Enterprise Library data
 * configuration, plus the catalog name of some of them. Each Database is built by DatabaseFactory
 * on the first read of its property and kept in a static field for later reads. Each catalog
 * property reads InitialCatalog from its database's connection string the same way, so reading a
 * catalog also creates that database. DicpDBCatlog, for example, prefixes three-part table names
 * in FormDetailLoading.
 */
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace EDPortal.BLL.GENERAL
{
    /// <summary>
    /// 扩展数据库
    /// </summary>
    public class DatabaseExtend
    {

        /// <summary>
        /// Cached instance; stays null until DicpDB is first read.
        /// </summary>
        private static Database dicpDB = null;
        /// <summary>
        /// DICP数据库
        /// </summary>
        public static Database DicpDB
        {
            get
            {
                if (dicpDB == null) {
                    // "DICP" must be a connection name in the data configuration. If creation
                    // throws, nothing is cached and the next read tries again.
                    dicpDB = DatabaseFactory.CreateDatabase("DICP");
                }
                return DatabaseExtend.dicpDB;
            }
        }

        /// <summary>
        /// Null means not yet computed; once set, the value is never parsed from the connection
        /// string again.
        /// </summary>
        private static string dicpDBCatlog;
        /// <summary>
        /// DICP数据库目录
        /// </summary>
        public static string DicpDBCatlog
        {
            get { 
                    if(dicpDBCatlog==null)
                {
                    // SqlConnectionStringBuilder parses the connection string, and InitialCatalog
                    // is its database name: "Initial Catalog=X" gives X.
                    SqlConnectionStringBuilder conns = new SqlConnectionStringBuilder(DicpDB.ConnectionString);
                    dicpDBCatlog=conns.InitialCatalog;
                }
                return DatabaseExtend.dicpDBCatlog; }
        }

        /// <summary>
        /// Same lazy pattern as dicpDB, for the connection named BMKPMS.
        /// </summary>
        private static Database bmKPMSDB = null;
        /// <summary>
        /// BMKPMS数据库
        /// </summary>
        public static Database BmKPMSSDB
        {
            get
            {
                if (bmKPMSDB == null)
                {
                    bmKPMSDB = DatabaseFactory.CreateDatabase("BMKPMS");
                }
                return DatabaseExtend.bmKPMSDB;
            }
        }

        /// <summary>
        /// Cached catalog of BmKPMSSDB, computed on first read.
        /// </summary>
        private static string bmKpmsDBCatlog;
        /// <summary>
        /// BMKPMS数据库目录
        /// </summary>
        public static string BmKPMSSDBCatlog
        {
            get
            {
                if(bmKpmsDBCatlog==null)
                {
                    SqlConnectionStringBuilder conns = new SqlConnectionStringBuilder(BmKPMSSDB.ConnectionString);
                    bmKpmsDBCatlog=conns.InitialCatalog;
                }
                return DatabaseExtend.bmKpmsDBCatlog;
            }
        }

        /// <summary>
        /// Workflow tracking database for BMKPMS; it has no catalog property.
        /// </summary>
        private static Database bmKpmsWorkflowDataBase;
        /// <summary>
        /// BMKPMS实例数据库
        /// </summary>
        public static Database BmKpmsWorkflowDataBase
        {
            get
            {
                if (bmKpmsWorkflowDataBase == null)
                {
                    bmKpmsWorkflowDataBase = DatabaseFactory.CreateDatabase("BMKPMSWorkflowTrackingData");
                }
                return DatabaseExtend.bmKpmsWorkflowDataBase;
            }
        }

        /// <summary>
        /// Lazy cache for the ProjKPMS connection.
        /// </summary>
        private static Database projKPMSDB = null;
        /// <summary>
        /// ProjKPMS数据库
        /// </summary>
        public static Database ProjKPMSSDB
        {
            get
            {
                if (projKPMSDB == null)
                {
                    projKPMSDB = DatabaseFactory.CreateDatabase("ProjKPMS");
                }
                return DatabaseExtend.projKPMSDB;
            }
        }

        private static string projKpmsDBCatlog;
        /// <summary>
        /// ProjKPMS数据库目录
        /// </summary>
        public static string ProjKPMSSDBCatlog
        {
            get
            {
                if(projKpmsDBCatlog==null)
                {
                    SqlConnectionStringBuilder conns = new SqlConnectionStringBuilder(ProjKPMSSDB.ConnectionString);
                    projKpmsDBCatlog=conns.InitialCatalog;
                }
                return DatabaseExtend.projKpmsDBCatlog;
            }
        }

        /// <summary>
        /// Workflow tracking database for ProjKPMS, created on first read like the others.
        /// </summary>
        private static Database projKpmsWorkflowDataBase;
        /// <summary>
        /// ProjKpms实例数据库
        /// </summary>
        public static Database ProjKpmsWorkflowDataBase
        {
            get { 
                    if(projKpmsWorkflowDataBase==null)
                    {
                        projKpmsWorkflowDataBase = DatabaseFactory.CreateDatabase("PROJKPMSWorkflowTrackingData"); 
                    }
                return DatabaseExtend.projKpmsWorkflowDataBase; }
        }

        /// <summary>
        /// Lazy cache for the MasterDB connection, also read by MasterDBCatlog.
        /// </summary>
        private static Database masterDB = null;
        /// <summary>
        /// master数据库
        /// </summary>
        public static Database MasterDB
        {
            get { 
                    if(masterDB ==null)
                    {
                        masterDB=DatabaseFactory.CreateDatabase("MasterDB");
                    }
                return DatabaseExtend.masterDB; }
        }

        private static string masterDBCatlog;
        /// <summary>
        /// MasterDB数据库目录
        /// </summary>
        public static string MasterDBCatlog
        {
            get
            {
                // Parsing happens once; the static field keeps the result for later reads.
                if(masterDBCatlog==null)
                {
                    SqlConnectionStringBuilder conns = new SqlConnectionStringBuilder(MasterDB.ConnectionString);
                    masterDBCatlog=conns.InitialCatalog;
                }
                return DatabaseExtend.masterDBCatlog;
            }
        }
    }
}
