/// <summary>
/// 称谓类型
/// </summary>
namespace Belbeto.Portal
{
    /// <summary>
    /// Members take implicit values 0 to 3; inserting one shifts every later number.
    /// </summary>
    public enum CapacityType
    {
        项目经理,
        主管总工,
        主设人,
        主任工
    }
}
