/*
 * States of a car use application, implicitly numbered 0 through 5.
 */
namespace Belbeto.Portal
{
    public enum GVMCarUseApplyState
    {
        审批中,
        待安排,
        执行中,
        待登记费用,
        待确认,
        已审批
    }
}
