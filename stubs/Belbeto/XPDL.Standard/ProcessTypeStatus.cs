// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.Standard.ProcessTypeStatus: the PROCESSSTATUS of a process
// instance (1 and 2 are the live states the to-do lists read).
namespace Belbeto.XPDL.Standard
{
    public enum ProcessTypeStatus
    {
        Undifined = 0,
        Running = 1,
        RUNNING = 1,
        Suspended = 2,
        Completed = 3,
        Run_Fail = 4,
        REJECTED = 5,
        Delete = 6
    }
}
