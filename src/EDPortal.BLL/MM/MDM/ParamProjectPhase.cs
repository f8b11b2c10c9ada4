using Belbeto.SqlDialect;




namespace EDPortal.BLL.MM.MDM
{
    /// <summary>
    /// 项目阶段
    /// </summary>
    public class ParamProjectPhase
    {
        /// <summary>
        /// 项目阶段
        /// </summary>
        public ParamProjectPhase()
        {
        }

        /// <summary>
        /// 阶段ID
        /// </summary>
        public string ParamPhaseId { get; set; }

        /// <summary>
        /// 阶段编码
        /// </summary>
        public string PhaseCode { get; set; }

        /// <summary>
        /// 阶段名称
        /// </summary>
        public string PhaseName { get; set; }
    }
}
