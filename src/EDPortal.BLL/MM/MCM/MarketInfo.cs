/*
 * Composes, for the market info record bzid, a one-entry dictionary that maps MDM_MARKETINFO to a
 * SELECT of that record by MARKERINFOID. Nothing is run here. Single quotes in bzid are doubled to
 * stay inside the literal, so O'K becomes O''K.
 */
using System;
using System.Collections.Generic;
using static AppConfig;
using Dapper;


namespace EDPortal.BLL.MM.MCM
{
    public class MarketInfo
    {
        /// <summary>
        /// 初始化框架数据
        /// </summary>
        /// <param name="bzid"></param>
        /// <returns></returns>
        public static Dictionary<string, string> InitBusinessObjectData(string bzid)
        {
            string CheckTbName = "MDM_MARKETINFO";

            Dictionary<string, string> dicBo = new Dictionary<string, string>();
            //检查数据
            string checkBO = string.Format("SELECT *  FROM MDM_MARKETINFO  WHERE MARKERINFOID = '{0}'", (bzid ?? string.Empty).Replace("'", "''"));
            dicBo.Add(CheckTbName, checkBO);

            return dicBo;
        }
    }
}
