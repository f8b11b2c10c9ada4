/*
 * Static factory and lookup helpers for the contract module. Most methods just return a new,
 * unfilled instance of a form or parameter class. The three ById methods query one row through a
 * named parameter, let Dapper map its columns onto the class, and fall back to the matching empty
 * instance when no row is found, so callers get an object rather than null. The remaining two
 * methods summarise guarantee deposits as a single DataRow and set the FLAG of a batch of split
 * items in one statement.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using System.Data;
using static AppConfig;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.MM.MCM
{
    public class MCMHelper
    {
        /// <summary>
        /// Also the fallback that CreateContractByID returns when no contract matches.
        /// </summary>
        public static ContractEntity CreateEmptyContract()
        {
            return new ContractEntity();
        }

        /// <summary>
        /// 根据合同ID获取合同信息
        /// </summary>
        /// <param name="contractID"></param>
        /// <returns></returns>
        public static ContractEntity CreateContractByID(string contractID)
        {
            // The TINVOICE block sums invoice amounts per contract, counting only rows with
            // USESTATE '正常' and ISBRING 1 and treating null amounts as 0. The LEFT JOIN keeps
            // contracts that have no such invoice, and their HADINVOICE is then null. Aliases such
            // as CENTALISEDDEPTNAME and ISNOTBUILD give the result columns the names used when
            // they are mapped onto ContractEntity.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(
                                 " WITH TINVOICE AS(\r\n"
                              + "                                    SELECT SUM(ISNULL(INVOICEMN,0)) AS SUMINVOICEMN,CONTRACTID FROM FM_INVOICECHARGE\r\n"
                              + "                                    WHERE  USESTATE='正常' AND ISBRING=1 GROUP BY CONTRACTID)\r\n"
                              + "                                 SELECT C.CONTRACTID,C.CONTRACTNAME,C.CONTRACTCODE,C.PARAMCONTRACTTYPEID,P.TYPENAME CONTRACTTYPENAME,C.BELONGPLATE,C.CENTRALISEDDEPTNAME AS CENTALISEDDEPTNAME,C.CENTRALISEDDEPTID AS CENTALISEDDEPTID,C.UNDERTAKEDEPTID,P.TYPENAME,\r\n"
                              + "                                        C.UNDERTAKEDEPTNAME,C.UNDERTAKEUSERID,C.UNDERTAKEUSERNAME,C.CONTRACTVALUE,TINVOICE.SUMINVOICEMN AS HADINVOICE,HADCHARGE,HADPAY,HADCOMPLETEVALUE,C.ISSETPLAN,C.ISRETURN,\r\n"
                              + "                                        C.SIGNDATE,C.RETURNDATE,C.CONTRACTSTATE,C.REGION,NOTBUILD AS ISNOTBUILD,CHANGESETTLEVALUE,CONTRACTEXESTATE,CHARGESTATE,C.FLAG,PARENTCID,PARENTCNAME,CONTRACTADDSTATE,RETURNUSERID,RETURNUSERNAME\r\n"
                              + "                                 FROM MCM_CONTRACTENTITY C\r\n"
                              + "                                 LEFT JOIN MCM_PARAMCONTRACTTYPE P ON C.PARAMCONTRACTTYPEID=P.PARAMCONTRACTTYPEID\r\n"
                              + "                                 LEFT JOIN TINVOICE ON C.CONTRACTID=TINVOICE.CONTRACTID\r\n"
                              + "                                 WHERE C.CONTRACTID={0}", "contractIDs");
            // The anonymous object's property contractIDs supplies the parameter named in
            // FormatSql, so the two names must stay equal.
            IEnumerable<ContractEntity> query = PortalDataBase.Query<ContractEntity>(strSql, new { contractIDs = contractID });
            // Only the first row is used; an unknown ID gives an empty ContractEntity.
            if (query.ToList().Count > 0)
                return query.ToList()[0];

            return CreateEmptyContract();
        }

        public static ContractCheckForm CreateEmptyContractCheck()
        {
            return new ContractCheckForm();
        }

        public static ParamCurrency CreateEmptyCurrency()
        {
            return new ParamCurrency();
        }

        public static ParamContractType CreateEmptyContractType()
        {
            return new ParamContractType();
        }

        public static ParamCarryforward CreateEmptyCarryforward()
        {
            return new ParamCarryforward();
        }

        public static ParamSplitBase CreateEmptySplitBase()
        {
            return new ParamSplitBase();
        }

        public static ParamGeneralContractSplit CreateEmptyParamGSplit()
        {
            return new ParamGeneralContractSplit();
        }

        public static ContractSplitForm CreateEmptyContractSplit()
        {
            return new ContractSplitForm();
        }

        public static ContractSplitForm CreateContractSplitById(string contractSplitFormID)
        {
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *
                                                                               FROM  MCM_CONTRACTSPLITFORM
                                                                               WHERE CONTRACTSPLITFORMID={0}", "contractSplitFormID");
            // Opens its own connection and disposes of it when the block is left, including on the
            // early return.
            using (var cnn = PortalDataBase.CreateConnection())
            {
                cnn.Open();
                IEnumerable<ContractSplitForm> query = cnn.Query<ContractSplitForm>(strSql, new { contractSplitFormID = contractSplitFormID });
                if (query.ToList().Count > 0)
                    return query.ToList()[0];
                return CreateEmptyContractSplit();
            }
        }

        public static ContractMidChild CreateEmptyContractMidInfo()
        {
            return new ContractMidChild();
        }

        public static ContractSuspend CreateEmptyContractSuspend()
        {
            return new ContractSuspend();
        }


        public static GridContractAccount CreateEmptyGridContractAccount()
        {
            return new GridContractAccount();
        }

        public static GridContractAccount CreateContractAccountById(string contractAccountFormID)
        {
            // The alias GRIDCONTRACTACCOUNTID gives Dapper a column that matches the
            // GridContractAccountID property, which the table spells GRIDCONTRACTACCONTID. The
            // parameter name contractSplitFormID only has to match the anonymous object below.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql(@"SELECT *,GRIDCONTRACTACCONTID AS GRIDCONTRACTACCOUNTID
                                                                               FROM  MCM_GRIDCONACCONTFORM
                                                                               WHERE GRIDCONTRACTACCONTID={0}", "contractSplitFormID");
            using (var cnn = PortalDataBase.CreateConnection())
            {
                cnn.Open();
                IEnumerable<GridContractAccount> query = cnn.Query<GridContractAccount>(strSql, new { contractSplitFormID = contractAccountFormID });
                if (query.ToList().Count > 0)
                    return query.ToList()[0];
                return CreateEmptyGridContractAccount();
            }
        }


        public static ContractChange CreateEmptyContractChange()
        {
            return new ContractChange();
        }
        public static ContractEndForm CreateEmptyContractEnd()
        {
            return new ContractEndForm();
        }


        public static ContractStateManageForm CreateEmptyContractState()
        {
            return new ContractStateManageForm();
        }
       
        public static ParamContractReview CreateEmptyContractReview()
        {
            return new ParamContractReview();
        }


        public static ContractInvoice CreateContractInvoice()
        {
            return new ContractInvoice();
        }
        /// <summary>
        /// 获取保证金大于到期时间的个数和金额
        /// </summary>
        /// <returns></returns>
        public static DataRow GetGuaranteeMoneyInfo()
        {
            // A deposit counts when FINISHDAYS is at least FIRSTDAYS. An aggregate without GROUP
            // BY yields a single row even when no deposit qualifies; NUM is then 0, and the outer
            // ISNULL turns the empty SUM into 0.
            string sql = @"
                                 SELECT COUNT(1) AS NUM , ISNULL(SUM(ISNULL(ITEMVALUE,0)),0) SUMVALUE FROM V_FM_FM_GUARANTEEMONEY WHERE FINISHDAYS>=FIRSTDAYS";
            using (DataTable mdt = PortalDataBase.ExecuteDataSet(System.Data.CommandType.Text, sql).Tables[0])
            {
                if (mdt.Rows.Count > 0)
                {
                    return mdt.Rows[0];
                }
                return null;
            }
        }

        /// <summary>
        /// 更新MCM_ParamSplitItem的FLAG-1回收站，0活动，2删除
        /// </summary>
        /// <param name="listIDs"></param>
        /// <param name="flag"></param>
        public static void UpdateParamSplitItemFlag(List<string> listIDs, int flag)
        {
            // Dapper expands the list bound to IDs into one parameter per element inside IN, so
            // every listed item gets the same flag in a single UPDATE. IDs that are not in the
            // table are left untouched.
            string strSql = SqlDialectFactory.DBDialectInstance.FormatSql("UPDATE MCM_ParamSplitItem SET FLAG={0} WHERE PARAMSPLITITEMID IN {1}", "flag", "IDs");
            PortalDataBase.Execute(strSql, new { flag = flag, IDs = listIDs });
        }
    }
}
