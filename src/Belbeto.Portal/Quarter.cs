/// <summary>
/// 季度
/// </summary>
namespace Belbeto.Portal
{
    /// <summary>
    /// 第一季度 is 0, not 1: add one to get the quarter number.
    /// </summary>
    public enum Quarter
    {
        第一季度,
        第二季度,
        第三季度,
        第四季度
    }
}
