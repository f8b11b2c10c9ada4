/*
 * Serves as a static factory for the qualification support classes. Each method returns a new
 * instance, so callers share no state, and the ID property on the returned object stays empty
 * until the caller sets it. Two pairs of methods return the same types, PracticeListDept and
 * PracticeListUnit.
 */
namespace EDPortal.BLL.EHR.QualifManagement
{
    /// <summary>
    /// 资质管理帮助类
    /// </summary>
    public class QualifManagementHelper
    {
        #region 获取TechQualif
        /// <summary>
        /// 职称评定支持类
        /// </summary>
        /// <returns></returns>
        public static TechQualif GetTechQualif()
        {
            // The factory sets nothing on TechQualif; its business-data query takes the ID as an
            // argument instead.
            return new TechQualif();
        }
        #endregion

        #region 获取Practice
        /// <summary>
        /// 获取执业资质支持类
        /// </summary>
        /// <returns></returns>
        public static Practice GetPractice()
        {
            return new Practice();
        }
        #endregion

        #region 获取ProjectManage
        /// <summary>
        /// 获取项目管理师支持类
        /// </summary>
        /// <returns></returns>
        public static ProjectManage GetProjectManage()
        {
            return new ProjectManage();
        }
        #endregion

        #region 获取SpecialtyPosition
        /// <summary>
        /// 获取专家人才支持类
        /// </summary>
        /// <returns></returns>
        public static SpecialtyPosition GetSpecialtyPosition()
        {
            return new SpecialtyPosition();
        }
        #endregion

        #region 获取PracticeList_Dept
        /// <summary>
        /// 获取执业资格部门统计支持类
        /// </summary>
        /// <returns></returns>
        public static PracticeListDept GetPracticeList_Dept()
        {
            // Returns PracticeListDept, the same type as GetPracticeListDept, not
            // PracticeList_Dept.
            return new PracticeListDept();
        }
        #endregion

        #region 获取执业资格登记 部门统计支持类
        /// <summary>
        /// 获取执业资格登记 部门统计支持类
        /// </summary>
        /// <returns></returns>
        public static PracticeListUnit GetPracticeList_Unit()
        {
            // Returns PracticeListUnit just as GetPracticeListUnit does, with a new object on each
            // call.
            return new PracticeListUnit();
        }
        #endregion

        #region 获取执业资格部门统计支持类
        /// <summary>
        /// 获取执业资格部门统计支持类
        /// </summary>
        /// <returns></returns>
        public static PracticeListDept GetPracticeListDept()
        {
            return new PracticeListDept();
        }
        #endregion

        #region 获取执业资格登记 部门统计支持类
        /// <summary>
        /// 获取执业资格登记 部门统计支持类
        /// </summary>
        /// <returns></returns>
        public static PracticeListUnit GetPracticeListUnit()
        {
            return new PracticeListUnit();
        }
        #endregion
    }
}
