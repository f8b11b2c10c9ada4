/*
 * Reads and writes workflow portal records through SQL whose placeholders come from the active SQL
 * dialect. The records are user opinions, form definitions, links between processes, running
 * activity lookups and process status. Most methods use AppConfig.PortalDataBase, but some use
 * AppConfig.WorkflowDataBase or other databases exposed by DatabaseExtend. Publishing or
 * unpublishing a form changes the FLAG column and then copies the new flag onto the matching
 * entries of WorkflowFactory.AllWorkflows, so the in-memory workflow list follows the table. All
 * members are static, and the only state they keep between calls is the cached form-type table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Belbeto.SOA;
using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Organization.Standard;


namespace Belbeto.Portal
{
    /// <summary>
    /// 系统操作帮助集
    /// </summary>
    public class FormHelper
    {
        /// <summary>
        /// 系统意见Id
        /// </summary>
        public const string SysOpinionId = "c3b8e382-d215-4036-a67f-e1a3320313d2";

        /// <summary>
        /// Filled by FormTypeList on its first read. Nothing in this class resets it, so it keeps
        /// the first result for the life of the process.
        /// </summary>
        private static DataTable formTypeList = null;

        /// <summary>
        /// 加入操作意见
        /// </summary>
        /// <param name="content">意见内容</param>
        /// <param name="user">所属用户</param>
        /// <returns>
        /// 成功返回true,反之false
        /// </returns>
        public static bool AddOpinion(string content, User user)
        {
            // The creation date is not a parameter. The dialect's current-date function is spliced
            // into the VALUES list as SQL text, so the database server's clock stamps the row.
            // FormatSql puts the four names given after the template into {0}..{3} in that order,
            // and the AddInParameter calls below must use exactly those names, including
            // "p_userNmae".
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"INSERT INTO WORKFLOWUSEROPINION (OPINIONCONTENT,CREATEUSERID,CREATEUSERNAME,OPINIONID,CREATEDATE)
                           VALUES ({0},{1},{2},{3}," + SqlDialectFactory.DBDialectInstance.NowDateFunction + ")", "p_content", "p_userid", "p_userNmae", "p_id");
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_content", DbType.String, content);
            // The user id is stored in upper case.
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_userid", DbType.String, user.Id.ToUpper());
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_userNmae", DbType.String, user.UserName);
            // Each call makes a new Guid for the opinion id, so saving the same content twice
            // stores two separate rows.
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_id", DbType.String, SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()));
            // True when the insert affected at least one row.
            return AppConfig.PortalDataBase.ExecuteNonQuery(dbComm) > 0;
        }

        /// <summary>
        /// 获取操作意见
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <param name="content">包含内容</param>
        /// <returns>
        /// 存在返回操作意见,否则返回空记录集
        /// </returns>
        public static DataTable GetOpinionList(Guid userId, string content)
        {
            // ParameterIdFlag is both the placeholder in the SQL text and the name of the
            // parameter added below, so both places must use the same value.
            string sql = string.Format("SELECT * FROM WORKFLOWUSEROPINION WHERE CREATEUSERID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            // The LIKE clause here and its parameter further down are each added under the same
            // non-empty check. Both checks must stay alike, or the command ends up with a
            // placeholder that has no value, or a value that has no placeholder.
            if (!string.IsNullOrEmpty(content))
            {
                string append = SqlDialectFactory.DBDialectInstance.FormatSql(" AND OPINIONCONTENT LIKE {0}", "p_content");
                sql += append;
            }
            // Newest opinions come first. OpinionId breaks ties between rows with the same date,
            // so the order is repeatable.
            sql += " ORDER BY CreateDate DESC,OpinionId ASC";
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(userId));
            if (!string.IsNullOrEmpty(content))
            {
                AppConfig.PortalDataBase.AddInParameter(dbComm, "p_content", DbType.String, "%" + content + "%");
            }

            // Returns the first result table. When the user has no matching opinions, this is an
            // empty table rather than null.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbComm).Tables[0];
        }

        /// <summary>
        /// 删除操作意见
        /// </summary>
        /// <param name="opinionId">意见Id</param>
        /// <returns>
        /// 成功返回true,反之false
        /// </returns>
        public static bool DeleteOpinion(Guid opinionId)
        {
            // The key is converted with ConvertGuidToId, the same conversion AddOpinion uses when
            // it writes OPINIONID.
            string sql = string.Format("DELETE FROM WORKFLOWUSEROPINION WHERE OPINIONID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(opinionId));
            // False when no opinion has that id.
            return AppConfig.PortalDataBase.ExecuteNonQuery(dbComm) > 0;
        }

        /// <summary>
        /// 表单类型表
        /// </summary>
        /// <value></value>
        public static DataTable FormTypeList
        {
            get
            {
                // Only the first read runs the query. Later reads return the same DataTable
                // instance, so a caller that edits it changes it for every other caller.
                if (formTypeList == null)
                {
                    // Grouping on FORMTYPE and TYPEINDEX gives one row per type and index pair,
                    // which can then be ordered by TYPEINDEX. A type stored with two different
                    // TYPEINDEX values appears twice.
                    formTypeList = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, "SELECT FORMTYPE  FROM WORKFLOWFORMDEFINITION GROUP BY FORMTYPE,TYPEINDEX ORDER BY TYPEINDEX").Tables[0];
                }
                return formTypeList;
            }
        }

        /// <summary>
        /// 根据表单包名要取表单Id
        /// </summary>
        /// <param name="packageName">包名</param>
        /// <returns>
        /// </returns>
        public static int GetFormIdByPackage(string packageName)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("SELECT FORMID FROM WORKFLOWFORMDEFINITION WHERE PACKAGENAME={0}", "p_package");
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_package", DbType.String, packageName);
            // ExecuteScalar returns the first column of the first row, so if several forms share
            // the package, only one id comes back.
            object value = AppConfig.PortalDataBase.ExecuteScalar(dbComm);
            // When no form has the package name, the scalar is null or DBNull and -1 is returned.
            // For example, package "pkgA" with FORMID 12 gives 12. A value that is not an integer
            // string makes int.Parse throw FormatException.
            return (value == null || value == DBNull.Value) ? -1 : int.Parse(value.ToString());
        }

        /// <summary>
        /// 获取表单列表
        /// </summary>
        /// <returns></returns>
        public static DataTable GetFormTemplate()
        {
            // Passing null skips the extra condition, so this returns every form whose FormID is
            // greater than 0.
            return GetFormTemplate(null);
        }

        /// <summary>
        /// 获取表单列表
        /// </summary>
        /// <param name="condition">定义表单集合的条件</param>
        /// <returns>
        /// </returns>
        public static DataTable GetFormTemplate(string condition)
        {
            // FormID > 0 keeps rows with zero or negative ids out of every result. GetFormByFormId
            // and GetFormByObjectId go through this method too, so they cannot find such rows
            // either.
            string sql = "SELECT * FROM WORKFLOWFORMDEFINITION  WHERE FormID > 0 ";
            if (!string.IsNullOrEmpty(condition))
            {
                // The condition is SQL text inserted as written after AND, with no parameters. For
                // example, "FormType='X'" gives "... WHERE FormID > 0 AND FormType='X' ORDER BY
                // FormType,Sort".
                sql += " AND " + condition;
            }
            sql += " ORDER BY FormType,Sort";
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 获取主表单
        /// </summary>
        /// <param name="formType">FormType</param>
        /// <returns></returns>
        public static DataTable GetFormByFormType(string formType)
        {
            // The outer query returns forms whose id is among those matched by type. The prefix
            // pattern built below means formType "HR" matches both "HR" and "HRLeave".
            string sql = string.Format(@"SELECT FORMID,FORMNAME FROM WORKFLOWFORMDEFINITION WHERE FORMID IN(
                                                SELECT FORMID FROM WORKFLOWFORMDEFINITION 
                                                WHERE FORMTYPE LIKE {0}) ORDER BY SORT", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            //取出主表单
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // A null formType joins to just "%", which matches every non-null FORMTYPE.
            AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, formType + "%");
            return AppConfig.PortalDataBase.ExecuteDataSet(dbComm).Tables[0];
        }


        /// <summary>
        /// 检索前台流程所属表单
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public static DataTable GetFormByModuleId(string moduleId)
        {
            // Returns only published forms (Flag=1) of the module, with Sort among the columns.
            // moduleId is uppercased before binding, so passing null throws
            // NullReferenceException.
            string sql = string.Format(@"SELECT FORMID,FORMNAME,Sort FROM WORKFLOWFORMDEFINITION WHERE FORMID IN(
                                                SELECT FORMID FROM WORKFLOWFORMDEFINITION 
                                                WHERE  ModuleId={0} AND Flag=1) ORDER BY SORT", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            //取出主表单
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, moduleId.ToUpper());
            return AppConfig.PortalDataBase.ExecuteDataSet(dbComm).Tables[0];
        }

        /// <summary>
        /// 检索与平整度档号一体化的流程所属表单
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public static DataTable GetIntegrationFormByMduleID(string moduleId)
        {
            // Uses the same module and Flag=1 filter as GetFormByModuleId, but reads the table
            // directly without the subquery. It returns only FormID and FormName, ordered by Sort.
            string sql = string.Format(@"SELECT A.FormID ,A.FormName
                                            FROM WorkflowFormDefinition A
                                            WHERE  A.ModuleId={0} AND A.Flag=1 ORDER BY A.SORT", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, moduleId.ToUpper());
            return AppConfig.PortalDataBase.ExecuteDataSet(dbComm).Tables[0];
        }


        /// <summary>
        /// 检索kpmk前台流程所属表单
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public static DataTable GetKPMSFormByModuleId(string moduleId)
        {
            // Uses the same SQL as GetFormByModuleId minus the Sort column, but runs it on
            // DatabaseExtend's BmKpmsWorkflowDataBase instead of the portal database.
            string sql = string.Format(@"SELECT FORMID,FORMNAME FROM WORKFLOWFORMDEFINITION WHERE FORMID IN(
                                                SELECT FORMID FROM WORKFLOWFORMDEFINITION 
                                                WHERE  ModuleId={0} AND Flag=1) ORDER BY SORT", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbComm = EDPortal.BLL.GENERAL.DatabaseExtend.BmKpmsWorkflowDataBase.GetSqlStringCommand(sql);
            EDPortal.BLL.GENERAL.DatabaseExtend.BmKpmsWorkflowDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, moduleId.ToUpper());
            return EDPortal.BLL.GENERAL.DatabaseExtend.BmKpmsWorkflowDataBase.ExecuteDataSet(dbComm).Tables[0];
        }
        /// <summary>
        /// 文件库
        ///  检索 项目库 科技管理系统 的流程
        /// </summary>
        /// <param name="appType"></param>
        /// <returns></returns>
        public static DataTable GetOldAppByAppTypeId(string appType)
        {
            // Reads the enabled entries (APP_ISENABLED=1) of one application type from APP_DICT on
            // the DicpDB database, ordered by SORTINDEX.
            string sql = string.Format(@"SELECT * FROM APP_DICT 
                                            WHERE APP_TYPE={0}
                                            AND APP_ISENABLED=1 
                                            ORDER BY SORTINDEX", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand dbComm = EDPortal.BLL.GENERAL.DatabaseExtend.DicpDB.GetSqlStringCommand(sql);
            EDPortal.BLL.GENERAL.DatabaseExtend.DicpDB.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, appType.ToString());
            return EDPortal.BLL.GENERAL.DatabaseExtend.DicpDB.ExecuteDataSet(dbComm).Tables[0];
        }


        // 项目库
        public static DataTable GetProjKPMSFormByModuleId(string moduleId)
        {
            // Runs the same query as GetKPMSFormByModuleId, against ProjKpmsWorkflowDataBase.
            string sql = string.Format(@"SELECT FORMID,FORMNAME FROM WORKFLOWFORMDEFINITION WHERE FORMID IN(
                                                SELECT FORMID FROM WORKFLOWFORMDEFINITION 
                                                WHERE  ModuleId={0} AND Flag=1) ORDER BY SORT", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbComm = EDPortal.BLL.GENERAL.DatabaseExtend.ProjKpmsWorkflowDataBase.GetSqlStringCommand(sql);
            EDPortal.BLL.GENERAL.DatabaseExtend.ProjKpmsWorkflowDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, moduleId.ToUpper());
            return EDPortal.BLL.GENERAL.DatabaseExtend.ProjKpmsWorkflowDataBase.ExecuteDataSet(dbComm).Tables[0];
        }
        /// <summary>
        /// 删除表单
        /// </summary>
        /// <param name="objectid">要删除的表单id</param>
        /// <returns></returns>
        public static bool DeleteForm(string objectid)
        {
            string sql = string.Format("DELETE FROM WORKFLOWFORMDEFINITION WHERE OBJECTID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            try
            {
                DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                // The id is uppercased before binding, so the match assumes OBJECTID values are
                // stored in upper case.
                AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, objectid.ToUpper());
                return AppConfig.PortalDataBase.ExecuteNonQuery(dbComm) > 0;
            }
            catch (Exception exp)
            {
                // Every failure, a null objectid included, is logged through LogHelper and
                // reported as false. So false means either that no row was deleted or that an
                // error occurred.
                LogHelper.HandleException(exp);
                return false;
            }
        }

        /// <summary>
        /// 发布表单,以objectId和formode作为发布基础,如果存在相同的formcode则发布的同时,将其他的取消发布(需要formCode)
        /// </summary>
        /// <param name="objectid">要发布的表单id</param>
        public static void PublishForm(string objectid)
        {
            using (DBTransScope transScope = new DBTransScope())
            {
                // The transaction is opened before the batch runs. The in-memory flags are changed
                // before Commit, and the catch below rolls back the database side if anything
                // throws.
                transScope.BeginTrans();
                try
                {
                    // The batch has three statements. First it sets FLAG=1 on the chosen form,
                    // then FLAG=0 on every other form with the same non-null FormCode, then it
                    // selects those other forms' OBJECTIDs. For example, if forms A and B share
                    // FormCode "leave", publishing A leaves A at 1 and B at 0 and returns B's id.
                    // A form whose FormCode is null is published on its own, and the select
                    // returns no rows.
                    string sql = string.Format(@"BEGIN UPDATE  WORKFLOWFORMDEFINITION SET FLAG=1 WHERE OBJECTID={0};
                                                 UPDATE  WORKFLOWFORMDEFINITION SET FLAG=0 WHERE OBJECTID<>{0} 
                                                 AND FormCode IS NOT NULL AND FormCode=(SELECT FormCode FROM WORKFLOWFORMDEFINITION WHERE OBJECTID={0});
                                                 SELECT OBJECTID FROM WORKFLOWFORMDEFINITION WHERE OBJECTID<>{0} 
                                                 AND FormCode IS NOT NULL AND FormCode=(SELECT FormCode FROM WORKFLOWFORMDEFINITION WHERE OBJECTID={0});END
                                              ", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                    DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                    AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, objectid.ToUpper());
                    // The first result table holds the ids of the forms that were just
                    // unpublished. It is disposed once the in-memory flags are updated.
                    using (var dt = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbComm).Tables[0])
                    {
                        //修改全局Container里表单信息
                        var f = WorkflowFactory.AllWorkflows.FirstOrDefault(f1 => string.Compare(f1.ObjectId, objectid, true) == 0);
                        if (f != null) f.Flag = 1;

                        // Each unpublished id is looked up the same way. Ids with no entry in
                        // AllWorkflows are skipped.
                        foreach (DataRow row in dt.Rows)
                        {
                            var f1 = WorkflowFactory.AllWorkflows.FirstOrDefault(f2 => string.Compare(f2.ObjectId, Convert.ToString(row["OBJECTID"]), true) == 0);
                            if (f1 != null) f1.Flag = 0;
                        }
                    }
                    transScope.Commit();
                }
                catch (Exception exp)
                {
                    transScope.Rollback();
                    // Unlike DeleteForm and CancelPublishForm, which return false, this method
                    // rethrows after the rollback, so callers see the exception.
                    throw exp;
                }
            }
        }
        /// <summary>
        /// 取消表单的发布
        /// </summary>
        /// <param name="objectid">要取消表单objectid</param>
        /// <returns></returns>
        public static bool CancelPublishForm(string objectid)
        {
            try
            {
                // Only this form is unpublished. Other forms that share its FormCode keep their
                // flags.
                string sql = string.Format("UPDATE  WORKFLOWFORMDEFINITION SET FLAG=0 WHERE OBJECTID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, objectid.ToUpper());
                // The cached entry is updated only when the database reports an affected row. An
                // unknown objectid leaves AllWorkflows unchanged and returns false.
                if (AppConfig.PortalDataBase.ExecuteNonQuery(dbComm) > 0)
                {
                    var form = WorkflowFactory.AllWorkflows.FirstOrDefault(f => string.Compare(f.ObjectId, objectid, true) == 0);
                    if (form != null) form.Flag = 0;
                    return true;
                }
                return false;
            }
            catch (Exception exp)
            {
                // Errors are logged and reported as false, the same as an objectid that matches
                // nothing.
                LogHelper.HandleException(exp);
                return false;
            }
        }

        /// <summary>
        /// 根据表单唯一标识取出表单单行记录
        /// </summary>
        /// <param name="formId">表单id</param>
        /// <returns></returns>
        public static DataRow[] GetFormByFormId(string formId)
        {
            // Loads the whole form list through GetFormTemplate and filters it in memory with
            // DataTable.Select. formId is wrapped in single quotes inside the filter expression.
            // The result is an empty array when nothing matches.
            return GetFormTemplate().Select("FORMID='" + formId + "'");
        }

        /// <summary>
        /// 跟据唯一标识指向表单列表
        /// </summary>
        /// <param name="objectId">唯一标识</param>
        /// <returns>唯一标识指向的行</returns>
        public static DataRow[] GetFormByObjectId(string objectId)
        {
            // Filters in memory on OBJECTID, the same way GetFormByFormId does. String matching in
            // Select follows the table's CaseSensitive setting.
            return GetFormTemplate().Select("OBJECTID='" + objectId + "'");
        }

        /// <summary>
        /// 创建表单
        /// </summary>
        /// <param name="objectId">表单对象唯一标识</param>
        /// <param name="formId">表单Id</param>
        /// <param name="formName">表单名称</param>
        /// <param name="formCode">表单代码</param>
        /// <param name="packName">包名</param>
        /// <param name="xpdlId">工作流Id</param>
        /// <param name="formType">表单类型</param>
        /// <param name="moduleId">模块Id</param>
        /// <param name="formUri">表单Uri</param>
        /// <param name="index">序号</param>
        /// <param name="ispublic">公告状态</param>
        /// <param name="pVer">主版本号</param>
        /// <param name="mVer">次版本号</param>
        /// <returns>成功返回true,反之false</returns>
        public static bool CreateForm(Guid objectId, string formId, string formName, string formCode, string packName, string xpdlId, string formType, string moduleId, string formUri,
                                int index, string pVer, string mVer,int ispublic,int isxform,int appAcl,int startMode,string formIcon)
        {
            // The seventeen placeholders {0}..{16} take the parameter names listed after the
            // template, in that order. The AddInParameter calls below come in a different order
            // but must use those exact names.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("INSERT INTO WORKFLOWFORMDEFINITION (FORMID,FORMNAME,FORMCODE,PACKAGENAME,XPDLID,FORMTYPE,FORMURI,SORT,ISPUBLIC,PRIMARYVERSION,MINORVERSION,OBJECTID,MODULEID,ISXFORM,APPACL,STARTMODE,FormIcon) VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16})", "p_formid", "p_formname", "p_formcode", "p_packname", "p_xpdl", "p_formtype", "p_formuri", "p_index","p_ispublic", "p_pver", "p_mver", "p_objectid", "p_moduleid","p_isxform","p_appacl","p_startmode","p_formIcon");
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formid", DbType.String, formId);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formname", DbType.String, formName);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formcode", DbType.String, formCode);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_packname", DbType.String, packName);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_xpdl", DbType.String, xpdlId);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formtype", DbType.String, formType);
            // moduleId is stored in upper case, which fits GetFormByModuleId and the other module
            // lookups uppercasing their argument before comparing. A null moduleId throws here.
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_moduleid", DbType.String, moduleId.ToUpper());
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formuri", DbType.String, formUri);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_index", DbType.Int32, index);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_ispublic", DbType.Int32, ispublic);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_pver", DbType.String, pVer);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_mver", DbType.String, mVer);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_isxform", DbType.Int32, isxform);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_appacl", DbType.Int32, appAcl);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_startmode", DbType.Int32, startMode);
            // The Guid is converted with ConvertGuidToId before it is stored in OBJECTID.
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_objectid", DbType.String, SqlDialectFactory.ConvertGuidToId(objectId));
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formIcon", DbType.String, formIcon);
            // True when a row was inserted.
            return DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, dbComm) > 0;
        }

        /// <summary>
        /// 更新表单模板
        /// </summary>
        /// <param name="formName">表单名称</param>
        /// <param name="formCode">表单代码</param>
        /// <param name="packName">包名</param>
        /// <param name="xpdlId">工作流Id</param>
        /// <param name="formType">表单类型</param>
        /// <param name="moduleId">模块Id</param>
        /// <param name="formUri">表单Uri</param>
        /// <param name="index">表单计算Index</param>
        /// <param name="isPublic">表单是否公告</param>
        /// <param name="formId">表单Id</param>
        /// <param name="objectId">唯一标识</param>
        /// <returns>成功返回true,反之false</returns>
        public static bool UpdateForm(string formName, string formCode, string packName, string xpdlId, string formType, string moduleId, string formUri,
                                    int index, int isPublic, string formId, Guid objectId,int isxform,int appAcl,int startMode,string formIcon)
        {
            // Placeholder numbers here do not follow column order: {7} is p_formid, {8} is
            // p_objectid (used in WHERE) and {9} is p_formcode. To add a column, append {15} and a
            // sixteenth name at the end of the list. Inserting in the middle shifts every later
            // index. PRIMARYVERSION and MINORVERSION are not in the SET list, so the values
            // written by CreateForm are kept.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE WORKFLOWFORMDEFINITION SET FORMNAME={0},PACKAGENAME={1},XPDLID={2},FORMTYPE={3},FORMURI={4},SORT={5},ISPUBLIC={6},FORMID={7},FORMCODE={9},ModuleId={10},ISXFORM={11},APPACL={12},STARTMODE={13},FormIcon={14} WHERE OBJECTID={8}",
                                                        "p_formname", "p_packname", "p_xpdl", "p_formtype", "p_formuri", "p_index", "p_ispublic", "p_formid", "p_objectid","p_formcode","p_moduleid","p_isxform","p_appacl","p_startmode","p_formIcon");
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formname", DbType.String, formName);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formcode", DbType.String, formCode);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_packname", DbType.String, packName);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_xpdl", DbType.String, xpdlId);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formtype", DbType.String, formType);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_moduleid", DbType.String, moduleId.ToUpper());
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formuri", DbType.String, formUri);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_index", DbType.Int32, index);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_ispublic", DbType.Int32, isPublic);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formid", DbType.String, formId);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_isxform", DbType.Int32, isxform);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_appacl", DbType.Int32, appAcl);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_startmode", DbType.Int32, startMode);
            // The row is found by OBJECTID, so this update can change FORMID itself.
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_objectid", DbType.String, SqlDialectFactory.ConvertGuidToId(objectId));
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_formIcon", DbType.String, formIcon);
            // False when no form has that object id.
            return DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, dbComm) > 0;
        }

        /// <summary>
        /// 获取我关注的流程
        /// </summary>
        /// <param name="strCondition">查询条件</param>
        /// <returns></returns>
        public static DataTable GetAttentionWorkFlow(string strCondition)
        {
            DataTable dt = new DataTable();
            // strCondition is appended as written after WHERE 1=1, so it must begin with AND, for
            // example " AND B.ProcessStatus=1". An empty string returns every attention mapping
            // joined to its process. The mapping's CreateDate is exposed as AttentionDate and the
            // process creator's name as CreateUserName, next to all the process columns.
            string sql = string.Format(@"SELECT A.CreateDate AS AttentionDate,B.CreatorName  AS CreateUserName,B.*
                                            FROM WorkflowAttentionMapping AS A
                                            JOIN WorkflowProcessInstance AS B ON B.ProcessInstanceId=A.ProcessInstanceId 
                                            WHERE 1=1 {0}", strCondition);
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // The query result replaces the empty table created above.
            dt = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbComm).Tables[0];
            return dt;
        }

        /// <summary>
        /// 删除流程映射
        /// </summary>
        /// <param name="mainProcessId">流程主线</param>
        /// <param name="linkedProcessId">绑定流程</param>
        /// <returns></returns>
        public static bool DeleteWorkflowMapping(Guid mainProcessId, Guid linkedProcessId)
        {
            // Deletes only the one link between these two processes. Other links of the main
            // process remain.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql("DELETE FROM WORKFLOWLINKEDMAPPING WHERE MAINPROCESSID={0} AND LINKEDPROCESSID={1}", "p_mainProId", "p_linkProId");
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_mainProId", DbType.String, SqlDialectFactory.ConvertGuidToId(mainProcessId));
            AppConfig.PortalDataBase.AddInParameter(dbComm, "p_linkProId", DbType.String, SqlDialectFactory.ConvertGuidToId(linkedProcessId));
            // Only execution is guarded here. An exception while building the command or its
            // parameters is not caught.
            try
            {
                return AppConfig.PortalDataBase.ExecuteNonQuery(dbComm) > 0;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false.
                LogHelper.HandleException(ex);
                return false;
            }
        }
        /// <summary>
        /// 获取绑定流程
        /// </summary>
        /// <param name="mainProcessId">流程主线</param>
        /// <returns></returns>
        public static DataTable GetWorkflowMapping(Guid mainProcessId)
        {
            // Links are ordered by the linked process's start date, newest first.
            string sql = string.Format("SELECT * FROM WORKFLOWLINKEDMAPPING WHERE MAINPROCESSID={0} ORDER BY LINKEDPROCESSSTARTDATE DESC", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(mainProcessId));
            return AppConfig.PortalDataBase.ExecuteDataSet(dbComm).Tables[0];
        }
        /// <summary>
        /// 添加工作流映射
        /// </summary>
        /// <param name="mainProcessId">流程主线</param>
        /// <param name="linkedProcessId">绑定流程</param>
        /// <param name="user">操作用户</param>
        public static void AddWorkflowMapping(Guid mainProcessId, List<Guid> linkedProcessId, User user)
        {
            // One connection and one transaction cover all linked ids, so either every mapping is
            // added or, if any call fails, none are.
            using (DbConnection connection = AppConfig.PortalDataBase.CreateConnection())
            {
                connection.Open();
                var tran = connection.BeginTransaction();
                try
                {
                    // An empty list commits a transaction that did nothing.
                    foreach (Guid id in linkedProcessId)
                    {
                        // A new command is built for each id, because parameters are added to the
                        // command on every pass.
                        DbCommand dbComm = AppConfig.PortalDataBase.GetStoredProcCommand("P_WF_ADDWORKFLOWMAPPING");
                        AppConfig.PortalDataBase.AddInParameter(dbComm, "p_mainid", DbType.String, SqlDialectFactory.ConvertGuidToId(mainProcessId));
                        AppConfig.PortalDataBase.AddInParameter(dbComm, "p_linkid", DbType.String, SqlDialectFactory.ConvertGuidToId(id));
                        AppConfig.PortalDataBase.AddInParameter(dbComm, "p_createrid", DbType.String, user.UserId.ToUpper());
                        AppConfig.PortalDataBase.AddInParameter(dbComm, "p_createname", DbType.String, user.UserName);
                        // Passing the transaction puts each stored procedure call inside it.
                        AppConfig.PortalDataBase.ExecuteNonQuery(dbComm, tran);
                    }
                    tran.Commit();
                }
                catch (Exception exp)
                {
                    // A failure is rolled back and only logged. The method returns normally either
                    // way, so callers cannot tell from it whether the mappings were stored.
                    tran.Rollback();
                    LogHelper.HandleException(exp);
                }
            }
        }
        /// <summary>
        /// 获取活动环节实例Id
        /// </summary>
        /// <param name="businessId">业务Id</param>
        /// <param name="partId">业务模块Id</param>
        /// <param name="activityName">活动环节名</param>
        /// <returns>
        /// 成功返回活动环节实例Id,否则空对象引用
        /// </returns>
        public static DataRow GetActivityInstanceId(string businessId, string partId, string activityName)
        {
            // The view is filtered on all three values at once: business id, part id and activity
            // name.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@" SELECT ActivityInstanceId,ProcessInstanceId,FormId FROM V_WF_EXEINGFLOW WHERE BusinessId={0} AND PartId={1} AND ActivityName={2}", "businessId", "partId", "activityName");
            DbCommand dbComm = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "businessId", DbType.String, businessId);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "partId", DbType.String, partId);
            AppConfig.PortalDataBase.AddInParameter(dbComm, "activityName", DbType.String, activityName);
            using (DataTable dt = DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, dbComm).Tables[0])
            {
                // When several activity instances match, only the first row is returned. When none
                // match, the result is null.
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取表单url
        /// </summary>
        /// <param name="view">DataRowView</param>
        /// <param name="field">根据哪个字段</param>
        /// <param name="checkStatus">与指端值</param>
        /// <param name="activityName">活动环节名称</param>
        /// <param name="businessId">业务Id</param>
        /// <param name="partID">业务模块ID</param>
        /// <returns></returns>
        public static string GetFormUrl(DataRowView view, string field, string checkStatus, string activityName, string businessId, string partID)
        {
            // Convert.ToString turns DBNull into an empty string, so a checkStatus of "" matches a
            // null field.
            string fieldvalue = Convert.ToString(view[field]);
            // The field is compared as text. An integer 2 with checkStatus "2" matches, but "02"
            // does not.
            if (fieldvalue == checkStatus)
            {
                // The placeholders are filled in the order form id, activity instance id, process
                // instance id.
                string url = "/Sys/Workflow/FormDetail.aspx?actionType=3&formId={0}&actinstid={1}&prcinstid={2}";
                DataRow dr = FormHelper.GetActivityInstanceId(businessId, partID, activityName);
                if (dr != null)
                {
                    string prcInstId = dr["ProcessInstanceId"].ToString();
                    string formId = dr["FormId"].ToString();
                    string actInstanceId = dr["ActivityInstanceId"].ToString();
                    return string.Format(url, formId, actInstanceId, prcInstId);
                }
            }
            // Returns an empty string when the field does not match or when no running activity is
            // found.
            return string.Empty;
        }
        /// <summary>
        /// 检查流程是否关闭
        /// </summary>
        /// <param name="processID">流程Id</param>
        /// <returns></returns>
        public static bool CheckWorkFlowFinish(string processID)
        {
            // Unlike most methods here, this one reads from WorkflowDataBase into the typed
            // WorkflowData dataset.
            WorkflowData xpdldata = new WorkflowData();
            string sql = string.Format("SELECT * FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand dbComm = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(dbComm, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, processID);
            // Rows are loaded into the WORKFLOWPROCESSINSTANCE table, which is the table read
            // through Tables[0] and WorkflowProcessInstance below.
            AppConfig.WorkflowDataBase.LoadDataSet(dbComm, xpdldata, new string[] { "WORKFLOWPROCESSINSTANCE" });
            if (xpdldata.Tables[0].Rows.Count > 0)
            {
                // Only the Completed status counts as finished. Any other status, or no process
                // with that id, returns false.
                ProcessTypeStatus processStatus = (ProcessTypeStatus)xpdldata.WorkflowProcessInstance[0].ProcessStatus;
                if (processStatus == ProcessTypeStatus.Completed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 修改业务数据状态为指定的流程状态。如通过业务主键批量废弃流程。
        /// ！！该方法只修改状态，不会交给引擎执行。
        /// </summary>
        /// <param name="bizIds"></param>
        /// <param name="processStatus"></param>
        public static void UpdateWorkflowStatus(List<string> bizIds, ProcessTypeStatus processStatus)
        {
            // The enum is cast to its integer value, and the whole list is passed as the bizIds
            // value for the IN clause.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE WorkflowProcessInstance SET ProcessStatus={0} WHERE BusinessId IN {1}", "processStatus", "bizIds");
            DataBaseExtend.Execute(AppConfig.PortalDataBase, sql, new { processStatus = (int)processStatus, bizIds = bizIds });
        }

        /// <summary>
        /// 更新处理意见和紧急程度
        /// </summary>
        /// <param name="prcId"></param>
        /// <param name="actId"></param>
        /// <param name="opinionContent"></param>
        /// <param name="priorityLevel"></param>
        public static void UpdateOpinionAndPriority(Guid prcId, Guid actId, string opinionContent, int priorityLevel)
        {
            // One command carries two statements: it sets the opinion on one activity instance,
            // then the priority on its process. Placeholder {1} (prcId) is used in both.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE ActivityInstanceExtend SET OpinionContent={0} WHERE ProcessInstanceId={1} AND ActivityInstanceId={2};
          UPDATE WorkflowProcessInstance SET PriorityLevel={3} WHERE ProcessInstanceId={1}", "opinionContent", "prcId", "actId", "plevel");
            // The Guids are bound as their default hyphenated text in upper case, not through
            // ConvertGuidToId. The property names of the anonymous object match the names given to
            // FormatSql.
            DataBaseExtend.Execute(AppConfig.WorkflowDataBase, sql,
                new { opinionContent = opinionContent, prcId = prcId.ToString().ToUpper(), actId = actId.ToString().ToUpper(), plevel = priorityLevel });
        }
    }
}
