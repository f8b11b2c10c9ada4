/*
 * Wraps one EHR_PERSONALMOVEMENTFORM form id and lists such forms. The static list query takes a
 * caller-built filter, and the instance method returns the SQL for the form whose id was passed to
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.EHR.UserChange
{
    public class PersonalMovement
    {
        public string PersonalMovementFormId { get; set; }

        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="bizId"></param>
        public PersonalMovement(string bizId)
        {
            PersonalMovementFormId = bizId;
        }

        /// <summary>
        /// 获取人员调动单据列表
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public static DataTable GetPersonalMovementList(string strCondition)
        {
            // Keeps only rows with Flag 1. strCondition is appended after that test and must be
            // empty or begin with AND.
            string sql = string.Format(@"SELECT * FROM EHR_PERSONALMOVEMENTFORM WHERE Flag=1 {0}", strCondition);

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

            return AppConfig.PortalDataBase.ExecuteScopeDataSet(cmd).Tables[0];

        }


        #region IProcessDataBind 成员

        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            // A null id becomes empty and single quotes are doubled, so the literal stays one
            // quoted string, e.g. a'b becomes 'a''b'.
            dataSet.Add("EHR_PERSONALMOVEMENTFORM", string.Format("SELECT * FROM EHR_PERSONALMOVEMENTFORM WHERE PERSONALMOVEMENTFORMID='{0}'", (PersonalMovementFormId ?? string.Empty).Replace("'", "''")));
            return dataSet;
        }

        #endregion
    }
}
