/*
 * Platform kinds with Description display names; dams is -1, portal 0.
 */
using System.ComponentModel;

namespace Belbeto.Portal
{
    public enum PlatformType
    {
        [Description("档案管理")]
        dams = -1,
        [Description("新平台")]
        portal = 0
    }
}
