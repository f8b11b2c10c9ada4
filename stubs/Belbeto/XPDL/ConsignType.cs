// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.ConsignType: the kinds of delegated work in the to-do lists
// (委托, 转办, 转件).
namespace Belbeto.XPDL
{
    public enum ConsignType
    {
        WaiTuo = 1,
        ZhuanBan = 2,
        ZhuanJian = 3
    }
}
