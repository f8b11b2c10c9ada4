/*
 * Loads leave settings and leave detail rows from the portal database and keeps process-wide
 * caches for two of them. GetAnnualLeave and GetSwitchFestivalLeave check a static dictionary
 * under their own lock. On a miss they call the matching Get...Object loader, then keep the result
 * until the matching Clear method empties the dictionary. The loaders and GetAbsentApplyDetail
 * always return a new object, left at its defaults when the query finds no row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belbeto.Framework;
using EDPortal.BLL.EHR.User;

namespace EDPortal.BLL.EHR
{
    public class AttendanceFactory
    {
        /// <summary>
        /// Annual leave cache keyed by the user id with the year's digits appended, e.g. "U1" and
        /// 2023 give "U12023". Guarded by AnnualLeaveObject.
        /// </summary>
        static Dictionary<string, AnnualLeaveEntity> AnnualLeaveDict = new Dictionary<string, AnnualLeaveEntity>();
        static object AnnualLeaveObject = new object();

        /// <summary>
        /// Switch and festival leave cache keyed by user id alone, guarded by
        /// SwitchFestivalLeaveObject.
        /// </summary>
        static Dictionary<string, SwitchFestivalLeaveEntity> SwitchFestivalLeaveDict = new Dictionary<string, SwitchFestivalLeaveEntity>();
        static object SwitchFestivalLeaveObject = new object();

        public static AnnualLeaveEntity GetAnnualLeave(string userId, int year)
        {
            // The database query runs while the lock is held, so concurrent callers wait for each
            // other. The check and the Add share the lock, so a key is never added twice.
            lock (AnnualLeaveObject)
            {
                if (!AnnualLeaveDict.ContainsKey(userId + year.ToString()))
                {
                    // A default entity for a user with no setting row is cached too, so a row
                    // added later is not seen until ClearAnnualLeaveDict runs.
                    AnnualLeaveEntity annualLeaveObj = GetAnnualLeaveObject(userId, year);
                    AnnualLeaveDict.Add(userId + year.ToString(), annualLeaveObj);
                }

                // Every caller for the same key gets the same instance, so changes made to it are
                // visible to later callers until the cache is cleared.
                return AnnualLeaveDict[userId + year.ToString()];
            }
        }

        public static void ClearAnnualLeaveDict()
        {
            lock (AnnualLeaveObject)
            {
                AnnualLeaveDict.Clear();
            }
        }

        /// <summary>
        /// Reads straight from the database, bypassing the cache. Only the first matching row is
        /// copied.
        /// </summary>
        public static AnnualLeaveEntity GetAnnualLeaveObject(string userId, int year)
        {
            AnnualLeaveEntity annualLeveObj = new AnnualLeaveEntity();

            string sql = "SELECT AnnualLeaveSetID,Years,UserId,AnnualLeave FROM EHR_AnnualLeaveSet WHERE Years=@year AND UserId=@userId";


            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@year", DbType.Int32, year);

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                // With no row, the entity keeps its defaults: null strings and 0 for Years and
                // AnnualLeave.
                if (dt.Rows.Count == 0) { return annualLeveObj; }
                DataDapper.FillObj(dt.Rows[0], annualLeveObj, typeof(AnnualLeaveEntity));
            }

            return annualLeveObj;
        }

        public static SwitchFestivalLeaveEntity GetSwitchFestivalLeave(string userId)
        {
            // Uses the same lock-around-load pattern as GetAnnualLeave. A user with no row is
            // cached as an entity with null ids and zero hours.
            lock (SwitchFestivalLeaveObject)
            {
                if (!SwitchFestivalLeaveDict.ContainsKey(userId))
                {
                    SwitchFestivalLeaveEntity switchFestivalLeaveObj = GetSwitchFestivalLeaveObject(userId);
                    SwitchFestivalLeaveDict.Add(userId, switchFestivalLeaveObj);
                }

                return SwitchFestivalLeaveDict[userId];
            }
        }

        public static void ClearSwitchFestivalLeaveDict()
        {
            lock (SwitchFestivalLeaveObject)
            {
                SwitchFestivalLeaveDict.Clear();
            }
        }

        /// <summary>
        /// Copies the user's EHR_SwitchFestivalLeaveDays row into a new entity. The update methods
        /// of SwitchFestivalLeaveEntity write straight to that table and do not touch this cache.
        /// </summary>
        public static SwitchFestivalLeaveEntity GetSwitchFestivalLeaveObject(string userId)
        {
            SwitchFestivalLeaveEntity switchFestivalLeveObj = new SwitchFestivalLeaveEntity();

            string sql = string.Format(@"SELECT SwitchFestivalLeaveDaysID,UserId,LoginId,SwitchTotalHours,SwitchUseHours,SwitchUnUseHours
                                            ,FestivalTotalHousrs,FestivalUseHours,FestivalUnUseHours
                                        FROM EHR_SwitchFestivalLeaveDays WHERE UserId=@userId");


            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@userId", DbType.String, userId);

            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                if (dt.Rows.Count == 0) { return switchFestivalLeveObj; }
                DataDapper.FillObj(dt.Rows[0], switchFestivalLeveObj, typeof(SwitchFestivalLeaveEntity));
            }

            return switchFestivalLeveObj;
        }

        /// <summary>
        /// Returns a new AbsentApplyEntity on each call; that class has no fields.
        /// </summary>
        public static AbsentApplyEntity GetAbsentApply()
        {
            AbsentApplyEntity absentApplyObj = new AbsentApplyEntity();

            return absentApplyObj;
        }

        /// <summary>
        /// Loads one detail row by YearLeaveApplyDetailID. An unknown id returns a new
        /// AbsentApplyDetailEntity at its defaults rather than null.
        /// </summary>
        public static AbsentApplyDetailEntity GetAbsentApplyDetail(string detailId)
        {
            AbsentApplyDetailEntity absentApplyDetailObj = new AbsentApplyDetailEntity();

            string sql = @"SELECT [YearLeaveApplyDetailID],[YearLeaveApplyID],[StartDate],[BeginTime],[EndDate],[EndTime]
                              ,[ApplyHolidayDays],[SameID],[ApplyHolidayHours]
                          FROM [EHR_YearLeaveApplyDetail] WHERE YearLeaveApplyDetailID=@bizId";

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "@bizId", DbType.String, detailId);
            using (DataTable dt = AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                if (dt.Rows.Count == 0) { return absentApplyDetailObj; }
                DataDapper.FillObj(dt.Rows[0], absentApplyDetailObj, typeof(AbsentApplyDetailEntity));
            }

            return absentApplyDetailObj;
        }
        
    }
}
