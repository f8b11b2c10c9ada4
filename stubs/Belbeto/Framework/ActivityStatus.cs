// Stand-in for the Belbeto workflow engine's Belbeto.Framework.ActivityStatus: the ACTIVITYSTATUS of an activity
// instance (1 is pending).
namespace Belbeto.Framework
{
    public enum ActivityStatus
    {
        Running = 1,
        Suspended = 2
    }
}
