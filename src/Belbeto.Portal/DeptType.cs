/// <summary>
/// 部门性质
/// </summary>
namespace Belbeto.Portal
{
    /// <summary>
    /// 主业 is 0 and 多经 is 1; the default value is therefore 主业.
    /// </summary>
    public enum DeptType
    {
        主业,
        多经
    }
}
