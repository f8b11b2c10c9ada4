// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.Common.IParticipant: a participant of a workflow step (a user
// and the unit that user acts for).
namespace Belbeto.XPDL.Common
{
    public interface IParticipant
    {
        string Id { get; }
        string Name { get; }
        string OwnerOrgId { get; }
        string OwnerOrgName { get; }
    }
}
