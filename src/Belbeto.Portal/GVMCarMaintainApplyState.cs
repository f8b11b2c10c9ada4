/*
 * States of a car maintenance application, implicitly numbered 0 to 2.
 */
namespace Belbeto.Portal
{
    public enum GVMCarMaintainApplyState
    {
        审批中,
        待维修,
        待登记费用
    }
}
