/// <summary>
/// 是/否
/// </summary>
namespace Belbeto.Portal
{
    /// <summary>
    /// 否 is 0 and 是 is 1 by declaration order, so reordering changes stored values.
    /// </summary>
    public enum BoolType
    {
        否,
        是
    }
}
