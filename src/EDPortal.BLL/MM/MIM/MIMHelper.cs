/*
 * Gathers static entry points for the MIM module: parameterless factories that return new business
 * objects, plus small queries and updates on agreements, borrow forms, project design leads and
 * departments. Each query builds SQL with FormatSql, binds named parameters and returns the first
 * result table. Updates go either through PortalDataBase, optionally inside a caller's
 * transaction, or through Dapper on a connection they open and dispose. Department lookups climb
 * the organization tree at most one level to reach a level-2 unit.
 */
using System;
using System.Data;
using System.Data.Common;
using static AppConfig;
using Dapper;
using Belbeto.SqlDialect;
using EDPortal.BLL.GENERAL;

namespace EDPortal.BLL.MM.MIM
{
    public class MIMHelper
    {
        /// <summary>
        /// Each factory returns a new instance on every call, so no state is shared between
        /// callers.
        /// </summary>
        public static InternalAgreement GetInternalAgreement()
        {
            return new InternalAgreement();
        }

        public static InternalAgreementBG GetInternalAgreementBG()
        {
            return new InternalAgreementBG();
        }
        public static IntAgreeJudge GetIntAgreeJudge()
        {
            return new IntAgreeJudge();
        }

        public static PersonnelBorrowApply GetPersonnelBorrowApply()
        {
            return new PersonnelBorrowApply();
        }

        public static PersonnelBorrowBG GetPersonnelBorrowBG()
        {
            return new PersonnelBorrowBG();
        }

        public static IntAgreeCompensation GetIntAgreeCompensation()
        {
            return new IntAgreeCompensation();
        }
        /// <summary>
        /// Returns each distinct agreement code whose AGREEMENTSTATE equals the given value.
        /// </summary>
        public static DataTable GetAgreementCode(int agreementState)
        {

            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT DISTINCT INTERNALAGREEMENTCODE FROM MIM_INTERNALAGREEMENTENTITY WHERE AGREEMENTSTATE={0}",
                                                                      "AGREEMENTSTATE");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "AGREEMENTSTATE", DbType.Int32, agreementState);

            return PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];

        }

        /// <summary>
        /// Same as GetAgreementCode, but it also requires COMPENSATIONSTATE to match.
        /// </summary>
        public static DataTable GetAgreByState(int agreementState,int compensation)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT DISTINCT INTERNALAGREEMENTCODE FROM MIM_INTERNALAGREEMENTENTITY WHERE AGREEMENTSTATE={0} AND COMPENSATIONSTATE={1}",
                                                                         "AGREEMENTSTATE","COMPENSATIONSTATE");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "AGREEMENTSTATE", DbType.Int32, agreementState);
            PortalDataBase.AddInParameter(dbCommand, "COMPENSATIONSTATE", DbType.Int32, compensation);

            return PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        /// <summary>
        /// Sets AGREEMENTSTATE on every agreement row with the given code, on a connection opened
        /// and disposed here. The anonymous object's property names match the parameter names.
        /// </summary>
        public static void UpdateAgreementState(int state,string code)
        {
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MIM_INTERNALAGREEMENTENTITY SET AGREEMENTSTATE={0} WHERE INTERNALAGREEMENTCODE={1}",
                                                                        "AGREEMENTSTATE", "INTERNALAGREEMENTCODE");

            using (DbConnection dbConnection = PortalDataBase.CreateConnection())
            {
                dbConnection.Open();

                dbConnection.Execute(sql, new { AGREEMENTSTATE = state, INTERNALAGREEMENTCODE = code });
            }
        }

        //更新审批状态
        public static void UpdateApplyState(int state, string code, DbTransaction dbTran)
        {
            // Codes containing "BG" are matched on PERSONBORROWBGCODE and others on
            // PERSONBORROWCODE. Both statements use the parameter name PERSONBORROWCODE, so a
            // single binding serves either branch.
            string sql = string.Empty;
            if(code.Contains("BG"))
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MIM_PERSONBORROWORBGFORM SET ISENABLED={0} WHERE PERSONBORROWBGCODE={1}",
                                                                         "ISENABLED", "PERSONBORROWCODE");
            }
            else
            {
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MIM_PERSONBORROWORBGFORM SET ISENABLED={0} WHERE PERSONBORROWCODE={1}",
                                                                    "ISENABLED", "PERSONBORROWCODE");                                           
            }
           
            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "ISENABLED", DbType.Int32, state);

            PortalDataBase.AddInParameter(dbCommand, "PERSONBORROWCODE", DbType.String, code);
            // With a transaction, the update joins the caller's unit of work; without one, it runs
            // on its own.
            if (dbTran == null)
            {
                PortalDataBase.ExecuteNonQuery(dbCommand);
            }
            else
            {
                PortalDataBase.ExecuteNonQuery(dbCommand,dbTran);
            }
        }
        //更新合同启用状态
        public static void UpdateAgreUseState(int state, string code)
        {
            // Sets USERSTATE on every agreement row with the given code, on its own connection.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"UPDATE MIM_INTERNALAGREEMENTENTITY SET USERSTATE={0} WHERE INTERNALAGREEMENTCODE={1}",
                                                                        "USERSTATE", "INTERNALAGREEMENTCODE");

            using (DbConnection dbConnection = PortalDataBase.CreateConnection())
            {
                dbConnection.Open();

                dbConnection.Execute(sql, new { USERSTATE = state, INTERNALAGREEMENTCODE = code });
            }
        }

        //获取项目的设总
        public static DataTable GetDesignName(string projectId)
        {
            // Looks up ProjectEntity and ProjectInfo in the catalog named by DicpDBCatlog, then
            // maps the project's DesignID to a user through LoginId. The doubled braces leave {0}
            // for FormatSql.
            string sql = string.Format(@"SELECT A.UserId FROM {0}.dbo.ProjectEntity PE 
                                LEFT JOIN {0}.dbo.ProjectInfo PIN ON Pe.ProjectId=PIN.ProjectInfoID 
                                LEFT JOIN ORGANIZATIONUSERS A ON A.LoginId=PE.DesignID
                                WHERE PIN.ProjectInfoID={{0}}",DatabaseExtend.DicpDBCatlog);

            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "ProjectInfoID");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "ProjectInfoID", DbType.String, projectId);

            return PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        //根据部门和角色查询部门Id
        public static DataTable GetDeptCharger(string roleName, string id)
        {
            // The inner select resolves the given unit to its level-2 department: a level-2 unit
            // is used as is, and any other unit is replaced by its parent. Only one step is taken,
            // so a unit two levels below level 2 resolves to a unit that is not level 2.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT DISTINCT UserId FROM OrganizationUsersInRoles OU
                                LEFT JOIN OrganizationRoles R ON OU.RoleId=R.RoleId
                                LEFT JOIN OrganizationOfficial O ON OU.OrganizationId=O.OrgUnitId
                                WHERE R.RoleName={0} AND OU.OrganizationId =
                                    (SELECT CASE WHEN ORGUNITLEVEL=2 THEN ORGUNITID ELSE (SELECT O.ORGUNITID  FROM ORGANIZATIONOFFICIAL O 
                                     WHERE o.ORGUNITID=a.PARENTID) END ORGUNITID
                                     FROM ORGANIZATIONOFFICIAL a WHERE ORGUNITID ={1})",
                                                                    "RoleName", "ORGUNITID");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "RoleName", DbType.String, roleName);
            PortalDataBase.AddInParameter(dbCommand, "ORGUNITID", DbType.String, id);

            return PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        //根据组织Id查询二级部门Id
        public static DataTable GetDeptSecond(string organizationId)
        {
            // Returns the level-2 department id and name for a unit, using the same one-step
            // parent rule as GetDeptCharger.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT CASE WHEN ORGUNITLEVEL=2 THEN ORGUNITID ELSE (SELECT O.ORGUNITID  FROM ORGANIZATIONOFFICIAL O 
                                                                                        WHERE o.ORGUNITID=a.PARENTID) END ORGUNITID,
                                                                                   CASE WHEN ORGUNITLEVEL=2 THEN OrgUnitName ELSE (SELECT O.OrgUnitName  FROM ORGANIZATIONOFFICIAL O 
                                                                                        WHERE o.ORGUNITID=a.PARENTID) END OrgUnitName
                                                                            FROM ORGANIZATIONOFFICIAL a WHERE ORGUNITID ={0}",
                                                                    "organizationId");

            DbCommand dbCommand = PortalDataBase.GetSqlStringCommand(sql);

            PortalDataBase.AddInParameter(dbCommand, "organizationId", DbType.String, organizationId);

            return PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }
    }
}
