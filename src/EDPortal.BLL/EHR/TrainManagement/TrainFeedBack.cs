/*
 * Reads and summarizes training feedback data for training projects: single-form lookups keyed by
 * TrainFeedBackFormId, filtered form lists, and two survey reports. Every query is built by string
 * formatting. Id values pass through EscapeSql, while caller-supplied condition strings are
 * spliced in verbatim. GetTrainSatisfactionSurveyList loads projects, then counts the feedback
 * forms for each project in memory with DataTable.Compute over a single form query.
 * GetInstructorSurveyList does the same for each instructor and score level over the evaluation
 * rows. SaveInstructor writes an evaluation table back through a transaction the caller owns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Belbeto.Framework;
using System.Data;
using Belbeto.Portal;

namespace EDPortal.BLL.EHR.TrainManagement
{
    /// <summary>
    /// An instance carries one form id, which only the per-form methods read. The list, report and
    /// save methods ignore it, so they can run on an instance built with the parameterless
    /// constructor.
    /// </summary>
    public class TrainFeedBack
    {
        /// <summary>
        /// 业务实体INSTANCE标识
        /// </summary>
        public string TrainFeedBackFormId { set; get; }

        public TrainFeedBack()
        {

        }
        /// <summary>
        /// Stores the id that GetBusinessObjectData and GetInstructorList put into their WHERE
        /// clauses.
        /// </summary>
        public TrainFeedBack(string formId)
        {
            TrainFeedBackFormId = formId;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted T-SQL literal, e.g.
            // O'Neil becomes O''Neil. A null input comes back as null, which string.Format then
            // renders as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取业务实体信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBusinessObjectData()
        {
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            // Builds the query but does not run it. Rows whose FLAG is 2 are left out, and ISNULL
            // turns a NULL FLAG into 0 so those rows are kept.
            string strSql = string.Format("SELECT * FROM EHR_TRAINFEEDBACKFORM WHERE TRAINFEEDBACKFORMID='{0}' AND ISNULL(FLAG,0)<>2", EscapeSql(TrainFeedBackFormId));
            // The dictionary key is the name of the table the query reads.
            dicData.Add("EHR_TRAINFEEDBACKFORM", strSql);
            return dicData;
        }

        /// <summary>
        /// 获取教师评价中主讲教师数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetInstructorList()
        {
            // Returns every evaluation row attached to the current form, with no FLAG filter on
            // either table.
            string strSql = string.Format(@"SELECT * FROM EHR_EVALUATIONTOTEACHER
                                            WHERE TRAINFEEDBACKFORMID ='{0}'", EscapeSql(TrainFeedBackFormId));
            // Only the first table of the returned DataSet is used.
            using (DataTable dtData = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text,
                strSql).Tables[0])
            {
                return dtData;
            }
        }

        /// <summary>
        /// 获取培训反馈表列表
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetTrainFeedBackList(string strCondition)
        {
            // strCondition is appended verbatim after the FLAG filter, so it must be empty or
            // start with a connector such as AND. It may qualify columns with the FB, U or TP
            // aliases, and any unqualified column it names must be unambiguous across the three
            // joined tables. Both joins are LEFT, so a form with no matching user or project row
            // still appears, with NULL AbbrName and project columns.
            string strSql = string.Format(@"SELECT FB.*,U.AbbrName,
                                            DBO.F_PORTAL_GETPID(EXTENDEDATTRIBUTE) AS PId,
                                            DBO.F_PORTAL_GETFID(EXTENDEDATTRIBUTE) AS FId 
                                            FROM EHR_TRAINFEEDBACKFORM FB
                                            LEFT JOIN OrganizationUsers U ON FB.USERID = U.UserId
                                            LEFT JOIN EHR_EDUCATIONTRAINPROJECT TP ON TP.EDUCATIONTRAINPROJECTID = FB.EDUCATIONTRAINPROJECTID
                                            WHERE ISNULL(FB.FLAG,0) <> 2
                                            {0}
                                            ORDER BY TRAINSTDATE DESC", strCondition);
            using (DataTable dtData = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text
                , strSql).Tables[0])
            {
                return dtData;
            }
        }

        /// <summary>
        /// 获取培训反馈表列表
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetTrainFeedBackList2(string strCondition)
        {
            // Uses the same filter and order as GetTrainFeedBackList but on the form table alone,
            // so strCondition can only name this table's columns, unqualified.
            // GetTrainSatisfactionSurveyList passes its own condition here unchanged.
            string strSql = string.Format(@"SELECT *
                                            FROM EHR_TRAINFEEDBACKFORM
                                            WHERE ISNULL(FLAG,0) <> 2
                                            {0}
                                            ORDER BY TRAINSTDATE DESC", strCondition);
            return AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text
                , strSql).Tables[0];
        }

        /// <summary>
        /// 获取培训满意度调查列表
        /// </summary>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetTrainSatisfactionSurveyList(string strCondition)
        {
            //培训项目基本信息
            string strSql = string.Format(@"SELECT EDUCATIONTRAINPROJECTID,TRAINPROJECTCODE,TRAINPROJECTNAME,TRAINSTDATE,
                                            TRAINENDDATE,TRAININGFORM,TRAININGTYPE,YEAR,
                                            TRAINCONTENT,NUMBEROFTRAINING,0.00 AS NUMBEROFSENDING,0.00 AS NUMBEROFTAKINGBACK
                                            FROM EHR_EDUCATIONTRAINPROJECT
                                            WHERE ISNULL(FLAG,0) <> 2
                                            {0}
                                            ORDER BY TRAINSTDATE DESC", strCondition);
            // The same strCondition is applied to the project table here and to the form table in
            // GetTrainFeedBackList2, so it must only use columns present in both, such as YEAR or
            // EDUCATIONTRAINPROJECTID. The 0.00 literals create the two count columns, starting at
            // zero, which the loop below fills in.
            DataTable dt_BaseTraining = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text
                , strSql).Tables[0];
            //培训反馈调查表基本信息
            DataTable dt_TrainFeedBack = GetTrainFeedBackList2(strCondition);
            //遍历数据
            foreach (DataRow dr in dt_BaseTraining.Rows)
            {
                // Counts the loaded forms with the same year and project. The filter runs in
                // memory over the form table fetched once above, not as one query per project.
                // Example: a project with 3 matching forms, 2 of them with FLAG 1, ends with
                // NUMBEROFSENDING 3 and NUMBEROFTAKINGBACK 2.
                object sendingCount = dt_TrainFeedBack.Compute("COUNT(TRAINFEEDBACKFORMID)", string.Format(@"YEAR ='{0}' AND EDUCATIONTRAINPROJECTID='{1}'", dr["YEAR"], dr["EDUCATIONTRAINPROJECTID"]));
                // A non-null count is converted to int before it is stored, and a null result
                // falls back to 0.
                if (sendingCount != null)
                {
                    dr["NUMBEROFSENDING"] = Convert.ToInt32(sendingCount);
                }
                else
                {
                    dr["NUMBEROFSENDING"] = 0;
                }
                // This narrows the same match to forms whose FLAG is 1, so the result is a subset
                // of the first count and can never exceed it.
                object takingBackCount = dt_TrainFeedBack.Compute("COUNT(TRAINFEEDBACKFORMID)", string.Format(@"YEAR ='{0}' AND EDUCATIONTRAINPROJECTID='{1}' AND FLAG = 1", dr["YEAR"], dr["EDUCATIONTRAINPROJECTID"]));
                if (takingBackCount != null)
                {
                    dr["NUMBEROFTAKINGBACK"] = Convert.ToInt32(takingBackCount);
                }
                else
                {
                    dr["NUMBEROFTAKINGBACK"] = 0;
                }
            }
            // The project rows were updated in place, so the table loaded above is returned with
            // both counts filled in.
            return dt_BaseTraining;
        }

        /// <summary>
        /// 获取教师满意度调查列表(导出用)
        /// </summary>
        /// <param name="trainProjectId"></param>
        /// <returns></returns>
        public DataTable GetInstructorSurveyList(string trainProjectId, string instructorIds, string instructorNames)
        {
            //教师评价信息
            string strSql = string.Format(@"SELECT T.*
                                            FROM EHR_EVALUATIONTOTEACHER T
                                            LEFT JOIN EHR_TRAINFEEDBACKFORM F ON T.TRAINFEEDBACKFORMID = F.TRAINFEEDBACKFORMID
                                            WHERE  F.EDUCATIONTRAINPROJECTID='{0}'
                                            AND ISNULL(F.FLAG,0) =1", EscapeSql(trainProjectId));
            // Loads every evaluation attached to a form of the given project whose FLAG is 1. The
            // condition on F in the WHERE clause drops evaluations without a matching form, so the
            // LEFT JOIN acts like an inner join.
            DataTable dt_Teacher = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text
                , strSql).Tables[0];
            //教师列表
            strSql = string.Format(@"SELECT EVALUATIONTOTEACHERID,INSTRUCTORID,INSTRUCTORNAME, 
                                            0 AS STEACHINGIDEA5,0 AS STEACHINGIDEA4,0 AS STEACHINGIDEA3,0 AS STEACHINGIDEA2,0 AS STEACHINGIDEA1,
                                            0 AS SLANGUAGEEXPRESSION5,0 AS SLANGUAGEEXPRESSION4,0 AS SLANGUAGEEXPRESSION3,0 AS SLANGUAGEEXPRESSION2,0 AS SLANGUAGEEXPRESSION1,
                                            0 AS SLIVECONTROL5,0 AS SLIVECONTROL4,0 AS SLIVECONTROL3,0 AS SLIVECONTROL2,0 AS SLIVECONTROL1,
                                            0 AS SANSWERPROBLEM5,0 AS SANSWERPROBLEM4,0 AS SANSWERPROBLEM3,0 AS SANSWERPROBLEM2,0 AS SANSWERPROBLEM1,
                                            0 AS STEACHINGATTITUDE5,0 AS STEACHINGATTITUDE4,0 AS STEACHINGATTITUDE3,0 AS STEACHINGATTITUDE2,0 AS STEACHINGATTITUDE1
                                            FROM EHR_EVALUATIONTOTEACHER WHERE FLAG = 100");
            // Sets the result's layout: evaluation id, instructor id and name, plus 25 count
            // columns set to 0, five for each criterion covering scores 5 down to 1. Any rows this
            // query returns for FLAG = 100 stay in the table beside the rows added below and are
            // counted as well.
            DataTable dt_TeacherList = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text
                , strSql).Tables[0];
            // Ids and names are paired by position, so instructorNames needs at least as many
            // comma-separated entries as instructorIds, or names[i] throws
            // IndexOutOfRangeException. An empty instructorIds still adds one row with an empty
            // id, because splitting an empty string gives one element.
            string[] ids = instructorIds.Split(',');
            string[] names = instructorNames.Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                // New rows get only an id and a name; the loop below fills in their count columns.
                DataRow dr = dt_TeacherList.NewRow();
                dr["INSTRUCTORID"] = ids[i];
                dr["INSTRUCTORNAME"] = names[i];
                dt_TeacherList.Rows.Add(dr);
            }
            // For each instructor row, 25 in-memory counts tally how many loaded evaluations gave
            // that instructor each score from 5 to 1 on five criteria: TEACHINGIDEA,
            // LANGUAGEEXPRESSION, LIVECONTROL, ANSWERPROBLEM and TEACHINGATTITUDE. Example: three
            // evaluations scoring TEACHINGIDEA 5, 5 and 4 give STEACHINGIDEA5 = 2, STEACHINGIDEA4
            // = 1 and 0 for scores 3 down to 1. A score outside 1 to 5 is not counted in any
            // column.
            foreach(DataRow dr in dt_TeacherList.Rows)
            {
                //教学思路 5
                object sTeachingIdea = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGIDEA = 5", dr["INSTRUCTORID"]));
                // Each count is stored as a string in a column created from an integer literal,
                // and the DataRow converts it to the column's type on assignment. A null result
                // falls back to "0".
                if (sTeachingIdea != null)
                {
                    dr["STEACHINGIDEA5"] = sTeachingIdea.ToString();
                }
                else
                {
                    dr["STEACHINGIDEA5"] = "0";
                }
                //教学思路 4
                sTeachingIdea = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGIDEA = 4", dr["INSTRUCTORID"]));
                if (sTeachingIdea != null)
                {
                    dr["STEACHINGIDEA4"] = sTeachingIdea.ToString();
                }
                else
                {
                    dr["STEACHINGIDEA4"] = "0";
                }
                //教学思路 3
                sTeachingIdea = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGIDEA = 3", dr["INSTRUCTORID"]));
                if (sTeachingIdea != null)
                {
                    dr["STEACHINGIDEA3"] = sTeachingIdea.ToString();
                }
                else
                {
                    dr["STEACHINGIDEA3"] = "0";
                }
                //教学思路 2
                sTeachingIdea = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGIDEA = 2", dr["INSTRUCTORID"]));
                if (sTeachingIdea != null)
                {
                    dr["STEACHINGIDEA2"] = sTeachingIdea.ToString();
                }
                else
                {
                    dr["STEACHINGIDEA2"] = "0";
                }
                //教学思路 1
                sTeachingIdea = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGIDEA = 1", dr["INSTRUCTORID"]));
                if (sTeachingIdea != null)
                {
                    dr["STEACHINGIDEA1"] = sTeachingIdea.ToString();
                }
                else
                {
                    dr["STEACHINGIDEA1"] = "0";
                }
                //语言表达 5
                object sLanguageExpression = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LANGUAGEEXPRESSION = 5", dr["INSTRUCTORID"]));
                // The LANGUAGEEXPRESSION tally follows the same pattern. The instructor id is
                // quoted inside the filter, so it is matched as text against the evaluation rows.
                if (sLanguageExpression != null)
                {
                    dr["SLANGUAGEEXPRESSION5"] = sLanguageExpression.ToString();
                }
                else
                {
                    dr["SLANGUAGEEXPRESSION5"] = "0";
                }
                 //语言表达 4
                sLanguageExpression = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LANGUAGEEXPRESSION = 4", dr["INSTRUCTORID"]));
                if (sLanguageExpression != null)
                {
                    dr["SLANGUAGEEXPRESSION4"] = sLanguageExpression.ToString();
                }
                else
                {
                    dr["SLANGUAGEEXPRESSION4"] = "0";
                }
                //语言表达 3
                sLanguageExpression = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LANGUAGEEXPRESSION = 3", dr["INSTRUCTORID"]));
                if (sLanguageExpression != null)
                {
                    dr["SLANGUAGEEXPRESSION3"] = sLanguageExpression.ToString();
                }
                else
                {
                    dr["SLANGUAGEEXPRESSION3"] = "0";
                }
                //语言表达 2
                sLanguageExpression = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LANGUAGEEXPRESSION = 2", dr["INSTRUCTORID"]));
                if (sLanguageExpression != null)
                {
                    dr["SLANGUAGEEXPRESSION2"] = sLanguageExpression.ToString();
                }
                else
                {
                    dr["SLANGUAGEEXPRESSION2"] = "0";
                }
                 //语言表达 1
                sLanguageExpression = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LANGUAGEEXPRESSION = 1", dr["INSTRUCTORID"]));
                if (sLanguageExpression != null)
                {
                    dr["SLANGUAGEEXPRESSION1"] = sLanguageExpression.ToString();
                }
                else
                {
                    dr["SLANGUAGEEXPRESSION1"] = "0";
                }
                //现场控制 5
                object sLiveControl = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LIVECONTROL = 5", dr["INSTRUCTORID"]));
                if (sLiveControl != null)
                {
                    dr["SLIVECONTROL5"] = sLiveControl.ToString();
                }
                else
                {
                    dr["SLIVECONTROL5"] = "0";
                }
                //现场控制 4
                sLiveControl = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LIVECONTROL = 4", dr["INSTRUCTORID"]));
                if (sLiveControl != null)
                {
                    dr["SLIVECONTROL4"] = sLiveControl.ToString();
                }
                else
                {
                    dr["SLIVECONTROL4"] = "0";
                }
                //现场控制 3
                sLiveControl = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LIVECONTROL = 3", dr["INSTRUCTORID"]));
                if (sLiveControl != null)
                {
                    dr["SLIVECONTROL3"] = sLiveControl.ToString();
                }
                else
                {
                    dr["SLIVECONTROL3"] = "0";
                }
                //现场控制 2
                sLiveControl = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LIVECONTROL = 2", dr["INSTRUCTORID"]));
                if (sLiveControl != null)
                {
                    dr["SLIVECONTROL2"] = sLiveControl.ToString();
                }
                else
                {
                    dr["SLIVECONTROL2"] = "0";
                }
                //现场控制 1
                sLiveControl = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND LIVECONTROL = 1", dr["INSTRUCTORID"]));
                if (sLiveControl != null)
                {
                    dr["SLIVECONTROL1"] = sLiveControl.ToString();
                }
                else
                {
                    dr["SLIVECONTROL1"] = "0";
                }
                //解答问题 5
                object sAnswerProblem = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND ANSWERPROBLEM = 5", dr["INSTRUCTORID"]));
                if (sAnswerProblem != null)
                {
                    dr["SANSWERPROBLEM5"] = sAnswerProblem.ToString();
                }
                else
                {
                    dr["SANSWERPROBLEM5"] = "0";
                }
                //解答问题 4
                sAnswerProblem = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND ANSWERPROBLEM = 4", dr["INSTRUCTORID"]));
                if (sAnswerProblem != null)
                {
                    dr["SANSWERPROBLEM4"] = sAnswerProblem.ToString();
                }
                else
                {
                    dr["SANSWERPROBLEM4"] = "0";
                }
                //解答问题 3
                sAnswerProblem = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND ANSWERPROBLEM = 3", dr["INSTRUCTORID"]));
                if (sAnswerProblem != null)
                {
                    dr["SANSWERPROBLEM3"] = sAnswerProblem.ToString();
                }
                else
                {
                    dr["SANSWERPROBLEM3"] = "0";
                }
                //解答问题 2
                sAnswerProblem = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND ANSWERPROBLEM = 2", dr["INSTRUCTORID"]));
                if (sAnswerProblem != null)
                {
                    dr["SANSWERPROBLEM2"] = sAnswerProblem.ToString();
                }
                else
                {
                    dr["SANSWERPROBLEM2"] = "0";
                }
                //解答问题 1
                sAnswerProblem = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND ANSWERPROBLEM = 1", dr["INSTRUCTORID"]));
                if (sAnswerProblem != null)
                {
                    dr["SANSWERPROBLEM1"] = sAnswerProblem.ToString();
                }
                else
                {
                    dr["SANSWERPROBLEM1"] = "0";
                }
                //授课态度 5
                object sTeachingAttitude = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGATTITUDE = 5", dr["INSTRUCTORID"]));
                if (sTeachingAttitude != null)
                {
                    dr["STEACHINGATTITUDE5"] = sTeachingAttitude.ToString();
                }
                else
                {
                    dr["STEACHINGATTITUDE5"] = "0";
                }
                //授课态度 4
                sTeachingAttitude = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGATTITUDE = 4", dr["INSTRUCTORID"]));
                if (sTeachingAttitude != null)
                {
                    dr["STEACHINGATTITUDE4"] = sTeachingAttitude.ToString();
                }
                else
                {
                    dr["STEACHINGATTITUDE4"] = "0";
                }
                //授课态度 3
                sTeachingAttitude = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGATTITUDE = 3", dr["INSTRUCTORID"]));
                if (sTeachingAttitude != null)
                {
                    dr["STEACHINGATTITUDE3"] = sTeachingAttitude.ToString();
                }
                else
                {
                    dr["STEACHINGATTITUDE3"] = "0";
                }
                //授课态度 2
                sTeachingAttitude = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGATTITUDE = 2", dr["INSTRUCTORID"]));
                if (sTeachingAttitude != null)
                {
                    dr["STEACHINGATTITUDE2"] = sTeachingAttitude.ToString();
                }
                else
                {
                    dr["STEACHINGATTITUDE2"] = "0";
                }
                //授课态度 1
                sTeachingAttitude = dt_Teacher.Compute("COUNT(EVALUATIONTOTEACHERID)", string.Format("INSTRUCTORID='{0}' AND TEACHINGATTITUDE = 1", dr["INSTRUCTORID"]));
                if (sTeachingAttitude != null)
                {
                    dr["STEACHINGATTITUDE1"] = sTeachingAttitude.ToString();
                }
                else
                {
                    dr["STEACHINGATTITUDE1"] = "0";
                }
            }
            // Returns one row for each requested instructor, plus any FLAG = 100 rows, with all 25
            // counts set. An instructor with no evaluations has 0 in every count column.
            return dt_TeacherList;
        }

        /// <summary>
        /// 获取主讲教师数
        /// </summary>
        /// <param name="trainProjectId"></param>
        /// <returns></returns>
        public int GetInstructorNumber(string trainProjectId)
        {
            string strSql = string.Format(@"SELECT INSTRUCTORIDS FROM EHR_EDUCATIONTRAINPROJECT 
                                         WHERE EDUCATIONTRAINPROJECTID ='{0}'", EscapeSql(trainProjectId));
            // The result is the number of comma-separated entries in the project's INSTRUCTORIDS
            // value, e.g. "a,b,c" gives 3. An empty value still gives 1, and a trailing comma adds
            // one extra empty entry.
            string instructorIds = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text
                , strSql).ToString();
            string[] ids = instructorIds.Split(',');
            return ids.Length;
        }

        /// <summary>
        /// 判断是否培训班公布
        /// </summary>
        /// <param name="trainProjectId"></param>
        /// <returns></returns>
        public string GetIsPublicizing(string trainProjectId)
        {
            string strSql = string.Format(@"SELECT ISPUBLICIZING
                                            FROM EHR_EDUCATIONTRAINPROJECT
                                            WHERE EDUCATIONTRAINPROJECTID='{0}'", EscapeSql(trainProjectId));
            // Returns the raw ISPUBLICIZING value as text and leaves its meaning to the caller.
            string sIsPublicizing = AppConfig.PortalDataBase.ExecuteScalar(CommandType.Text
                , strSql).ToString();
            return sIsPublicizing;
        }


        #region 保存培训反馈信息

        /// <summary>
        /// 保存教师评价表
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="globalTrans"></param>
        public void SaveInstructor(DataTable dt, DbTransaction globalTrans)
        {
            try
            {
                // UpdateDataSet is passed the table's owning DataSet, so dt must belong to one.
                // The changes go to EHR_EVALUATIONTOTEACHER within the globalTrans supplied by the
                // caller.
                AppConfig.PortalDataBase.UpdateDataSet(dt.DataSet, "EHR_EVALUATIONTOTEACHER", dt.TableName, globalTrans);
            }
            catch (Exception ex)
            {
                // Exceptions reach the caller, who owns the transaction and decides what happens
                // to it after a failure.
                throw ex;
            }
        }

        #endregion
    }
}
