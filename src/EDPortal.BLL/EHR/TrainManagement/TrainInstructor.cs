/*
 * Looks up training instructors and records which instructors teach a training project, using
 * string-built SQL with id values passed through EscapeSql. SaveJoinTrainer writes all of its
 * inserts within a transaction the caller supplies.
 */
using System;
using System.Collections.Generic;
using Belbeto.Framework;
using System.Data;
using System.Data.Common;
using Belbeto.Portal;
using Belbeto.Organization;

namespace EDPortal.BLL.EHR.TrainManagement
{
    /// <summary>
    /// InstructorId is read only by GetBusinessObjectData; the list and save methods work without
    /// it.
    /// </summary>
    public class TrainInstructor
    {

        /// <summary>
        /// 业务实体INSTANCE标识
        /// </summary>
        public string InstructorId { set; get; }

        public TrainInstructor()
        {

        }
        public TrainInstructor(string Id)
        {
            InstructorId = Id;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取业务实体信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            // Builds the query without running it. Rows with FLAG 2 are excluded, and a NULL FLAG
            // counts as 0, so those rows are kept.
            string strSql = string.Format("SELECT * FROM EHR_TRAININSTRUCTORENTITY WHERE INSTRUCTORID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSql(InstructorId));
            dicData.Add("EHR_TRAININSTRUCTORENTITY", strSql);
            return dicData;
        }

        /// <summary>
        /// 获取培训讲师列表
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetTrainInstructorList(string strCondition)
        {
            // strCondition is appended verbatim, so it must be empty or begin with a connector
            // such as AND. The three named columns are followed by *, so they appear twice in the
            // result.
            string strSql = string.Format(@"SELECT INSTRUCTORID,NAME,RESEARCHAREA,*
                                            FROM EHR_TRAININSTRUCTORENTITY
                                            WHERE ISNULL(FLAG,0)<>2
                                            {0}
                                            ORDER BY INSTRUCTORTYPE", strCondition);
            using (DataTable dtData = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text
                , strSql).Tables[0])
            {
                return dtData;
            }
        }


        #region 保存讲师信息

        /// <summary>
        /// 保存培训成员信息
        /// </summary>
        /// <param name="educationTrainProjectId">培训项目主键</param>
        /// <param name="instructorIds">主讲教师主键集合</param>
        /// <param name="instructorNames">主讲教师姓名集合</param>
        /// <param name="globalTrans">调用transaction</param>
        public void SaveJoinTrainer(string educationTrainProjectId, string instructorIds, string instructorNames, DbTransaction globalTrans)
        {
            if (!string.IsNullOrEmpty(instructorIds))
            {
                string[] aryInstructorIds = instructorIds.Split(',');
                // Names are paired with ids by position, so a shorter name list makes
                // aryInstructorNames[i] throw.
                string[] aryInstructorNames = instructorNames.Split(',');
                string strSql = string.Empty;
                if (aryInstructorIds.Length > 0)
                {
                    for (int i = 0; i < aryInstructorIds.Length; i++)
                    {
                        // Each id gets its own INSERT with a fresh Guid key, e.g. ids "a,b" add
                        // two rows for the project. All the statements are concatenated into one
                        // batch and sent in a single call within globalTrans.
                        strSql += string.Format(@"INSERT INTO EHR_JOINTRAINER(JOINTRAINERID,INSTRUCTORID,EDUCATIONTRAINPROJECTID,INSTRUCTORNAME)
                                VALUES('{0}','{1}','{2}','{3}');", Guid.NewGuid(), EscapeSql(aryInstructorIds[i]), EscapeSql(educationTrainProjectId), EscapeSql(aryInstructorNames[i]));

                    }
                    AppConfig.PortalDataBase.ExecuteNonQuery(globalTrans, CommandType.Text, strSql);
                }
            }
        }

        #endregion
    }
}
