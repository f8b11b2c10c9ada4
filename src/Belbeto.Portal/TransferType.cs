/// <summary>
/// 转接类型
/// </summary>
namespace Belbeto.Portal
{
    /// <summary>
    /// Transfer kinds, implicitly numbered 0 to 3 in declaration order.
    /// </summary>
    public enum TransferType
    {
        新党员入党,
        院内组织关系转接,
        组织关系转入设计院,
        组织关系转出设计院
    }
}
