/// <summary>
/// 维修厂类型
/// </summary>
namespace Belbeto.Portal
{
    /// <summary>
    /// 非协议维修厂 is 0, so an unset value means a non-agreement factory.
    /// </summary>
    public enum GMRepairFactoryType
    {
        非协议维修厂,
        协议维修厂
    }
}
