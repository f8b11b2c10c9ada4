using Belbeto.SqlDialect;


namespace EDPortal.BLL.EHR.QualifManagement
{
    /// <summary>
    /// 执业资质支持类
    /// </summary>
    public class PracticeList_Dept
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        public string PracticeQualifId { get; set; }
    }
}
