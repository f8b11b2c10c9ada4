// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.Standard.ProcessTypeStatus: the state of a process instance
// (WorkflowProcessInstance.ProcessStatus), under the names the project uses.
namespace Belbeto.XPDL.Standard
{
    public enum ProcessTypeStatus
    {
        Undifined = 0,
        Running = 1,
        RUNNING = 1,
        Completed = 2,
        REJECTED = 3,
        Delete = 4,
        Run_Fail = 5,
    }
}
