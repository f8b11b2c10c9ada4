/*
 * Static factories and loaders for the master-data entities used by the project task forms. Each
 * "ByID" method reads one row by its key with Dapper on a fresh portal connection and maps it onto
 * the entity. When no row matches, it falls back to the matching CreateEmpty method, so callers
 * get a new blank object instead of null. GetProjectCommonParam builds a quoted PARAMTYPE filter
 * and hands it to GetProjectCommonParamByCon, which runs the common-parameter query and returns
 * its first table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Dapper;
using Belbeto.Configuration;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 模型生成助手
    /// </summary>
    public class MDMHelper: BaseModule
    {
         /// <summary>
        /// 空工程实体
        /// </summary>
        /// <returns>空工程实体</returns>
        public static MarketProjectEntity CreateEmptyMarketProject()
        {
            return new MarketProjectEntity();

        }

        /// <summary>
        /// 根据工程实体ID取工程实体
        /// </summary>
        /// <param name="marketProjectID"></param>
        /// <returns>工程实体</returns>
        public static MarketProjectEntity CreateMarketProjectByID(string marketProjectID)
        {
            // FormatSql receives only the parameter name for {0}. The value is bound by Dapper
            // from the anonymous object, whose property name must match "marketProjectID" exactly.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *
                                                                               FROM  MDM_MARKETPROJECTENTITY
                                                                               WHERE MARKETPROJECTID={0}", "marketProjectID");

            // The connection is created and disposed per call, so nothing is shared between loader
            // methods.
            using (var conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                var query=conn.Query<MarketProjectEntity>(sqlStr, new { marketProjectID = marketProjectID });
                // Takes the first matching row. If the ID matches nothing, an empty entity with
                // all properties unset is returned rather than null.
                if(query.ToList().Count>0)
                {
                    return query.ToList()[0];
                }
                return CreateEmptyMarketProject();
            }
        }

        /// <summary>
        /// 创建空工程
        /// </summary>
        /// <returns>空工程</returns>
        public static MidMarketProject CreateEmptyMidMarketProject()
        {
            return new MidMarketProject();

        }

        /// <summary>
        /// 根据工程ID获取工程
        /// </summary>
        /// <param name="midMarketProjectID"></param>
        /// <returns>工程</returns>
        public static MidMarketProject CreateMidMarketProjectByID(string midMarketProjectID)
        {
            // Same lookup pattern as CreateMarketProjectByID, here against MDM_MIDMARKETPROJECT
            // keyed by MIDMARKETPROJECTID.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql( @"SELECT *
                                                                               FROM  MDM_MIDMARKETPROJECT
                                                                               WHERE MIDMARKETPROJECTID={0}","midMarketProjectID");

            using (var conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                var query = conn.Query<MidMarketProject>(sqlStr, new { midMarketProjectID = midMarketProjectID });
                if (query.ToList().Count > 0)
                {
                    return query.ToList()[0];
                }
                return CreateEmptyMidMarketProject();

            }


        }


        /// <summary>
        /// 空的项目类型
        /// </summary>
        /// <returns>空的项目类型</returns>
        public static ProjectType CreateEmptyProjectType()
        {
            return new ProjectType();

        }

        /// <summary>
        /// 空的项目阶段
        /// </summary>
        /// <returns>空的项目阶段</returns>
        public static ParamProjectPhase CreateEmptyProjectPhase()
        {
            return new ParamProjectPhase();

        }

        /// <summary>
        /// 空的项目特性
        /// </summary>
        /// <returns>空的项目特性</returns>
        public static ParamProjectAttribute CreateEmptyProjectAttribute()
        {
            return new ParamProjectAttribute();

        }

        /// <summary>
        /// 创建空的合同额拆分项目
        /// </summary>
        /// <returns>空的合同额拆分项目</returns>
        public static ParamValueSplitItem CreateEmptyValueSplitItem()
        {
            return new ParamValueSplitItem();

        }

        /// <summary>
        /// 创建空的项目任务
        /// </summary>
        /// <returns>空的项目任务单</returns>
        public static ProjectInfoForm CreateEmptyProjectInfo()
        {
            return new ProjectInfoForm();

        }

        /// <summary>
        /// 创建项目任务单
        /// </summary>
        /// <param name="projectInfoID">项目任务单ID</param>
        /// <returns>项目任务单</returns>
        public static ProjectInfoForm CreateProjectInfoByID(string projectInfoID)
        {
            // The extra alias PROJECTINFOID AS ProjectInfoFormID copies the key into a second
            // column, so Dapper can fill a ProjectInfoFormID property as well as ProjectInfoID.
            string sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *,PROJECTINFOID AS ProjectInfoFormID
                                                                               FROM  MDM_PROJECTINFOFORM
                                                                               WHERE PROJECTINFOID={0}", "projectInfoID");

            using (var conn = AppConfig.PortalDataBase.CreateConnection())
            {
                conn.Open();
                var query = conn.Query<ProjectInfoForm>(sqlStr, new { projectInfoID = projectInfoID });
                if (query.ToList().Count > 0)
                {
                    return query.ToList()[0];
                }
                // An unknown projectInfoID yields a blank ProjectInfoForm, the same object
                // CreateEmptyProjectInfo builds.
                return CreateEmptyProjectInfo();

            }


        }

        /// <summary>
        /// 创建空的项目任务单附加实体
        /// </summary>
        /// <returns>空的项目任务单附加实体</returns>
        public static TaskInfoManageForm CreateEmptyTaskInfo()
        {
            return new TaskInfoManageForm();

        }

        /// <summary>
        /// 创建空的板块所属
        /// </summary>
        /// <returns>空的板块所属</returns>
        public static ParamBelongPlate CreateEmptyBelongPlate()
        {
            return new ParamBelongPlate();

        }

        /// <summary>
        /// 工程任务书通用基础数据
        /// </summary>
        /// <param name="paramType"></param>
        /// <returns></returns>
        public static DataTable GetProjectCommonParam(string paramType)
        {
            string condition = string.Empty;
            // A null or empty paramType adds no filter, so every non-flagged common parameter is
            // returned.
            if(!string.IsNullOrEmpty(paramType))
            {
                // The value is inlined as a literal with single quotes doubled, so "A'B" becomes "
                // AND PARAMTYPE='A''B'". The leading space and AND are needed because the fragment
                // is appended after the WHERE clause.
                condition = string.Format(" AND PARAMTYPE='{0}'", paramType.Replace("'", "''"));
            }

            return GetProjectCommonParamByCon(condition);

        }    

        /// <summary>
        /// 工程任务书通用基础数据
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static DataTable GetProjectCommonParamByCon(string condition)
        {
            StringBuilder builder = new StringBuilder();

            // Rows whose FLAG equals 2 are always excluded. This is the same value
            // ParamProjectAttribute binds as "deleteFlag".
            builder.AppendFormat("SELECT * FROM MDM_PROCOMMONPARAM WHERE FLAG<>{0}", 2);
            if (!string.IsNullOrEmpty(condition))
            {
                // The condition is appended verbatim, so it must be a complete SQL fragment
                // starting with " AND ...". Any literal values in it must already be quoted by the
                // caller, as GetProjectCommonParam does.
                builder.Append(condition);
            }

            builder.Append(" ORDER BY SORT");

            // Only the first result table is returned, ordered by SORT.
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, builder.ToString()).Tables[0];
        }
    }
}
