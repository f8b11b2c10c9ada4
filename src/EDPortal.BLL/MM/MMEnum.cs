/*
 * Enumerations for marketing states and types, nested in MMEnum, with explicit values fixing the
 * integer behind each name. The same label can carry different numbers in different enums. For
 * example, 已下达 is 0 in TaskState, 3 in PhaseIssuedState and 1 in ProjectIssuedState, so values
 * must not be compared across enums.
 */
#region


#endregion



namespace EDPortal.BLL.MM
{
    public class MMEnum
    {
        public enum TaskConChangeType
        { 
            生产任务业主变更=1,
            合同相对方变更 = 2,
            经营经理变更 = 3
        }
        public enum ChargeState
        {
            收费中=0,
            已清=1
        }
        public enum  ManageChangeType
        {
            合同下项目经营经理变更 = 1,
            项目经营经理变更 = 2
        }
        /// <summary>
        /// Here 0 marks a voided invoice and 1 a normal one, unlike IsTrueOfFalse where 0 means no.
        /// </summary>
        public enum InvoiceStateEnum
        {
            作废 = 0,
            正常 = 1
        }

        public enum  TaskFormType
        { 
            已签合同生产任务单=0,
            未签合同生产任务单=1,
            生产任务单=2 
        }

        public enum TaskState
        {
             已下达=0,
            已调整=1,
            已废弃=2
        }
        public enum  ReportSendApplyType
        {
            出案报告和晒图申请单 = 1,
            出案报告和晒图加印单 = 2
        }
        public enum PublishApplyType
        {
            其他 = 0,
            出案报告审批单 = 1,
            嗮图申请审批 = 2,
        }
        public enum  PublishAddPrintApplyType
        {
            其他=0,
            出案报告加印审批=1,
            晒图加印申请审批=2,
            出案报告送审审批=3
        }
        /// <summary>
        /// Values run in process order, from not set up (0) to issued (3).
        /// </summary>
        public enum PhaseIssuedState
        {
            未立项=0,
            未下达=1,
            正在下达=2,
            已下达=3
        }
        public enum ProjectIssuedState
        {
            未下达=0,
            已下达=1,
            正在调整=2,
            废弃=3
        }

        public enum EnumParamItem
        {
            是否=0,
            市场项目分类=1,
            市场项目状态=2
        }
        public enum ProjChangeState
        {
            暂停=0,
            终止=1,
            重启=2
        }
        /// <summary>
        /// No explicit values, so the members are 0, 1 and 2 in declaration order.
        /// </summary>
        public enum ProjectSignState
        {
            未签订,
            已签订,
            不签订
        }
        public enum ParamSplitItemType
        {
            设计 = 0,
            勘测 = 1,
            标书编制 = 2,
            科技研发 = 3
        }
        /// <summary>
        /// 生产任务单客户签收状态
        /// </summary>
        public enum TaskSignState
        {
            全部未签=0,
            全部已签 =1,
            全部不签=2,
            部分已签=3
        }
        /// <summary>
        /// 是否
        /// </summary>
        public enum IsTrueOfFalse
        {
            否=0,
            是=1
        }
        /// <summary>
        /// 市场项目状态
        /// </summary>
        public enum ProjectState
        {
            /// <summary>
            /// The only enum with a negative value, -1, placed below 0.
            /// </summary>
            生产未立项=-1,
            未立项 = 0,
            已立项=1
        }
        /// <summary>
        /// 是否投标
        /// </summary>
        public enum IsBid
        {
            投标=0,
            不投标=1,
            废弃=2
        }
        /// <summary>
        /// 支付单流程状态
        /// </summary>
        public enum PayCheckStatus
        {
            /// <summary>
            /// Values follow the payment flow from new (0) through approval to paid (3).
            /// </summary>
            新建=0,
            正在审批=1,
            待付费=2,
            已付费=3
        }
        public enum MarketSignState
        {
            未签=0,
            已签=1,
            不签=2,
            其他=3
        }
    }
}
