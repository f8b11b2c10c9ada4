/*
 * Kinds of portal parameter, implicitly numbered 0 to 2 in order.
 */
namespace Belbeto.Portal
{
    public enum PortalParamType
    {
        项目类型,
        费用类型,
        荣誉级别
    }
}
